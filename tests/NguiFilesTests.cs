/*
 * Exercises small NGUI-based game components one at a time: single and grouped toggles, the
 * animated value label, world-to-screen placement, the aspect-ratio manager, the play countdown,
 * damage numbers, message lines, lobby character drag rotation and the recycling scroll list.
 * Every test resets the engine first and then drives time with Engine.Frame and Engine.Run. Most
 * build their objects inactive, assign fields and only then activate them, so the components'
 * enable-time setup sees the wiring. Helpers make inactive objects, typed children, prefab
 * instances and a tagged main camera.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's small NGUI-facing files: toggles, the value counter, world-to-screen placement, the
// aspect watcher and the floating HUD rows, run on the engine and NGUI stand-ins.
[Collection("Engine")]
public class NguiFilesTests
{
	/// <summary>
	/// Made inactive so fields can be assigned before activation runs the component's start-up
	/// code.
	/// </summary>
	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		// Passing false keeps the child's local transform as set rather than preserving its world
		// position.
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// the prefab's blank, instantiated: its behaviour with a blank child for each field
	static T Spawn<T>() where T : Component
	{
		// Loads the prefab named after the type from UI/Prefabs in Resources, so the type and
		// asset names must match.
		return Object.Instantiate(Resources.Load<GameObject>("UI/Prefabs/" + typeof(T).Name)).GetComponent<T>();
	}

	static Camera MainCamera()
	{
		// Tagged MainCamera so that Camera.main finds it.
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		return go.AddComponent<Camera>();
	}

	[Fact]
	public void ToggleSingleSwitchesBetweenItsOnAndOffObjects()
	{
		Engine.Reset();
		GameObject go = Inactive("toggle");
		var toggle = go.AddComponent<GUIToggleSingle>();
		toggle.goON = new GameObject("on");
		toggle.goOFF = new GameObject("off");
		// Off is set before activation, so activation shows the off object and hides the on
		// object.
		toggle.m_IsOn = false;
		go.SetActive(true);
		Assert.False(toggle.goON.activeSelf);
		Assert.True(toggle.goOFF.activeSelf);

		// In the default type a click flips the state and swaps which object is shown.
		toggle.OnClick();
		Assert.True(toggle.isOn);
		Assert.True(toggle.goON.activeSelf);
		Assert.False(toggle.goOFF.activeSelf);

		// Semi_Auto leaves the switching to its owner.
		toggle.type = GUIToggleSingle.E_TYPE.Semi_Auto;
		toggle.OnClick();
		Assert.True(toggle.isOn);
	}

	/// <summary>
	/// Builds three tabs under tmButtons, each a white sprite with a toggle item, and three pages
	/// in listObj at matching indexes. The group is activated last, so its setup numbers the items
	/// 0, 1, 2.
	/// </summary>
	GUIToggle MakeGroup(GUIToggle.E_OVERLAP overlap, out GUIToggleItem[] items)
	{
		GameObject go = Inactive("group");
		var group = go.AddComponent<GUIToggle>();
		var buttons = new GameObject("buttons");
		buttons.transform.SetParent(go.transform, false);
		group.tmButtons = buttons.transform;
		group.listItem = new List<GUIToggleItem>();
		group.listObj = new List<GameObject>();
		group.eObject = GUIToggle.E_OBJECT.On;
		group.eOverlap = overlap;
		group.colorSelect = Color.red;
		items = new GUIToggleItem[3];
		for (int i = 0; i < 3; i++)
		{
			var sprite = Child<UISprite>(buttons, "tab" + i);
			sprite.color = Color.white;
			items[i] = sprite.gameObject.AddComponent<GUIToggleItem>();
			group.listObj.Add(new GameObject("page" + i));
		}
		go.SetActive(true);
		return group;
	}

	[Fact]
	public void ToggleGroupSelectsTheClickedTabAndShowsItsPage()
	{
		Engine.Reset();
		GUIToggleItem[] items;
		GUIToggle group = MakeGroup(GUIToggle.E_OVERLAP.Translate, out items);
		Assert.Equal(new[] { 0, 1, 2 }, System.Array.ConvertAll(items, i => i.nToggleNumber));

		// Clicking tab 2 gives it colorSelect, leaves the others white, and shows only page 2.
		items[2].OnClick();
		Assert.Equal(2, group.toggleSelected);
		Assert.Equal(Color.red, items[2].sprite.color);
		Assert.Equal(Color.white, items[0].sprite.color);
		Assert.True(group.listObj[2].activeSelf);
		Assert.False(group.listObj[0].activeSelf || group.listObj[1].activeSelf);

		items[1].OnClick();
		Assert.Equal(Color.white, items[2].sprite.color);
		Assert.Equal(Color.red, items[1].sprite.color);

		// Translate turns a tab off when it is clicked again; Keep leaves it on.
		items[1].OnClick();
		Assert.False(items[1].select);
		group.eOverlap = GUIToggle.E_OVERLAP.Keep;
		items[0].OnClick();
		items[0].OnClick();
		Assert.True(items[0].select);
	}

	[Fact]
	public void ValueAnimationWithABarTotalShowsProgressAndCountOverTotal()
	{
		Engine.Reset();
		GameObject go = Inactive("exp");
		var anim = go.AddComponent<GUIValueAnimation>();
		anim.uiLabelValue = Child<UILabel>(go, "label");
		anim.uiProgressValue = Child<UIProgressBar>(go, "bar");
		anim.duration = 0.1f;
		go.SetActive(true);
		anim.value = 0f;
		anim.progressBarTotal = 50f;

		// Target 30 over a 50 total finishes within the 0.3 s run (duration 0.1), so the label
		// reads 30/50 and the bar 30 / 50 = 0.6.
		anim.target = 30f;
		Engine.Run(0.3f);
		Assert.Equal("30/50", anim.uiLabelValue.text);
		Assert.Equal(0.6f, anim.uiProgressValue.value, 3);

		// With no bar total and the Time type, 65 is shown as minutes and seconds: 1 min 5 s gives
		// 01:05. The component is enabled again before the new target.
		anim.progressBarTotal = 0f;
		anim.type = GUIValueAnimation.E_TYPE.Time;
		anim.enabled = true;
		anim.target = 65f;
		Engine.Run(0.3f);
		Assert.Equal("01:05", anim.uiLabelValue.text);
	}

	[Fact]
	public void WorldToScreenPlacesTheElementOverItsTargetsScreenPoint()
	{
		Engine.Reset();
		GameObject go = Inactive("hud");
		var place = go.AddComponent<GUIWorldToScreen>();
		var ui = new GameObject("ui camera").AddComponent<Camera>();
		ui.orthographic = true;
		// An orthographic size of half the screen height makes one UI unit one pixel.
		ui.orthographicSize = Screen.height / 2f;
		place.uiCamera = ui;
		var target = new GameObject("target").transform;
		place.target = target;
		go.SetActive(true);
		Engine.Frame();
		// No main camera: the element stays hidden, and (placing once) stops.
		Assert.Equal(Vector3.zero, go.transform.localScale);
		Assert.False(place.enabled);

		Camera main = MainCamera();
		// Half the visible width at depth 10 is 10·tan(fov/2)·aspect; with a 60° view, tan 30° ≈
		// 0.577. A target at half of that, straight ahead, projects a quarter screen width right
		// of centre, which is Screen.width/4 in pixel units.
		float halfWidth = 10f * System.MathF.Tan(main.fieldOfView * 0.5f * Mathf.Deg2Rad) * main.aspect;
		target.position = new Vector3(halfWidth / 2f, 0f, 10f);
		place.enabled = true;
		// Re-enabling restores the scale to one before the next frame places the element.
		Assert.Equal(Vector3.one, go.transform.localScale);
		Engine.Frame();
		Assert.Equal(new Vector3(Screen.width / 4f, 0f, 0f), go.transform.localPosition);
		// Placement is done once, and the component turns itself off again.
		Assert.False(place.enabled);
	}

	[Fact]
	public void FitManagerNamesTheAspectAndReportsEachResize()
	{
		Engine.Reset();
		// The screen size is saved and restored in finally, so later tests see the original
		// resolution.
		int width = Screen.width, height = Screen.height;
		try
		{
			MainCamera();
			int resized = 0;
			GSingletonMono<SAUIFitManager>.Inst.callbackResize = () => resized++;
			// 1280/720 is 16:9; the ratio can be read right after SetResolution.
			Screen.SetResolution(1280, 720, true);
			Assert.Equal(SAUIFitManager.E_RATIO._16x9, SAUIFitManager.ratio);
			// The count is read after two frames; a third frame with no resolution change must add
			// no callback.
			Engine.Frame();
			Engine.Frame();
			int after = resized;
			Engine.Frame();
			Assert.Equal(after, resized);

			// 2160/1080 is 2:1, named 18x9, and the next frame reports exactly one resize.
			Screen.SetResolution(2160, 1080, true);
			Assert.Equal(SAUIFitManager.E_RATIO._18x9, SAUIFitManager.ratio);
			Engine.Frame();
			Assert.Equal(after + 1, resized);
			// 2436/1125 ≈ 2.17 counts as iPhone X, 1024/768 as 4:3, and 1280/800 as 16:10.
			Screen.SetResolution(2436, 1125, true);
			Assert.Equal(SAUIFitManager.E_RATIO._IPhoneX, SAUIFitManager.ratio);
			Screen.SetResolution(1024, 768, true);
			Assert.Equal(SAUIFitManager.E_RATIO._4x3, SAUIFitManager.ratio);
			Screen.SetResolution(1280, 800, true);
			Assert.Equal(SAUIFitManager.E_RATIO._16x10, SAUIFitManager.ratio);
		}
		finally { Screen.SetResolution(width, height, true); }
	}

	[Fact]
	public void CountDownShowsTheWholeSecondsLeftThenHidesItself()
	{
		Engine.Reset();
		var count = Spawn<SAUIPlayCountDown>();
		var pop = Child<TweenScale>(count.uiLabelCount.gameObject, "pop");
		// Two seconds left shows "2" and starts the pop tween on the count label. After 1.2 s, 0.8
		// s is left and "1" shows. After 2.5 s the time is out, and the view hides and
		// deactivates.
		count.leftTime = 2f;
		count.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
		Engine.Frame();
		Assert.Equal("2", count.uiLabelCount.text);
		Assert.True(pop.enabled);
		Engine.Run(1.2f);
		Assert.Equal("1", count.uiLabelCount.text);
		Assert.True(count.isShow);
		Engine.Run(1.3f);
		Assert.False(count.isShow);
		Assert.False(count.gameObject.activeSelf);
	}

	[Fact]
	public void DamageNumberFadesOutAndGoesBackToThePool()
	{
		Engine.Reset();
		var target = new GameObject("enemy").transform;
		// A negative amount is shown without its sign, bold and red, with the position tween off
		// and the number following the target through its world-to-screen placement.
		SAUIPlayDamage.Create(target, -50);
		var damage = Object.FindObjectOfType<SAUIPlayDamage>();
		// the prefab's wiring: the fade's end hides the number
		damage.tweenAlpha.onFinished.Add(new EventDelegate(damage, "OnEndTweenAlpha"));
		Assert.Equal("[b]50[-]", damage.uiLabelDamage.text);
		Assert.Equal(Color.red, damage.uiLabelDamage.color);
		Assert.False(damage.tweenPosition.enabled);
		Assert.Same(target, damage.uiWorldToScreen.target);
		Assert.True(damage.isShow && damage.poolUse);

		// 0.8 s lets the fade end; its onFinished hides the number and frees its pool slot.
		Engine.Run(0.8f);
		Assert.False(damage.tweenAlpha.enabled);
		Assert.False(damage.isShow);
		Assert.False(damage.poolUse);

		// the next number reuses the pooled one
		SAUIPlayDamage.Create(target, 20);
		// Create takes the freed instance, so the same object shows again, this time green with
		// the position tween on.
		Assert.True(damage.isShow);
		Assert.Equal(Color.green, damage.uiLabelDamage.color);
		Assert.True(damage.tweenPosition.enabled);
	}

	[Fact]
	public void MessageLinePopsInWaitsThenFadesAndCloses()
	{
		Engine.Reset();
		var item = Spawn<SAUIPlayMessageItem>();
		var show = Child<TweenScale>(item.gameObject, "show");
		// With 0.1 s tweens, the pop, wait and fade all fit within the 0.6 s run.
		show.duration = 0.1f;
		item.tweenActive = new UITweener[] { show };
		item.tweenAlpha.duration = 0.1f;
		// the prefab's wiring: the show tween starts the fade, the fade's end closes the line
		show.onFinished.Add(new EventDelegate(item, "OnEndTweenShow"));
		item.tweenAlpha.onFinished.Add(new EventDelegate(item, "OnEndTweenClose"));
		item.gameObject.SetActive(false);

		// SetText activates the line and sets its text; the fade must not start before the show
		// tween ends.
		item.SetText("kill", Color.yellow);
		Assert.True(item.gameObject.activeSelf);
		Assert.Equal("kill", item.uiLabelMessage.text);
		Assert.False(item.tweenAlpha.enabled);
		Engine.Frame();
		Assert.True(show.enabled);
		Engine.Run(0.6f);
		Assert.False(item.gameObject.activeSelf);
	}

	[Fact]
	public void DraggingTheLobbyCharacterTurnsItAroundY()
	{
		Engine.Reset();
		var rotate = new GameObject("drag").AddComponent<SAUILobbyCharRotate>();
		rotate.tmRotate = new GameObject("char").transform;
		// A drag of 30 along x turns the object −30° about Y, read back as 330. The y part of the
		// drag leaves the x rotation at 0.
		rotate.gameObject.SendMessage("OnDrag", new Vector2(30f, 5f));
		Assert.Equal(330f, rotate.tmRotate.localRotation.eulerAngles.y, 2);
		Assert.Equal(0f, rotate.tmRotate.localRotation.eulerAngles.x, 2);
	}
	[Fact]
	public void RecyclingListBindsAWindowOfRowsAndMovesThemAsItScrolls()
	{
		Engine.Reset();
		GameObject go = Inactive("list");
		var panel = go.AddComponent<UIPanel>();
		panel.clipping = UIPanel.Clipping.SoftClip;
		// The 500-high clip region with 100-high cells fits 5 rows; the list creates 31 rows, the
		// 5 plus 26 more.
		panel.baseClipRegion = new Vector4(0f, 0f, 400f, 500f);
		var scroll = go.AddComponent<UIScrollView>();
		scroll.movement = UIScrollView.Movement.Vertical;
		var grid = Child<UIGrid>(go, "grid");
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		var list = go.AddComponent<GUIScrollViewRecycle>();
		list.uiPanel = panel;
		list.uiScrollView = scroll;
		list.uiGrid = grid;
		go.SetActive(true);
		Assert.Equal(5 + 26, list.viewItemTotal);

		list.Init<SAUIWaitRoomPlayerItem>();
		list.callbackSet = (i, row) => ((SAUIWaitRoomPlayerItem)row).SetData("row" + i);
		// Binding 100 items fills rows 0 to 30 with data 0 to 30. Row i sits at y = −i·100, so row
		// 30 is at −3000.
		list.UpdateData(100);
		List<GUIBase> rows = list.listViewItem;
		Assert.Equal(31, rows.Count);
		Assert.Equal("row30", ((SAUIWaitRoomPlayerItem)rows[30]).uiLabelNickName.text);
		Assert.Equal(-3000f, rows[30].tmCache.localPosition.y);
		Assert.True(panel.enabled);

		// twenty rows down: the window follows one row a frame, recycling the top rows to the end
		scroll.transform.localPosition += new Vector3(0f, 2000f, 0f);
		for (int i = 0; i < 25; i++) Engine.Frame();
		// After the frames the bound range is data 7 to 37. The last row shows row37 at −37 × 100
		// = −3700, and the first row was rebound to row7.
		var last = (SAUIWaitRoomPlayerItem)rows[rows.Count - 1];
		Assert.Equal("row37", last.uiLabelNickName.text);
		Assert.Equal(-3700f, last.tmCache.localPosition.y);
		Assert.Equal("row7", ((SAUIWaitRoomPlayerItem)rows[0]).uiLabelNickName.text);

		// a shorter list goes back to the top and hides the rows it does not need
		list.UpdateData(10);
		// Only 10 of the 31 rows stay active, and the scroll offset returns to zero.
		Assert.Equal(10, rows.FindAll(r => r.gameObject.activeSelf).Count);
		Assert.Equal(Vector3.zero, scroll.transform.localPosition);
	}
}
