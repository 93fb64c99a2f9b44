/// <summary>
/// Timer display kinds, numbered 0 to 2 in the order declared.
/// </summary>
public enum TimerType {
    Analog,
    AnalogShort,
    Digital
}
