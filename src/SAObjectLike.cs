/*
 * Collectible like pickup that slides from beginPos to endPos over DURATION seconds. After that,
 * the master client gives it to the nearest living player whose size reaches it. The claim sends
 * SendGetLike through the local player with this pickup's point, then disables the component.
 * Setting destroyTimestamp also schedules a notify time 3000 timestamp units earlier. From then on
 * a coroutine blinks visibility until expiry, and at expiry the play manager's like collection
 * removes it by index. Update does nothing while the client is outside a room.
 */
using System.Collections;
using UnityEngine;

public class SAObjectLike : SAObject
{
    private const float DURATION = 0.5f;
    private GCryptValue<int> m_cvPoint;
    private GCryptValue<int> m_cvDestroyTimestamp;
    private GCryptValue<int> m_cvNotifyTimestamp;
    /// <summary>
    /// Reusable candidate list, cleared right after a claim is sent.
    /// </summary>
    private GList<SAObjectPlayer> m_listPlayer = new GList<SAObjectPlayer>();
    private Coroutine m_coroutineNotify;
    private float m_fTime;


    public Vector3 beginPos { get; set; }
    public Vector3 endPos { get; set; }
    public int point
    {
        get { return this.m_cvPoint.value; }
        set { this.m_cvPoint.value = value; }
    }
    public int notifyTimestamp
    {
        get { return this.m_cvNotifyTimestamp.value; }
        set { this.m_cvNotifyTimestamp.value = value; }
    }
    public int destroyTimestamp
    {
        get { return this.m_cvDestroyTimestamp.value; }
        set
        {
            if (this.m_cvDestroyTimestamp.value != value)
            {
                this.m_cvDestroyTimestamp.value = value;
                // Only on change. For example, a destroy time of 20000 sets the notify time to
                // 17000.
                this.notifyTimestamp = value - Mathf.CeilToInt(3.0f * 1000);
            }
        }
    }
    /// <summary>
    /// True while an Animator is in any state except Ready or the second half of Spawn, and false
    /// without an Animator.
    /// </summary>
    public bool isDrop
    {
        get
        {
            if (null != this.animator)
            {
                AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
                if (true == stateInfo.IsTag("Ready"))
                    return false;
                else if (true == stateInfo.IsTag("Spawn") && 0.5f <= stateInfo.normalizedTime)
                    return false;

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Comparer for sorting candidates. Each candidate's searchDistance is written just before the
    /// sort.
    /// </summary>
    static GList<SAObjectPlayer>.CompareFunc sf = new GList<SAObjectPlayer>.CompareFunc(SAPlayManager.CompareDistance);


    public override void OnEnable()
    {
        base.OnEnable();
        this.m_fTime = 0.0f;
        this.visible = true;
    }

    public override void Update()
    {
        base.Update();

        // Leaving the room also freezes the slide, the blink start and the expiry check.
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        if (SAObjectLike.DURATION > this.m_fTime)
        {
            this.m_fTime += GDateTime.smoothDeltaTime;
            this.tmCache.position = Vector3.Lerp(this.beginPos, this.endPos, Mathf.Clamp01(this.m_fTime / SAObjectLike.DURATION));
        }
        else
        {
#region 서버 플레이어 검출
            if (true == GSingletonPun<GPhotonManager>.Inst.isMasterClient)
            {
                Vector3 pos = this.tmCache.position;
                // Null, inactive and dead players are skipped. The pickup radius is each player's
                // own size, not the pickup's.
                foreach (var pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
                {
                    if (null == pair.Value)
                        continue;

                    if (false == pair.Value.gameObject.activeSelf || 0 >= pair.Value.hp)
                        continue;

                    Vector3 targetPos = pair.Value.tmCache.position;
                    pair.Value.searchDistance = (pos - targetPos).magnitude;
                    if (pair.Value.size >= pair.Value.searchDistance)
                        this.m_listPlayer.Add(pair.Value);
                }
                if (0 < this.m_listPlayer.Count)
                {
                    // The first player after sorting gets the pickup. Disabling the component
                    // stops Update, so no second claim is sent.
                    this.m_listPlayer.Sort(SAObjectLike.sf);
                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetLike(this.m_listPlayer[0].index, this.index, this.point);
                    this.m_listPlayer.Clear();
                    base.enabled = false;
                }
            }
#endregion
        }

        // The blink coroutine is started at most once per enable, as soon as the notify time has
        // passed.
        if (null == this.m_coroutineNotify)
        {
            if (this.notifyTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
                this.m_coroutineNotify = this.StartCoroutine(this.OnDestroyNotify());
        }

        if (this.destroyTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            // Checked every frame, so removal is requested as long as the pickup is expired and
            // still updating.
            GSingletonMono<SAPlayManager>.Inst.like.Remove(this.index);
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        // Stopping the blink here lets a reused pickup start a fresh one.
        if (null != this.m_coroutineNotify)
        {
            this.StopCoroutine(this.m_coroutineNotify);
            this.m_coroutineNotify = null;
        }
    }

    private IEnumerator OnDestroyNotify()
    {
        // Toggles visibility every 0.08 s until the destroy time arrives or the client leaves the
        // room.
        while (this.destroyTimestamp > GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
                break;

            this.visible = !this.visible;
            if (false == Mathf.Approximately(0.08f, 0.0f))
                yield return new WaitForSeconds(0.08f);
        }
    }
}
