using UnityEngine;
 
/// @brief The result of the state's step method; Represents a message from the state to the fsa containing information of how to proceed next. 
/// It consists of a result code describing the action which should be performed by the fsa. 
/// In addition to the result code, the struct can also contain a new state to run and its parameters.
public struct StateResult
{
    //==================================================
    public enum Code
    {
        InternalError = 0,
        InvalidStateId = -1,
        KeepCurrentState = 1,
        RunNewState = 3,
        Terminate = 2,
    }

    public Code returnCode;
    public BaseState runNewState;
    public object newStateParams;

    // Посылка: "Выйти из FSA"
    public static readonly StateResult Terminate;
    // Посылка: "Оставить все как есть"
    public static readonly StateResult KeepCurrentState;

    //==================================================

    public StateResult(StateResult rhs)
    {
        this = (StateResult)rhs.MemberwiseClone();
    }

    /// <summary>
    /// Конструктор для стандартных текущих состояний
    /// </summary>
    /// <param name="_returnCode"></param>
    public StateResult(Code _returnCode)
    {
        this.returnCode = _returnCode;
        this.runNewState = null;

        this.newStateParams = null;
    }

    /// <summary>
    /// Конструктор для не стандартных текущих состояний
    /// </summary>
    /// <param name="_returnCode"></param>
    /// <param name="runNewState"></param>
    public StateResult(Code _returnCode, BaseState runNewState)
    {
        this.returnCode = _returnCode;
        this.runNewState = runNewState;
        this.newStateParams = null;
    }
    public StateResult(Code _returnCode, BaseState runNewState, object _newStateParams)
    {
        this.returnCode = _returnCode;
        this.runNewState = runNewState;
        this.newStateParams = _newStateParams;
    }
    //==================================================

    static StateResult()
    {
        Terminate = new StateResult(Code.Terminate);
        KeepCurrentState = new StateResult(Code.KeepCurrentState);
    }
}
