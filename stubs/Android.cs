// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): calls go to a plain stand-in of the phone (ads answer one frame later, ExitGame quits, the rest is logged).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly object[] constructorArgs;

        /// <summary>
        /// Only logs; Unity's constructor makes the Java object through JNI and throws when the
        /// class is missing.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) : this(args, className)
        {
            AndroidPhone.Log("new " + className, constructorArgs);
        }

        // Objects the phone hands back, and classes: made without a log line.
        internal AndroidJavaObject(object[] args, string className)
        {
            this.className = className;
            constructorArgs = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args)
        {
            // Logs, and acts only on a few methods of the game's activity; Unity calls the Java
            // method through JNI.
            AndroidPhone.Call(this, methodName, args ?? new object[0]);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return AndroidPhone.Answer<ReturnType>(this, methodName, args ?? new object[0], false);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return AndroidPhone.Answer<ReturnType>(this, methodName, args ?? new object[0], true);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            // Field values come from this stub's few fixed answers, mostly null, empty text or
            // default values, not from a Java field as in Unity.
            return AndroidPhone.Answer<FieldType>(this, fieldName, null, false);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return AndroidPhone.Answer<FieldType>(this, fieldName, null, true);
        }

        /// <summary>
        /// Empty here; Unity's Dispose releases the Java reference the object holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Makes no check; Unity's AndroidJavaClass looks the Java class up and throws if it is not
        /// found.
        /// </summary>
        public AndroidJavaClass(string className) : base((object[])null, className)
        {
        }
    }

    // The phone: the game's activity answers ads and exit; files are real files; nothing is installed.
    internal static class AndroidPhone
    {
        private const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        private static AndroidJavaObject activity;

        private static AndroidJavaObject Activity
        {
            get
            {
                if (activity == null)
                {
                    activity = new AndroidJavaObject((object[])null, "com.unity3d.player.UnityPlayerActivity");
                }
                return activity;
            }
        }

        internal static void Call(AndroidJavaObject target, string method, object[] args)
        {
            Log(target.className + "." + method, args);
            if (target != Activity)
            {
                return;
            }
            switch (method)
            {
                case "ShowRewardVideo":
                    AnswerAd(args, "HandleOtherRewardRewarded");
                    break;
                case "ShowInterstitialVideo":
                    AnswerAd(args, "HandleOtherInterstitialClosed");
                    break;
                case "ExitGame":
                    Application.Quit();
                    break;
            }
        }

        // The ad runs to its end; one frame later the named object gets the named method, as UnitySendMessage does.
        private static void AnswerAd(object[] args, string defaultMethod)
        {
            string objectName = Text(args, 0) ?? "ADCallback";
            string method = Text(args, 1) ?? defaultMethod;
            object arg = args.Length > 2 ? args[2] : null;
            Host.NextFrame(() => Host.SendMessage(objectName, method, arg));
        }

        internal static T Answer<T>(AndroidJavaObject target, string member, object[] args, bool isStatic)
        {
            if (isStatic && args == null && target.className == UnityPlayer && member == "currentActivity")
            {
                return As<T>(Activity);
            }
            Log(target.className + "." + member, args);

            if (target.className == "java.io.File" || target.className == "java.lang.String")
            {
                string value = Text(target.constructorArgs, 0) ?? "";
                switch (member)
                {
                    case "toString":
                    case "getPath":
                    case "getAbsolutePath":
                        return As<T>(value);
                    case "exists":
                        return As<T>(File.Exists(value) || Directory.Exists(value));
                }
            }
            if (target.className == "android.os.Environment" && member == "getExternalStorageDirectory")
            {
                string sdcard = Path.Combine(Application.persistentDataPath, "sdcard");
                Directory.CreateDirectory(sdcard);
                return As<T>(new AndroidJavaObject(new object[] { sdcard }, "java.io.File"));
            }

            if (typeof(T) == typeof(string))
            {
                // A static field answers its own name; other strings are empty.
                if (isStatic && args == null)
                {
                    return As<T>(member);
                }
                return As<T>(member == "toString" ? target.className : "");
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return As<T>(new AndroidJavaObject((object[])null, target.className + "." + member + "()"));
            }
            return default(T);
        }

        private static T As<T>(object value)
        {
            return value is T typed ? typed : default(T);
        }

        private static string Text(object[] args, int index)
        {
            if (args == null || args.Length <= index)
            {
                return null;
            }
            string text = args[index] as string;
            return string.IsNullOrEmpty(text) ? null : text;
        }

        internal static void Log(string what, object[] args)
        {
            StringBuilder line = new StringBuilder("[phone] ").Append(what);
            if (args != null)
            {
                line.Append('(');
                for (int i = 0; i < args.Length; i++)
                {
                    if (i > 0)
                    {
                        line.Append(", ");
                    }
                    object arg = args[i];
                    AndroidJavaObject javaObject = arg as AndroidJavaObject;
                    if (javaObject != null)
                    {
                        line.Append(javaObject.className);
                    }
                    else if (arg is string)
                    {
                        line.Append('"').Append(arg).Append('"');
                    }
                    else
                    {
                        line.Append(arg == null ? "null" : arg.ToString());
                    }
                }
                line.Append(')');
            }
            Debug.Log(line.ToString());
        }
    }
}
