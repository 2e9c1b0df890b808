/*
 * Shows a native message box through GCommonUtil one frame after it is requested. It closes the
 * box while the app is paused and shows it again on resume. ShowMessageBox only stores the
 * contents and a frame number, and Update does the showing. OnClickItem hands the pressed button
 * to the stored callback and ends the display.
 */
using UnityEngine;
using VoxelBusters.NativePlugins.UI;

// MessageBox
public class GNativeMessageBox : GSingletonMono<GNativeMessageBox>
{
    private string m_title = string.Empty;
    private string m_msg = string.Empty;
    private string m_ok = string.Empty;
    private AlertDialogCompletion m_callback = null;
    private int m_nFrameCount = 0;
    private bool m_IsShow = false;

    private void Update()
    {
        // A stored frame of zero means nothing is pending, and requiring a later frame delays the
        // native call by at least one frame.
        if (true == m_IsShow && 0 != m_nFrameCount && m_nFrameCount < Time.frameCount)
        {
            m_nFrameCount = 0;
            GCommonUtil._ShowMessageBox(m_title, m_msg, m_ok, name, "OnClickItem");
        }        
    }

    private void OnApplicationPause(bool pause)
    {
        if (true == m_IsShow)
        {
            if (true == pause)
            {
                GCommonUtil._CloseMessageBox();
            }
            else
            {
                m_nFrameCount = Time.frameCount;
            }
        }
        
    }

    public void ShowMessageBox(string title, string msg, string ok, AlertDialogCompletion callback)
    {
        m_nFrameCount = Time.frameCount;
        m_title = title;
        m_msg = msg;
        m_ok = ok;
        m_callback = callback;
        m_IsShow = true;
    }

    private void OnClickItem(string button)
    {
        if (null != m_callback)
        {
            m_callback(button);
        }
        m_IsShow = false;
    }
}
