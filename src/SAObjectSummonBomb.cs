/*
 * A bomb that may pull objects in once its start delay has passed, then hits everything in its
 * circle when its duration ends. The explosion uses the same moment as endTimestamp, so when in a
 * room, base.LateUpdate removes the bomb in that same frame.
 */
using UnityEngine;
using SkillAttack;

public class SAObjectSummonBomb : SAObjectSummon {

	public						SAObjectSummonBomb() {

								}
	public override void		LateUpdate() {
									if (GSingletonMono<SAPlayManager>.Inst.gameOver)
										return;

									int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
									if (timestamp >= createTimestamp + (int)(csv.damageStartDelay.value * 1000f)) {
										if (0f < csv.pullSpeedRate.value) {
											_UpdateObjectMovement(tmCache.position);
										}
									}

									// This threshold equals endTimestamp, so the explosion and the
									// removal coincide.
									if (timestamp >= createTimestamp + Mathf.CeilToInt(csv.duration.value * 1000f)) {
											GList<SAObject>		list = _SearchObject(csv.size.value);
											if (null != list) {
												for (int i = 0, cnt = list.Count; i < cnt; i++)
													_SetTargetDamage(list[i]);
											}
											_UpdateObjectMovement(tmCache.position);
									}

									base.LateUpdate();
								}
}
