extern alias server;

using System;
using System.Collections.Generic;
using System.Linq;
using NetBase;
using UnityEngine;
using Xunit;
using GameServer = server::GameServerStandIn.GameServer;
using ServerAccount = server::GameServerStandIn.ServerAccount;

// The lobby's jobs (menus, shop, reward boxes, mail, characters, arena grades), from the
// lobby reached by login, against the server stand-in.
[Collection("Engine")]
public class LobbyTests
{
	static ServerAccount Account(GameRun run) { return run.Server.Accounts.Single(); }
	static SAUserManager User { get { return GSingletonMono<SAUserManager>.Inst; } }
	/// <summary>
	/// Looks a panel up by type, so tests can read isShow, labels or buttons directly instead of
	/// parsing the screen text.
	/// </summary>
	static T UI<T>() where T : GUIBase { return GSingletonMono<GUIManager>.Inst.Get<T>(); }

	static void Login(GameRun run)
	{
		run.LoginToLobby();
		// Reaching SceneLobby is not enough; this also waits until the screen shows this text.
		run.RunUntilScreen("채널에 입장");
	}

	// The account is changed on the server, then the game starts again and logs in to see it.
	static void Relogin(GameRun run, Action<ServerAccount> change)
	{
		lock (run.Server.Sync)
		{
			Account(run).Nick = "Tester";
			change(Account(run));
		}
		// Resetting the engine and clearing SALoading.init restarts the game from nothing, as
		// GameRun's constructor does. The server and the prefs file stay, so Login boots through
		// SceneIntro again and loads the changed account.
		Engine.Reset();
		SALoading.init = false;
		Login(run);
	}

	static void Tap(GameRun run, string handler)
	{
		run.TapLobby(handler);
		// The short wait lets the screen the tap opened settle before a test reads its text.
		run.Do("wait 0.1");
	}

	// Plays the box screen to its end, picking the first piece where the box offers a choice.
	static void Reveal(GameRun run)
	{
		// Each pass takes a single step: it returns true once SAUIOpenBox is hidden. Otherwise, if
		// a piece-select panel (daily or plain) is up, it picks the first piece and confirms on
		// that panel; if not, it taps Next. RunUntil's default 30 s limit ends a box that never
		// closes.
		run.RunUntil(() =>
		{
			if (!UI<SAUIOpenBox>().isShow)
				return true;
			string select = UI<SAUIOpenBoxSelectDaily>().isShow ? "SAUIOpenBoxSelectDaily" : UI<SAUIOpenBoxSelect>().isShow ? "SAUIOpenBoxSelect" : null;
			if (null != select)
			{
				run.Do("tap SAUIOpenBoxItem#1.OnClickSelect");
				run.Do("tap " + select + ".OnClickSelect");
			}
			else
				run.Do("tap SAUIOpenBox.OnClickNext");
			run.Do("wait 0.3");
			return false;
		});
		run.Do("wait 0.3");
	}

	// What the game shows the player holding is what the server stored.
	static void AssertAgrees(GameRun run)
	{
		// Only ids the server holds are checked, so a piece the client shows but the server lacks
		// goes unnoticed. The gold label is matched in N0 format, so 1500 must appear with the
		// current culture's group separator.
		ServerAccount a = Account(run);
		Assert.Equal(a.Gold, User.gold);
		Assert.Equal(a.Cash, User.cash);
		foreach (KeyValuePair<int, Inven> kvp in a.Chars) Assert.Equal(kvp.Value.Cnt, User.GetCharPieceAmount(kvp.Key));
		foreach (KeyValuePair<int, Inven> kvp in a.Costumes) Assert.Equal(kvp.Value.Cnt, User.GetCostumePieceAmount(kvp.Key));
		foreach (KeyValuePair<int, Inven> kvp in a.Weapons) Assert.Equal(kvp.Value.Cnt, User.GetWeaponPieceAmount(kvp.Key));
		Assert.Contains(string.Format("uiLabelGold: {0:N0}", a.Gold), run.Screen());
	}

