using UnityEngine;
 
/// @brief The partial implementation of a state. A state handles a single game situation like title screen, map view or battle.
public abstract class BaseState
{
    public object owner;        
    public BaseState previousState;
    public BaseState nextState;

    public Callback Finishing;
    public Callback Finished;
    
    /// Receives the parameters passed along with the state change.
    public virtual void InitParams(object stateParams)
    {
    }

    /// Called before this state becomes the current state; remembers the state it follows.
    public virtual void OnStateStarting(FiniteStateAutomaton fsa)
    {
        if (fsa.curState != null)
        {
            if (fsa.curState.previousState == null)
            {
                previousState = fsa.curState;
            }
            else
            {
                previousState = fsa.curState.previousState;
            }
        }
    }
 
    /// Called when the state has become the current state. 
    public virtual void OnStateStarted(FiniteStateAutomaton fsa)
    {
    }
     
    /// Called when a new state is pushed onto the stack. At this point a state can prepare for being deactivated (e.g. store position of a dialog box). 
    public virtual void OnStateSuspended(FiniteStateAutomaton fsa)
    {
    }

    /// Called when the state has become the current state again after a new state has been popped off the stack. 
    public virtual void OnStateResumed(FiniteStateAutomaton fsa)
    {
    }
 
    /// Called when the state is being removed from the fsa.
    public virtual void OnStateFinishing(FiniteStateAutomaton fsa)
    {
        if (this.Finishing != null)
        {
            this.Finishing();
            this.Finishing = null;
        }
    }
 
    /// Called when the state has been removed from the fsa. 
    public virtual void OnStateFinished(FiniteStateAutomaton fsa)
    {
        if (this.Finished != null)
        {
            this.Finished();
            this.Finished = null;
        }

        if (BaseObject.StateFinishedCallback != null)
        {
            BaseObject.StateFinishedCallback((BaseObject)fsa.Owner);
        }
    }
    
    public virtual void OnStateAnimationFinishing(FiniteStateAutomaton fsa)
    {
    }
 
    /// Called every "fixed-framerate" frame to allow physics calculations inside of a state.
    public virtual StateResult OnStateFixedStep(FiniteStateAutomaton fsa)
    {
        return StateResult.KeepCurrentState;
    }
 
    /// called every frame to do game logic
    public abstract StateResult OnStateWorking(FiniteStateAutomaton fsa);
 
    /// called every frame to finish game logic
    public virtual StateResult OnStateLateStep(FiniteStateAutomaton fsa)
    {
        return StateResult.KeepCurrentState;
    }
};
