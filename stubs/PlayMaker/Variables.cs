// Stand-in for PlayMaker's FSM variables (FsmFloat, FsmInt, FsmBool, FsmString, FsmOwnerDefault, FsmVariables):
// plain value holders. An action field shares the FSM's variable when the host assigns the same object.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class NamedVariable
    {
        public string Name;

        internal NamedVariable Copy()
        {
            return (NamedVariable)MemberwiseClone();
        }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat { Value = value };
        }
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }

        public static implicit operator FsmBool(bool value)
        {
            return new FsmBool { Value = value };
        }
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; }

        public static implicit operator FsmString(string value)
        {
            return new FsmString { Value = value };
        }
    }

    /// <summary>An action's target: the FSM's owner while GameObject is unset (also when the field is null).</summary>
    public class FsmOwnerDefault
    {
        public GameObject GameObject;
    }

    /// <summary>
    /// The FSM's variables by name. GetFsmX creates the variable (default value) the first time its name is
    /// asked for, so the host declares one by getting it and setting its Value.
    /// </summary>
    public class FsmVariables
    {
        private List<NamedVariable> variables = new List<NamedVariable>();

        public FsmFloat GetFsmFloat(string name)
        {
            return Get<FsmFloat>(name);
        }

        public FsmInt GetFsmInt(string name)
        {
            return Get<FsmInt>(name);
        }

        public FsmBool GetFsmBool(string name)
        {
            return Get<FsmBool>(name);
        }

        /// <summary>Copies of the variables; each original is mapped to its copy in copies.</summary>
        internal FsmVariables Copy(Dictionary<object, object> copies)
        {
            FsmVariables result = new FsmVariables();
            foreach (NamedVariable v in variables)
            {
                NamedVariable copy = v.Copy();
                copies[v] = copy;
                result.variables.Add(copy);
            }
            return result;
        }

        private T Get<T>(string name) where T : NamedVariable, new()
        {
            foreach (NamedVariable v in variables)
            {
                if (v.Name == name && v is T)
                {
                    return (T)v;
                }
            }
            T created = new T { Name = name };
            variables.Add(created);
            return created;
        }
    }
}
