/*
 * Plays the pre-match ready animation, skipped forward to match the time already elapsed, and
 * returns the object to the pool when it ends. Create decides whether to show it at all. Init runs
 * callbackStart and seeks the animation, and Update runs callbackEnd once the animation has
 * finished.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SAMapReady : MonoBehaviour
{
    private Animator m_animator;

    public System.Action callbackStart
    {
        get;
        set;
    }

    public System.Action callbackEnd
    {
        get;
        set;
    }

    public Animator animator
    {
        get
        {
            if (null == m_animator)
                m_animator = GetComponent<Animator>();
            return m_animator;
        }
    }

    private void Update()
    {
        var state = animator.GetCurrentAnimatorStateInfo(0);

        // callbackEnd runs in the same frame the object goes back to the pool.
        if (state.normalizedTime >= 1)
        {
            if (null != callbackEnd)
                callbackEnd();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(this.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
        }
    }

    public void Init(float time)
    {
        if (null != callbackStart)
            callbackStart();

        gameObject.SetActive(true);

        var state = animator.GetCurrentAnimatorStateInfo(0);

        // Steps i in 0.02 second increments up to time; only the last Play call sets the final
        // position. For example, time 1.5 with a 3 second clip ends near normalized time 0.5.
        for (float i = 0; i <= time; i += 0.02f)
            animator.Play("Antenna_Ready", 0, i / state.length);
    }

    public static void Create(System.Action callbackStart, System.Action callbackEnd)
    {
        var readyTime = GSingletonMono<SAPlayManager>.Inst.progressTime;

        // If the start delay has already elapsed, no animation is shown and callbackEnd runs at
        // once.
        if (GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value > readyTime)
        {
            var readyPlay = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAMapReady>("Prefabs/Ready/antenna_ready", false, GSingletonMono<SAPlayManager>.Inst.tmCache);
            if (null != readyPlay)
            {
                readyPlay.callbackStart = callbackStart;
                readyPlay.callbackEnd = callbackEnd;
                readyPlay.Init(readyTime);
            }
        }
        else if (null != callbackEnd)
            callbackEnd();
    }
}
