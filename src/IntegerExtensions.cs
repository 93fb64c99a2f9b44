/// <summary>
/// Integer extension method class.
/// </summary>
public static class IntegerExtensions {
    /// <summary>
    /// Calculates the remaining value after dividing the two numbers. Also see <seealso cref="https//en.wikipedia.org/wiki/Modulo_operation"/>
    /// </summary>
    /// <param name="t">Current value which should be limited</param>
    /// <param name="length">Maximum length of the value </param>
    /// <returns>Limited value</returns>
    public static int Repeat(this int t, int length) {
        // Integer division truncates toward zero, so the result takes the sign of t: 7.Repeat(3)
        // is 1 and -7.Repeat(3) is -7 - (-2*3) = -1. A length of 0 throws DivideByZeroException.
        return (int)(t - (t / length) * length);
    }

    /// <summary>
    /// Works the same as Repeat() but returns a non-negative value for negative numbers.
    /// </summary>
    /// <param name="t">Current value which should be looped</param>
    /// <param name="length">Maximum length of the value </param>
    /// <returns>Looped value</returns>
    public static int Loop(this int t, int length) {
        // C# % also truncates toward zero, so -7 % 3 is -1.
        t = t % length; // same as t -= (t/length) * length; but faster

        if (t < 0) {
            // Adding length shifts a negative remainder into range: -1 + 3 gives 2, so a positive
            // length yields 0 to length-1.
            t += length;
        }

        return t;
    }
}
