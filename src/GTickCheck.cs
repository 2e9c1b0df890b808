/*
 * Times work from construction with a Stopwatch and reports whole milliseconds. GetTick, and so
 * Log, stops the watch, so later calls return the same total rather than continued time.
 */
using UnityEngine;
using System.Diagnostics;

public class GTickCheck
{
    private string m_strTitle = "TickCheck";
    private Stopwatch m_sw = new Stopwatch();
    public GTickCheck()
    {
        m_sw.Start();
    }

    public GTickCheck(string strTitle)
    {
        m_strTitle = strTitle;
        m_sw.Start();
    }

    public void Log()
    {
        UnityEngine.Debug.Log(m_strTitle + ": " + GetTick()+"ms");
    }

    public long GetTick()
    {
        m_sw.Stop();
        return m_sw.ElapsedMilliseconds;
    }
}
