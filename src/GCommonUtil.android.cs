#if UNITY_ANDROID
class GCommonUtil
{
    const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.CommonUtil";

    private static string _GetCountry()
    {
        return GAndroidHelper.callSdkApiT<string>(SDK_JAVA_CLASS, "_GetCountry");        
    }

    public static void ToastMessage(string msg)
    {
        GAndroidHelper.callSdkApi(SDK_JAVA_CLASS, "_ToastMessage", msg);
    }

    public static void _ShowMessageBox(string title, string msg, string ok, string callbackMethod, string callbackTag)
    {
        GAndroidHelper.callSdkApi(SDK_JAVA_CLASS, "_ShowMessageBox", title, msg, ok, callbackMethod, callbackTag);
    }

    public static void _CloseMessageBox()
    {
        GAndroidHelper.callSdkApi(SDK_JAVA_CLASS, "_CloseMessageBox");
    }

    public static string GetCountry()
    {
        return _GetCountry();
    }
}
#endif
