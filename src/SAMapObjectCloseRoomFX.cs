/*
 * Pulses an SAObject's alpha while play is true by switching the alpha target between maxAlpha and
 * minAlpha whenever alpha reaches it, using the base class's alpha, alphaTarget and alphaSpeed.
 * Turning play off sets the target to 0, and the component disables itself once alpha reads 0.
 * Enabling always restarts the pulse from alpha 0 heading toward maxAlpha.
 */
using UnityEngine;

public class SAMapObjectCloseRoomFX : SAObject
{
    [Range(0.0f, 1.0f)]
    public float maxAlpha = 1;
    [Range(0.0f, 1.0f)]
    public float minAlpha = 0;
    public float speed = 2.5f;

    float       m_fTarget;
    bool        m_IsPlay;

    public bool play {
        set {
            if (m_IsPlay != value) {
                m_IsPlay = value;
                if (value) {
                    enabled = true;
                } else {
                    alphaTarget = 0;
                } // if
            } // if
        } // set
    } // play

    public override void OnEnable() {
        base.OnEnable();
        alpha = 0;
        alphaTarget = 0;
        alphaSpeed = speed;
        m_fTarget = maxAlpha;
    } // OnEnable

    public override void Update() {
        base.Update();
        if (m_IsPlay) {
            // The target flips only after alpha has arrived, so each leg finishes before
            // reversing. An alpha that sits between the two limits keeps the current target.
            if (Mathf.Approximately(alpha, m_fTarget)) {
                if (Mathf.Approximately(alpha, maxAlpha)) {
                    m_fTarget = minAlpha;
                } else if (Mathf.Approximately(alpha, minAlpha)) {
                    m_fTarget = maxAlpha;
                } // if
            } // if
            alphaTarget = m_fTarget;
        } else {
            if (Mathf.Approximately(alpha, 0)) {
                enabled = false;
            } // if
        } // if
    } // Update
} // SAMapObjectCloseRoomFX
