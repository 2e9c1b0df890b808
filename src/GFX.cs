/*
 * Ties particle effects, sounds and camera events to animation states through two routes that
 * share the looping-object fields. In the animator route, Start puts its own handlers into
 * GAnimator's enter, update and exit callbacks and calls the previous ones afterwards. Entering a
 * state picks that state's data from the tables filled by AddEffect, AddSound and AddCamera, and
 * each update fires every item once its delay has passed. In the direct route, the Play methods
 * start coroutines that wait the delay in seconds. Looping particles and sounds are held so
 * ReleaseParticle and ReleaseSound can end them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 코드 작성순서
/// =========== Variables ===========
/// = Public =
/// = Private =
/// =========== Property ===========
/// =========== Event ===========
/// =========== Message ===========
/// =========== Function ===========
/// = Public =
/// = Protected =
/// = Private =
/// </summary>

public class GFX : MonoBehaviour
{
    /// <summary>
    /// =========== Variables ===========
    /// </summary>
    #region Variables
    //---------------------------------------------------------------------------------------------------
    public delegate void func(string strAniState);
	/// <summary>
	/// Receives the animation state name and the camera data's nID after a camera event has been
	/// played.
	/// </summary>
	public delegate void funcCamera(string strAniState, int nCameraID);	
	/// <summary>
	/// Hands a newly spawned item to the caller: OnPlayEffect passes the particle with a null
	/// sound, and OnPlaySound passes null with the sound.
	/// </summary>
	public delegate void funcParticle(GParticleManager.S_Data stParticle, GSound sound);
	public delegate void funcPlay(string strAniState, GJSONObject jsonData);

    /// <summary>
    /// Both callbacks start as the empty static handlers at the end of the class, so the places
    /// that invoke them do so without a null check.
    /// </summary>
    private func m_callback = OnFXCB;

    private funcPlay m_callbackPlay = OnPlayCB;

    private GAnimator m_animator;
	/// <summary>
	/// Callbacks that were on the animator before Start replaced them; each handler below calls its
	/// saved one after its own work, so earlier listeners still run.
	/// </summary>
	private GAnimator.funcState m_callbackEnter;	
	private GAnimator.funcState m_callbackUpdate;
	private GAnimator.funcState m_callbackExit;
	private funcCamera m_callbackCamera;

    /// <summary>
    /// Keyed by the animation state name as given to the Add methods; Dictionary.Add throws
    /// ArgumentException if the same state is added twice to one table.
    /// </summary>
    private Dictionary<string, S_Data> m_hashEffect = new Dictionary<string, S_Data>();
    private Dictionary<string, S_Data> m_hashSound = new Dictionary<string, S_Data>();
	private Dictionary<string, S_Data> m_hashCamera = new Dictionary<string, S_Data>();

    private GSound m_soundLoop = null;
    private GParticleManager.S_Data m_stParticle = null;
    private Transform m_tmParent = null;
	/// <summary>
	/// True means the item has not fired yet for the current state. The update handler clears it
	/// after firing, and ReleaseParticle, ReleaseSound, OnEnable and Release set it back.
	/// </summary>
	private bool m_IsPlayEffect = true;
	private bool m_IsPlaySound = true;
	private bool m_IsPlayCamera = true;

    /// <summary>
    /// Data picked on state entry. When a state has no entry, TryGetValue leaves the default
    /// struct, with a null strPrefab and zero delay, so the update handler clears the flag at once
    /// without spawning anything.
    /// </summary>
    private S_Data m_stEffect;
    private S_Data m_stSound;
	private S_Data m_stCamera;
    #endregion
    /// <summary>
    /// =========== Property ===========
    /// </summary>
#region Property
    public struct S_Data
    {
        /// <summary>
        /// Only camera data uses nID, as the first half of the play-count key.
        /// </summary>
        public int nID;
        public float fStartDelay;
        /// <summary>
        /// For camera data this holds the trigger name passed to GCameraEvent.Play.
        /// </summary>
        public string strPrefab;
        public Transform tmParent;
        public bool IsLoop;
        /// <summary>
        /// When true, the spawned object is created at tmParent and then moved under the particle
        /// or sound manager's transform.
        /// </summary>
        public bool IsWorldPos;
    }

    /// <summary>
    /// Must be assigned before Start runs to take the first branch there; a later assignment does
    /// not change which callbacks are hooked.
    /// </summary>
    public GAnimator animator
    {
        set
        {
            m_animator = value;
        }
    }

    public func callback
    {
        set
        {
            m_callback = value;
        }
    }

    public funcPlay callbackPlay
    {
        set
        {
            m_callbackPlay = value;
        }
    }

	public funcCamera callbackCamera
	{
		set
		{
			m_callbackCamera = value;
		}
	}

    public Transform parent
    {
        set
        {
            m_tmParent = value;
        }
    }
    #endregion

    /// <summary>
    /// =========== Message ===========
    /// </summary>
#region Message
    //---------------------------------------------------------------------------------------------------
    void Start()
    {
        // 애니메이터 인스펙터 연결
        if (null != m_animator)
        {
			// 기존 콜백함수 백업
			m_callbackEnter = m_animator.callbackEnter;
			m_callbackUpdate = m_animator.callbackUpdate;
			m_callbackExit = m_animator.callbackExit;

			// 콜백함수 변경
			m_animator.callbackEnter = OnAniStateEnter;
			m_animator.callbackUpdate = OnAniStateUpdate;
			m_animator.callbackExit = OnAniStateExit;
        }
        // 애니메이터 로딩시 처리
        else if (null == (m_animator = gameObject.GetComponent<GAnimator>()))
        {
            m_animator = gameObject.AddComponent<GAnimator>();
            m_animator.callbackEnter = OnAniStateEnter;
            m_animator.callbackUpdate = OnAniStateUpdate;
            m_animator.callbackExit = OnAniStateExit;
        }
        // 인스펙터 & 실시간 처리
        else
        {            
			// 기존 콜백함수 백업
			m_callbackEnter = m_animator.callbackEnter;
			m_callbackUpdate = m_animator.callbackUpdate;
			m_callbackExit = m_animator.callbackExit;

			// 콜백함수 변경
			m_animator.callbackEnter = OnAniStateEnter;
			m_animator.callbackUpdate = OnAniStateUpdate;
			m_animator.callbackExit = OnAniStateExit;
        }
    }

	//---------------------------------------------------------------------------------------------------
	void OnEnable()
	{
		// Re-arms all three items when the object is enabled again; OnDisable resets the effect
		// and sound flags through the release calls but not m_IsPlayCamera.
		m_IsPlayEffect = true;
		m_IsPlaySound = true;
		m_IsPlayCamera = true;
	}

    //---------------------------------------------------------------------------------------------------
    void OnDisable()
    {
        // Stopping coroutines first keeps delayed effects, sounds and camera events from starting
        // after the object is disabled. The release calls then end the looping items still held.
        StopAllCoroutines();
        ReleaseSound();
        ReleaseParticle();
    }
#endregion

    /// <summary>
    /// =========== Function ===========
    /// </summary>
#region Function
    //---------------------------------------------------------------------------------------------------
    public void Release()
    {
        // Only the tables and flags are reset; m_stEffect, m_stSound and m_stCamera keep the data
        // chosen at the last state entry until the next one.
        m_hashEffect.Clear();
        m_hashSound.Clear();
		m_hashCamera.Clear();

		m_IsPlayEffect = true;
		m_IsPlaySound = true;
		m_IsPlayCamera = true;
	}

    //---------------------------------------------------------------------------------------------------
    public void Play(string strAniState, GJSONObject jsonData, GFX fxSrc, Transform tmParent)
    {
        if (false == gameObject.activeSelf)
            return;

        // fxSrc lets this object play with another GFX's tables. The lookups use the name as
        // given, so it must match the key's case, and only afterwards is it lowercased for the
        // coroutines and callbacks. This overload plays no camera data.
        GFX src = (null != fxSrc) ? fxSrc : this;

        S_Data stEffect;
        src.m_hashEffect.TryGetValue(strAniState, out stEffect);
        S_Data stSound;
        src.m_hashSound.TryGetValue(strAniState, out stSound);
        strAniState = strAniState.ToLower();

        StartCoroutine(OnPlayEffect(strAniState, stEffect, jsonData, tmParent, null));
        StartCoroutine(OnPlaySound(strAniState, stSound, tmParent, null));
    }

    //---------------------------------------------------------------------------------------------------
    public void PlayEffect(string strAniState, S_Data stEffect, GJSONObject jsonData, Transform tmParent, funcParticle onAddParticle = null)
    {
        if (false == gameObject.activeSelf)
            return;

        strAniState = strAniState.ToLower();
        StartCoroutine(OnPlayEffect(strAniState, stEffect, jsonData, tmParent, onAddParticle));
    }    

    //---------------------------------------------------------------------------------------------------
    public void PlaySound(string strAniState, S_Data stSound, Transform tmParent, funcParticle onAddParticle = null)
    {
        if (false == gameObject.activeSelf)
            return;

        strAniState = strAniState.ToLower();
        StartCoroutine(OnPlaySound(strAniState, stSound, tmParent, onAddParticle));
    }

	//---------------------------------------------------------------------------------------------------
	public void PlayCamera(string strAniState, S_Data stCamera, Transform tmParent)
	{
		if (false == gameObject.activeSelf)
			return;

		strAniState = strAniState.ToLower();
		StartCoroutine(OnPlayCamera(strAniState, stCamera, tmParent));
	}

    //---------------------------------------------------------------------------------------------------
    public void Play(string strAniState, S_Data stEffect, S_Data stSound, GJSONObject jsonData, Transform tmParent, funcParticle onAddParticle = null)
    {
        // Effect and sound share onAddParticle, so the callback is reached once for each spawned
        // item, with the unused argument null.
        PlayEffect(strAniState, stEffect, jsonData, tmParent, onAddParticle);
        PlaySound(strAniState, stSound, tmParent, onAddParticle);
    }

    //---------------------------------------------------------------------------------------------------
    public void AddEffect(string strAniState, float fStartDelay, string strPrefab, bool IsLoop, Transform tmParent, bool IsWorldPos)
    {
        S_Data stEffect;
        stEffect.nID = 0;
        stEffect.fStartDelay = fStartDelay;
        stEffect.strPrefab = strPrefab;
        // A null parent falls back to m_tmParent as it is at this moment; setting parent later
        // does not change entries already added.
        stEffect.tmParent = (null == tmParent) ? m_tmParent : tmParent;
        stEffect.IsLoop = IsLoop;
        stEffect.IsWorldPos = IsWorldPos;
        m_hashEffect.Add(strAniState, stEffect);
    }

    //---------------------------------------------------------------------------------------------------
    public void AddSound(string strAniState, float fStartDelay, string strPrefab, bool IsLoop, Transform tmParent)
    {
        S_Data stSound;
        stSound.nID = 0;
        stSound.fStartDelay = fStartDelay;
        stSound.strPrefab = strPrefab;
        stSound.tmParent = (null == tmParent) ? m_tmParent : tmParent;
        stSound.IsLoop = IsLoop;
        // Sounds are always treated as world-positioned, so in the animator route they end up
        // under the sound manager's transform.
        stSound.IsWorldPos = true;
        m_hashSound.Add(strAniState, stSound);
    }

    //---------------------------------------------------------------------------------------------------
    public void AddCamera(string strAniState, int nID, float fStartDelay, string strTrigger)
    {
        S_Data stCamera;
        stCamera.nID = nID;
        stCamera.fStartDelay = fStartDelay;
        stCamera.strPrefab = strTrigger;
        // Camera data always takes m_tmParent and is never looping or world-positioned.
        stCamera.tmParent = m_tmParent;
        stCamera.IsLoop = false;
        stCamera.IsWorldPos = false;
        m_hashCamera.Add(strAniState, stCamera);
    }

    //---------------------------------------------------------------------------------------------------
    public void ReleaseParticle()
    {
        if (null != m_stParticle)
        {
            // The removal is skipped when the manager singleton is not valid, but the reference is
            // still dropped.
            if (GSingletonMono<GParticleManager>.IsValid())
                GSingletonMono<GParticleManager>.Inst.Remove(m_stParticle);
            m_stParticle = null;
        }
        // Resetting the flag lets the current state's effect fire again on the next update.
        m_IsPlayEffect = true;
    }

    //---------------------------------------------------------------------------------------------------
    public void ReleaseSound()
    {
        if(null != m_soundLoop)
        {
            m_soundLoop.Destroy();
            m_soundLoop = null;
        }
        m_IsPlaySound = true;
    }

    //---------------------------------------------------------------------------------------------------
    IEnumerator OnPlayEffect(string strAniState, S_Data stData, GJSONObject jsonData, Transform tmParent, funcParticle onAddParticle)
    {
        // This delay is waited out with WaitForSeconds, which follows Time.timeScale; the animator
        // route instead compares the delay with the state's elapsed time.
        yield return new WaitForSeconds(stData.fStartDelay);
        // The object may have been deactivated during the wait.
        if (false == gameObject.activeSelf)
            yield break;

        // 파티클 처리
        if (false == string.IsNullOrEmpty(stData.strPrefab))
        {
            // Looping particles spawned here without an add callback are kept in m_stParticle, so
            // ReleaseParticle removes them.
            GParticleManager.S_Data stParticle = GSingletonMono<GParticleManager>.Inst.Add(stData.strPrefab, tmParent);
            if (null != stParticle.go)
            {
                if (stData.IsWorldPos)
                {
                    stParticle.go.transform.parent = GSingletonMono<GParticleManager>.Inst.transform;
                }
                if (null != onAddParticle)
                {
                    onAddParticle(stParticle, null);
                }
                else if (stData.IsLoop)
                {
                    m_stParticle = stParticle;
                }
            }
        }

        // Called after the delay with the lowercased state name, whether or not a particle was
        // spawned.
        m_callbackPlay(strAniState, jsonData);
    }

    //---------------------------------------------------------------------------------------------------
    IEnumerator OnPlaySound(string strAniState, S_Data stData, Transform tmParent, funcParticle onAddParticle)
    {
        yield return new WaitForSeconds(stData.fStartDelay);
        if (false == gameObject.activeSelf)
            yield break;

        // 사운드 처리
        if (false == string.IsNullOrEmpty(stData.strPrefab))
        {
            GSound sound = GSingletonMono<GSoundManager>.Inst.Add(stData.strPrefab, stData.IsLoop, tmParent, false, 0, false, 1f, 100f, 1f);
            if (null != sound)
            {
                if (stData.IsWorldPos)
                {
                    sound.transform.parent = GSingletonMono<GSoundManager>.Inst.transform;
                }
                if (null != onAddParticle)
                {
                    onAddParticle(null, sound);
                }
                else if (stData.IsLoop)
                {
                    // As with particles, a looping sound is kept for ReleaseSound only when no
                    // callback took it.
                    m_soundLoop = sound;
                }
            }

        }
    }

	//---------------------------------------------------------------------------------------------------
	IEnumerator OnPlayCamera(string strAniState, S_Data stData, Transform tmParent)
	{
		yield return new WaitForSeconds(stData.fStartDelay);
		if (false == gameObject.activeSelf)
			yield break;

		// 카메라연출 처리
		if (false == string.IsNullOrEmpty(stData.strPrefab)
            && GCameraEvent.Inst.AddPlayCount(string.Format("{0}_{1}",stData.nID, strAniState)))
		{
			// The play-count key joins nID and the state name: nID 3 and state "attack" give
			// "3_attack". The camera plays only when AddPlayCount returns true. The update handler
			// builds the same key, so both routes share one count per id and state. This route
			// renders Player_Monster with a colour clear, while the update handler uses All with
			// the skybox.
			GCameraEvent.Inst.SetRenderFlags(GCameraEvent.E_CULLING_MASK.Player_Monster, CameraClearFlags.Color);
			GCameraEvent.Inst.Play(stData.strPrefab, tmParent);
				
		    if(null != m_callbackCamera)
		    {
		        m_callbackCamera(strAniState, stData.nID);
		    }

		}
	}

    //---------------------------------------------------------------------------------------------------
    public void OnAniStateEnter(string strAniState, float fNormalizedTime, float fLength)
    {
        // Ending the previous state's looping particle and sound also sets m_IsPlayEffect and
        // m_IsPlaySound back to true, arming them for the new state; m_IsPlayCamera is not reset
        // here.
        ReleaseParticle();
        ReleaseSound();

        m_hashEffect.TryGetValue(strAniState, out m_stEffect);
        m_hashSound.TryGetValue(strAniState, out m_stSound);
		m_hashCamera.TryGetValue(strAniState, out m_stCamera);

        if (null != m_callbackEnter)
            m_callbackEnter(strAniState, fNormalizedTime, fLength);
    }

    //---------------------------------------------------------------------------------------------------
    public void OnAniStateUpdate(string strAniState, float fNormalizedTime, float fLength)
    {
        // Elapsed seconds in the state. With fNormalizedTime 0.5 and fLength 2, fTime is 1, so an
        // effect with a 0.8 delay fires on this update and one with 1.5 waits. Each flag is
        // cleared after firing, so a looping state whose normalized time passes 1 does not fire
        // again until the flag is reset.
        float fTime = fNormalizedTime * fLength;

        // 이펙트 처리
        if (true ==  m_IsPlayEffect && m_stEffect.fStartDelay <= fTime)
        {
            if (false == string.IsNullOrEmpty(m_stEffect.strPrefab))
            {
                GParticleManager.S_Data particleInfo = GSingletonMono<GParticleManager>.Inst.Add(m_stEffect.strPrefab, m_stEffect.tmParent);
                if (m_stEffect.IsWorldPos)
                {
                    particleInfo.go.transform.parent = GSingletonMono<GParticleManager>.Inst.transform;
                }

                if (m_stEffect.IsLoop)
                    m_stParticle = particleInfo;
            }
            // m_callback runs once when the delay is reached, even for states with no effect
            // prefab.
            m_callback(strAniState);
            m_IsPlayEffect = false;
        }

        // 사운드 처리
        if (m_IsPlaySound)
        {
            // Until this state's sound has fired, any looping sound still held is destroyed on
            // each update. Once the sound fires the flag is false and this block is skipped.
            ReleaseSound();

            if (m_stSound.fStartDelay <= fTime)
            {
                if (false == string.IsNullOrEmpty(m_stSound.strPrefab))
                {
                    GSound sound = GSingletonMono<GSoundManager>.Inst.Add(m_stSound.strPrefab, m_stSound.IsLoop, m_stSound.tmParent);
                    if (m_stSound.IsWorldPos && null != sound)
                    {
                        sound.transform.parent = GSingletonMono<GSoundManager>.Inst.transform;
                    }

                    if (m_stSound.IsLoop)
                        m_soundLoop = sound;
                }
                m_IsPlaySound = false;
            }
        }

		// 카메라 이벤트 오브젝트가 비활성화되면 다시 재생 가능하도록
		if(false == m_IsPlayCamera && false == GCameraEvent.Inst.gameObject.activeSelf)
		{
			m_IsPlayCamera = true;
		}
			
        // 카메라 처리
        if(true == m_IsPlayCamera && false == string.IsNullOrEmpty(m_stCamera.strPrefab))
		{
			if(m_stCamera.fStartDelay <= fTime)
			{
				if(GCameraEvent.Inst.AddPlayCount(string.Format("{0}_{1}",m_stCamera.nID, strAniState)))
				{
					GCameraEvent.Inst.SetRenderFlags(GCameraEvent.E_CULLING_MASK.All, CameraClearFlags.Skybox);
					GCameraEvent.Inst.Play(m_stCamera.strPrefab, m_stCamera.tmParent);
					
					if(null != m_callbackCamera)
					{
						m_callbackCamera(strAniState, m_stCamera.nID);
					}
				}
				// The flag is cleared even when AddPlayCount refuses, so the camera is not retried
				// until the camera event object goes inactive.
				m_IsPlayCamera = false;
			}
        }
            
        if (null != m_callbackUpdate)
            m_callbackUpdate(strAniState, fNormalizedTime, fLength);
    }

    //---------------------------------------------------------------------------------------------------
    public void OnAniStateExit(string strAniState, float fNormalizedTime, float fLength)
    {
        // If the effect or sound has not fired yet, an update with normalized time 1 and length 1
        // gives fTime 1. Items with a delay of at most 1 still fire on exit: 0.5 fires, 1.5 does
        // not. This also calls the saved update callback with those values, and looping objects
        // stay until the next state entry or disable. Otherwise the looping particle and sound are
        // ended now.
        if(m_IsPlayEffect || m_IsPlaySound)
		{
			OnAniStateUpdate(strAniState, 1, 1);
		}
		else
		{
		    ReleaseParticle();
            ReleaseSound();
		}

        if (null != m_callbackExit)
            m_callbackExit(strAniState, fNormalizedTime, fLength);
    }

    //---------------------------------------------------------------------------------------------------
    public static void OnFXCB(string strAniState)
    {        
    }

    //---------------------------------------------------------------------------------------------------
    public static void OnPlayCB(string strAniState, GJSONObject jsonData)
    {
    }
#endregion
}
