using System.Collections.Generic;
using System.Linq;
using Xunit;

// The tables from their shipped files (one kind of key at a time), the parser's cell rules, the
// ids the tables share, and SAWordFilter over its shipped word lists.
[Collection("Engine")]
public class CsvTests
{
	// The loading scene's loop: one table a step, 33 steps, then false; a table read afterwards is
	// not parsed again (its rows would then throw as duplicates).
	[Fact]
	public void ManagerLoadsOneTableAStep()
	{
		var csv = new SACSVManager();
		int steps = 0;
		while (csv.csv.Load())
			++steps;

		Assert.Equal(33, steps);
		Assert.False(csv.csv.Load());
		Assert.Equal(6, csv.map.maxUser);
		Assert.Equal(3, csv.map.GetData(3).id.value);
		Assert.Equal(3, csv.character.hashList.Count);
	}

	[Fact]
	public void TablesAnswerByTheirKeys()
	{
		var csv = new SACSVManager();

		// one int key
		Assert.Equal("TEXT_CHAR_NAME_2", csv.character.GetData(2).name.value);
		Assert.Equal(0, csv.character.GetData(99).id.value);
		Assert.Equal("ScenePlayAntenna", csv.map.GetData(2).scene.value);
		Assert.Equal(SACSVMap.E_TYPE.Antenna, csv.map.GetData(2).type.value);
		Assert.Equal(1, csv.map.GetData(2).GetDefenceID(PunTeams.Team.red, 0));
		Assert.Equal(SACSVSummon.E_TYPE.Area, csv.summon.GetData(2).type.value);

		// an enum key
		Assert.Equal(4f, csv.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_GRADE));
		Assert.Equal("Audio/sfx/ui_button", csv.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));

		// two keys, and the highest level
		Assert.Equal(1100, csv.characterLevel.GetData(1, 2).hp.value);
		Assert.Equal(3, csv.characterLevel.GetMaxLevel(1));
		Assert.Equal(0, csv.characterLevel.GetMaxLevel(99));
		Assert.Equal(0, csv.weaponLevel.GetData(1001, 3).pieceAmount.value);
		Assert.Equal(300, csv.boxReward.GetData(2, 3).goldMin.value);

		// ids grouped by another column
		Assert.Equal(new[] { 101, 102 }, csv.costume.GetDataList(1));
		Assert.Null(csv.costume.GetDataList(99));
		Assert.Equal(new[] { 21, 22, 23 }, csv.shop.GetDataTab(SACSVShop.E_TAB.Box));
		Assert.Equal(1, csv.shop.GetPieceID(0));
		Assert.Equal(0, csv.shop.GetPieceID(3));
		Assert.Equal(3, csv.arenaUnlock.GetData(1).Count);
		Assert.Null(csv.arenaUnlock.GetData(9));

		// arrays: voices skip blank cells, a skill's per-hit columns keep their places, a skill
		// level's hits end at the last one filled
		Assert.Equal(2, csv.characterVoice.GetData(1).selectChar.Length);
		Assert.Single(csv.characterVoice.GetData(1).gameStart);
		Assert.Equal(SACSVSkill.MAX_HIT, csv.skill.GetData(1).damageEffect.Length);
		Assert.Equal(string.Empty, csv.skill.GetData(1).damageEffect[1].value);
		Assert.Equal(new[] { 30, 50 }, csv.skillLevel.GetData(2, 1).damage.Select(v => v.value));
		Assert.Empty(csv.skillLevel.GetData(2, 9).damage);

		// exp to level: the last level whose total_exp is reached
		Assert.Equal(1, csv.userLevel.GetLevel(0));
		Assert.Equal(2, csv.userLevel.GetLevel(150));
		Assert.Equal(5, csv.userLevel.GetLevel(2, 5000));
	}

	// Buff status sums per field, stop is or-ed, and zero is a new instance each time (the buff
	// manager clears the one it holds).
	[Fact]
	public void BuffStatusAddsUp()
	{
		var csv = new SACSVManager();
		SACSVBuff.S_Status sum = csv.buff.GetData(5).status + csv.buff.GetData(1).status;
		Assert.Equal(0.15f, sum.attackRate.value);
		Assert.True(sum.stop.value);
		Assert.Equal(0.15f, csv.buff.GetData(5).status.attackRate.value);

		SACSVBuff.S_Status zero = SACSVBuff.S_Status.zero;
		zero.attackRate.value = 1f;
		Assert.Equal(0f, SACSVBuff.S_Status.zero.attackRate.value);
		Assert.Equal(0.15f, (csv.buff.GetData(99).status + csv.buff.GetData(5).status).attackRate.value);
	}

	// Quoted cells keep commas and quotes, CRLF and a BOM are fine, blank cells and missing
	// columns read as 0/""/the enum's 0, and an enum cell takes a number or a name.
	[Fact]
	public void ParserCellRules()
	{
		var mail = new SACSVMail();
		mail.Parse("\uFEFFid,title,body,duration\r\n7,\"a, \"\"b\"\"\",,\r\n\r\n8,x,y,2.5");
		Assert.Equal("a, \"b\"", mail.GetData(7).title.value);
		Assert.Equal(string.Empty, mail.GetData(7).body.value);
		Assert.Equal(0f, mail.GetData(7).duration.value);
		Assert.Equal(2.5f, mail.GetData(8).duration.value);
		Assert.Equal(2, mail.hashList.Count);

		var unlock = new SACSVArenaUnlock();
		unlock.Parse("arena_grade,unlock_type\n1,3\n1,costume\n");
		Assert.Equal(new[] { SACSVArenaUnlock.E_TYPE.Weapon, SACSVArenaUnlock.E_TYPE.Costume }, unlock.GetData(1).Select(d => d.unlockType.value));
		Assert.Equal(0, unlock.GetData(1)[0].unlockID.value);
	}

	// The ids one table names in another are all there, so no lookup falls back to an empty row.
	[Fact]
	public void IdsAgreeAcrossTables()
	{
		var csv = new SACSVManager();
		var skillIDs = new List<int>();
		foreach (var c in csv.character.hashList.Values)
		{
			Assert.NotEqual(0, csv.characterVoice.GetData(c.id.value).id.value);
			Assert.NotNull(csv.costume.GetDataList(c.id.value));
			Assert.True(0 < csv.characterLevel.GetMaxLevel(c.id.value));
			skillIDs.Add(c.skillID.value);
		}
		foreach (var w in csv.weapon.hashList.Values)
		{
			Assert.True(0 < csv.weaponLevel.GetMaxLevel(w.id.value));
			skillIDs.Add(w.defaultAttackID.value);
			skillIDs.Add(w.skillID.value);
		}
		foreach (var c in csv.costume.hashList.Values)
		{
			Assert.NotEqual(0, csv.character.GetData(c.charID.value).id.value);
			Assert.NotEqual(0, csv.inGameItem.GetData(c.targetItemID.value).id.value);
			Assert.True(0 < csv.costumeLevel.GetMaxLevel(c.id.value));
		}
		skillIDs.AddRange(csv.skill.hashList.Values.Where(s => 0 != s.pressSkillID.value).Select(s => s.pressSkillID.value));
		foreach (int id in skillIDs)
		{
			Assert.NotEqual(0, csv.skill.GetData(id).id.value);
			var level = csv.skillLevel.GetData(id, 1);
			Assert.NotEmpty(level.damage);
			Assert.True(0 == level.bulletID.value || 0 != csv.bullet.GetData(level.bulletID.value).id.value);
			Assert.True(0 == level.summonID.value || 0 != csv.summon.GetData(level.summonID.value).id.value);
			Assert.True(0 == level.buffID.value || 0 != csv.buff.GetData(level.buffID.value).id.value);
		}
		foreach (var item in csv.inGameItem.hashList.Values)
			Assert.True(0 == item.buffID.value || 0 != csv.buff.GetData(item.buffID.value).id.value);
		foreach (var map in new[] { 1, 2, 3 }.Select(id => csv.map.GetData(id)))
		{
			Assert.StartsWith("Scene", map.scene.value);
			Assert.NotEqual(0, csv.inGameItemBox.GetData(map.itemBoxID.value).id.value);
			Assert.True(0 == map.rockectBulletID.value || 0 != csv.bullet.GetData(map.rockectBulletID.value).id.value);
		}
		foreach (var list in csv.arenaUnlock.hashList.Values)
			foreach (var u in list)
				Assert.True(u.unlockType.value == SACSVArenaUnlock.E_TYPE.Character ? 0 != csv.character.GetData(u.unlockID.value).id.value
					: u.unlockType.value == SACSVArenaUnlock.E_TYPE.Costume ? 0 != csv.costume.GetData(u.unlockID.value).id.value
					: 0 != csv.weapon.GetData(u.unlockID.value).id.value);
		foreach (var terms in csv.tutorialTerms.hashList.Values)
			for (int id = terms.tutorialID.value; 0 != id; id = csv.tutorial.GetData(id).nextID.value)
			{
				Assert.Equal(id, csv.tutorial.GetData(id).id.value);
				int func = csv.tutorial.GetData(id).functionID.value;
				Assert.True(0 == func || 0 != csv.turorialFunc.GetData(func).id.value);
			}
	}

	[Fact]
	public void WordFilterMasksKeepsExceptionsAndChecksNicknames()
	{
		string text = "너 바보야";
		Assert.True(SAWordFilter.TryGetFilter(ref text));
		Assert.Equal("너 **야", text);

		text = "oh shit!";
		Assert.True(SAWordFilter.TryGetFilter(ref text));
		Assert.Equal("oh ****!", text);

		// a banned word stays masked when the next word begins like the rest of an exception ("shitake")
		text = "shit apple";
		Assert.True(SAWordFilter.TryGetFilter(ref text));
		Assert.Equal("**** apple", text);

		text = "시발점에서 만나";
		Assert.False(SAWordFilter.TryGetFilter(ref text));
		Assert.Equal("시발점에서 만나", text);

		Assert.True(SAWordFilter.HasBadWord("나는바보"));
		Assert.False(SAWordFilter.HasBadWord("친구"));

		Assert.True(SAWordFilter.IsValidNickname("용사123"));
		Assert.False(SAWordFilter.IsValidNickname("용 사"));
		Assert.False(SAWordFilter.IsValidNickname("ㄱㄴ"));
		Assert.False(SAWordFilter.IsValidNickname("hero!"));
	}
}
