/*
 * Weapon pickup that always uses the scripted drop from SAObjectItem, since isAniDrop is forced
 * false. Each frame it finds the forest collider beneath it and fades out when the watched player
 * target is not in that same forest. Once landed, the master client gives it to the nearest living
 * player within that player's size. It sends SendGetWeaponItem with the csv id and posIndex, then
 * disables itself. Destroy clears the forest reference and restores full opacity for reuse.
 */
using UnityEngine;

public class SAObjectWeaponItem : SAObjectItem
{
    private static GList<SAObjectPlayer>.CompareFunc sg = new GList<SAObjectPlayer>.CompareFunc(SAPlayManager.CompareDistance);
    private GList<SAObjectPlayer> m_listPlayer = new GList<SAObjectPlayer>();
    /// <summary>
    /// Stays -1 until assigned, and is sent along with the pickup request.
    /// </summary>
    private int m_nPosIndex = -1;


    public override bool isAniDrop { get { return false; } }
    public int posIndex
    {
        get { return this.m_nPosIndex; }
        set { this.m_nPosIndex = value; }
    }


    public override void Update()
    {
        base.Update();

        // The ray starts one unit above the item, points straight down with no length limit, and
        // hits the forest layer only.
        if (true == Physics.Raycast(this.tmCache.position + Vector3.up, Vector3.down, out RaycastHit hit, Mathf.Infinity, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.FOREST]))
            this.colliderForest = hit.collider;
        else
            this.colliderForest = null;

        if (null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
        {
            // The item stays visible outside any forest or inside the target's own forest. Without
            // a target, alphaTarget is left as it was.
            if (null == this.colliderForest || (null != this.colliderForest && GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.colliderForest == this.colliderForest))
                this.alphaTarget = 1.0f;
            else
                this.alphaTarget = 0.0f;
        }

        // Players can only claim the item after the scripted hop has landed.
        if (false == this.isDrop)
        {
            #region 서버 플레이어 검출
            if (true == GSingletonPun<GPhotonManager>.Inst.isMasterClient)
            {
                Vector3 pos = this.tmCache.position;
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
                    this.m_listPlayer.Sort(SAObjectWeaponItem.sg);
                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetWeaponItem(this.m_listPlayer[0].index, this.index, this.csv.id.value, this.m_nPosIndex);
                    this.m_listPlayer.Clear();
                    // Disabling stops Update, so the pickup is requested once.
                    base.enabled = false;
                }
            }
            #endregion
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        this.colliderForest = null;
        this.alpha = 1.0f;
        this.alphaTarget = 1.0f;
    }
}
