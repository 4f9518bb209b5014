// Stand-in for the PlayMaker visual state-machine plug-in (HutongGames.PlayMaker and PlayMakerFSM): runs an FSM built from an FsmTemplate.
using System;
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
    }

    public class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { }
    }

    public class FsmEvent
    {
        public string Name;

        public FsmEvent(string name)
        {
            Name = name;
        }

        /// <summary>Sent when every action of the active state has finished.</summary>
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");
    }

    /// <summary>
    /// A value an action reads or writes. In a template, a variable with a Name in an action field
    /// stands for the FSM variable of that name; one without is the action's own value.
    /// </summary>
    public abstract class NamedVariable
    {
        public string Name;

        internal NamedVariable Clone()
        {
            return (NamedVariable)MemberwiseClone();
        }
    }

    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value;
    }

    public class FsmString : NamedVariable
    {
        public string Value;
    }

    public class FsmFloat : NamedVariable
    {
        public float Value;
    }

    public class FsmBool : NamedVariable
    {
        public bool Value;
    }

    public class FsmEnum : NamedVariable
    {
        public Enum Value;
    }

    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        internal FsmVariables(List<NamedVariable> templateVariables)
        {
            foreach (NamedVariable variable in templateVariables)
            {
                variables[variable.Name] = variable.Clone();
            }
        }

        internal NamedVariable Find(string name)
        {
            NamedVariable variable;
            variables.TryGetValue(name, out variable);
            return variable;
        }

        public FsmObject FindFsmObject(string name)
        {
            return Find(name) as FsmObject;
        }

        public FsmObject GetFsmObject(string name)
        {
            return Find(name) as FsmObject;
        }
    }

    public class FsmState
    {
        public string Name;
        /// <summary>Run in order on entering the state.</summary>
        public FsmStateAction[] Actions = new FsmStateAction[0];
        /// <summary>Event name (e.g. "FINISHED") to the name of the state it leads to.</summary>
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
    }

    /// <summary>
    /// The graph of an FSM: states with their actions and transitions, the start state, and the
    /// variables. Every PlayMakerFSM set from it gets its own copies of the actions and variables.
    /// </summary>
    public class FsmTemplate : ScriptableObject
    {
        public string StartState;
        public List<FsmState> States = new List<FsmState>();
        public List<NamedVariable> Variables = new List<NamedVariable>();
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        internal bool Finished;

        public virtual void OnEnter()
        {
        }

        /// <summary>Marks the action done; the state sends FINISHED once all its actions are.</summary>
        public void Finish()
        {
            Finished = true;
            Fsm.CheckFinished(this);
        }
    }

    public class Fsm
    {
        public FsmVariables Variables { get; private set; }
        readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        readonly string startState;
        FsmState activeState;
        bool entering;
        int entries;

        internal Fsm(FsmTemplate template)
        {
            Variables = new FsmVariables(template.Variables);
            startState = template.StartState;
            foreach (FsmState state in template.States)
            {
                FsmState copy = new FsmState { Name = state.Name, Transitions = state.Transitions, Actions = new FsmStateAction[state.Actions.Length] };
                for (int i = 0; i < state.Actions.Length; i++)
                {
                    copy.Actions[i] = CopyAction(state.Actions[i]);
                }
                states[state.Name] = copy;
            }
        }

        /// <summary>
        /// A fresh copy of a template action: variable fields with a Name are bound to this FSM's
        /// variable, the others are copied (an unset one starts at its default value).
        /// </summary>
        FsmStateAction CopyAction(FsmStateAction action)
        {
            FsmStateAction copy = (FsmStateAction)Activator.CreateInstance(action.GetType());
            for (Type type = action.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(action);
                    if (typeof(NamedVariable).IsAssignableFrom(field.FieldType))
                    {
                        NamedVariable variable = (NamedVariable)value;
                        if (variable == null)
                        {
                            value = Activator.CreateInstance(field.FieldType);
                        }
                        else
                        {
                            value = string.IsNullOrEmpty(variable.Name) ? variable.Clone() : Variables.Find(variable.Name);
                        }
                    }
                    field.SetValue(copy, value);
                }
            }
            copy.Fsm = this;
            return copy;
        }

        internal void Start()
        {
            EnterState(states[startState]);
        }

        /// <summary>Follows the active state's transition for the event, if it has one.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            string next;
            if (fsmEvent != null && activeState != null && activeState.Transitions.TryGetValue(fsmEvent.Name, out next))
            {
                EnterState(states[next]);
            }
        }

        /// <summary>
        /// Runs the state's actions in order; an action that makes the FSM change state ends the
        /// run. When the run ends with every action finished, FINISHED is sent.
        /// </summary>
        void EnterState(FsmState state)
        {
            activeState = state;
            int entry = ++entries;
            foreach (FsmStateAction action in state.Actions)
            {
                action.Finished = false;
            }
            entering = true;
            foreach (FsmStateAction action in state.Actions)
            {
                action.OnEnter();
                if (entries != entry)
                {
                    return;
                }
            }
            entering = false;
            CheckFinished(null);
        }

        internal void CheckFinished(FsmStateAction action)
        {
            if (entering || activeState == null || (action != null && Array.IndexOf(activeState.Actions, action) < 0))
            {
                return;
            }
            foreach (FsmStateAction a in activeState.Actions)
            {
                if (!a.Finished)
                {
                    return;
                }
            }
            Event(FsmEvent.Finished);
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    Fsm fsm;

    public FsmVariables FsmVariables
    {
        get { return fsm.Variables; }
    }

    public void SetFsmTemplate(FsmTemplate template)
    {
        fsm = new Fsm(template);
    }

    public void SendEvent(string eventName)
    {
        fsm.Event(new FsmEvent(eventName));
    }

    void Start()
    {
        if (fsm != null)
        {
            fsm.Start();
        }
    }
}
