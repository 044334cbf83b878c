// Stand-in for PlayMaker (HutongGames.PlayMaker and PlayMakerFSM): actions, named variables, attributes;
// a PlayMakerFSM runs, on SendEvent, the actions the scene registered for that event (as the FSM asset would).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type)
        {
        }
    }

    [Serializable]
    public abstract class NamedVariable
    {
        public string Name;
    }

    [Serializable]
    public abstract class FsmVariable<T> : NamedVariable
    {
        public T Value;

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }

    [Serializable]
    public class FsmInt : FsmVariable<int>
    {
    }

    [Serializable]
    public class FsmFloat : FsmVariable<float>
    {
    }

    [Serializable]
    public class FsmBool : FsmVariable<bool>
    {
    }

    [Serializable]
    public class FsmGameObject : FsmVariable<UnityEngine.GameObject>
    {
        public static implicit operator FsmGameObject(UnityEngine.GameObject v)
        {
            return new FsmGameObject { Value = v };
        }
    }

    [Serializable]
    public class FsmString : FsmVariable<string>
    {
        public FsmString()
        {
            Value = "";
        }

        public static implicit operator FsmString(string v)
        {
            return new FsmString { Value = v };
        }
    }

    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject;
    }

    // An FSM's variables by name; asking for one that is absent creates it.
    [Serializable]
    public class FsmVariables
    {
        public List<NamedVariable> variables = new List<NamedVariable>();

        public FsmInt GetFsmInt(string name)
        {
            return Get<FsmInt>(name);
        }

        public FsmFloat GetFsmFloat(string name)
        {
            return Get<FsmFloat>(name);
        }

        public FsmBool GetFsmBool(string name)
        {
            return Get<FsmBool>(name);
        }

        public FsmString GetFsmString(string name)
        {
            return Get<FsmString>(name);
        }

        public FsmGameObject GetFsmGameObject(string name)
        {
            return Get<FsmGameObject>(name);
        }

        T Get<T>(string name) where T : NamedVariable, new()
        {
            foreach (NamedVariable v in variables)
            {
                if (v.Name == name && v is T)
                {
                    return (T)v;
                }
            }
            var added = new T { Name = name };
            variables.Add(added);
            return added;
        }
    }

    [Serializable]
    public class Fsm
    {
        public PlayMakerFSM Owner;
        public FsmVariables Variables = new FsmVariables();
        public List<FsmEventActions> Events = new List<FsmEventActions>();

        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            // An unset field counts as the inspector's default, UseOwner.
            if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
            {
                return GameObject;
            }
            return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
        }
    }

    // The actions an event runs, in order (what the FSM asset's states would do).
    [Serializable]
    public class FsmEventActions
    {
        public string EventName;
        public List<FsmStateAction> Actions = new List<FsmStateAction>();
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm;
        public bool Finished;

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Finish only sets the flag here; unlike PlayMaker, no FINISHED event follows once every
        /// action of a state has finished.
        /// </summary>
        public void Finish()
        {
            Finished = true;
        }
    }

    public static class ActionHelpers
    {
        public static PlayMakerFSM GetGameObjectFsm(GameObject go, string fsmName)
        {
            foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
            {
                if (fsm.FsmName == fsmName)
                {
                    return fsm;
                }
            }
            return null;
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public string FsmName = "FSM";
    [SerializeField] HutongGames.PlayMaker.Fsm fsm;

    public HutongGames.PlayMaker.Fsm Fsm
    {
        get { return fsm ?? (fsm = new HutongGames.PlayMaker.Fsm { Owner = this }); }
    }

    public HutongGames.PlayMaker.FsmVariables FsmVariables { get { return Fsm.Variables; } }

    // Host side: adds an action that eventName runs (after those added before).
    public void AddAction(string eventName, HutongGames.PlayMaker.FsmStateAction action)
    {
        HutongGames.PlayMaker.FsmEventActions e = Fsm.Events.Find(x => x.EventName == eventName);
        if (e == null)
        {
            Fsm.Events.Add(e = new HutongGames.PlayMaker.FsmEventActions { EventName = eventName });
        }
        e.Actions.Add(action);
    }

    public void SendEvent(string eventName)
    {
        HutongGames.PlayMaker.FsmEventActions e = Fsm.Events.Find(x => x.EventName == eventName);
        if (e == null)
        {
            return;
        }
        // Each call runs every action of the event again, even ones that finished before, because
        // Finished is reset first; there are no states, transitions or per-frame updates of
        // actions here.
        foreach (HutongGames.PlayMaker.FsmStateAction action in e.Actions.ToArray())
        {
            action.Fsm = Fsm;
            action.Finished = false;
            action.OnEnter();
        }
    }
}
