using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Playing a practice match: moving, attacking, items, the tutorial, AI, emoticons and the HUD.
[Collection("Engine")]
public class PlayTests
{
	static SAPlayManager PM { get { return GSingletonMono<SAPlayManager>.Inst; } }

	static void Wait(double seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.Elapsed.TotalSeconds < seconds)
		{
			Engine.Frame();
			Thread.Sleep(2);
		}
	}

	// Login, practice, and the tutorial's welcome step tapped away (its next step gives the controls back).
	static SAObjectPlayer EnterPractice(GameRun run)
	{
		run.LoginToLobby();
		run.EnterPractice();
		run.RunUntilScreen("[SAUITutorialClickBG]");
		run.Do("tap SAUITutorialClickBG.OnClickBG");
		run.RunUntilScreen("[SAUIPlayInput]");
		return PM.myPlayer;
	}

	// Keys held, one axis after the other, until the player stands at target.
	static void WalkTo(GameRun run, SAObjectPlayer me, Vector3 target)
	{
		Vector3 d = target - me.tmCache.position;
		if (0.2f < Mathf.Abs(d.x))
			run.Do(string.Format("key {0} {1:0.00}", 0 < d.x ? "D" : "A", Mathf.Abs(d.x) / me.movementSpeed));
		Wait(Mathf.Abs(d.x) / me.movementSpeed + 0.2);
		if (0.2f < Mathf.Abs(d.z))
			run.Do(string.Format("key {0} {1:0.00}", 0 < d.z ? "W" : "S", Mathf.Abs(d.z) / me.movementSpeed));
		Wait(Mathf.Abs(d.z) / me.movementSpeed + 0.2);
	}

	// The move pad dragged toward a moving target until the player is within reach.
	static void Chase(SAObjectPlayer me, SAObject target, float reach)
	{
		SAUIPlayDPad pad = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().uiPlayDPadDir;
		pad.OnPress(true);
		Stopwatch watch = Stopwatch.StartNew();
		while (reach < (target.tmCache.position - me.tmCache.position).magnitude && watch.Elapsed.TotalSeconds < 5)
		{
			Vector3 d = (target.tmCache.position - me.tmCache.position).normalized;
			pad.Reset();
			pad.gameObject.SendMessage("OnDrag", new Vector2(Vector3.Dot(d, SACamera.Inst.xAxis), Vector3.Dot(d, SACamera.Inst.yAxis)) * 60f);
			Wait(0.05);
		}
		pad.OnPress(false);
		Wait(0.1);
	}

	[Fact]
	public void MoveWithKeysAndPadCameraFollows()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer me = EnterPractice(run);
			Transform cam = SACamera.Inst.transform;
			Vector3 start = me.tmCache.position;
			float camX = cam.position.x;

			run.Do("key D 1");
			Wait(1.3);
			Assert.InRange(me.tmCache.position.x - start.x, 4f, 5.5f);
			Assert.InRange(cam.position.x - camX, 3.5f, 5.5f);
			Assert.Equal(start.z, me.tmCache.position.z, 1);

			SAUIPlayDPad pad = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().uiPlayDPadDir;
			float z = me.tmCache.position.z;
			pad.OnPress(true);
			pad.gameObject.SendMessage("OnDrag", new Vector2(0f, 200f));
			Wait(0.6);
			pad.OnPress(false);
			Wait(0.3);
			Assert.InRange(me.tmCache.position.z - z, 2f, 4.5f);
			Assert.True(me.tmCache.forward.z > 0.9f);
			Assert.Contains("[SAUIObjectName]", run.Screen());
		}
	}

	[Fact]
	public void SkillStunsThenChargeAndTapHitTheDummyAndCharSkillBuffs()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer me = EnterPractice(run);
			SAObjectPractice dummy = ((SAMapPractice)PM.map).dummy[0].obj;
			WalkTo(run, me, new Vector3(6f, 0f, 8.5f));
			run.RunUntil(() => 1 <= me.skillSlot.mp && 2f > (dummy.tmCache.position - me.tmCache.position).magnitude, 15);
			run.Do("key Alpha1 0.1");					// weapon skill: 30 and a stun that holds the dummy still
			run.RunUntil(() => 970 == dummy.hp, 2);
			Assert.True(dummy.buff.Has(SACSVBuff.E_TYPE.Stun));
			run.RunUntilScreen("uiLabelDamage: [b]30[-]", 2);
			run.Do("key Alpha4 1.4");					// held past press_skill_time: the charged skill
			run.RunUntil(() => 880 == dummy.hp, 3);
			run.RunUntilScreen("uiLabelDamage: [b]90[-]", 2);
			Wait(0.5);								// the dummy cries a second after that hit
			run.Do("key Alpha4 0.1");					// tapped: the basic attack
			run.RunUntil(() => 840 == dummy.hp, 3);
			run.RunUntilScreen("uiLabelDamage: [b]40[-]", 2);
			run.RunUntilScreen("uiLabelHP: 840", 2);

			run.RunUntil(() => 1 <= me.skillSlot.sp, 10);
			Wait(0.5);
			run.Do("key Alpha2 0.1");					// character skill: a heal over time on oneself
			run.RunUntil(() => me.buff.Has(SACSVBuff.E_TYPE.Heal), 2);
			Assert.Equal(0, me.skillSlot.sp);
			run.RunUntilScreen("uiLabelBuff: " + Localization.Get("TEXT_BUFF_DESC_2"), 3);

			// a third bomb (max_count 2) takes the place of the sender's first
			int first = PM.summon.Add(me.type, me.index, 1, me.tmCache.position, me.tmCache.rotation, me.id, 4, 0).index;
			PM.summon.Add(me.type, me.index, 1, me.tmCache.position, me.tmCache.rotation, me.id, 4, 0);
			PM.summon.Add(me.type, me.index, 1, me.tmCache.position, me.tmCache.rotation, me.id, 4, 0);
			Assert.Equal(2, PM.summon.hashData.Values.Count(s => s.senderIndex == me.index));
			Assert.False(PM.summon.hashData.ContainsKey(first));
		}
	}

	[Fact]
	public void HealBoxAndBrokenItemBoxGiveItemsAndBuffs()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer me = EnterPractice(run);
			SAMapPractice map = (SAMapPractice)PM.map;
			SACSVManager csv = GSingleton<SACSVManager>.Inst;

			// the heal box in the middle holds the map's hp item from the start
			Assert.Equal(PM.csvMap.hpItemID.value, map.healBox[0].itemID);
			WalkTo(run, me, map.healBox[0].tmCache.position);
			run.RunUntil(() => 0 == map.healBox[0].itemID, 3);
			SACSVInGameItem.S_Data heal = csv.inGameItem.GetData(PM.csvMap.hpItemID.value);
			run.RunUntilScreen(string.Format(Localization.Get("TEXT_INGAME_MSG_GET_ITEM"), Localization.Get(heal.name.value)), 2);
			Assert.True(me.buff.Has(SACSVBuff.E_TYPE.Status));
			run.RunUntilScreen("uiLabelBuff: " + Localization.Get(csv.buff.GetData(heal.buffID.value).buffDesc.value), 3);

			// three hits break the box: the master drops one of its items, which the nearest player takes
			SAMapObjectItemBox slot = map.itemBox[0];
			Assert.Equal(3, slot.objItemBox.hp);
			WalkTo(run, me, slot.position - new Vector3(0f, 0f, 1.3f));
			for (int i = 0; i < 3; ++i)
			{
				run.Do("key Alpha4 0.1");
				Wait(0.9);
			}
			run.RunUntil(() => 0 != slot.itemID, 2);
			int itemID = slot.itemID;
			run.Do("key W 0.4");
			run.RunUntil(() => 0 == slot.itemID, 3);
			run.RunUntilScreen(string.Format(Localization.Get("TEXT_INGAME_MSG_GET_ITEM"), Localization.Get(csv.inGameItem.GetData(itemID).name.value)), 2);
			Assert.True(slot.createItemBoxTimestamp > GSingletonPun<GPhotonManager>.Inst.timeStamp);
		}
	}

	[Fact]
	public void TutorialStepsRunToTheEndAndStayDoneAfterLoggingInAgain()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterPractice();
			SATutorialManager tutorial = GSingletonMono<SATutorialManager>.Inst;
			// entering the practice map starts it: a message, the tap-anywhere background, and no controls
			run.RunUntilScreen(Localization.Get("TEXT_TUTORIAL_301"));
			Assert.True(tutorial.isPlay);
			Assert.Contains("[SAUITutorialClickBG]", run.Screen());
			Assert.DoesNotContain("[SAUIPlayInput]", run.Screen());

			run.Do("tap SAUITutorialClickBG.OnClickBG");
			run.RunUntilScreen(Localization.Get("TEXT_TUTORIAL_302"));
			Assert.Contains("uiLabelText: 0/3", run.Screen());
			Assert.Contains("[SAUIPlayInput]", run.Screen());
			for (int i = 1; i <= 3; ++i)
			{
				run.Do("key Alpha4 0.1");
				Wait(0.9);
				if (i < 3)
					Assert.Contains(string.Format("uiLabelText: {0}/3", i), run.Screen());
			}

			// the next step spawns its monster at the marker the arrow points to
			run.RunUntilScreen(Localization.Get("TEXT_TUTORIAL_303"));
			Assert.Contains("[SAUITutorialTargetDir]", run.Screen());
			SAObjectMonster monster = Assert.Single(PM.monster.hashData.Values);
			Assert.Contains("uiLabelHP: 120", run.Screen());
			SAObjectPlayer me = PM.myPlayer;
			Stopwatch watch = Stopwatch.StartNew();
			while (0 < monster.hp && watch.Elapsed.TotalSeconds < 15)
			{
				Chase(me, monster, 1.5f);
				run.Do("key Alpha4 0.1");
				Wait(0.9);
			}
			Assert.Equal(0, monster.hp);

			run.RunUntilScreen(Localization.Get("TEXT_TUTORIAL_304"));
			run.RunUntil(() => 1 <= me.skillSlot.sp, 10);
			run.Do("key Alpha2 0.1");
			run.RunUntil(() => false == tutorial.isPlay, 3);
			Assert.True(tutorial.IsComplete(3));
			run.RunUntil(() => false == run.Screen().Contains("[SAUITutorial"), 3);

			// the server kept the finished term: the same install logs in again and practice starts with the controls
			Engine.Reset();
			SALoading.init = false;
			run.LoginToLobby();
			run.EnterPractice();
			run.RunUntilScreen("[SAUIPlayInput]", 10);
			Assert.DoesNotContain(Localization.Get("TEXT_TUTORIAL_301"), run.Screen());
		}
	}

	// A team match the server fills with one computer player on the other team.
	static SAObjectPlayer EnterMatchWithComputer(GameRun run, out SAObjectPlayer computer)
	{
		run.Server.ComputerPlayers = 1;
		run.LoginToLobby();
		run.EnterMatch(SACSVMap.E_TYPE.Antenna);
		computer = PM.FindObjectPlayer(SAPlayManager.COMPUTER_PLAYER_INDEX + 1);
		return PM.myPlayer;
	}

	[Fact]
	public void ComputerPlayerOfTheOtherTeamMovesByItsAI()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer computer;
			SAObjectPlayer me = EnterMatchWithComputer(run, out computer);
			Assert.NotNull(computer);
			Assert.Null(computer.objSync);
			Assert.True(computer.objectAI.enabled);
			Assert.Equal(PunTeams.Team.red, computer.team);
			Assert.NotEqual(me.team, computer.team);
			Assert.Contains("uiLabelName: CPU1", run.Screen());
			Vector3 start = computer.tmCache.position;
			run.RunUntil(() => 1f < (computer.tmCache.position - start).magnitude, 5);
			Assert.Equal(SAObjectAI.E_STATE.Moving, computer.objectAI.state);
		}
	}

	// Each shown follower (HP, name, rocket time, repair, emoticon...) is its panel itself, not a blank child, and stands
	// where its object projects through the main and UI cameras.
	static GUIWorldToScreen[] AssertBarsOnTheirObjects()
	{
		GUIWorldToScreen[] bars = Array.FindAll(UnityEngine.Object.FindObjectsOfType<GUIWorldToScreen>(), w => null != w.target);
		foreach (GUIWorldToScreen bar in bars)
		{
			Assert.NotNull(bar.GetComponent<GUIBase>());
			Vector3 v = Camera.main.WorldToViewportPoint(bar.target.position + Vector3.Scale(bar.target.lossyScale, bar.wolrdLocalPos));
			Vector3 p = bar.transform.parent.InverseTransformPoint(GUIManager.uiCameraMain.ViewportToWorldPoint(v));
			Assert.InRange(bar.transform.localPosition.x - p.x, -1f, 1f);
			Assert.InRange(bar.transform.localPosition.y - p.y, -1f, 1f);
			Assert.NotEqual(0f, bar.transform.localScale.x);
		}
		return bars;
	}

	[Fact]
	public void BarsFollowTheirObjectsAsTheyMove()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer computer;
			SAObjectPlayer me = EnterMatchWithComputer(run, out computer);
			Wait(0.2);
			Assert.Contains(AssertBarsOnTheirObjects(), w => w.target == me.tmCache);
			Vector3 start = me.tmCache.position;
			run.Do("tap SAUIPlayStatus.OnClickEmoticonList");
			run.Do("tap SAUIPlayStatus.OnClickEmoticon Emoticon_4");
			run.Do("key D 0.5");
			Wait(0.7);
			Assert.True(me.tmCache.position.x > start.x + 1f);
			GUIWorldToScreen[] moved = AssertBarsOnTheirObjects();
			Assert.Contains(moved, w => w.target == computer.tmCache);
			Assert.Contains(moved, w => w.target == me.tmCache && null != w.GetComponent<SAUIPlayEmoticon>());
		}
	}

	[Fact]
	public void HitsHurtHealDeathFeedAndRespawn()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer computer;
			SAObjectPlayer me = EnterMatchWithComputer(run, out computer);
			SAUIPlayWarning warning = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWarning>();
			int attack = computer.skillSlot.attackID;

			// the computer's hit: the master sends it, every client takes it off the hp
			me.SetDamage(SAObject.E_OBJECT.Player, computer.index, computer.csvChar.id.value, attack, 0, 0, 800, 0, true, GSingletonPun<GPhotonManager>.Inst.timeStamp, false, 0);
			run.RunUntilScreen("uiLabelDamage: [b]800[-]", 2);
			Assert.Equal(200, me.hp);
			run.RunUntil(() => warning.tweenAlpha.gameObject.activeSelf, 2);

			// the character skill heals over time
			run.RunUntil(() => 1 <= me.skillSlot.sp, 10);
			run.Do("key Alpha2 0.1");
			run.RunUntil(() => 200 < me.hp, 3);
			run.RunUntilScreen(string.Format("uiLabelDamage: [b]{0}[-]", me.hp - 200), 2);

			me.SetDamage(SAObject.E_OBJECT.Player, computer.index, computer.csvChar.id.value, attack, 0, 0, 2000, 0, true, GSingletonPun<GPhotonManager>.Inst.timeStamp, false, 0);
			run.RunUntil(() => 0 == me.hp, 2);
			Assert.Equal(1, PM.GetCountInfo(PM.hashKillCount, computer.index));
			Assert.Equal(1, PM.GetCountInfo(PM.hashDeathCount, me.index));
			run.RunUntilScreen("[SAUIPlayRespawn]", 2);
			Assert.Contains(Localization.Get("TEXT_INGAME_KILL_USER"), run.Screen());
			run.RunUntil(() => 0 < me.hp, 7);
			Assert.Equal(me.maxHP, me.hp);
			run.RunUntil(() => false == run.Screen().Contains("[SAUIPlayRespawn]"), 2);
		}
	}

	[Fact]
	public void EmoticonsAndTheHudOfATeamMatch()
	{
		using (GameRun run = new GameRun())
		{
			run.LoginToLobby();
			run.EnterMatch(SACSVMap.E_TYPE.Antenna);
			SAObjectPlayer me = PM.myPlayer;
			string screen = run.Screen();
			Assert.Matches(@"uiLabelTime: 0[45]:\d\d", screen);
			Assert.Contains(string.Format("uiLabelScoreBlue: {0}/{1}", PM.GetScore(PunTeams.Team.blue), PM.csvMap.target.value), screen);
			Assert.Contains(string.Format("uiLabelScoreRed: {0}/{1}", PM.GetScore(PunTeams.Team.red), PM.csvMap.target.value), screen);

			// the minimap marks the player where the player is
			SAUIPlayMinimap minimap = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimap>();
			UISprite mark = Array.Find(minimap.uiSpritePlayer, sprite => sprite.gameObject.activeSelf);
			Assert.Equal(SAUIPlayMinimap.GetPos(me.tmCache.position), mark.cachedTransform.localPosition);
			float y = mark.cachedTransform.localPosition.y;
			run.Do("key D 0.5");
			Wait(0.7);
			Assert.True(mark.cachedTransform.localPosition.y > y);

			// the emoticon list, a team line over the player's head, then the five second wait
			run.Do("tap SAUIPlayStatus.OnClickEmoticonList");
			run.Do("tap SAUIPlayStatus.OnClickEmoticon Emoticon_4");
			run.RunUntilScreen("[SAUIPlayEmoticon]", 2);
			Assert.Contains("uiLabelText: " + Localization.Get("TEXT_EMOTICON_4"), run.Screen());
			run.Do("tap SAUIPlayStatus.OnClickEmoticonList");
			run.Do("tap SAUIPlayStatus.OnClickEmoticon Emoticon_1");
			Assert.False(me.playEmotion);
			run.RunUntil(() => false == run.Screen().Contains("[SAUIPlayEmoticon]"), 3);

			// the connection lost: the reconnecting notice over everything
			PhotonNetwork.Disconnect();
			run.RunUntilScreen("goActice: Reconnecting...", 2);
		}
	}

	[Fact]
	public void RandomBoxWeaponDrawOffersWeaponsAndTheChosenOneLoads()
	{
		using (GameRun run = new GameRun())
		{
			SAObjectPlayer me = EnterPractice(run);
			int weaponBefore = me.csvWeapon.id.value;
			// what GetItem queues when the random box draws a weapon change (buff 0)
			me.AddGetRandomItem(0, 2, GSingletonPun<GPhotonManager>.Inst.timeStamp + 500);
			run.RunUntilScreen("[SAUIPlayWeaponChange]", 3);
			Assert.True(me.enableWeaponChange);
			Assert.Contains("Level: LV.1", run.Screen());
			run.RunUntilScreen(Localization.Get("TEXT_INGAME_ITEM_RANDOM_SELECT_1"), 2);

			run.Do("tap SAUIPlayWeaponChange.OnClickSelect Item_1");
			Assert.DoesNotContain("[SAUIPlayWeaponChange]", run.Screen());
			int chosen = me.weaponChangeID;
			Assert.NotEqual(0, chosen);
			run.RunUntil(() => chosen == me.csvWeapon.id.value, 3);
			Assert.False(me.enableWeaponChange);
			Assert.Equal(GSingleton<SACSVManager>.Inst.weapon.GetData(chosen).defaultAttackID.value, me.skillSlot.attackID);
		}
	}
}
