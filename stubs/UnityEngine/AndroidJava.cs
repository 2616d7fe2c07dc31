// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine, Android): device
// services. No call reaches Java: each static call is recorded and printed as "[device] ...".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>Stand-in member: every static call made, "class.method(args)".</summary>
        public static readonly List<string> Calls = new List<string>();

        readonly string _className;

        public AndroidJavaClass(string className)
        {
            _className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            string call = _className + "." + methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(call);
            Console.WriteLine("[device] " + call);
        }
    }
}
