/*
 * Shows how many upgrade pieces the player holds for the selected character, weapon or costume
 * against what the next level needs. It draws this as a progress bar, an "n / max" label and a
 * level-up marker. Assigning id reads the level tables and the user's piece count to fill these
 * in. playLevelUp starts or stops a value animation; each change of that animation pulses a scale
 * tween and keeps a progress sound looping until the animation reaches its target. Show resets the
 * animation, tween and sound each time the panel opens.
 */
using UnityEngine;

public class SAUIManagementNamePiece : SAUIManagementName
{
	public UIProgressBar uiProgressBarAmount;
	public UILabel uiLabelAmount;
	public GameObject goLevelup;
	public GUIValueAnimation uiValueAniAmount;
	public TweenScale tweenScalePieceAmount;

	private GSound m_sound = null;



	// Property
	public override int id
	{
		get
		{
			return base.id;
		}

		set
		{
			base.id = value;

			int nAmount = 0;
			int nMax = 0;


			// Characters and weapons are looked up at level 1 or higher, while a costume keeps
			// whatever level _GetLevel returns, including 0.
			int nLevel = _GetLevel(type, value);
			if (type != SACSVArenaUnlock.E_TYPE.Costume)
				nLevel = Mathf.Max(nLevel, 1);
			switch (type)
			{
				case SACSVArenaUnlock.E_TYPE.Character:
					SACSVCharacterLevel.S_Data csvCharacterLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, nLevel);

					nAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(value);
					nMax = csvCharacterLevel.pieceAmount.value;
					break;

				case SACSVArenaUnlock.E_TYPE.Weapon:
					SACSVWeaponLevel.S_Data csvWeaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, nLevel);

					nAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(value);
					nMax = csvWeaponLevel.pieceAmount.value;
					break;

				case SACSVArenaUnlock.E_TYPE.Costume:
					SACSVCostumeLevel.S_Data csvCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(value, nLevel);

					nAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(value);
					nMax = csvCostumeLevel.pieceAmount.value;
					break;
			}


			// A piece requirement of 0 is treated as the top level: the bar is full, the label
			// reads "n / MAX" and the level-up marker stays hidden.
			if (0 == nMax)
			{
				uiProgressBarAmount.value = 1.0f;
				uiLabelAmount.text = string.Format("{0} / MAX", nAmount);
				goLevelup.SetActive(false);
			}
			else
			{
				// The animation value starts at the held count, and both start and target are the
				// count left after paying for one level. For example, 12 pieces held with 10
				// needed gives a value of 12 and a target of 2.
				uiValueAniAmount.value = nAmount;
				uiValueAniAmount.progressBarTotal = nMax;
				uiValueAniAmount.progressBarStart = nAmount - nMax;
				uiValueAniAmount.target = nAmount - nMax;

				// Clamp01 keeps the bar full when more pieces are held than needed. For example,
				// 15 held with 10 needed fills the bar to 1.0 while the label still reads "15 /
				// 10".
				uiProgressBarAmount.value = Mathf.Clamp01((float)nAmount / (float)nMax);
				uiLabelAmount.text = string.Format("{0} / {1}", nAmount, nMax);

				if (nAmount >= nMax)
					goLevelup.SetActive(true);
				else
					goLevelup.SetActive(false);
			}
		}
	}


	public bool playLevelUp
	{
		set
		{
			// Starting playback hides the level-up marker and enables the animation, whose changes
			// then arrive in OnValueAniLevelUpCB. Stopping disables the tween and the animation
			// and removes any looping sound.
			if (value)
			{
				goLevelup.SetActive(false);
				uiValueAniAmount.enabled = true;
			}
			else
			{
				tweenScalePieceAmount.enabled = false;
				uiValueAniAmount.enabled = false;
				_ReleaseSound();
			}
		}
	}



	//=============================================
	// [MonoBehaviour 함수]
	//=============================================
	public override void Awake()
	{
		base.Awake();


		// The callback is wired here and the animation starts disabled, so it only runs once
		// playLevelUp is set to true.
		uiValueAniAmount.callbackChanged = OnValueAniLevelUpCB;
		uiValueAniAmount.enabled = false;
	}



	//=============================================
	// [GUIBase 상속 함수]
	//=============================================
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;


		if (IsShow)
		{
			uiValueAniAmount.enabled = false;
            tweenScalePieceAmount.enabled = false;
			_ReleaseSound();
		}


		return true;
	}



	//=============================================
	// [멤버 함수]
	//=============================================
	void _ReleaseSound()
	{
		// Removing the sound only when one is held means this can be called repeatedly with no
		// effect after the first call.
		if (null != m_sound)
		{
			GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
			m_sound = null;
		}
	}



	//=============================================
	// [개발자 정의 콜백 함수]
	//=============================================
	void OnValueAniLevelUpCB(float value)
	{
		// The scale pulse restarts from the beginning only while the tween is disabled, so
		// repeated value changes don't keep resetting it.
		if (!tweenScalePieceAmount.enabled)
		{
			tweenScalePieceAmount.ResetToBeginning();
			tweenScalePieceAmount.PlayForward();
		}

		// When the animated value reaches its target, the progress sound is removed and the
		// current id is written back through the base setter only, not through this class's
		// override.
		if (Mathf.Approximately(value, uiValueAniAmount.target))
		{
			_ReleaseSound();

			base.id = id;
		}
		else
		{
			// The looping sound is added once per run and kept in m_sound so _ReleaseSound can
			// remove it later.
			if (null == m_sound)
				m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_PROGRESS));
		}
	}
}
