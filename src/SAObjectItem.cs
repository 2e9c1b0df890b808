/*
 * Moves a dropped item from beginPos to endPos once it is enabled. The item either follows a Spawn
 * animation or does a scripted vertical hop, and isDrop reports whether it is still landing.
 * OnEnable pulls endPos back in front of character collision, picks the drop mode and resolves the
 * blackout room. Update then lerps the item across over m_fTotalTime, and in scripted mode it
 * replaces the height with GMath.GetJumpPos until the item falls back to endPos.y. ResetDrop cuts
 * a scripted drop short. beginPos and endPos must be set before the object is enabled, because
 * OnEnable reads them.
 */
using UnityEngine;


public class SAObjectItem : SAObject
{
    public SACSVInGameItem.S_Data csv { get; set; }
    public Vector3 beginPos { get; set; }
    public Vector3 endPos { get; set; }
    public int roomIndex { get; set; }


    public override float size { get { return this.csv.size.value; } }
    /// <summary>
    /// In animated mode this returns false from the halfway point of the Spawn clip (normalizedTime
    /// 0.5 or more) and in a Ready state. In every other case it falls through to m_IsDrop, which
    /// OnEnable leaves false in animated mode.
    /// </summary>
    public bool isDrop
    {
        get
        {
            if (true == this.isAniDrop)
            {
                AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
                if (true == stateInfo.IsTag("Ready"))
                    return false;
                else if (true == stateInfo.IsTag("Spawn") && 0.5f <= stateInfo.normalizedTime)
                    return false;
            }
            return this.m_IsDrop;
        }
    }
    /// <summary>
    /// True only while layer 0's current state carries the Spawn tag, and false when there is no
    /// Animator. Overriding this to false forces the scripted hop in OnEnable.
    /// </summary>
    public virtual bool isAniDrop
    {
        get
        {
            if (null != this.animator)
            {
                AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsTag("Spawn"))
                    return true;
                else
                    return false;
            }
            return false;
        }
    }


    /// <summary>
    /// Vertical power handed by ref to GMath.GetJumpPos each frame, starting at 1.5 for a scripted
    /// drop.
    /// </summary>
    private float m_fDropPower = 0.0f;
    private float m_fTime = 0.0f;
    /// <summary>
    /// Height of the scripted hop, kept between frames because the horizontal lerp in Update
    /// rewrites the position first.
    /// </summary>
    private float m_fHeight = 0.0f;
    private float m_fTotalTime = 0.0f;
    private bool m_IsDrop = false;


    public override void OnEnable()
    {
        base.OnEnable();

        Vector3 gap = this.endPos - this.beginPos;
        Vector3 dir = gap.normalized;
        float distance = gap.magnitude;
        // The ray starts half a unit above beginPos. If it hits character collision within the
        // travel distance, endPos is pulled back to one unit short of the hit. For example, a hit
        // at 4 units puts endPos at beginPos + dir * 3.
        if (true == Physics.Raycast(this.beginPos + Vector3.up * 0.5f, dir, out RaycastHit findMaxHeight, distance, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.COLLOSION_CHARACTER]))
        {
            float maxDistance = findMaxHeight.distance - 1.0f;
            this.endPos = this.beginPos + dir * maxDistance;
        }

        // In animated mode the travel time is the current clip length. In scripted mode it comes
        // from GetJumpPosTime aimed at endPos.y, with the same 9.87 and 1.5 constants that Update
        // uses.
        if (true == this.isAniDrop)
        {
            this.m_fTotalTime = this.animator.GetCurrentAnimatorStateInfo(0).length;
            this.m_IsDrop = false;
        }
        else
        {
            this.m_fTotalTime = GMath.GetJumpPosTime(Vector3.up, this.endPos.y, 9.87f, 1.5f);
            this.m_fDropPower = 1.5f;
            this.m_IsDrop = true;
        }

        this.m_fTime = 0.0f;
        // The hop height starts at 0, so the scripted drop rises from y = 0 rather than from
        // beginPos.y.
        this.m_fHeight = 0.0f;

        // This runs after endPos has been clipped, so Blackout maps store the room of the final
        // landing point. Every other map type stores -1.
        var csv = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (SACSVMap.E_TYPE.Blackout == csv.type.value)
            this.roomIndex = (GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomIndex(this.endPos);
        else
            this.roomIndex = -1;
    }

    public override void Update()
    {
        base.Update();

        // Horizontal travel runs while time remains, using the clamped fraction m_fTime /
        // m_fTotalTime. For example, 0.3 s into a 1.2 s drop places the item a quarter of the way
        // along.
        if (this.m_fTotalTime > this.m_fTime)
        {
            this.m_fTime += GDateTime.smoothDeltaTime;
            this.tmCache.position = Vector3.Lerp(this.beginPos, this.endPos, Mathf.Clamp01(this.m_fTime / this.m_fTotalTime));
        }

        if (true == this.m_IsDrop)
        {
            Vector3 position = this.tmCache.position;
            // Unlike the lerp timer, the hop step is also scaled by GPhotonManager.TIME_SCALE.
            float speed = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;

            position.y = this.m_fHeight;
            position = GMath.GetJumpPos(position, Vector3.up, speed, 9.87f, ref this.m_fDropPower, 1.5f);
            // Once the hop reaches or drops below the landing height, the item snaps exactly to
            // endPos and the drop ends.
            if (this.endPos.y >= position.y)
            {
                position = this.endPos;
                this.m_IsDrop = false;
            }
            this.m_fHeight = position.y;
            this.tmCache.position = position;
        }
    }

    /// <summary>
    /// Acts only during a scripted drop. It snaps the item to endPos and sets it fully transparent.
    /// </summary>
    public void ResetDrop()
    {
        if (false == this.m_IsDrop)
            return;

        this.tmCache.position = this.endPos;
        this.m_IsDrop = false;
        this.alpha = 0.0f;
    }
}
