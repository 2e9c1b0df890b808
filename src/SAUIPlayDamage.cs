/*
 * Pooled floating number or text over a world target. With a number, its magnitude is shown:
 * positive values are green and drift along tweenPosition. Zero and negative values are red;
 * negative ones are flung upward by Rigidbody2D with a random sideways push, while zero drifts
 * like a heal. Text always drifts in yellow. The alpha tween's end hides the popup, so its
 * duration sets the lifetime, and scale and drift end 0.1 s earlier.
 */
using UnityEngine;

public class SAUIPlayDamage : GUIBase
{
	// Inspector
	public UILabel uiLabelDamage;
	public GUIWorldToScreen uiWorldToScreen;
	public Rigidbody2D rigidbodyDamage;
	public TweenPosition tweenPosition;
	public TweenAlpha tweenAlpha;
	public TweenScale tweenScale;
	public float durationDamage = 0.5f;
	public float durationHeal = 0.6f;

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		if (IsShow)
		{
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	// link UI callback

	// method UITweenAlpha	// event.Inspector
	public void OnEndTweenAlpha()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	///////////////////////////////////////////////////////////////////////////
	// custom

	// method
	public static void Create(Transform target, int damage)
	{
		// The sign is dropped for display, e.g. -35 shows 35 in red.
		SAUIPlayDamage uiPlayDamage = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayDamage>(E_SHOW_TYPE.Default);
		// Show
		uiPlayDamage.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
		// Color
		if (0 < damage)
			uiPlayDamage.uiLabelDamage.color = Color.green;
		else
			uiPlayDamage.uiLabelDamage.color = Color.red;
		// Rigidbody
		if (0 > damage)
		{
			Vector2 force = Vector2.zero;
			// Sideways force is random in -0.5..0.5 against an upward 1, scaled by 100, e.g. (0.2,
			// 1) becomes (20, 100).
			force.x = Random.Range(-0.5f, 0.5f);
			force.y = 1f;
			// The pooled body is reset to origin and zero velocity so an earlier fling does not
			// carry over.
			uiPlayDamage.rigidbodyDamage.transform.localPosition = Vector3.zero;
			uiPlayDamage.rigidbodyDamage.velocity = Vector2.zero;
			uiPlayDamage.rigidbodyDamage.isKinematic = false;
			uiPlayDamage.rigidbodyDamage.AddForce(force * 100f);
			uiPlayDamage.tweenAlpha.duration = uiPlayDamage.durationDamage;
			uiPlayDamage.tweenScale.duration = uiPlayDamage.durationDamage - 0.1f;
			// Physics alone moves the label here, so the drift tween is switched off.
			uiPlayDamage.tweenPosition.enabled = false;
		}
		else
		{
			uiPlayDamage.tweenAlpha.duration = uiPlayDamage.durationHeal;
			uiPlayDamage.tweenScale.duration = uiPlayDamage.durationHeal - 0.1f;
			uiPlayDamage.tweenPosition.duration = uiPlayDamage.durationHeal - 0.1f;
			// Kinematic keeps physics from moving the label while the drift tween plays.
			uiPlayDamage.rigidbodyDamage.isKinematic = true;
			uiPlayDamage.tweenPosition.ResetToBeginning();
			uiPlayDamage.tweenPosition.PlayForward();
		}
		// World
		uiPlayDamage.uiWorldToScreen.target = target;
		// Text
		uiPlayDamage.uiLabelDamage.text = string.Format("[b]{0}[-]", Mathf.Abs(damage));
	}

	// method
	public static void Create(Transform target, string text)
	{
		SAUIPlayDamage uiPlayDamage = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayDamage>(E_SHOW_TYPE.Default);
		// Show
		uiPlayDamage.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		// Rigidbody
		uiPlayDamage.rigidbodyDamage.isKinematic = true;
		// Text uses the heal timing and drift, never the physics fling.
		uiPlayDamage.tweenAlpha.duration = uiPlayDamage.durationHeal;
		uiPlayDamage.tweenScale.duration = uiPlayDamage.durationHeal - 0.1f;
		uiPlayDamage.tweenPosition.duration = uiPlayDamage.durationHeal - 0.1f;
		uiPlayDamage.tweenPosition.ResetToBeginning();
		uiPlayDamage.tweenPosition.PlayForward();
		// Text
		uiPlayDamage.uiLabelDamage.color = Color.yellow;
		// World
		uiPlayDamage.uiWorldToScreen.target = target;
		// Text
		uiPlayDamage.uiLabelDamage.text = string.Format("[b]{0}[-]", text);
	}
}
