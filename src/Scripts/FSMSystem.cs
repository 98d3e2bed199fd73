using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A state holds its outgoing transitions. Each one is a parameterless condition mapped to a target
/// state.
/// </summary>
public abstract class FSMState<T> {
    public delegate bool TransitionDelegate();

    public enum EState {
        NullState = 0
    }

    public void AddTransition(TransitionDelegate td, FSMState<T> state) {
        if (td == null) {
            Debug.LogError("FSMState ERROR: NullTransition is not allowed for a real transition");
            return;
        }

        // A delegate already present is ignored. Two delegates to the same method on the same
        // object count as equal.
        if (map.ContainsKey(td)) {
            return;
        }
        map.Add(td, state);
    }

    public void DeleteTransition(TransitionDelegate trans) {
        if (map.ContainsKey(trans)) {
            map.Remove(trans);
            return;
        }

        Debug.LogError("FSMState ERROR: Transition " + trans.ToString() + " passed to " + ToString() + " was not on the state's transition list");
    }

    // This method returns the target state the machine has to go in case a transition occurs
    public FSMState<T> GetOutputState(TransitionDelegate trans) {
        if (map.ContainsKey(trans)) {
            return map[trans];
        }
        return null;
    }

    public virtual void DoBeforeEntering(T t) { }
    public virtual void DoBeforeLeaving(T t) { }
    public virtual void Update(T t) { }

    public bool Transition(T t, out TransitionDelegate trans) {
        trans = null;
        // Conditions run in dictionary order, and the first one that returns true wins. Later ones
        // are not called that frame, which matters for conditions with side effects.
        foreach (KeyValuePair<TransitionDelegate, FSMState<T>> a in map) {
            if (a.Key()) {
                trans = a.Key;
                return true;
            }
        }
        return false;
    }

    protected Dictionary<TransitionDelegate, FSMState<T>> map = new Dictionary<TransitionDelegate, FSMState<T>>();

}

public class FSMSystem<T> {
    private List<FSMState<T>> states;
    private FSMState<T> currentState;
    private bool initialized;

    public FSMSystem() {
        states = new List<FSMState<T>>();
    }

    public FSMState<T> CurrentState {
        get { return currentState; }
    }

    public void AddState(FSMState<T> s) {
        // Check for Null reference before adding
        if (s == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        }

        // First State inserted is also the Initial state,
        //   the state the machine is in when the simulation begins
        if (states.Count == 0) {
            states.Add(s);
            currentState = s;
            return;
        }

        // Add the state to the List if it's not inside it
        foreach (FSMState<T> state in states) {
            // The state's already in the list
            if (state == s) {
                return;
            }
        }

        states.Add(s);
    }

    public void DeleteState(FSMState<T> s) {
        // Check for NullState before deleting
        if (s == null) {
            Debug.LogError("FSM ERROR: NullState is not allowed for a real state");
            return;
        }

        // Search the List and delete the state if it's inside it
        foreach (FSMState<T> state in states) {
            if (state == s) {
                states.Remove(state);
                return;
            }
        }
        Debug.LogError("FSM ERROR: Impossible to delete state " + s.ToString() + ". It was not on the list of states");
    }

    public void PerformTransition(FSMState<T>.TransitionDelegate td, T t) {
        // Check for NullTransition before changing the current state
        if (td == null) {
            Debug.LogError("FSM ERROR: NullTransition is not allowed for a real transition");
            return;
        }

        // Check if the currentState has the transition passed as argument
        FSMState<T> state = currentState.GetOutputState(td);
        if (state == null) {
            Debug.LogError("FSM ERROR: State " + currentState.ToString() + " does not have a target state " + " for transition " + td.ToString());
            return;
        }

        // Update the currentState
        foreach (FSMState<T> s in states) {
            if (s == state) {
                // A transition to the current state still leaves it and re-enters it.
                currentState.DoBeforeLeaving(t);
                currentState = s;
                currentState.DoBeforeEntering(t);
                break;
            }
        }
    }

    /// <summary>
    /// The given state is entered on the next Update, without DoBeforeLeaving on the previous
    /// state.
    /// </summary>
    public void SetCurrentState(FSMState<T> state) {
        currentState = state;
        initialized = false;
    }

    public void Update(T t) {
        // The first Update after construction or SetCurrentState runs DoBeforeEntering on the
        // current state.
        if (!initialized) {
            initialized = true;
            currentState.DoBeforeEntering(t);
        }

        currentState.Update(t);

        FSMState<T>.TransitionDelegate trans = null;

        // Transitions are checked after the state's Update, so every state runs at least one
        // Update before it can leave.
        if (currentState.Transition(t, out trans)) {
            PerformTransition(trans, t);
        }
    }
}
