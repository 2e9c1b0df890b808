/*
 * Enemy unit whose stats come from a SACSVMonster row and whose movement is handed to objectAI.
 * The SetTargetPos overloads and isTargetPos pass straight through, and respawnRoomIndex writes
 * into the AI. Incoming damage is scaled by the buff damage rate, reduced by any shield buff, then
 * subtracted from hp. At zero hp alphaRateTarget drops to 0, and Update removes the monster from
 * the play manager once both that target and alpha reach zero. It always plays on the red team.
 */
using UnityEngine;

public class SAObjectMonster : SAObject
{
    public SACSVMonster.S_Data csv { get; set; }
    public override E_OBJECT type { get { return E_OBJECT.Monster; } }
    public override int id { get { return this.csv.id.value; } }
    public override PunTeams.Team team { get { return PunTeams.Team.red; } }
    public override int maxHP { get { return this.csv.hp.value; } }


    /// <summary>
    /// With weapon speed fixed at 0, movementSpeed is the csv speed times movementSpeedRate. For
    /// example, csv speed 4 at rate 0.5 gives 2.
    /// </summary>
    public override float weaponMovementSpeed { get { return 0.0f; } }
    public override float movementSpeed
    {
        get
        {
            float speed = this.csv.movementSpeed.value * (1.0f + this.weaponMovementSpeed);
            return speed * this.movementSpeedRate;
        }
    }
    public override float alpha
    {
        get { return base.alpha; }
        set
        {
            base.alpha = value;
            if (null != this.m_uiHP)
                this.m_uiHP.uiWidgetAlpha.alpha = 0.5f > value ? value / 0.5f : 1.0f;
        }
    }
    public int respawnRoomIndex
    {
        set { this.objectAI.respawnRoomIndex = value; }
    }

    public override bool isTargetPos
    {
        get
        {
            return this.objectAI.isTargetPos;
        }
    }


    public override void Awake()
    {
        base.Awake();

        GLayer.SetLayer(this.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.PLAYER]);
        // The monster shares the PLAYER layer and enables its AI component here.
        this.objectAI.enabled = true;

        this.m_vUIHPPos = SAConfig.UI_MONSTER_NAME_POS;
    }

    public override void Update()
    {
        base.Update();

        // Removal waits until the death fade has both been requested and finished.
        if (true == Mathf.Approximately(this.alphaRateTarget, 0) && true == Mathf.Approximately(this.alpha, 0))
            GSingletonMono<SAPlayManager>.Inst.monster.Remove(this);
    }

    public override void Destroy()
    {
        base.Destroy();
        this.uiHP = null;
    }

    public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult)
    {
        // Buffs from the hit are applied before the invincibility check, so even a blocked hit
        // adds them.
        if (0 != buffID)
            this.buff.Add(buffID);
        if (0 != costumeBuffID)
            this.buff.Add(costumeBuffID);

        if (true == this.buff.Has(SACSVBuff.E_TYPE.Invincibility))
        {
            SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
            return false;
        }

        // The damage rate raises or lowers damage and rounds up. For example, 10 damage at rate
        // 0.25 gives ceil(12.5) = 13.
        int realDamage = Mathf.CeilToInt(damage * (1.0f + this.buff.status.damageRate.value));

        SABuff shield = this.buff.Find(SACSVBuff.E_TYPE.Shield);
        int resultDamage = realDamage;
        // Whenever a shield exists, resultDamage becomes the value that UpdateValue outputs. The
        // shield text appears only when UpdateValue returns true.
        if (null != shield && true == shield.UpdateValue(out resultDamage, realDamage))
            SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));

        if (true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, resultDamage, seq, sendRPC, timestamp, Invincibility, shieldResult))
        {
            // A monster already at 0 hp rejects the hit.
            if (0 == this.hp)
                return false;

            this.hp -= resultDamage;
            if (0 >= this.hp)
            {
                this.hp = 0;
                this.alphaRateTarget = 0.0f;

                // Logged whenever the sender index matches the local player, without checking the
                // sender type.
                if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
                    SAActon.Log(SAActon.E_TYPE.MonterKill, this.index);
            }
            return true;
        }

        return false;
    }

    public override bool SetTargetPos(int timestamp, Vector3 pos, float duration, float maxHeight, int priority)
    { return this.objectAI.SetTargetPos(pos, duration, maxHeight, priority); }

    public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    { this.objectAI.SetTargetPos(pos, target, rot, duration, maxHeight, priority, charCollision, hitEffect); }

    public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    { this.objectAI.SetTargetPos(pos, dir, distance, duration, maxHeight, priority, charCollision, hitEffect); }
}
