// Stand-in for the Android device behind Unity's AndroidJavaClass/AndroidJavaObject: it answers
// the Java calls the game makes (package info, locale, installed apps, network country, opening a
// store page) from settings: STUB_VERSION_CODE, STUB_LOCALE, STUB_INSTALLED_APPS, STUB_INSTALLER,
// STUB_NETWORK_COUNTRY.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal object value;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            // Only the first argument is kept, as the object's value, and no Java constructor
            // runs; Unity builds the Java object with all the arguments.
            if (args != null && args.Length > 0) value = args[0];
        }

        public T Call<T>(string methodName, params object[] args) => (T)Device.Call(this, methodName, args);
        public void Call(string methodName, params object[] args) => Device.Call(this, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Device.Call(new AndroidJavaObject(className), methodName, args);
        /// <summary>
        /// Get reads the same class-wide table as GetStatic, so every object of a class sees one
        /// value here, where Unity reads the field of this Java instance.
        /// </summary>
        public T Get<T>(string fieldName) => (T)Device.Field(className, fieldName);
        public T GetStatic<T>(string fieldName) => (T)Device.Field(className, fieldName);
        /// <summary>
        /// Nothing is released here; in Unity, Dispose frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    static class Device
    {
        static bool Installed(string package) =>
            Array.IndexOf(StubSettings.Get("STUB_INSTALLED_APPS", string.Empty).Split(','), package) >= 0
            || (package == "com.android.vending" && !string.IsNullOrEmpty(StubSettings.Get("STUB_INSTALLER")));

        internal static object Field(string className, string field)
        {
            switch (className + "." + field)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "android.content.pm.PackageManager.GET_ACTIVITIES": return 1;
                case "android.content.pm.PackageInfo.versionCode": return StubSettings.Int("STUB_VERSION_CODE", 1);
            }
            throw new InvalidOperationException("device stand-in has no field " + className + "." + field);
        }

        internal static object Call(AndroidJavaObject o, string method, object[] args)
        {
            object arg = args != null && args.Length > 0 ? args[0] : null;
            if (arg is object[] nested && nested.Length > 0) arg = nested[0];
            switch (o.className + "." + method)
            {
                case "android.app.Activity.getApplicationContext": return new AndroidJavaObject("android.content.Context");
                case "android.app.Activity.getSystemService": return new AndroidJavaObject("android.telephony.TelephonyManager");
                case "android.content.Context.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
                case "android.content.Context.getPackageName": return Application.identifier;
                case "android.content.pm.PackageManager.getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo");
                case "android.content.pm.PackageManager.getLaunchIntentForPackage":
                    return Installed((string)arg) ? new AndroidJavaObject("android.content.Intent") : null;
                case "android.content.pm.PackageManager.getInstallerPackageName": return StubSettings.Get("STUB_INSTALLER", string.Empty);
                case "java.util.Locale.getDefault": return new AndroidJavaObject("java.util.Locale", StubSettings.Get("STUB_LOCALE", "en_US"));
                case "java.util.Locale.toString": return (string)o.value;
                case "android.net.Uri.parse": return new AndroidJavaObject("android.net.Uri", arg);
                case "android.content.Intent.setAction":
                case "android.content.Intent.addCategory": return o;
                case "android.content.Intent.setData": o.value = ((AndroidJavaObject)arg).value; return o;
                case "android.app.Activity.startActivity": Application.OpenURL((string)((AndroidJavaObject)arg).value); return null;
                case "android.telephony.TelephonyManager.getNetworkCountryIso": return StubSettings.Get("STUB_NETWORK_COUNTRY", "us");
            }
            throw new InvalidOperationException("device stand-in has no method " + o.className + "." + method);
        }
    }
}
