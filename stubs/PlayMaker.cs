// Stand-in for PlayMaker: named FSM variables, an FSM component that keeps the events sent to
// it where the host can read them, and the global variables.
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name;
    }

    public class FsmInt : NamedVariable
    {
        public int Value;
    }

    public class FsmFloat : NamedVariable
    {
        public float Value;
    }

    public class FsmBool : NamedVariable
    {
        public bool Value;
    }

    public class FsmString : NamedVariable
    {
        public string Value;
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
    }

    public class FsmVariables
    {
        readonly List<NamedVariable> variables = new List<NamedVariable>();

        public T Add<T>(T variable) where T : NamedVariable
        {
            variables.Add(variable);
            return variable;
        }

        /// <summary>The variable of that type and name, or null.</summary>
        T Find<T>(string name) where T : NamedVariable => variables.OfType<T>().FirstOrDefault(v => v.Name == name);

        public FsmInt FindFsmInt(string name) => Find<FsmInt>(name);
        public FsmFloat FindFsmFloat(string name) => Find<FsmFloat>(name);
        public FsmBool FindFsmBool(string name) => Find<FsmBool>(name);
        public FsmString FindFsmString(string name) => Find<FsmString>(name);
        public FsmGameObject FindFsmGameObject(string name) => Find<FsmGameObject>(name);
        public FsmInt GetFsmInt(string name) => Find<FsmInt>(name);
        public FsmFloat GetFsmFloat(string name) => Find<FsmFloat>(name);
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public string FsmName;
    public FsmVariables FsmVariables = new FsmVariables();

    /// <summary>The events sent to this FSM, where the host can read them.</summary>
    public readonly List<string> sentEvents = new List<string>();

    public void SendEvent(string eventName) => sentEvents.Add(eventName);

    public static PlayMakerFSM FindFsmOnGameObject(GameObject go, string fsmName) => go.GetComponents<PlayMakerFSM>().FirstOrDefault(fsm => fsm.FsmName == fsmName);
}

public class PlayMakerGlobals
{
    public static PlayMakerGlobals Instance { get; internal set; } = new PlayMakerGlobals();
    public FsmVariables Variables = new FsmVariables();
}
