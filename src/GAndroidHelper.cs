/*
 * Calls static methods on a named Java class through Unity's Android bridge and does nothing on
 * other platforms. Each call builds a fresh AndroidJavaClass and disposes of it afterwards.
 */
using UnityEngine;
public class GAndroidHelper
{
    public static void callSdkApi(string SDK_JAVA_CLASS, string apiName, params object[] args)
    {
        if (Application.platform != RuntimePlatform.Android) return;

        AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS);
        jc.CallStatic(apiName, args);
        jc.Dispose();
        jc = null;
    }

    public static T callSdkApiT<T>(string SDK_JAVA_CLASS, string apiName, params object[] args)
    {
        // On other platforms callers get default(T), which is null for strings and zero for ints.
        if (Application.platform != RuntimePlatform.Android) return default(T);

        T result = default(T);
        AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS);
        result = jc.CallStatic<T>(apiName, args);
        jc.Dispose();
        jc = null;

        return result;
    }
}
