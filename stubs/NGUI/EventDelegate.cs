// Stand-in for NGUI's EventDelegate: a method of a behaviour found by name (any access, base classes too), called with set parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        public Parameter() { }

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        /// <summary>
        /// The field name is ignored: value is the object itself, where NGUI reads that field or
        /// property of it when one is named.
        /// </summary>
        public object value { get { return obj ? obj : null; } }
    }

    private const BindingFlags AnyMethod = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static
        | BindingFlags.Public | BindingFlags.NonPublic;

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters = new Parameter[0];

    private MethodInfo _method;

    public EventDelegate() { }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
        Resolve();
    }

    private void Resolve()
    {
        if (!target || string.IsNullOrEmpty(methodName)) return;
        for (Type type = target.GetType(); type != null && _method == null; type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(AnyMethod))
            {
                if (method.Name == methodName)
                {
                    _method = method;
                    break;
                }
            }
        }
        if (_method == null) return;
        int count = _method.GetParameters().Length;
        if (parameters.Length == count) return;
        parameters = new Parameter[count];
        for (int i = 0; i < count; i++) parameters[i] = new Parameter();
    }

    public bool Execute()
    {
        if (_method == null) Resolve();
        if (_method == null || !target) return false;
        object[] args = new object[parameters.Length];
        for (int i = 0; i < args.Length; i++) args[i] = parameters[i] != null ? parameters[i].value : null;
        _method.Invoke(_method.IsStatic ? null : target, BindingFlags.DoNotWrapExceptions, null, args, null);
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null) list[i].Execute();
        }
    }
}
