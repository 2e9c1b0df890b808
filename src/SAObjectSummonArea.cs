/*
 * Repeatedly hits every target inside the area's circle, once the start delay has passed, until
 * the summon expires. Damage, heal, the row's buff and push or pull are applied at most once per
 * target every damageDelay milliseconds. A non-looping push row disables the whole effect after
 * its first pass. The flag is reset on each enable, and autoScale stretches the transform to the
 * table size.
 */
using UnityEngine;
using SkillAttack;

public class SAObjectSummonArea : SAObjectSummon {
	public		bool					autoScale = false;

	GCryptValue<bool>					m_cvEnablePush = new GCryptValue<bool>(true);

	public							SAObjectSummonArea() {

									}
	public override void			OnEnable() {
										base.OnEnable();
										m_cvEnablePush.value = true;
										if (autoScale)
											tmCache.localScale = new Vector3(csv.size.value, 1f, csv.size.value);
									}
	public override void			LateUpdate() {
										if (GSingletonMono<SAPlayManager>.Inst.gameOver)
											return;

										int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
										// The start delay is converted to milliseconds with
										// truncation, while the delay between hits is rounded up.
										if (timestamp >= createTimestamp + (int)(csv.damageStartDelay.value * 1000f)) {
											if (m_cvEnablePush.value) {
												// After the first pass this also stops damage and
												// movement for the rest of the summon's life, not
												// just the push.
												if (0f < csv.pushMoveDistance.value && csv.pushLoop.value == false)
													m_cvEnablePush.value = false;
												int delay = Mathf.CeilToInt(csv.damageDelay.value * 1000f); // ms단위
												if (0 < delay) {
													GList<SAObject> list = _SearchObject(csv.size.value);
													if (null != list) {
														// The buff lasts slightly past the next hit but
														// never past the area's expiry, e.g. timestamp 5000
														// and delay 500 give 5600, capped to 5400 if the
														// area ends then.
														int			buffEndTimestamp = Mathf.Min(timestamp + delay + 100, endTimestamp);
														for (int i = 0, cnt = list.Count; i < cnt; ++i) {
															if (GetPressApplyTime(list[i].type, list[i].index, csv.id.value, timestamp) <= timestamp) {
																if (!GSingletonPun<GPhotonManager>.Inst.inRoom)
																	continue;
																UpdatePressApplyTime(list[i].type, list[i].index, csv.id.value, delay, timestamp);

																_SetTargetDamage(list[i]);
																if (csv.buffID.value != 0) {
																	list[i].buff.Add(csv.buffID.value, 0, buffEndTimestamp);
																}
															}
														}
													}
												}
												_UpdateObjectMovement(tmCache.position);
											}
										}

										// Expiry is handled by the base class; on game over the
										// early return skips it too.
										base.LateUpdate();
									}
}
