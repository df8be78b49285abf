// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (the Unity engine and a Java VM are not available
// here): a plain stand-in with no Java behind it. Calls are recorded and return default values (an object-typed
// result is an empty stand-in object, so that chained calls run), unless the host has answered that member.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, Func<object[], object>> _answers = new Dictionary<string, Func<object[], object>>();

        /// <summary>The calls made, in order, as "class.member".</summary>
        public static readonly List<string> CallLog = new List<string>();

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        /// <summary>The Java class named at creation (for an object returned by a call: the class and member it came from).</summary>
        public string ClassName { get; private set; }

        public void Call(string methodName, params object[] args)
        {
            Answer<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only the host or a test calls this: a Java member of the named class (method or field) answers with what
        /// the function returns for the call's arguments, as the device would.
        /// </summary>
        public static void AnswerForHost(string className, string memberName, Func<object[], object> answer)
        {
            _answers[className + "." + memberName] = answer;
        }

        /// <summary>Only a test calls this: forgets the answers and the recorded calls.</summary>
        internal static void ResetForTest()
        {
            _answers.Clear();
            CallLog.Clear();
        }

        private T Answer<T>(string memberName, object[] args)
        {
            var key = ClassName + "." + memberName;
            CallLog.Add(key);

            Func<object[], object> answer;
            if (_answers.TryGetValue(key, out answer))
            {
                return (T)answer(args ?? new object[0]);
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(key);
            }
            if (typeof(T) == typeof(AndroidJavaClass))
            {
                return (T)(object)new AndroidJavaClass(key);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
