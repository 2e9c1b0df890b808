/*
 * A summon that adds nothing to the shared base behaviour.
 */
using UnityEngine;
using SkillAttack;

public class SAObjectSummonObject : SAObjectSummon {

	public							SAObjectSummonObject() {

									}
}
