using UnityEngine;
using System.IO;

public class GSharing
{
    const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.Sharing";

    public static void Send(string subject, string text)
    {
    }

    public static void Send(string subject, string text, string fileName)
    {
#if UNITY_EDITOR_WIN
#elif UNITY_ANDROID
        string[] temp = fileName.Split('/');
        GAndroidHelper.callSdkApi(SDK_JAVA_CLASS, "Send", subject, text, temp[temp.Length - 1]);
#elif UNITY_IPHONE
#endif
    }

    public static string GetFileName(string filename)
    {
        string strPath = GAndroidHelper.callSdkApiT<string>(SDK_JAVA_CLASS, "GetDirectory");
        DirectoryInfo dir = new DirectoryInfo(strPath);
        if (false == dir.Exists)
        {
            dir.Create();
        }
        return Path.Combine(strPath, filename);
    }
}
