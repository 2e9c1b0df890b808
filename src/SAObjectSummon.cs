/*
 * Defines the shared behaviour of summoned objects. Each summon keeps its table row plus the
 * sender, target kind, damage, heal and ids in GCryptValue wrappers. The csv setter must run
 * before the summon is used, because hp, collision layer, maxHP, size and lifetime all read from
 * that row. Every frame LateUpdate compares the Photon timestamp with createTimestamp plus
 * duration. When the summon expires, or when SetDeath succeeds, it is removed from the play
 * manager's summon list. Subclasses use _SearchObject, _SetTargetDamage and _UpdateObjectMovement
 * to hit the objects around the summon and to pull or push them.
 */
using UnityEngine;
using SkillAttack;

public class SAObjectSummon : SAObject {
	/// <summary>
	/// Table row for this summon; it is only assigned through the csv setter so that hp and layer
	/// stay in step with it.
	/// </summary>
	SACSVSummon.S_Data		m_stCSV;

	/// <summary>
	/// Photon timestamp in milliseconds at which the summon was created; all delay and lifetime
	/// checks are measured from it.
	/// </summary>
	GCryptValue<int>		m_cvCreateTimestamp = new GCryptValue<int>();
	GCryptValue<E_OBJECT>	m_cvSendType = new GCryptValue<E_OBJECT>();
	GCryptValue<int>		m_cvSenderIndex = new GCryptValue<int>();
	GCryptValue<SACSVSkill.E_TARGET>
							m_cvTarget = new GCryptValue<SACSVSkill.E_TARGET>();
	GCryptValue<int>		m_cvDamage = new GCryptValue<int>();
	GCryptValue<int>		m_cvHeal = new GCryptValue<int>();
	GCryptValue<int>		m_cvCharID = new GCryptValue<int>();
	GCryptValue<int>		m_cvSkillID = new GCryptValue<int>();
	GCryptValue<int>		m_cvCostumeBuffID = new GCryptValue<int>();

	GCryptValue<int>		m_cvRoomIndex = new GCryptValue<int>();

	public SAObjectSummon() {

	}

