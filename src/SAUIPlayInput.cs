/*
 * Turns touch pads and keyboard keys into movement and skill use for the local player. Update
 * builds a camera-relative move vector and sends keys 1, 2 and 4 through the same press and
 * release path the skill buttons use. LateUpdate advances any charge gauge and picks the attack
 * direction from the selected pad or from an auto-target search. A press fires at once, retries
 * every 0.1 seconds until the skill is ready, or starts a charge that the release fires. While the
 * OnUsedSkill coroutine runs, it blocks new presses and releases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SAUIPlayInput : GUIBase
{
	/// <summary>
	/// Names the three skill slots. Their order matches the tmSkillButton indices that
	/// _UpdateSkillItem passes to _GetItem: 0 attack, 1 weapon, 2 character skill.
	/// </summary>
	public enum E_SKILL_BUTTON
	{
		Attack,
		Weapon,
		Char,
		Total
	}

	public SAUIPlayDPad uiPlayDPadDir;

	public SAUIPlayDPad uiPlayDPadAttack;

	public SAUIPlayDPad uiPlayDPadWeapon;

	public SAUIPlayDPad uiPlayDPadChar;

	/// <summary>
	/// Indexed 0 attack, 1 weapon, 2 character skill. Awake reads a Collider from each entry, and
	/// OnPressSkill and _GetItem read an SAUIPlayDPad from each.
	/// </summary>
	public Transform[] tmSkillButton;

	public UISprite uiSpriteDir;

	public GameObject goCancel;

	public float maxDistanceDir = 60f;

	public Transform tmPivot;

	public BoxCollider boxColliderTouch;

	public TweenAlpha tweenAttack;

	public TweenAlpha tweenChar;

	public TweenAlpha tweenWeapon;

	public TweenAlpha tweenDir;

	private SAObject m_objAutoTarget;

	/// <summary>
	/// Holds the button colliders that _EnabledActionButton switches on and off, so that other
	/// buttons cannot be pressed while one is in use.
	/// </summary>
	private List<Collider> m_listDPadAction = new List<Collider>();

	/// <summary>
	/// The button currently held down. OnUnpressSkill ignores a release from any other button.
	/// </summary>
	private Transform m_tmPressedButton;

	/// <summary>
	/// Set only when a press starts a charge, that is when the press type is neither None nor
	/// PressDown. LateUpdate fills the gauge from it, and OnUnpressSkill fires it.
	/// </summary>
	private SAUISkillItem m_uiUseSkillItem;

	private SACSVSkill.E_UI_INPUT m_eUIInput;

	private SAUIPlayDPad m_uiPlayDPadSelect;

	/// <summary>
	/// Holds the attack skill ID, that attack's charge skill ID and the weapon skill ID, rebuilt
	/// whenever either slot ID changes. _HasSkill checks against this list.
	/// </summary>
	private List<int> m_listWeaponSkillID = new List<int>();

	/// <summary>
	/// Non-null while OnUsedSkill runs. During that time presses and releases return early and
	/// Update holds the player still.
	/// </summary>
	private Coroutine m_coroutineSkill;

	/// <summary>
	/// The button whose press failed because the skill was not ready. _OnInvokeActionReserve
	/// presses it again every 0.1 seconds.
	/// </summary>
	private Transform m_tmActionReserve;

	private Vector3 m_vMoveDir = Vector3.zero;

	private Vector3 m_vAttackDir = Vector3.zero;

	/// <summary>
	/// Seconds the current charge has been held. It is compared with the skill's pressSkillTime.
	/// </summary>
	private float m_fGaugeTime;

	/// <summary>
	/// The player's HP when the gauge was last reset. LateUpdate drops the charge if current HP
	/// falls below it.
	/// </summary>
	private GCryptValue<int> m_cvGaugeCheckHP;

	/// <summary>
	/// The last attack and weapon skill IDs that were seen. Setting them to 0 in Show forces
	/// _UpdateSkillItem to rebuild both items whenever the slot IDs are non-zero.
	/// </summary>
	private GCryptValue<int> m_cvAttackID;

	private GCryptValue<int> m_cvWeaponID;

	private SAUISkillItem m_uiSkillItemAttack;

	private SAUISkillItem m_uiSkillItemWeapon;

	private SAUISkillItem m_uiSkillItemChar;

	/// <summary>
	/// When true and the selected pad has not been moved, LateUpdate points the pad at the
	/// auto-target once and then clears this flag.
	/// </summary>
	private bool m_IsAutoTarget;

	/// <summary>
	/// True from a PressDown skill's ready send until the button is released. While it is false,
	/// Update clears the player's pressSkillID each frame.
	/// </summary>
	private bool m_IsUsePressDownSkill;

	/// <summary>
	/// Raised only inside CancelSkill, so that OnUnpressSkill takes its reset branch instead of
	/// firing.
	/// </summary>
	private bool m_IsCancelSkill;

	public Vector3 dirAutoTarget { get; set; }

	public SAUIPlayDPad uiPlayDPadSelect => m_uiPlayDPadSelect;

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}
		// Clears all input state on show. The attack and weapon IDs go to 0 so that the following
		// _UpdateSkillItem call fetches fresh items.
		if (IsShow)
		{
			_ShowButtonCancel(false);
			m_tmPressedButton = null;
			m_uiUseSkillItem = null;
			m_eUIInput = SACSVSkill.E_UI_INPUT.None;
			m_vMoveDir = Vector3.zero;
			m_vAttackDir = Vector3.zero;
			m_uiPlayDPadSelect = null;
			m_tmActionReserve = null;
			m_fGaugeTime = 0f;
			m_IsAutoTarget = false;
			m_cvAttackID.value = 0;
			m_cvWeaponID.value = 0;
			// Items are fetched before the gauge reset, and the gauge reset re-applies the skill
			// slot UI type only when a charging item exists.
			_UpdateSkillItem();
			_ResetGaugeTime();
			_EnabledActionButton(null, enabled: true);
			dirAutoTarget = Vector3.zero;
		}
		else
		{
			// Hides the skill items placed under each button. The inactive ones are included
			// because true is passed to GetComponentInChildren.
			for (int i = 0; i < tmSkillButton.Length; i++)
			{
				SAUISkillItem componentInChildren = tmSkillButton[i].GetComponentInChildren<SAUISkillItem>(true);
				if (null != componentInChildren)
				{
					componentInChildren.Show(IsShow: false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				}
			}
			// Stops an unfinished cast and the retry timer so that neither can run against a
			// hidden UI.
			if (m_coroutineSkill != null)
			{
				StopCoroutine(m_coroutineSkill);
				m_coroutineSkill = null;
			}
			if (null != m_tmActionReserve)
			{
				CancelInvoke("_OnInvokeActionReserve");
				m_tmActionReserve = null;
			}
			// With the character item cleared, the next _UpdateSkillItem fetches a new one,
			// because that slot is only refreshed when its item is null.
			m_uiSkillItemAttack = null;
			m_uiSkillItemWeapon = null;
			m_uiSkillItemChar = null;
			// Puts each button's fade tween back to fully visible and active, ready for the next
			// show.
			tweenAttack.enabled = false;
			tweenAttack.gameObject.SetActive(value: true);
			tweenAttack.GetComponent<UIWidget>().alpha = 1f;
			tweenChar.enabled = false;
			tweenChar.gameObject.SetActive(value: true);
			tweenChar.GetComponent<UIWidget>().alpha = 1f;
			tweenWeapon.enabled = false;
			tweenWeapon.gameObject.SetActive(value: true);
			tweenWeapon.GetComponent<UIWidget>().alpha = 1f;
			tweenDir.enabled = false;
			tweenDir.gameObject.SetActive(value: true);
			tweenDir.GetComponent<UIWidget>().alpha = 1f;
		}
		return true;
	}

	public override void Awake()
	{
		base.Awake();
		_FitPosition();
		// Adds _FitPosition to the resize callback chain, so the layout is redone on every screen
		// resize as well as once here.
		GSingletonMono<SAUIFitManager>.Inst.callbackResize = (Action)Delegate.Combine(GSingletonMono<SAUIFitManager>.Inst.callbackResize,
			new Action(_FitPosition));
		// Builds the collider list in tmSkillButton order. _EnabledActionButton relies on it.
		for (int i = 0; i < tmSkillButton.Length; i++)
		{
			m_listDPadAction.Add(tmSkillButton[i].GetComponent<Collider>());
		}
	}

	/// <summary>
	/// Does nothing until both the local player and the camera exist, because every step below
	/// dereferences them.
	/// </summary>
	private void Update()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer || null == SACamera.Inst)
		{
			return;
		}
		_UpdateSkillItem();
		// Keys map to buttons as 1 to weapon (index 1), 2 to character (index 2) and 4 to attack
		// (index 0). The pad is marked pressed so that it behaves like a touch.
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			OnPressSkill(tmSkillButton[1]);
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = true;
			}
		}
		// On key release the pad is reset before the unpress, so the pad's direction is cleared as
		// the skill is released.
		if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = false;
				m_uiPlayDPadSelect.Reset();
			}
			OnUnpressSkill(tmSkillButton[1]);
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			OnPressSkill(tmSkillButton[2]);
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = true;
			}
		}
		if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = false;
				m_uiPlayDPadSelect.Reset();
			}
			OnUnpressSkill(tmSkillButton[2]);
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			OnPressSkill(tmSkillButton[0]);
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = true;
			}
		}
		if (Input.GetKeyUp(KeyCode.Alpha4))
		{
			if (null != m_uiPlayDPadSelect)
			{
				m_uiPlayDPadSelect.isPressed = false;
				m_uiPlayDPadSelect.Reset();
			}
			OnUnpressSkill(tmSkillButton[0]);
		}
		// The keyboard axes and the direction pad add together. For example, Horizontal 1 with a
		// pad x of 0.5 gives x = 1.5, and the result is then normalized. A zero vector stays zero
		// after Normalize.
		Vector2 dir = uiPlayDPadDir.dir;
		float x = Input.GetAxisRaw("Horizontal") + dir.x;
		float y = Input.GetAxisRaw("Vertical") + dir.y;
		m_vMoveDir = SACamera.Inst.xAxis * x + SACamera.Inst.yAxis * y;
		m_vMoveDir.Normalize();
		// The InvDir buff mirrors the move direction on the ground plane by flipping x and z.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.buff.Has(SACSVBuff.E_TYPE.InvDir))
		{
			m_vMoveDir.x = 0f - m_vMoveDir.x;
			m_vMoveDir.z = 0f - m_vMoveDir.z;
		}
		// Movement passes through only when no charge is active or the charging skill allows
		// moving, no cast coroutine runs and no emotion plays. Otherwise a zero vector stops the
		// player.
		if ((null == m_uiUseSkillItem || m_uiUseSkillItem.csv.enableMovingReady.value) && m_coroutineSkill == null && !GSingletonMono<SAPlayManager>.Inst.myPlayer.playEmotion)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SetMoving(m_vMoveDir);
		}
		else
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SetMoving(Vector3.zero);
		}
		// While HP is 0 the skill slot UI is reset every frame.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.hp == 0)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.ResetUI(IsSendClear: false, IsIgnoreActionReady: true);
		}
		// Keeps pressSkillID set only while a PressDown skill is held.
		if (!m_IsUsePressDownSkill && null != GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID = 0;
		}
	}

	/// <summary>
	/// Positions the pivot and sizes the touch box per screen ratio. For example, 4x3 raises the
	/// box centre to y 117 and extends it to 950 high, while unknown ratios fall back to a 600 by
	/// 720 box at the origin.
	/// </summary>
	private void _FitPosition()
	{
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmPivot.localPosition = Vector3.zero;
			boxColliderTouch.center = new Vector3(0f, 38f, 0f);
			boxColliderTouch.size = new Vector3(600f, 800f, 0f);
			break;
		case SAUIFitManager.E_RATIO._IPhoneX:
			tmPivot.localPosition = new Vector3(-20f, -10f, 0f);
			boxColliderTouch.center = Vector3.zero;
			boxColliderTouch.size = new Vector3(600f, 720f, 0f);
			break;
		case SAUIFitManager.E_RATIO._4x3:
			tmPivot.localPosition = Vector3.zero;
			boxColliderTouch.center = new Vector3(0f, 117f, 0f);
			boxColliderTouch.size = new Vector3(600f, 950f, 0f);
			break;
		default:
			tmPivot.localPosition = Vector3.zero;
			boxColliderTouch.center = Vector3.zero;
			boxColliderTouch.size = new Vector3(600f, 720f, 0f);
			break;
		}
	}

	/// <summary>
	/// Called back by the player's skill component, which _UpdateSkillItem registers. It releases
	/// any held button and drops the pad selection.
	/// </summary>
	public void OnPressSkillReset(int skillID)
	{
		GSingletonMono<SAPlayManager>.Inst.myPlayer.OnPressSkillReset(skillID);
		if (null != m_tmPressedButton)
		{
			OnUnpressSkill(m_tmPressedButton);
		}
		m_uiPlayDPadSelect = null;
	}

	/// <summary>
	/// Runs after Update so the charge gauge and attack direction are computed from this frame's
	/// input.
	/// </summary>
	private void LateUpdate()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		if (null != m_uiUseSkillItem)
		{
			// The gauge grows only for charge skills while no cast runs and the skill is ready.
			// For example, with pressSkillTime 1.5 and 0.75 seconds held, the amount is 0.5.
			if (m_uiUseSkillItem.csv.pressSkillID.value != 0 && m_coroutineSkill == null)
			{
				if (m_uiUseSkillItem.csv.pressSkillTime.value > m_fGaugeTime && GSingletonMono<SAPlayManager>.Inst.myPlayer
					.IsSkillReady(m_uiUseSkillItem.csv.id.value, false))
				{
					m_fGaugeTime += GDateTime.smoothDeltaTime;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiGauge.amount = Mathf.Clamp01(m_fGaugeTime / m_uiUseSkillItem.csv.pressSkillTime
						.value);
					// Once full, the slot UI switches to the charged skill's data, one auto-aim
					// snap is re-armed, and the cancel button appears.
					if (m_uiUseSkillItem.csv.pressSkillTime.value <= m_fGaugeTime)
					{
						SACSVSkill.S_Data data = GSingleton<SACSVManager>.Inst.skill.GetData(m_uiUseSkillItem.csv.pressSkillID.value);
						GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot
							.SetUIType(data, m_uiUseSkillItem.csvLevel, GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.size.value);
						m_IsAutoTarget = true;
						_ShowButtonCancel(show: true);
					}
				}
				// Only an HP drop since the gauge reset cancels the charge. It then resets the
				// gauge and UI, re-enables the buttons and releases the pad.
				if (m_cvGaugeCheckHP.value != GSingletonMono<SAPlayManager>.Inst.myPlayer.hp && m_cvGaugeCheckHP.value > GSingletonMono<SAPlayManager>.Inst.myPlayer
					.hp)
				{
					_ResetGaugeTime();
					_ResetUI();
					_EnabledActionButton(m_tmPressedButton, enabled: true);
					if (null != m_uiPlayDPadSelect)
					{
						m_uiPlayDPadSelect.OnPress(isPress: false);
						m_uiPlayDPadSelect = null;
					}
					m_tmPressedButton = null;
					m_uiUseSkillItem = null;
				}
			}
		}
		// With no pad held, the attack direction comes from the auto-target, searched in a full
		// 360 degrees within the slot's max distance.
		if (null == m_uiPlayDPadSelect)
		{
			dirAutoTarget = Vector3.zero;
			if (GSingletonMono<SAUserManager>.Inst.autoTarget)
			{
				// True only when the current map's type is Blackout.
				bool IsBlackOutMap = ((GSingletonMono<SAPlayManager>.Inst.csvMap.type.value != SACSVMap.E_TYPE.Blackout) ? false : true);
				GList<SAObject> gList = GSingletonMono<SAPlayManager>.Inst.SearchIndexList(GSingletonMono<SAPlayManager>.Inst.myPlayer, 360f, GSingletonMono<SAPlayManager>.Inst.myPlayer
					.skillSlot.maxDistance, 0f, GSingletonMono<SAPlayManager>.Inst.myPlayer.team, SACSVSkill.E_TARGET.Enemy, IsAlive: true,
					IsBlackOutMap);
				m_objAutoTarget = null;
				if (gList != null)
				{
					// Walks backwards so RemoveAt does not skip entries. It drops targets that are
					// fully transparent, or hidden without a change-character buff.
					int j = gList.Count;
					while (j > 0)
					{
						SAObject sAObject = gList[--j];
						if (Mathf.Approximately(sAObject.alpha, 0f) || (!sAObject.setVisible && !sAObject.buff.isChangeChar))
						{
							gList.RemoveAt(j);
						}
					}
					// Takes the first remaining entry and stores the unit direction to it for both
					// dirAutoTarget and the attack direction.
					if (0 < gList.Count)
					{
						m_objAutoTarget = gList[0];
						dirAutoTarget = (m_objAutoTarget.tmCache.position - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).normalized;
						m_vAttackDir = dirAutoTarget;
					}
				}
			}
			else
			{
				m_objAutoTarget = null;
			}
		}
		else
		{
			Vector2 dir = m_uiPlayDPadSelect.dir;
			// A pad with squared length under 0.0001 (length under 0.01) counts as unmoved. In
			// that case the pad is aimed at the auto-target once: posRate is the offset divided by
			// max distance on x and z, and dir is the screen-space offset.
			if (0.0001f > dir.sqrMagnitude && m_IsAutoTarget)
			{
				if (null != m_objAutoTarget)
				{
					Vector3 position = m_objAutoTarget.tmCache.position - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position;
					Vector3 zero = Vector3.zero;
					zero.x = position.x / GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.maxDistance;
					zero.z = position.z / GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.maxDistance;
					m_uiPlayDPadSelect.posRate = zero;
					m_uiPlayDPadSelect.dir = Camera.main.WorldToScreenPoint(m_objAutoTarget.tmCache.position) - Camera.main.WorldToScreenPoint(GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
					dir = m_uiPlayDPadSelect.dir;
				}
				m_IsAutoTarget = false;
			}
			m_vAttackDir = SACamera.Inst.xAxis * dir.x + SACamera.Inst.yAxis * dir.y;
			// If the pad gives no usable direction, the player's forward vector is used, so
			// UpdateInput always receives a direction.
			if (0.0001f >= m_vAttackDir.sqrMagnitude)
			{
				m_vAttackDir = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.forward;
			}
			else
			{
				m_vAttackDir.Normalize();
			}
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.UpdateInput(m_eUIInput, m_vAttackDir, m_uiPlayDPadSelect.posRate);
			// While a pressed skill that forbids moving is active, the synced object is turned to
			// face the attack direction.
			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync && GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID != 0)
			{
				SACSVSkill.S_Data data2 = GSingleton<SACSVManager>.Inst.skill.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID);
				if (!data2.enableMovingUse.value)
				{
					GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.rotation = Quaternion.LookRotation(m_vAttackDir, Vector3.up);
					GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.ResetPos();
				}
			}
		}
	}

	/// <summary>
	/// The flag is raised only for the duration of the call, so the held button is released through
	/// the reset branch without firing. Nothing happens if no button is held or a cast is running.
	/// </summary>
	public void CancelSkill()
	{
		m_IsCancelSkill = true;
		OnUnpressSkill(m_tmPressedButton);
		m_IsCancelSkill = false;
	}

	private void _ShowButtonCancel(bool show)
	{
		goCancel.SetActive(show);
	}

	/// <summary>
	/// A skill counts as owned when it is the character skill or appears in the attack and weapon
	/// list.
	/// </summary>
	private bool _HasSkill(int skillID)
	{
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.charSkillID == skillID)
		{
			return true;
		}
		if (m_listWeaponSkillID.Contains(skillID))
		{
			return true;
		}
		return false;
	}

	public void OnPressSkill(Transform tm)
	{
		// A press is ignored until the networked player object exists with sync enabled, or while
		// a cast runs or the player is riding.
		if (null == tm || null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || !GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync)
		{
			return;
		}
		if (m_coroutineSkill != null)
		{
			return;
		}
		SAUISkillItem component = tm.GetComponentInChildren<SAUISkillItem>();
		if (null == component)
		{
			return;
		}
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.ride == true)
		{
			return;
		}
		m_uiPlayDPadSelect = tm.GetComponent<SAUIPlayDPad>();
		// Assigns this pad's cancel callback and shows a direction only for skills with a UI input
		// type.
		m_uiPlayDPadSelect.callbackCancel = CancelSkill;
		m_uiPlayDPadSelect.isShowDir = ((component.csv.uiInput.value != SACSVSkill.E_UI_INPUT.None) ? true : false);
		m_uiUseSkillItem = null;
		// The cancel button stays hidden for delayed or chargeable skills. LateUpdate shows it
		// when the charge fills.
		if (0f < component.csv.pressApplyDelay.value || component.csv.pressSkillID.value != 0)
		{
			_ShowButtonCancel(show: false);
		}
		else
		{
			_ShowButtonCancel(show: true);
		}
		if (component.csv.uiInput.value == SACSVSkill.E_UI_INPUT.UIPos)
		{
			// For UIPos input, the pad radius is the distance divided by 10 and multiplied by 120,
			// capped at 110. For example, distance 5 gives 60 and distance 10 gives 120, which is
			// capped to 110.
			float num = component.csv.distance.value / 10f * 120f;
			m_uiPlayDPadSelect.type = SAUIPlayDPad.E_TYPE.Absolute;
			m_uiPlayDPadSelect.maxDistanceDir = Mathf.Min(num, 110f);
		}
		else
		{
			m_uiPlayDPadSelect.type = SAUIPlayDPad.E_TYPE.Rotate;
		}
		// PressDown sends the ready at once and records the pressed skill's ID, level and time
		// limit. The limit is limitTime multiplied by 1000 and rounded up, then added to the
		// current timestamp.
		if (component.csv.pressType.value == SACSVSkill.E_PRESS_TYPE.PressDown)
		{
			if (GSingletonMono<SAPlayManager>.Inst.myPlayer.IsSkillReady(component.csv.id.value, true) && _HasSkill(component.csv.id.value))
			{
				m_tmActionReserve = null;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady(component.csv.id.value, component.csvLevel.level.value, m_vAttackDir, false);
				m_IsUsePressDownSkill = true;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID = component.csv.id.value;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillLevel = component.csvLevel.level.value;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.skillLimitTimestamp =
					GSingletonPun<GPhotonManager>.Inst.timeStamp +
					Mathf.CeilToInt(component.csv.limitTime.value * 1000f);
			}
			else if (!component.csv.isCharSkill.value)
			{
				m_tmActionReserve = tm;
				if (!IsInvoking("_OnInvokeActionReserve"))
				{
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.UseMP(component.csv.mp.value);
					InvokeRepeating("_OnInvokeActionReserve", 0.1f, 0.1f);
				}
			}
		}
		else
		{
			if (!component.csv.isCharSkill.value)
			{
				GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.UseMP(component.csv.mp.value);
			}
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.SetUIType(component.csv, component.csvLevel,
				GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.size.value);
			// Press type None fires on press through the coroutine. Any other press type starts a
			// charge that the release completes.
			if (component.csv.pressType.value == SACSVSkill.E_PRESS_TYPE.None)
			{
				if (GSingletonMono<SAPlayManager>.Inst.myPlayer.IsSkillReady(component.csv.id.value, true))
				{
					m_tmActionReserve = null;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
					GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady(component.csv.id.value, component.csvLevel.level.value,
						GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.forward, false);
					m_coroutineSkill = StartCoroutine(OnUsedSkill(component.csv.id.value, component.csvLevel.level.value, component.costumeBuffID, component.costumeTarget));
				}
				else if (!component.csv.isCharSkill.value)
				{
					m_tmActionReserve = tm;
					if (!IsInvoking("_OnInvokeActionReserve"))
					{
						InvokeRepeating("_OnInvokeActionReserve", 0.1f, 0.1f);
					}
				}
			}
			else
			{
				_ResetGaugeTime();
				m_uiUseSkillItem = component;
				m_eUIInput = component.csv.uiInput.value;
				m_IsAutoTarget = true;
				m_tmActionReserve = null;
			}
		}
		// The pressed button is recorded for every press that got past the guards. All other
		// buttons are disabled until release or the cast ends.
		m_tmPressedButton = tm;
		_EnabledActionButton(tm, enabled: false);
	}

	public void OnUnpressSkill(Transform tm)
	{
		if (null == tm || null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || !GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync)
		{
			return;
		}
		if (m_coroutineSkill != null)
		{
			return;
		}
		// Only the release of the button that was pressed is handled.
		if (m_tmPressedButton != tm)
		{
			return;
		}
		if (null != m_uiUseSkillItem)
		{
			// Fires the charged skill on release if it is ready and not cancelled. Otherwise the
			// UI is reset and the buttons are re-enabled.
			if (!m_IsCancelSkill && GSingletonMono<SAPlayManager>.Inst.myPlayer.IsSkillReady(m_uiUseSkillItem.csv.id.value, true))
			{
				int skillID = m_uiUseSkillItem.csv.id.value;
				int skillLevel = m_uiUseSkillItem.csvLevel.level.value;
				_EnabledActionButton(null, enabled: false);
				// For PressDownUp, a full gauge swaps in the charge skill at the item's
				// chargeLevel and marks the ready as critical.
				if (m_uiUseSkillItem.csv.pressType.value == SACSVSkill.E_PRESS_TYPE.PressDownUp)
				{
					bool isCritical = false;
					if (null != m_uiUseSkillItem && m_uiUseSkillItem.csv.pressSkillID.value != 0 && m_uiUseSkillItem.csv.pressSkillTime.value <= m_fGaugeTime)
					{
						skillID = m_uiUseSkillItem.csv.pressSkillID.value;
						skillLevel = m_uiUseSkillItem.chargeLevel;
						isCritical = true;
					}
					GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady(skillID, skillLevel, m_vAttackDir, isCritical);
				}
				m_coroutineSkill = StartCoroutine(OnUsedSkill(skillID, skillLevel, m_uiUseSkillItem.costumeBuffID, m_uiUseSkillItem.costumeTarget));
			}
			else
			{
				_ResetUI();
				_EnabledActionButton(tm, enabled: true);
			}
			m_uiPlayDPadSelect = null;
			m_uiUseSkillItem = null;
			_ResetGaugeTime();
			_ShowButtonCancel(show: false);
		}
		else
		{
			m_IsUsePressDownSkill = false;
			_EnabledActionButton(null, enabled: true);
		}
		// Releasing a reserved button stops its retry, because _OnInvokeActionReserve cancels
		// itself once the reserve is null.
		if (m_tmActionReserve == tm)
		{
			m_tmActionReserve = null;
		}
		GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
		m_tmPressedButton = null;
	}

	/// <summary>
	/// Restarting the gauge also re-records HP as the baseline for the damage check in LateUpdate.
	/// </summary>
	private void _ResetGaugeTime()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		m_fGaugeTime = 0f;
		GSingletonMono<SAPlayManager>.Inst.myPlayer.uiGauge.amount = 0f;
		m_cvGaugeCheckHP.value = GSingletonMono<SAPlayManager>.Inst.myPlayer.hp;
		if (null != m_uiUseSkillItem)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot
				.SetUIType(m_uiUseSkillItem.csv, m_uiUseSkillItem.csvLevel, GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.size.value);
		}
	}

	/// <summary>
	/// Locks the select UI and waits out any cast time before sending the use. It then waits frame
	/// by frame while an RPC is in flight and the connection lasts.
	/// </summary>
	private IEnumerator OnUsedSkill(int skillID, int skillLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget)
	{
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.LockSelectUI();
			if (0f < stCSVSkill.castTime.value)
			{
				yield return new WaitForSeconds(stCSVSkill.castTime.value);
			}
			_ResetUI();
			if (_HasSkill(skillID) && GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillUse(skillID, skillLevel, GSingletonMono<SAPlayManager>.Inst
				.myPlayer.skillSlot.uiDir, costumeBuffID, costumeTarget, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.uiPos))
			{
				while (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.isSendRPC)
				{
					if (GSingletonPun<GPhotonManager>.Inst.connected)
					{
						yield return null;
						continue;
					}
					break;
				}
			}
			else
			{
				GSingletonMono<SAPlayManager>.Inst.myPlayer.animator.SetBool("SkillEnd", value: true);
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.isSendRPC = false;
			}
		}
		// Waits one more frame before clearing the selection, re-enabling the buttons and allowing
		// the next press.
		yield return null;
		m_uiPlayDPadSelect = null;
		_EnabledActionButton(null, enabled: true);
		m_coroutineSkill = null;
	}

	private void _OnInvokeActionReserve()
	{
		if (null == m_tmActionReserve)
		{
			CancelInvoke("_OnInvokeActionReserve");
			return;
		}
		// The reserve is cleared before pressing again, so a press that is still not ready sets it
		// anew and the retry continues.
		Transform tm = m_tmActionReserve;
		m_tmActionReserve = null;
		OnPressSkill(tm);
	}

	private void _ResetUI()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.uiDuration = 0.5f;
		m_eUIInput = SACSVSkill.E_UI_INPUT.None;
	}

	/// <summary>
	/// Refetches the attack and weapon items only when their slot IDs change. The character item is
	/// fetched only while its field is null.
	/// </summary>
	private void _UpdateSkillItem()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			return;
		}
		bool flag = false;
		if (m_cvAttackID.value != GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.attackID)
		{
			if (null != m_uiSkillItemAttack)
			{
				m_uiSkillItemAttack.Show(IsShow: false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
			m_cvAttackID.value = GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.attackID;
			m_uiSkillItemAttack = _GetItem(GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.attackID, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.attackLevel,
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.chargeLevel, 0, 0, SACSVSkill.E_TARGET.None);
			flag = true;
		}
		if (null == m_uiSkillItemAttack)
		{
			tweenAttack.gameObject.SetActive(value: false);
		}
		else
		{
			tweenAttack.gameObject.SetActive(value: true);
		}
		if (m_cvWeaponID.value != GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.weaponSkillID)
		{
			if (null != m_uiSkillItemWeapon)
			{
				m_uiSkillItemWeapon.Show(IsShow: false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			}
			m_cvWeaponID.value = GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.weaponSkillID;
			m_uiSkillItemWeapon = _GetItem(GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.weaponSkillID, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.weaponSkillLevel,
				0, 1, 0, SACSVSkill.E_TARGET.None);
			flag = true;
		}
		if (null == m_uiSkillItemWeapon)
		{
			tweenWeapon.gameObject.SetActive(value: false);
		}
		else
		{
			tweenWeapon.gameObject.SetActive(value: true);
		}
		if (null == m_uiSkillItemChar)
		{
			m_uiSkillItemChar = _GetItem(GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.charSkillID, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.charSkillLevel,
				0, 2, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.costumeBuffID, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.costumeTarget);
		}
		// Delegates compare equal by target and method, so the callback is reassigned only when
		// something else replaced it.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.callbackPressSkillReset != new Action<int>(OnPressSkillReset))
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.callbackPressSkillReset = OnPressSkillReset;
		}
		// When either ID changed, the owned list is rebuilt and any held press is cancelled,
		// because it may refer to a skill that has been replaced.
		if (flag)
		{
			SACSVSkill.S_Data data = GSingleton<SACSVManager>.Inst.skill.GetData(m_cvAttackID.value);
			m_listWeaponSkillID.Clear();
			m_listWeaponSkillID.Add(m_cvAttackID.value);
			m_listWeaponSkillID.Add(data.pressSkillID.value);
			m_listWeaponSkillID.Add(m_cvWeaponID.value);
			CancelSkill();
		}
	}

	/// <summary>
	/// Takes a pooled item, parents it under slot sel with an identity local transform, and sets
	/// the slot's pad and visibility from the item's data.
	/// </summary>
	private SAUISkillItem _GetItem(int id, int level, int chargeLevel, int sel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget)
	{
		SAUISkillItem pool = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillItem>(E_SHOW_TYPE.Default);
		pool.tmCache.parent = tmSkillButton[sel];
		pool.tmCache.localPosition = Vector3.zero;
		pool.tmCache.localRotation = Quaternion.identity;
		pool.tmCache.localScale = Vector3.one;
		pool.id = id;
		pool.level = level;
		pool.chargeLevel = chargeLevel;
		pool.costumeBuffID = costumeBuffID;
		pool.costumeTarget = costumeTarget;
		pool.isUI = false;
		pool.Show(IsShow: true, E_POPUP_TYPE.Fixed);
		SAUIPlayDPad component = tmSkillButton[sel].GetComponent<SAUIPlayDPad>();
		// Press type None disables the pad, since such skills fire on press. Skill ID 0 hides the
		// whole button.
		if (pool.csv.pressType.value == SACSVSkill.E_PRESS_TYPE.None)
		{
			component.isEnabled = false;
		}
		else
		{
			component.isEnabled = true;
		}
		if (pool.csv.id.value == 0)
		{
			tmSkillButton[sel].gameObject.SetActive(value: false);
		}
		else
		{
			tmSkillButton[sel].gameObject.SetActive(value: true);
		}
		return pool;
	}

	/// <summary>
	/// Sets every button collider except tmSelect. Passing null affects all of them.
	/// </summary>
	public void _EnabledActionButton(Transform tmSelect, bool enabled)
	{
		int i = 0;
		for (int count = m_listDPadAction.Count; i < count; i++)
		{
			if (!(m_listDPadAction[i].transform == tmSelect))
			{
				m_listDPadAction[i].enabled = enabled;
			}
		}
	}
}
