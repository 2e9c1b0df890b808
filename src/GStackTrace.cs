/*
 * Prints the current call stack to the Unity console, one Debug.Log line per frame giving only the
 * method name, between separator lines; the first name printed is Log itself.
 */
using System.Collections;
using UnityEngine;

public class GStackTrace {

    public static void Log()
    {
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame[] frames = stackTrace.GetFrames();
        
        Debug.Log("-----------------------------------------");
        Debug.Log("[Stack Trace]");
        foreach(System.Diagnostics.StackFrame frame in frames)
        {
            System.Reflection.MethodBase methodBase = frame.GetMethod();
            Debug.Log("Name: " + methodBase.Name);
        }
        Debug.Log("-----------------------------------------");
    }
}
