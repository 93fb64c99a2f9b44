/*
 * Holds one current state and drives it. FixedStep, Step and LateStep call the matching BaseState
 * hook and act on the returned StateResult: keep the state, switch to the given new state (passing
 * its parameters first), or terminate by setting a null state. An internal error also clears the
 * state. SetState runs the hooks in a fixed order: old finishing, new starting, swap, old
 * finished, new started. The state that was replaced keeps getting OnStateAnimationFinishing on
 * every Step.
 */
using UnityEngine;
 
/// @brief The finite state automaton class is the framework for this state engine. It is the base class for classes that manage states.
public class FiniteStateAutomaton
{
    /// <summary>
    /// The owner is copied onto each state passed to SetState.
    /// </summary>
    public FiniteStateAutomaton(object setOwner)
    {
        IsWasRun = false;
        this._curState = null;
        this._prevState = null;
        Owner = setOwner;
    }

    private BaseState _curState;
    private BaseState _prevState;

    /// <summary>
    /// Returns true only for InternalError; the caller then clears the current state.
    /// </summary>
    private bool _CheckErrorReturned(BaseState state, StateResult result)
    {
        if (result.returnCode != StateResult.Code.InternalError)
        {
            return false;
        }

        Debug.LogError("State internal error");
        if (state != null)
        {
            Debug.LogError("State '{0}' internal error");
        }
        return true;
    }

    private void _PassCodeReturned(StateResult result)
    {
        if (this._CheckErrorReturned(this._curState, result))
        {
            SetState(null);
            return ;
        }

        if (result.returnCode == StateResult.Code.Terminate)
        {
            SetState(null);
        }
        else if (result.returnCode == StateResult.Code.RunNewState)
        {
            BaseState state = result.runNewState;
            // InitParams is called only for non-null parameters, and before SetState, so the new
            // state has them in OnStateStarting.
            if (result.newStateParams != null)
            {
                state.InitParams(result.newStateParams);
            }
            SetState(state);
        }
    }

    /// @brief Sets given state to the current state, causing the old state to be deactivated and the new one to be activated.
    public void SetState(BaseState state)
    {
        // Set even by SetState(null), which is what lets isFinished become true.
        IsWasRun = true;
        if (this._curState != null)
        {
            this._curState.OnStateFinishing(this);
        }

        if (state != null)
        {
            state.owner = this.Owner;
            // _curState still holds the old state here, which BaseState.OnStateStarting reads to
            // fill previousState.
            state.OnStateStarting(this);
        }

        BaseState prev = this._curState;
        this._prevState = this._curState;
        this._curState = state;

        // The old state is finished only after the swap, so its Finished callbacks run with the
        // new state already current.
        if (prev != null)
        {
            prev.OnStateFinished(this);
            prev = null;
        }

        if (this._curState != null)
        {
            this._curState.OnStateStarted(this);
        }
    }

    public void FixedStep()
    {
        if (this._curState != null)
        {
            StateResult result = this._curState.OnStateFixedStep(this);
            this._PassCodeReturned(result);
        }
    }

    public void Step()
    {
        if (this._curState != null)
        {
            StateResult result = this._curState.OnStateWorking(this);
            this._PassCodeReturned(result);
        }
        // _prevState stays set until the next SetState, so the replaced state gets this call on
        // every frame.
        if (_prevState != null)
        {
            _prevState.OnStateAnimationFinishing(this);
        }
    }

    public void LateStep()
    {
        if (this._curState != null)
        {
            StateResult result = this._curState.OnStateLateStep(this);
            this._PassCodeReturned(result);
        }
    }

    public BaseState curState
    {
        get { return this._curState; }
        // The setter bypasses every hook and leaves IsWasRun unchanged.
        set { this._curState = value; }
    }

    ///Дошли до конечного состояния
    public bool isFinished
    {
        get
        {
            // False before the first SetState, even though the current state is null then.
            return (IsWasRun && null == this._curState);
        }
    }

    public bool IsWasRun
    { get; private set; }
    public object Owner
    { get; private set; }

};
