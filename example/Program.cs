// The example: the host's part for the framework's library parts that the game itself never creates or
// calls (FPS overlay, animation cues, GPS, sharing, tick and stack logs, ads, LeanTween's demo, the recycled
// list and the toggles). Each is created on the engine stand-in, called once and run for a few frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Example
{
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	static void Main()
	{
		// GFPS: one overlay counts the frames of each second.
		GFPS fps = GFPS.Create();
		Engine.Run(1.2f);
		Console.WriteLine("GFPS: FPS:" + fps.fps);

		// GFX: an effect and a sound cue on the "Attack" state of an animation.
		GameObject hero = new GameObject("Hero");
		GFX fx = hero.AddComponent<GFX>();
		fx.callback = state => Console.WriteLine("GFX: cue played on state " + state);
		fx.AddEffect("Attack", 0f, "Prefabs/Effect/Hit", false, hero.transform, false);
		fx.AddSound("Attack", 0f, "Sound/Hit", false, hero.transform);
		Engine.Frame();
		fx.OnAniStateEnter("Attack", 0f, 1f);
		fx.OnAniStateUpdate("Attack", 0.5f, 1f);
		foreach (Transform t in hero.transform)
			Console.WriteLine("GFX: effect under Hero: " + t.name);
		foreach (GSound sound in GSingletonMono<GSoundManager>.Inst.GetComponentsInChildren<GSound>())
			Console.WriteLine("GFX: sound playing: " + sound.name);

		// GGPS: reads the location once at start; the device has none.
		GGPS gps = new GameObject("GPS").AddComponent<GGPS>();
		Engine.Frame();
		Console.WriteLine("GGPS: location enabled " + Input.location.isEnabledByUser + ", location left default " + gps.locationInfo.Equals(default(LocationInfo)));

		// GSharing: the picture's path on the device, then the share sheet.
		string file = GSharing.GetFileName("shot.png");
		Console.WriteLine("GSharing: file " + file);
		GSharing.Send("subject", "text", file);

		// GTickCheck and GStackTrace: a timed wait and the calls that led here.
		GTickCheck tick = new GTickCheck("wait 100 ms");
		System.Threading.Thread.Sleep(100);
		tick.Log();
		GStackTrace.Log();

		// GIronSourceManager: ads, asked for a rewarded video and an interstitial.
		GIronSourceManager ads = GSingletonMono<GIronSourceManager>.Inst;
		ads.Init("example");
		Engine.Frame();
		Console.WriteLine("GIronSourceManager: reward ready " + ads.isReadyReward + ", interstitial ready " + ads.isReadyInterstitial);
		ads.ShowReward("DefaultRewardedVideo", (failed, name, amount) => Console.WriteLine("GIronSourceManager: reward ended, failed " + failed + ", amount " + amount));
		ads.ShowInterstitial((failed, name, amount) => Console.WriteLine("GIronSourceManager: interstitial ended, failed " + failed));

		// TestingRigidbodyCS: the scene holds Sphere1; it turns, then moves toward (2,0,7).
		GameObject ball = new GameObject("Sphere1");
		new GameObject("Test").AddComponent<TestingRigidbodyCS>();
		Engine.Run(1.5f);
		Console.WriteLine("TestingRigidbodyCS: Sphere1 turned " + ball.transform.rotation.eulerAngles.z + " about z, at " + ball.transform.position);

		// GUIScrollViewRecycle: 100 rows shown through the rows that fit the panel.
		GameObject list = new GameObject("List");
		list.SetActive(false);
		UIPanel panel = list.AddComponent<UIPanel>();
		panel.clipping = UIPanel.Clipping.SoftClip;
		panel.baseClipRegion = new Vector4(0f, 0f, 400f, 500f);
		UIScrollView scroll = list.AddComponent<UIScrollView>();
		scroll.movement = UIScrollView.Movement.Vertical;
		UIGrid grid = Child<UIGrid>(list, "Grid");
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		GUIScrollViewRecycle recycle = list.AddComponent<GUIScrollViewRecycle>();
		recycle.uiPanel = panel;
		recycle.uiScrollView = scroll;
		recycle.uiGrid = grid;
		list.SetActive(true);
		recycle.Init<SAUIWaitRoomPlayerItem>();
		recycle.callbackSet = (i, row) => ((SAUIWaitRoomPlayerItem)row).SetData("row" + i);
		recycle.UpdateData(100);
		scroll.transform.localPosition += new Vector3(0f, 2000f, 0f);
		Engine.Run(0.5f);
		List<GUIBase> rows = recycle.listViewItem;
		Console.WriteLine("GUIScrollViewRecycle: " + rows.Count + " rows for 100, after scrolling down the first shows "
			+ ((SAUIWaitRoomPlayerItem)rows[0]).uiLabelNickName.text + ", the last " + ((SAUIWaitRoomPlayerItem)rows[rows.Count - 1]).uiLabelNickName.text);

		// GUIToggle with GUIToggleItem: three tabs, each showing its page.
		GameObject tabs = new GameObject("Tabs");
		tabs.SetActive(false);
		GUIToggle group = tabs.AddComponent<GUIToggle>();
		group.tmButtons = Child<Transform>(tabs, "Buttons");
		group.listItem = new List<GUIToggleItem>();
		group.listObj = new List<GameObject>();
		group.eObject = GUIToggle.E_OBJECT.On;
		group.colorSelect = Color.red;
		GUIToggleItem[] items = new GUIToggleItem[3];
		for (int i = 0; i < 3; i++)
		{
			items[i] = Child<UISprite>(group.tmButtons.gameObject, "Tab" + i).gameObject.AddComponent<GUIToggleItem>();
			group.listObj.Add(new GameObject("Page" + i));
		}
		tabs.SetActive(true);
		items[2].OnClick();
		Console.WriteLine("GUIToggle: selected " + group.toggleSelected + ", pages shown " + group.listObj.FindAll(p => p.activeSelf).ConvertAll(p => p.name)[0]);

		// GUIToggleSingle: one switch between its on and off objects.
		GameObject single = new GameObject("Switch");
		single.SetActive(false);
		GUIToggleSingle toggle = single.AddComponent<GUIToggleSingle>();
		toggle.goON = new GameObject("On");
		toggle.goOFF = new GameObject("Off");
		toggle.m_IsOn = false;
		single.SetActive(true);
		for (int i = 0; i < 2; i++)
		{
			Console.WriteLine("GUIToggleSingle: on " + toggle.isOn + ", On shown " + toggle.goON.activeSelf + ", Off shown " + toggle.goOFF.activeSelf);
			toggle.OnClick();
		}
	}
}
