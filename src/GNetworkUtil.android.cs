using UnityEngine;
using System.Net.NetworkInformation;

#if UNITY_ANDROID
public class GNetworkUtil
{
    const string SDK_JAVA_CLASS = "com.taltevik.unitysdk.NetworkUtil";

    public enum E_STATUS
    {
        None = 0,
        Wifi,
        Mobile,
        Total
    }

    public static E_STATUS getConnectivityStatus()
    {
        return (E_STATUS)GAndroidHelper.callSdkApiT<int>(SDK_JAVA_CLASS, "getConnectivityStatus");
    }

    public static string getMACAddress()
    {
        return GAndroidHelper.callSdkApiT<string>(SDK_JAVA_CLASS, "getMACAddress", "wlan0");
    }
}

#endif