	public PunTeams.Team			senderTeam { get; set; }
	public override E_OBJECT		type { get { return E_OBJECT.Summon; } }
	/// <summary>
	/// Assigning the row resets hp to the table's full hp and picks one of two collision layers
	/// depending on charCollision.
	/// </summary>
	public SACSVSummon.S_Data		csv {
		set {
			m_stCSV = value;
			hp = m_stCSV.hp.value;
			if (m_stCSV.charCollision.value) {
				GLayer.SetLayer(gameObject, layerMask[12]);
			} else {
				GLayer.SetLayer(gameObject, layerMask[8]);
			}
		}
		get { return m_stCSV; }
	}
	public int						createTimestamp {
										set { m_cvCreateTimestamp.value = value; }
										get { return m_cvCreateTimestamp.value; }
									}
	public E_OBJECT					sendType {
										set { m_cvSendType.value = value; }
										get { return m_cvSendType.value; }
									}
	public int						senderIndex {
										set { m_cvSenderIndex.value = value; }
										get { return m_cvSenderIndex.value; }
									}
	public SACSVSkill.E_TARGET		target {
										set { m_cvTarget.value = value; }
										get { return m_cvTarget.value; }
									}
	public int						damage {
										set { m_cvDamage.value = value; }
										get { return m_cvDamage.value; }
									}
	public int						heal {
										set { m_cvHeal.value = value; }
										get { return m_cvHeal.value; }
									}
	public int						charID {
										set { m_cvCharID.value = value; }
										get { return m_cvCharID.value; }
									}
	public int						skillID {
										set { m_cvSkillID.value = value; }
										get { return m_cvSkillID.value; }
									}
	public int						costumeBuffID  {
										set { m_cvCostumeBuffID.value = value; }
										get { return m_cvCostumeBuffID.value; }
									}
	/// <summary>
	/// Max hp comes straight from the table row, so a row with hp 0 makes maxHP 0 and OnEnable then
	/// skips the team and HP-bar setup.
	/// </summary>
	public override int				maxHP { get { return csv.hp.value; } }
	public override float			size { get { return csv.size.value; } }
	/// <summary>
	/// Duration is in seconds and is rounded up to whole milliseconds, e.g. created at 10000 with
	/// duration 2.5 gives 10000 + 2500 = 12500.
	/// </summary>
	public int						endTimestamp { get { return createTimestamp + Mathf.CeilToInt(csv.duration.value * 1000f); } }
	/// <summary>
	/// Milliseconds remaining; zero or negative means the summon has expired.
	/// </summary>
	public int						leftTimestamp { get { return endTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp; } }
	public override void			Awake() {
										base.Awake();
										m_vUIHPPos = SAConfig.UI_SUMMON_NAME_POS;
									}
	public virtual void				LateUpdate() {
										if (GSingletonPun<GPhotonManager>.Inst.inRoom == false)
											return;

										// Outside a room the expiry check is skipped entirely, so
										// the summon lives on until the timestamp can be read
										// again.
										if (leftTimestamp <= 0) {
											SAObjectEffect.Create(csv.destructionEffect.value, tmCache);
											GSingletonMono<SAPlayManager>.Inst.summon.Remove(this);
											return;
										}
									}
	public override void			OnEnable() {
										base.OnEnable();

										// Summons that collide with characters belong to no team;
										// the others take the sender's team, and the HP bar is
										// coloured to match.
										if (maxHP > 0) {
											if (csv.charCollision.value) {
												team = PunTeams.Team.none;
											} else {
												team = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderIndex);
											}
											uiHP.team = team;
										}
									}
	public override void			Destroy() {
										base.Destroy();
										uiHP = null;
									}
	/// <summary>
	/// Removal from the summon list happens only when the base class reports that the death state
	/// was actually applied.
	/// </summary>
	public override bool			SetDeath(bool isDeath, bool update) {
										if (base.SetDeath(isDeath, update)) {
											GSingletonMono<SAPlayManager>.Inst.summon.Remove(this);
											return true;
										}

										return false;
									}
	/// <summary>
	/// With sendRPC set, the heal is only forwarded over the network, first through the sender's
	/// synced player object, then through the local player. Without it, the heal is applied
	/// locally.
	/// </summary>
	public override void			SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp) {
										if (sendRPC) {
											GPhotonObject stObject = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(senderIndex);
											if (null != stObject && (stObject as SAObjectSync).SendHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, heal, seq) == true) {
											} else {
												// Fallback: a player-sent heal is forwarded only by
												// that player's own client, and any other sender's
												// heal only by the master client.
												if (sendType == E_OBJECT.Player) {
													if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer &&
															GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex) {
														GSingletonMono<SAPlayManager>.Inst.myPlayer.SendHealObject(sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, heal, seq);
													}
												} else if (GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
													GSingletonMono<SAPlayManager>.Inst.myPlayer.SendHealObject(sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, heal, seq);
												}
											}
										} else {
											// Recovery rate scales the heal, e.g. 100 with
											// hpRecoveryRate 0.2 becomes 120; the result is
											// rounded up.
											heal = Mathf.CeilToInt(heal * (1 + buff.status.hpRecoveryRate.value));
											base.SetHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, heal, seq, sendRPC, timestamp);

											if (buffID != 0)
												buff.Add(buffID, 0);
											if (costumeBuffID != 0)
												buff.Add(costumeBuffID, 0);
										}
									}
	/// <summary>
	/// Applies incoming buffs first, then invincibility, damage rate and shield, in that order. hp
	/// is reduced here only after base.SetDamage accepts the hit. Returns true only when damage was
	/// applied to a summon that still had hp.
	/// </summary>
	public override bool			SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult) {
										if (buffID != 0)
											buff.Add(buffID, 0);
										if (costumeBuffID != 0)
											buff.Add(costumeBuffID, 0);

										// Because the buffs were just added above, a buff carried
										// by this same hit can already make the summon invincible.
										if (buff.Has(SACSVBuff.E_TYPE.Invincibility) == true) {
											SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
											return false;
										}

										// Damage rate can raise or lower the hit, e.g. 100 with
										// damageRate -0.25 gives 75; the result is rounded up.
										damage = Mathf.CeilToInt(damage * (1 + buff.status.damageRate.value));
										SABuff	cBuff = buff.Find(SACSVBuff.E_TYPE.Shield);
										int		iDamage = damage;
										// iDamage starts as the full damage for the no-shield
										// case. When a shield exists, UpdateValue always supplies
										// the damage left over, and a true result only triggers
										// the shield text.
										if (null != cBuff && cBuff.UpdateValue(out iDamage, damage)) {
											SAUIPlayDamage.Create(tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));
										}

										if (base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, iDamage, seq, sendRPC, timestamp, Invincibility, shieldResult) == true) {
											// A summon already at 0 hp reports no damage, even
											// though the base call accepted it.
											if (hp == 0)
												return false;

											hp -= iDamage;
											if (hp <= 0)
												hp = 0;
											return true;
										}
										return false;
									}
	protected void					_UpdateObjectMovement(Vector3 pos) {
										// Movement is requested only if the row defines a pull
										// speed or a push distance. The blackout flag is passed
										// through from the current map type.
										if (0f < csv.pullSpeedRate.value || 0f < csv.pushMoveDistance.value) {
											bool	blackout = GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout ? true : false;
											GSingletonMono<SAPlayManager>.Inst.UpdateObjectMovement(pos, index, type, senderTeam, target, size, csv.pullSpeedRate.value, csv.pullHitEffect.value, csv.pushMoveDistance.value, csv.pushMoveTime.value, csv.pushMaxHeight.value, csv.pushHitEffect.value, blackout);
										}
									}
	/// <summary>
	/// Searches a full 360-degree circle around the summon for valid targets of the sender's team
	/// and target kind. Returns null when range is about zero, so callers must check for null.
	/// </summary>
	protected GList<SAObject>		_SearchObject(float range) {
										GList<SAObject>		list = null;

										if (Mathf.Approximately(range, 0f) == false) {
											bool	blackout = GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout ? true : false;
											// range is treated as a diameter: a size of 6 searches
											// a radius of 3.
											list = GSingletonMono<SAPlayManager>.Inst.Search(tmCache.position, tmCache.forward, tmCache.rotation, 360f, range * 0.5f, 0, index, type, senderTeam, target, true, blackout);
										}
										return list;
									}
	/// <summary>
	/// Sends the summon's own damage and heal values, not the caller's, over the network; either is
	/// skipped when it is not positive. Returns false only for a null target.
	/// </summary>
	protected bool					_SetTargetDamage(SAObject objTarget) {
										if (null != objTarget) {
											if (0 < m_cvDamage.value)
												objTarget.SetDamage(sendType, senderIndex, charID, skillID, csv.buffID.value, costumeBuffID, m_cvDamage.value, 0, true);
											if (0 < m_cvHeal.value)
												objTarget.SetHeal(sendType, senderIndex, charID, skillID, csv.buffID.value, costumeBuffID, m_cvHeal.value, 0, true);
											return true;
										}
										return false;
									}
}
