/*
 * While enabled, receives every Unity log message and every unhandled exception in the current
 * AppDomain, and reacts only to Exception and Assert entries; plain logs, warnings and errors
 * return at once. Unhandled exceptions are fed through HandleLog as LogType.Exception, and thrown
 * objects that are not Exceptions are ignored. The latest message and stack go into the public
 * fields. The combined text is passed to callbackLog, or shown in a native alert dialog when no
 * callback is set.
 */
using UnityEngine;
using System;
using VoxelBusters.NativePlugins;

public class GUnityLogCallback : GSingletonMono<GUnityLogCallback> {

    public string output = string.Empty;
    public string stack = string.Empty;
    private string m_strLog = string.Empty;
    public Action<string> callbackLog { get; set; }

    void OnEnable ()
    {
        Application.logMessageReceived += HandleLog;
        System.AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    void OnDisable ()
    {
        Application.logMessageReceived -= HandleLog;
        System.AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
    }

    void HandleLog (string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Log || type == LogType.Warning || type == LogType.Error)
            return;

        output = logString;
        stack = stackTrace;

        string error = string.Format("{0}\n{1}", logString, stackTrace);
        // The text is compared only with the previous report, so a repeated error is reported once
        // until a different one arrives.
        if (!error.Equals(m_strLog))
        {
            m_strLog = error;

            if (null != callbackLog)
            {
                callbackLog(m_strLog);
            }
            else
            {          
                NPBinding.UI.ShowAlertDialogWithSingleButton("error", m_strLog, Localization.Get("ok"), null);
            }
        }
    }

    private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        if (!(e.ExceptionObject is Exception))
        {
            return;
        }
        Exception exception = e.ExceptionObject as Exception;

        HandleLog(exception.Message, exception.StackTrace, LogType.Exception);
    }
}