	/// <summary>
	/// From these tests: IsUse 0 is a locked box whose Tm is ignored, and IsUse 1 is unlocking and
	/// ready once Tm has passed. An opened slot reads Arena 0.
	/// </summary>
	static BoxInven Box(int grade, int isUse, DateTime tm) { return new BoxInven { Arena = 1, Grade = grade, IsUse = isUse, Tm = GameServer.Date(tm) }; }

	[Fact]
	public void MenusMoveBetweenTheLobbyScreensAndBackReturns()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			const string Lobby = "[SAUILobbyMenu]", Back = "SAUILobbyState.OnClickBack";
			// Each row is a handler to tap and text that must then be on screen. The trailing "\n"
			// on the character and weapon subtitles keeps them from matching the level-up
			// subtitles, which begin with the same words. Back goes up one level, so a level-up
			// screen needs two Backs to reach the lobby.
			string[,] steps =
			{
				{ "SAUILobbyMenu.OnClickCharacter", "uiLabelSubTitle: 크리에이터\n" },
				{ "SAUIManagementMenu.OnClickCharLevelUp", "uiLabelSubTitle: 크리에이터 레벨업" },
				{ Back, "uiLabelSubTitle: 크리에이터\n" },
				{ "SAUIManagementMenu.OnClickCostume", "uiLabelSubTitle: 코스튬" },
				{ Back, "uiLabelSubTitle: 크리에이터\n" },
				{ Back, Lobby },
				{ "SAUILobbyMenu.OnClickWeapon", "uiLabelSubTitle: 무기\n" },
				{ "SAUIManagementMenu.OnClickWeaponLevelUp", "uiLabelSubTitle: 무기 레벨업" },
				{ Back, "uiLabelSubTitle: 무기\n" },
				{ Back, Lobby },
				{ "SAUILobbyMenu.OnClickFriend", "uiLabelSubTitle: 친구" },
				{ Back, Lobby },
				{ "SAUILobbyMenu.OnClickShop", "uiLabelSubTitle: 상점" },
				{ Back, Lobby },
				{ "SAUILobbyMenu.OnClickModeSelect", "uiLabelSubTitle: 모드 선택" },
				{ Back, Lobby },
				{ "SAUILobbyState.OnClickArenaGrade", "uiLabelSubTitle: 아레나 등급" },
				{ Back, Lobby },
				{ "SAUILobbyState.OnClickUserInfo", "[SAUIUserInfo]" },
				{ "SAUIUserInfo.OnClickClose", Lobby },
				{ "SAUILobbyState.OnClickMail", "[SAUIMail]" },
				{ "SAUIMail.OnClickClose", Lobby },
				{ "SAUILobbyState.OnClickOption", "[SAUIOption]" },
				{ "SAUIOption.OnClickClose", Lobby },
			};
			for (int i = 0; i < steps.GetLength(0); ++i)
			{
				Tap(run, steps[i, 0]);
				string screen = run.Screen();
				Assert.True(screen.Contains(steps[i, 1]), steps[i, 0] + "\n" + screen);
				// On the lobby, no subtitle may remain, which proves the sub-screen closed instead
				// of merely sharing the screen with the lobby menu.
				if (Lobby == steps[i, 1])
					Assert.DoesNotContain("uiLabelSubTitle", screen);
			}
			Assert.Equal(SAUISceneLobby.E_MENU.Lobby, UI<SAUISceneLobby>().menu);
			AssertAgrees(run);
		}
	}

	[Fact]
	public void ShopSellsTheDaysPiecesForGold()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			Relogin(run, a =>
			{
				// Goods entries are lists of item type, id and a third value; only slots 0 and 2
				// are set here.
				a.Goods[0] = new List<int> { (int)E_ITEM.Char, 2, 0 };
				a.Goods[2] = new List<int> { (int)E_ITEM.Weapon, 1003, 0 };
			});
			Tap(run, "SAUILobbyMenu.OnClickShop");
			Assert.Contains("uiLabelName: 닌자", run.Screen());
			Assert.Contains("uiLabelPrice: 300", run.Screen());

			run.Do("tap SAUILobbyShopPieceItem#1.OnClickBuy");
			// The second buy waits until the client has the first one's pieces, so the two
			// requests never overlap.
			run.RunUntil(() => 10 == User.GetCharPieceAmount(2));
			run.Do("tap SAUILobbyShopPieceItem#2.OnClickBuy");
			// The account starts with 1000 gold (the mail test reads 1500 after a 500 gift), so
			// both buys together cost 300.
			run.RunUntilScreen("uiLabelGold: 700");
			Assert.Contains("uiLabelPieceAmout: 10 / 10", run.Screen());
			Assert.Equal(10, Account(run).Chars[2].Cnt);
			Assert.Equal(10, Account(run).Weapons[1003].Cnt);
			AssertAgrees(run);

			// the other tabs only say what they sell; a store purchase is answered unpaid
			run.Do("tap SAUILobbyShop.OnClickTabGold");
			run.RunUntilScreen("보석으로 골드를 삽니다.");
			// The gem product is found by its product name and bought by calling OnClickBuy
			// directly. The wait popup shows at once and closes on the answer, while Cash stays at
			// the starting 100, so nothing is credited.
			SAUILobbyShopItem gems = UI<SAUILobbyShop>().GetComponentsInChildren<SAUILobbyShopItem>(true).First(x => "gem1" == x.csv.product.value);
			gems.OnClickBuy();
			Assert.True(UI<SAUIWait>().isShow);
			run.RunUntil(() => !UI<SAUIWait>().isShow);
			Assert.Equal(100, Account(run).Cash);
			AssertAgrees(run);
		}
	}

	[Fact]
	public void ShopSaysSoWhenGoldIsShort()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			// 299 gold is one short of the 300 price, and 9 cash is short for shop item 31.
			Relogin(run, a => { a.Gold = 299; a.Cash = 9; a.Goods[2] = new List<int> { (int)E_ITEM.Weapon, 1003, 0 }; });
			Tap(run, "SAUILobbyMenu.OnClickShop");
			run.Do("tap SAUILobbyShopPieceItem#2.OnClickBuy");
			run.RunUntilScreen("골드가 부족합니다.");
			// The half-second wait gives any late server change time to land before the checks
			// that nothing changed.
			run.Do("wait 0.5");
			Assert.Equal(299, Account(run).Gold);
			Assert.False(Account(run).Weapons.ContainsKey(1003));
			AssertAgrees(run);

			// gold for gems that are short: the message, and the wait popup closed again
			run.Do("tap SAUILobbyShop.OnClickTabGold");
			run.RunUntilScreen("보석으로 골드를 삽니다.");
			UI<SAUILobbyShop>().GetComponentsInChildren<SAUILobbyShopItem>(true).First(x => 31 == x.csv.id.value).OnClickBuy();
			run.RunUntilScreen("보석이 부족합니다.");
			Assert.False(UI<SAUIWait>().isShow);
			Assert.Equal(9, Account(run).Cash);
		}
	}

	[Fact]
	public void RewardBoxesUnlockAndOpenWhenTheirTimeIsUp()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			Relogin(run, a =>
			{
				// Slot 0 is locked; slot 1 finished unlocking a minute ago, so it opens at once.
				a.Boxes[0] = Box(1, 0, DateTime.UtcNow);
				a.Boxes[1] = Box(2, 1, DateTime.UtcNow.AddMinutes(-1));
			});
			Tap(run, "SAUILobbyMenu.OnClickModeSelect");
			Assert.Contains("uiLabelFixedTime: 15:00", run.Screen());

			// box info, then start unlocking it
			run.Do("tap SAUIRewardBoxItem#1.OnClickSelect");
			run.RunUntilScreen("[SAUIBoxInfo]");
			Assert.Contains("uiLabelGold: 50~100", run.Screen());
			run.Do("tap SAUIBoxInfo.OnClickOpen");
			run.RunUntil(() => 1 == Account(run).Boxes[0].IsUse);
			// "14:5" matches any left time from 14:59 down to 14:50.
			run.RunUntilScreen("uiLabelLeftTime: 14:5");
			Assert.InRange((GameServer.ParseDate(Account(run).Boxes[0].Tm) - DateTime.UtcNow).TotalMinutes, 14, 15);

			// the box whose time is up opens; its pieces are picked from the offer
			run.Do("tap SAUIRewardBoxItem#2.OnClickSelect");
			run.RunUntilScreen("[SAUIOpenBox]");
			Reveal(run);
			// Arena 0 shows the slot was emptied, a null PendingReward shows the server settled
			// the reward, and more than one owned entry shows pieces were granted.
			Assert.Equal(0, Account(run).Boxes[1].Arena);
			Assert.Null(Account(run).PendingReward);
			Assert.True(1 < Account(run).Chars.Count + Account(run).Weapons.Count);
			AssertAgrees(run);
		}
	}

	[Fact]
	public void RewardBoxesOpenNowForCashAndTheDailyBoxOpens()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			Relogin(run, a => { a.Boxes[0] = Box(1, 0, DateTime.UtcNow); a.DailyBoxPoint = 300; });
			Tap(run, "SAUILobbyMenu.OnClickModeSelect");
			run.Do("tap SAUIRewardBoxItem#1.OnClickSelect");
			run.RunUntilScreen("uiLabelOpenCash: 2");
			run.Do("tap SAUIBoxInfo.OnClickOpenCash");
			// Cash falls from 100 to 98 right after the tap, before the box screen shows. The
			// server's cash may then rise by up to 5 if the box holds gems.
			Assert.Equal(98, User.cash);
			run.RunUntilScreen("[SAUIOpenBox]");
			Reveal(run);
			Assert.Equal(0, Account(run).Boxes[0].Arena);
			Assert.InRange(Account(run).Cash, 98, 98 + 5);
			AssertAgrees(run);

			// 300 points fill the daily box, so its label offers to open it.
			Assert.Contains("uiLabelProgress: 열기", run.Screen());
			run.Do("tap SAUIStarBox.OnClickSelect");
			run.RunUntilScreen("[SAUIOpenBox]");
			Reveal(run);
			run.RunUntilScreen("후 초기화");
			Assert.Equal(0, Account(run).DailyBoxPoint);
			Assert.Null(Account(run).PendingReward);
			AssertAgrees(run);
		}
	}

	[Fact]
	public void RewardBoxesSaySoWhenCashOrPointsAreShortOrTheSlotIsEmpty()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			// Each value is one short: cash 1 against the 2-gem cost, and 299 points against 300.
			// Slot 2 is empty, so tapping it shows only a hint.
			Relogin(run, a => { a.Boxes[0] = Box(1, 0, DateTime.UtcNow); a.Cash = 1; a.DailyBoxPoint = 299; });
			Tap(run, "SAUILobbyMenu.OnClickModeSelect");
			Assert.Contains("uiLabelProgress: 299/300", run.Screen());
			run.Do("tap SAUIStarBox.OnClickSelect");
			run.RunUntilScreen("좋아요 포인트가 부족합니다.");
			run.Do("tap SAUIRewardBoxItem#2.OnClickSelect");
			run.RunUntilScreen("경기에서 이기면 상자를 얻습니다.");

			run.Do("tap SAUIRewardBoxItem#1.OnClickSelect");
			run.RunUntilScreen("uiLabelOpenCash: 2");
			run.Do("tap SAUIBoxInfo.OnClickOpenCash");
			run.RunUntilScreen("보석이 부족합니다. 상점으로 갈까요?");
			Assert.DoesNotContain("[SAUIOpenBox]", run.Screen());
			run.Do("wait 0.5");
			Assert.Equal(1, Account(run).Boxes[0].Arena);
			Assert.Equal(0, Account(run).Boxes[0].IsUse);
			Assert.Equal(299, Account(run).DailyBoxPoint);
			AssertAgrees(run);
		}
	}

	[Fact]
	public void MailIsClaimedOneByOneOrAllAndABoxOpensTheBoxScreen()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			string uid = Account(run).Uid;
			// Four mails: 500 gold, 7 pieces of character 2, 30 cash and a grade-1 box.
			run.Server.SendMail(uid, (int)E_ITEM.Gold, 0, 500);
			run.Server.SendMail(uid, (int)E_ITEM.Char, 2, 7);
			run.Server.SendMail(uid, (int)E_ITEM.Cash, 0, 30);
			run.Server.SendMail(uid, (int)E_ITEM.Box, 1, 1);
			run.RunUntilScreen("uiLabelMailCount: 4");
			Tap(run, "SAUILobbyState.OnClickMail");
			Assert.Contains("uiLabelAmount: x 500", run.Screen());

			run.Do("tap SAUIMailItem#1.OnClickGet");
			run.RunUntilScreen("[SAUIMailGetItem]");
			Assert.Contains("uiLabelAmount: + 500", run.Screen());
			Assert.Equal(1500, Account(run).Gold);
			run.Do("tap SAUIMailGetItem.OnClickOK");

			// claim all leaves the box
			run.Do("tap SAUIMail.OnClickAllGet");
			run.RunUntilScreen("[SAUIMailGetItem]");
			Assert.Contains("uiLabelName: 닌자", run.Screen());
			Assert.Equal(1, Account(run).Mails.Count);
			Assert.Equal(7, Account(run).Chars[2].Cnt);
			Assert.Equal(130, Account(run).Cash);
			run.Do("tap SAUIMailGetItem.OnClickOK");

			run.Do("tap SAUIMailItem#1.OnClickGet");
			run.RunUntilScreen("[SAUIOpenBox]");
			Reveal(run);
			run.RunUntilScreen("[SAUIMail]");
			Assert.Empty(Account(run).Mails);
			Assert.DoesNotContain("[SAUIMailItem", run.Screen());
			Assert.DoesNotContain("uiLabelMailCount", run.Screen());
			AssertAgrees(run);
		}
	}

	[Fact]
	public void CharactersCostumesAndWeaponsAreChosenAndTheChoiceStays()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			// The ninja's 10 pieces meet its Lv.1 need of 10; the costume's 15 fall short of 20,
			// so only the ninja counts on the badge.
			Action<ServerAccount> owned = a =>
			{
				a.Chars[2] = new Inven { Lv = 1, Cnt = 10 };
				a.Costumes[201] = new Inven { Lv = 1, Cnt = 15 };
				a.Weapons[1002] = new Inven { Lv = 1, Cnt = 3 };
			};
			Relogin(run, owned);
			// the creator badge counts what can level up: the ninja (10 of 10), not the costume (15 of 20 at Lv.1)
			Assert.Contains("uiLabelCreatorNoticeCount: 1\n", run.Screen());
			Tap(run, "SAUILobbyMenu.OnClickCharacter");
			Assert.Contains("uiLabelName: 거인\n    uiLabelLevel: 미보유", run.Screen());
			run.Do("tap SAUICardItemPiece#2.OnClickSelect");
			Assert.Contains("[SAUIManagementName]\n  uiLabelName: 닌자", run.Screen());

			// the pieces toward the next level; enough of them light the level-up button
			Tap(run, "SAUIManagementMenu.OnClickCharLevelUp");
			Assert.Contains("uiLabelAmount: 10 / 10", run.Screen());
			Assert.Equal(0f, UI<SAUIManagementInfo>().uiSpriteButtonLevelUp.grayscale);
			Tap(run, "SAUILobbyState.OnClickBack");

			Tap(run, "SAUIManagementMenu.OnClickCostume");
			run.Do("tap SAUICardItemPiece#1.OnClickSelect");
			run.Do("tap SAUIManagementMenu.OnClickCostumeSelect");
			Assert.Contains("[SAUIManagementName]\n  uiLabelName: 그림자 복장", run.Screen());
			Tap(run, "SAUILobbyState.OnClickBack");
			Tap(run, "SAUILobbyState.OnClickBack");

			Tap(run, "SAUILobbyMenu.OnClickWeapon");
			run.Do("tap SAUICardItemPiece#2.OnClickSelect");
			Assert.Contains("[SAUIManagementName]\n  uiLabelName: 총", run.Screen());
			Tap(run, "SAUILobbyState.OnClickBack");

			// An empty change restarts the client alone, so the choices read back here must have
			// been stored on the server.
			Relogin(run, a => { });
			Assert.Equal(2, User.charID);
			Assert.Equal(1002, User.weaponID);
			Tap(run, "SAUILobbyMenu.OnClickCharacter");
			Tap(run, "SAUIManagementMenu.OnClickCostume");
			Assert.Contains("[SAUIManagementName]\n  uiLabelName: 그림자 복장", run.Screen());
			AssertAgrees(run);
		}
	}

	[Fact]
	public void ArenaGradesListTheirUnlocksAndRewardBoxes()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			// 150 points falls in the grade that needs 100+, so the second grade item (index 1)
			// carries the player's marker.
			Relogin(run, a => a.WinPoint = 150);
			Tap(run, "SAUILobbyState.OnClickArenaGrade");
			string screen = run.Screen();
			Assert.Contains("uiLabelNeedPoint: 100+\n    uiLabelGradeName: 실버 아레나", screen);
			Assert.Contains("uiLabelName: 그림자 복장", screen);
			Assert.True(UI<SAUILobbyArenaGrade>().GetComponentsInChildren<SAUILobbyArenaGradeItem>()[1].goMeMarker.activeSelf);

			run.Do("tap SAUILobbyArenaGradeItem#2.OnClickRewardInfo");
			run.RunUntilScreen("[SAUISimpleBoxInfoList]");
			Assert.Contains("uiLabelGold: 200~400", run.Screen());
			Assert.Contains("uiLabelChar: 6~15", run.Screen());
			run.Do("tap SAUISimpleBoxInfoList.OnClickClose");
			Assert.DoesNotContain("[SAUISimpleBoxInfoList]", run.Screen());
			Tap(run, "SAUILobbyState.OnClickBack");
			Assert.Contains("uiLabelArenaGrade: 150", run.Screen());
			Assert.Equal(150, Account(run).WinPoint);
		}
	}

	[Fact]
	public void PiecesLevelUpACharacterAndTheLevelStays()
	{
		using (GameRun run = new GameRun())
		{
			Login(run);
			// Ten pieces exactly meet the Lv.1 need. Levelling up spends all 10, and Lv.2 needs
			// 20, so the button turns grey again (grayscale 1).
			Relogin(run, a => a.Chars[2] = new Inven { Lv = 1, Cnt = 10 });
			Tap(run, "SAUILobbyMenu.OnClickCharacter");
			run.Do("tap SAUICardItemPiece#2.OnClickSelect");
			Tap(run, "SAUIManagementMenu.OnClickCharLevelUp");
			run.Do("tap SAUIManagementInfo.uiSpriteButtonLevelUp");
			run.RunUntilScreen("[SAUILevelUpFX]");
			run.RunUntilScreen("uiLabelName: 닌자\n  uiLabelLevel: Lv.2\n  uiLabelAmount: 0 / 10");
			Assert.Contains("uiLabelPiece: 0 / 20", run.Screen());
			Assert.Equal(1f, UI<SAUIManagementInfo>().uiSpriteButtonLevelUp.grayscale);
			Assert.Equal(2, Account(run).Chars[2].Lv);
			Assert.Equal(0, Account(run).Chars[2].Cnt);

			Relogin(run, a => { });
			Tap(run, "SAUILobbyMenu.OnClickCharacter");
			Assert.Contains("uiLabelName: 닌자\n    uiLabelLevel: Lv.2", run.Screen());
			AssertAgrees(run);
		}
	}
}
