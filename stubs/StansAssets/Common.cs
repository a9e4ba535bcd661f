// Stand-in for the Stan's Assets common pieces the plug-ins share: the scene singleton
// (SA.Common.Pattern.Singleton), the error and result models (SA.Common.Models), and the iOS
// native logger (ISN_Logger), which writes to Debug.Log.
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>One component of type T in the scene: found, or made on a kept object.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                    Object.DontDestroyOnLoad(go);
                }
                return instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Error
    {
        internal Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    /// <summary>A result succeeds when it carries no error.</summary>
    public class Result
    {
        internal Result(Error error) { Error = error; }

        public Error Error { get; }
        public bool IsSucceeded => Error == null;
    }
}

public static class ISN_Logger
{
    public static void Log(string message, LogType logType = LogType.Log) => Debug.Log(message);
}
