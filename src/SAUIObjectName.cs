/*
 * Drives a player's overhead plate on top of the HP bar from SAUIObjectHP. It colours the name by
 * connection state and lights one toggle pip per MP point, up to skillSlot.maxMP, with a fill bar
 * on the next pip. It also fades highlights over MP about to be spent, shows like and
 * weapon-change counters, and rotates buff descriptions in place of the name. skillSlot must be
 * assigned before Show, which sizes the pip row and calls Update at once; buff may stay null.
 * Update rewrites mp every frame, and UseMP and ResetUseMP share m_nMP, m_nUseMP and m_IsUseMP so
 * a pending highlight can be redrawn when the MP count changes.
 */
using UnityEngine;

public class SAUIObjectName : SAUIObjectHP
{
	// Inspector
	public UILabel uiLabelName;
	public UILabel uiLabelBuff;
	public UIGrid uiGridMP;
	public UIToggle[] uiToggleMP;
	public UIProgressBar[] uiProgressBarMP;
	public TweenAlpha[] tweenAlphaUseMP;
	public UISprite[] uiSpriteMP;
	public Color colorName;
	public Color colorDisconnect;
	public GameObject goLike;
	public UILabel uiLabelLike;
	public GameObject goLikeRed;
	public GameObject goLikeBlue;
	public GameObject goWeaponChange;
	public UILabel uiLabelWeaponChange;
	public TweenAlpha tweenAlphaBuffDesc;
	// gs
	public SABuffManager buff { get; set; }
	public SAPlayerSkillSlot skillSlot { get; set; }
	// ps
	public override PunTeams.Team team
	{
		get { return base.team; }
		set
		{
			base.team = value;
			// Only blue and red switch the like icon; any other team leaves both icons as they
			// were.
			switch (value)
			{
				case PunTeams.Team.blue:
					goLikeRed.SetActive(false);
					goLikeBlue.SetActive(true);
					break;
				case PunTeams.Team.red:
					goLikeRed.SetActive(true);
					goLikeBlue.SetActive(false);
					break;
			}
		}
	}
	// ps
	public int mp
	{
		set
		{
			// Clamped to the pip count, e.g. maxMP 5 and value 7 light 5 pips; a negative value
			// lights none. uiToggleMP needs at least maxMP entries.
			int nMP = Mathf.Min(value, skillSlot.maxMP);
			// Skips redundant toggle writes, since Update assigns this every frame.
			if (m_nMP == nMP)
				return;
			for (int i = 0; i < skillSlot.maxMP; ++i)
			{
				if (i < nMP)
					uiToggleMP[i].value = true;
				else
					uiToggleMP[i].value = false;
			}
			m_nMP = nMP;
		}
	}
	// ps
	public int likePoint
	{
		set
		{
			// Zero hides the counter; any other value, negatives included, is shown as plain text.
			if (0 == value)
				goLike.SetActive(false);
			else
			{
				goLike.SetActive(true);
				uiLabelLike.text = string.Format("{0}", value);
			}
		}
	}
	// ps
	public int weaponChangeCount
	{
		set
		{
			if (0 == value)
				goWeaponChange.SetActive(false);
			else
			{
				goWeaponChange.SetActive(true);
				uiLabelWeaponChange.text = string.Format("{0}", value);
			}
		}
	}
	// local
	private int m_nSelBuffDesc;
	// local - member
	private int m_nMP;
	private int m_nUseMP;
	private bool m_IsUseMP;

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		if (IsShow)
		{
			for (int i = 0; i < uiToggleMP.Length; ++i)
			{
				// Pips beyond maxMP are hidden so Reposition lays out only the usable ones.
				if (i < skillSlot.maxMP)
					uiToggleMP[i].gameObject.SetActive(true);
				else
					uiToggleMP[i].gameObject.SetActive(false);
			}
			uiGridMP.Reposition();
			for (int i = 0; i < tweenAlphaUseMP.Length; ++i)
				tweenAlphaUseMP[i].gameObject.SetActive(false);
			uiLabelName.gameObject.SetActive(true);
			uiLabelBuff.gameObject.SetActive(false);
			// Fills pips, name colour and buff text at once instead of waiting for the next frame.
			Update();
		}
		return true;
	}

	// method SAUIObjectHP
	public override void Update()
	{
		base.Update();
		if (null == objSrc || null == skillSlot)
			return;
		SAObjectPlayer play = objSrc as SAObjectPlayer;
		if (play.connected)
			uiLabelName.color = colorName;
		else
			uiLabelName.color = colorDisconnect;
		// Outside a room only the name colour is refreshed; MP and buff display stay as they were.
		if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;
		// mp
		int mp = m_nMP;
		// The previous count was kept in a local so a change can be detected after this setter
		// updates m_nMP.
		this.mp = skillSlot.mp;
		// Only the bar on the next unfilled pip is shown, filled by mpFillTime; e.g. mp 2 hides
		// bars 0 and 1, shows bar 2 and hides bars 3 and up.
		for (int i = 0; i < uiProgressBarMP.Length; ++i)
		{
			if (i < skillSlot.mp)
				uiProgressBarMP[i].gameObject.SetActive(false);
			else if (i > skillSlot.mp)
				uiProgressBarMP[i].gameObject.SetActive(false);
			else
			{
				uiProgressBarMP[i].gameObject.SetActive(true);
				uiProgressBarMP[i].value = skillSlot.mpFillTime;
			}
		}
		// A pending highlight points at pips chosen for the old count, so it is cleared and
		// rebuilt for the new one.
		if (true == m_IsUseMP && mp != m_nMP)
		{
			ResetUseMP();
			UseMP(m_nUseMP);
		}
		// buff
        if (null != buff)
        {
            if(0 < buff.listBuffDesc.Count)
            {
                // While the tween's object is inactive the cycle counts as not running and
                // restarts at the first description.
                if(false == tweenAlphaBuffDesc.gameObject.activeSelf)
                {
                    m_nSelBuffDesc = 0;
					tweenAlphaBuffDesc.ResetToBeginning();                
					tweenAlphaBuffDesc.PlayForward();
                }
				// The modulo keeps the index valid when the list shrinks mid-cycle, e.g. index 5
				// over 3 entries shows entry 2.
				int i = m_nSelBuffDesc % buff.listBuffDesc.Count;
				uiLabelName.gameObject.SetActive(false);
				uiLabelBuff.gameObject.SetActive(true);
				uiLabelBuff.text = buff.listBuffDesc[i].desc;
                // One outline colour marks buffs, another marks debuffs.
                if (buff.listBuffDesc[i].isBuff)
					uiLabelBuff.effectColor = new Color32(9, 88, 69, 255);
                else
					uiLabelBuff.effectColor = new Color32(179, 34, 37, 255);
			}
            else
            {
				uiLabelName.gameObject.SetActive(true);
				uiLabelBuff.gameObject.SetActive(false);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// link UI callback

	// method UITweenAlpha	// event.Inspector
	public void OnEndTweenAlphaBuffDesc()
	{
		// Each description fades in, fades back out, then the index advances and the next one
		// fades in.
		if (AnimationOrTween.Direction.Forward == tweenAlphaBuffDesc.direction)
			tweenAlphaBuffDesc.PlayReverse();
		else
		{
			++m_nSelBuffDesc;
			tweenAlphaBuffDesc.PlayForward();
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// custom

	// method SAUIObjectMP
	public void UseMP(int mp)
	{
		// Zero leaves any current highlight untouched.
		if (0 == mp)
			return;
		m_nUseMP = mp;
		m_IsUseMP = true;
		for (int i = 0; i < mp; ++i)
		{
			int index = 0;
			// With enough MP the top lit pips are highlighted from the highest down, e.g. m_nMP 4
			// and use 2 give pips 3 and 2; otherwise pips from 0 upward, e.g. m_nMP 1 and use 3
			// give 0, 1 and 2.
			if (m_nMP >= mp)
				index = m_nMP - i - 1;
			else
				index = i;
			if (false == tweenAlphaUseMP[index].gameObject.activeSelf)
				tweenAlphaUseMP[index].gameObject.SetActive(true);
			// A tween left reversed is flipped so PlayForward fades in the intended direction.
			if (AnimationOrTween.Direction.Reverse == tweenAlphaUseMP[index].direction)
				tweenAlphaUseMP[index].Toggle();
			tweenAlphaUseMP[index].ResetToBeginning();
			tweenAlphaUseMP[index].PlayForward();
		}
	}
	// method SAUIObjectMP
	public void ResetUseMP()
	{
		m_IsUseMP = false;
		// Hides the first maxMP highlights, the range UseMP reaches while mp stays within maxMP.
		for (int i = 0; i < skillSlot.maxMP; ++i)
		{
			if (tweenAlphaUseMP[i].gameObject.activeSelf)
				tweenAlphaUseMP[i].gameObject.SetActive(false);
		}
	}
}
