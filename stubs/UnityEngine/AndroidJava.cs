// Stand-in for the Unity engine: AndroidJavaClass / AndroidJavaObject, the game's Android activity (not Unity's code).
using System;
using System.Linq;

namespace UnityEngine
{
    // Records and prints every call. It is the billing side too: a purchase call (payForLevel...) is
    // never granted, answers nothing and never calls back. exitGame quits the application.
    public class AndroidJavaObject
    {
        private readonly string _name;

        internal AndroidJavaObject(string name)
        {
            _name = name;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(_name + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => Convert.ToString(a))) + ")");
            if (methodName == "exitGame")
            {
                Application.Quit();
            }
        }

        public T GetStatic<T>(string fieldName)
        {
            Record(_name + "." + fieldName);
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_name + "." + fieldName);
            }
            return default(T);
        }

        private static void Record(string call)
        {
            EngineHost.AndroidCalls.Add(call);
            Console.WriteLine("AndroidJava " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
