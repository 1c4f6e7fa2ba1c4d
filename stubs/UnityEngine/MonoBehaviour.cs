// Stand-in for the Unity engine's script component, its coroutines and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { Runtime.StopCoroutines(this); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal float resumeAt;
        internal object waitingOn;
        internal int lastStepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait == Wait.EndOfFrame) return endOfFrame;
            if (endOfFrame || lastStepFrame == Time.frameCount) return false;
            switch (wait)
            {
                case Wait.Seconds: return Time.time >= resumeAt;
                case Wait.Routine: return ((Coroutine)waitingOn).done;
                case Wait.Operation: return ((AsyncOperation)waitingOn).isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            object current = routine.Current;
            waitingOn = current;
            if (current is WaitForSeconds) { wait = Wait.Seconds; resumeAt = Time.time + ((WaitForSeconds)current).seconds; }
            else if (current is WaitForEndOfFrame) wait = Wait.EndOfFrame;
            else if (current is Coroutine) wait = Wait.Routine;
            else if (current is AsyncOperation) wait = Wait.Operation;
            else wait = Wait.NextFrame;
        }
    }

    /// <summary>SendMessage as the engine does it: every script on the object, private methods and
    /// base classes included, the overload that fits the argument, coroutines started.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo[]> Cache = new Dictionary<string, MethodInfo[]>();

        /// <summary>Methods of that name, the most derived declaration first.</summary>
        internal static MethodInfo[] Candidates(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo[] found;
            if (Cache.TryGetValue(key, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
            found = list.ToArray();
            Cache[key] = found;
            return found;
        }

        /// <summary>With an argument, the one-parameter overload it fits, else the parameterless one;
        /// without, the parameterless one, else one whose parameter takes a default.</summary>
        internal static MethodInfo Pick(Type type, string name, object value)
        {
            MethodInfo[] all = Candidates(type, name);
            if (value != null)
            {
                foreach (MethodInfo m in all)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && Fits(ps[0].ParameterType, value)) return m;
                }
            }
            foreach (MethodInfo m in all) if (m.GetParameters().Length == 0) return m;
            foreach (MethodInfo m in all)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null || Fits(ps[0].ParameterType, value))) return m;
            }
            return null;
        }

        private static bool Fits(Type p, object value)
        {
            if (p.IsInstanceOfType(value)) return true;
            if (value is IConvertible && p.IsPrimitive && p != typeof(bool) && !(value is bool) && !(value is string))
                return true;
            return false;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[0];
            if (ps.Length == 1)
            {
                Type p = ps[0].ParameterType;
                object arg = value == null ? (p.IsValueType ? Activator.CreateInstance(p) : null)
                    : p.IsInstanceOfType(value) ? value : Convert.ChangeType(value, p);
                args = new[] { arg };
            }
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            if (result is IEnumerator) return mb.StartCoroutine((IEnumerator)result);
            return result;
        }

        internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (go == null || !go.activeSelf) return;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = Pick(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
        }
    }
}
