/*
 * Shows one reward entry in a box-opening view: an icon, a name and an amount. For characters,
 * costumes and weapons it also shows the user's piece count against the count their current level
 * needs. Callers set type first, then id and amount; id reads type to fill every visual. Play
 * later animates the count from its value before the reward up to the user's current total. Each
 * animation step goes to OnValueAniPieceAmountCB, which pulses the count and switches the level-up
 * marker as the requirement is crossed, while a click is passed on through callbackSelect.
 */
using UnityEngine;

public class SAUIOpenBoxItem : GUIBase
{
	#region Inspector
	public UISprite uiSpriteIcon;
	public UITexture uiTextureIcon;
	public UILabel uiLabelAmount;
	public UILabel uiLabelName;
	public GameObject goSelect;
	public GameObject goNew;
	public GameObject goAmount;
	public UILabel uiLabelPieceAmount;
	public UIProgressBar uiProgressPieceAmount;
	public GameObject goLevelUp;
	public GameObject goGold;
	public GameObject goCash;
	public TweenScale tweenScalePieceAmount;
	public GUIValueAnimation uiValueAniPieceAmount;
	#endregion

	#region Member Variable.
	/// <summary>
	/// Inspector width of the texture icon, read in Awake before the id setter resizes the texture,
	/// so every later resize starts from the same saved size.
	/// </summary>
	private int m_nTextureMaxSize = 0;

	private GCryptValue<int> m_cvID;
	private GCryptValue<int> m_cvAmount;

	private GSound m_sound = null;
	#endregion

	#region Property
	/// <summary>
	/// Kind of item. It must be assigned before id and amount, since both read it to choose icons,
	/// visible parts and label formats.
	/// </summary>
	public NetBase.E_ITEM type
	{
		get; set;
	}

	/// <summary>
	/// Called with this item by OnClickSelect; SAUIOpenBoxSelect uses it to record which item in
	/// its list was chosen.
	/// </summary>
	public System.Action<SAUIOpenBoxItem> callbackSelect
	{
		get; set;
	}

	/// <summary>
	/// Selection state has no field of its own; it lives only in the active flag of goSelect.
	/// </summary>
	public bool selected
	{
		get
		{
			return goSelect.activeSelf;
		}
		set
		{
			goSelect.SetActive( value );
		}
	}

	/// <summary>
	/// The new flag is likewise the active state of goNew, and only the id setter changes it.
	/// </summary>
	public bool isNew
	{
		get
		{
			return goNew.activeSelf;
		}
		private set
		{
			goNew.SetActive( value );
		}
	}

	/// <summary>
	/// Write-only switch for the piece-count group holding the count label and progress bar.
	/// </summary>
	public bool pieceAmount
	{
		set
		{
			goAmount.SetActive( value );
		}
	}

	public int id
	{
		set
		{
			m_cvID.value = value;
			switch( type )
			{
				// Gold and cash use a fixed sprite icon and a localized name, hide the piece count
				// and are never new; goLevelUp is switched on for them here.
				case NetBase.E_ITEM.Gold:
					{
						this.iconSprite = "ui_icon_coin_00";
						this.uiLabelName.text = Localization.Get( "TEXT_GOLD" );
						this.isNew = false;
						this.uiLabelPieceAmount.text = string.Empty;
						this.pieceAmount = false;
						this.goLevelUp.SetActive( true );
						this.goGold.SetActive( false );
						this.goCash.SetActive( false );
					}
					break;
				case NetBase.E_ITEM.Cash:
					{
						this.iconSprite = "ui_icon_jam_00";
						this.uiLabelName.text = Localization.Get( "TEXT_CASH" );
						this.isNew = false;
						this.uiLabelPieceAmount.text = string.Empty;
						this.pieceAmount = false;
						this.goLevelUp.SetActive( true );
						this.goGold.SetActive( false );
						this.goCash.SetActive( false );
					}
					break;
				// For characters, costumes and weapons the icon texture and name come from the
				// item's CSV row, and the item counts as new when the user owns zero pieces of it.
				case NetBase.E_ITEM.Char:
					{
						SACSVCharacter.S_Data _stNewData = GSingleton<SACSVManager>.Inst.character.GetData( value );

						this.iconTexture = string.Format( "UI/Textures/Char/{0}", _stNewData.icon.value );
						this.uiLabelName.text = Localization.Get( _stNewData.name.value );

						if( 0 == GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount( value ) )
						{
							this.isNew = true;
						}
						else
						{
							this.isNew = false;
						}

						// Pieces needed come from the level-table row for the user's current level
						// of this item. Example: 3 owned of 10 needed gives the label 3/10, a bar
						// at 0.3 and no level-up marker; 12 of 10 gives 12/10, a bar clamped to 1,
						// and the marker shown.
						SACSVCharacterLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.characterLevel.GetData( value, GSingletonMono<SAUserManager>.Inst.GetCharLevel( value ) );
						int _nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount( value );
						this.uiLabelPieceAmount.text = string.Format( "{0}/{1}", _nPieceAmount, _stData.pieceAmount.value );
						this.uiProgressPieceAmount.value = Mathf.Clamp01( ( float )_nPieceAmount / ( float )_stData.pieceAmount.value );

						this.pieceAmount = true;
						this.goLevelUp.SetActive( _nPieceAmount >= _stData.pieceAmount.value ? true : false );
						this.goGold.SetActive( false );
						this.goCash.SetActive( false );
					}
					break;
				// Same steps as the character case, using the costume and costume-level tables.
				case NetBase.E_ITEM.Costume:
					{
						SACSVCostume.S_Data _stNewData = GSingleton<SACSVManager>.Inst.costume.GetData( value );

						this.iconTexture = string.Format( "UI/Textures/Char/{0}", _stNewData.icon.value );
						this.uiLabelName.text = Localization.Get( _stNewData.name.value );

						if( 0 == GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount( value ) )
						{
							this.isNew = true;
						}
						else
						{
							this.isNew = false;
						}

						SACSVCostumeLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData( value, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel( value ) );
						int _nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount( value );
						this.uiLabelPieceAmount.text = string.Format( "{0}/{1}", _nPieceAmount, _stData.pieceAmount.value );
						this.uiProgressPieceAmount.value = Mathf.Clamp01( ( float )_nPieceAmount / ( float )_stData.pieceAmount.value );

						this.pieceAmount = true;
						this.goLevelUp.SetActive( _nPieceAmount >= _stData.pieceAmount.value ? true : false );
						this.goGold.SetActive( false );
						this.goCash.SetActive( false );
					}
					break;
				// Same steps again with the weapon tables, taking the icon from the Weapon texture
				// folder.
				case NetBase.E_ITEM.Weapon:
					{
						SACSVWeapon.S_Data _stNewData = GSingleton<SACSVManager>.Inst.weapon.GetData( value );

						this.iconTexture = string.Format( "UI/Textures/Weapon/{0}", _stNewData.icon.value );
						this.uiLabelName.text = Localization.Get( _stNewData.name.value );

						if( 0 == GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount( value ) )
						{
							this.isNew = true;
						}
						else
						{
							this.isNew = false;
						}

						SACSVWeaponLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.weaponLevel.GetData( value, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel( value ) );
						int _nPieceAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount( value );
						this.uiLabelPieceAmount.text = string.Format( "{0}/{1}", _nPieceAmount, _stData.pieceAmount.value );
						this.uiProgressPieceAmount.value = Mathf.Clamp01( ( float )_nPieceAmount / ( float )_stData.pieceAmount.value );

						this.pieceAmount = true;
						this.goLevelUp.SetActive( _nPieceAmount >= _stData.pieceAmount.value ? true : false );
						this.goGold.SetActive( false );
						this.goCash.SetActive( false );
					}
					break;
			}

			// Whichever icon the case above activated gets sized: the sprite to its native pixel
			// size, the texture to its native size and then to what GMath.GetFixedSizeRate returns
			// for 116, 130 and the width saved in Awake.
			if( this.uiSpriteIcon.gameObject.activeSelf )
			{
				this.uiSpriteIcon.MakePixelPerfect();
			}
			else
			{
				this.uiTextureIcon.MakePixelPerfect();
				Vector2 _v2Size = GMath.GetFixedSizeRate( 116, 130, m_nTextureMaxSize );
				this.uiTextureIcon.width = ( int )_v2Size.x;
				this.uiTextureIcon.height = ( int )_v2Size.y;
			}

			// Stops any pulse still running on the count, such as one left from earlier use of
			// this object.
			this.tweenScalePieceAmount.enabled = false;
		}
		get
		{
			return m_cvID.value;
		}
	}

	/// <summary>
	/// The label is only rewritten when the value differs from the stored one. Gold and cash show a
	/// grouped number, so 12345 reads "+ 12,345" with the separator set by culture; other items
	/// read like "x 3".
	/// </summary>
	public int amount
	{
		set
		{
			if( m_cvAmount.value != value )
			{
				m_cvAmount.value = value;

				if( type == NetBase.E_ITEM.Gold || type == NetBase.E_ITEM.Cash )
				{
					uiLabelAmount.text = string.Format( "+ {0:N0}", value );
				}
				else
				{
					uiLabelAmount.text = string.Format( "x {0}", value );
				}
			}
		}
		get
		{
			return m_cvAmount.value;
		}
	}
	#endregion

	#region Proteceted Property
	/// <summary>
	/// Setting either icon property shows that icon object and hides the other, which is how the id
	/// setter later tells which one to size.
	/// </summary>
	private string iconSprite
	{
		set
		{
			this.uiSpriteIcon.gameObject.SetActive( true );
			this.uiSpriteIcon.spriteName = value;
			this.uiTextureIcon.gameObject.SetActive( false );
		}
	}

	private string iconTexture
	{
		set
		{
			this.uiSpriteIcon.gameObject.SetActive( false );
			this.uiTextureIcon.gameObject.SetActive( true );
			// Loaded from a Resources path built by the id setter from the CSV icon value.
			this.uiTextureIcon.mainTexture = Resources.Load<Texture>( value );
		}
	}
	#endregion

	#region Public Method
	/// <summary>
	/// Saves the texture's starting width and wires the value animation to OnValueAniPieceAmountCB,
	/// leaving the animation disabled until Play.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_nTextureMaxSize = uiTextureIcon.width;
		uiValueAniPieceAmount.enabled = false;
		uiValueAniPieceAmount.callbackChanged = OnValueAniPieceAmountCB;
	}

	/// <summary>
	/// Returns false and does nothing more if the base call declines. When shown, the tween and the
	/// value animation are stopped so a reused object does not carry on an earlier run.
	/// </summary>
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( base.Show( IsShow, ePopup, eType ) == false )
			return false;

		if( IsShow )
		{
			tweenScalePieceAmount.enabled = false;
			uiValueAniPieceAmount.enabled = false;
		}

		return true;
	}

	public void OnClickSelect()
	{
		if( null != callbackSelect )
		{
			callbackSelect( this );
		}
	}

	/// <summary>
	/// Starts the count animation from the amount before this reward up to the user's current
	/// total. Example: gold now 500 with amount 120 animates from 380 to 500.
	/// </summary>
	public void Play()
	{
		float _fValue = 0f, _fTarget = 0f;

		// The count group is shown for every type here, including gold and cash, which the id
		// setter had hidden.
		this.pieceAmount = true;

		switch( type )
		{
			// Gold and cash have no requirement: the bar is zeroed, progressBarTotal is 0, the
			// level-up marker hides and the matching currency marker shows.
			case NetBase.E_ITEM.Gold:
				this.uiProgressPieceAmount.value = 0f;

				_fTarget = GSingletonMono<SAUserManager>.Inst.gold;
				_fValue = _fTarget - this.amount;

				this.uiValueAniPieceAmount.progressBarTotal = 0f;

				this.goLevelUp.SetActive( false );
				this.goGold.SetActive( true );
				this.goCash.SetActive( false );
				break;
			case NetBase.E_ITEM.Cash:
				this.uiProgressPieceAmount.value = 0f;

				_fTarget = GSingletonMono<SAUserManager>.Inst.cash;
				_fValue = _fTarget - this.amount;

				this.uiValueAniPieceAmount.progressBarTotal = 0f;

				this.goLevelUp.SetActive( false );
				this.goGold.SetActive( false );
				this.goCash.SetActive( true );
				break;
			// Items use the pieces needed at the current level as the bar total and the user's
			// piece count as the target.
			case NetBase.E_ITEM.Char:
				{
					SACSVCharacter.S_Data _stCharData = GSingleton<SACSVManager>.Inst.character.GetData( this.id );
					SACSVCharacterLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.characterLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetCharLevel( this.id ) );
					this.uiValueAniPieceAmount.progressBarTotal = _stData.pieceAmount.value;

					_fTarget = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount( this.id );
					_fValue = _fTarget - this.amount;
				}
				break;
			case NetBase.E_ITEM.Costume:
				{
					SACSVCostume.S_Data _stCharData = GSingleton<SACSVManager>.Inst.costume.GetData( this.id );
					SACSVCostumeLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel( this.id ) );
					this.uiValueAniPieceAmount.progressBarTotal = _stData.pieceAmount.value;

					_fTarget = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount( this.id );
					_fValue = _fTarget - this.amount;
				}
				break;
			case NetBase.E_ITEM.Weapon:
				{
					SACSVWeapon.S_Data _stCharData = GSingleton<SACSVManager>.Inst.weapon.GetData( this.id );
					SACSVWeaponLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.weaponLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel( this.id ) );
					this.uiValueAniPieceAmount.progressBarTotal = _stData.pieceAmount.value;

					_fTarget = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount( this.id );
					_fValue = _fTarget - this.amount;
				}
				break;
		}


		// Value and target are assigned before enabling, so the animation starts from these
		// numbers; for a type not listed above both stay 0.
		this.uiValueAniPieceAmount.value = _fValue;
		this.uiValueAniPieceAmount.target = _fTarget;
		this.uiValueAniPieceAmount.enabled = true;
	}
	#endregion

	#region Private Method
	/// <summary>
	/// Removes the held sound from GSoundManager, if there is one, and clears the field so a second
	/// call does nothing.
	/// </summary>
	private void _ReleaseSound()
	{
		if( null != m_sound )
		{
			GSingletonMono<GSoundManager>.Inst.Remove( m_sound );
			m_sound = null;
		}
	}
	#endregion

	#region Callback Method
	/// <summary>
	/// Runs on each value change of the animation. The scale tween is restarted only while it is
	/// not enabled, so consecutive steps do not restart a pulse already running.
	/// </summary>
	private void OnValueAniPieceAmountCB( float value )
	{
		if( false == tweenScalePieceAmount.enabled )
		{
			tweenScalePieceAmount.ResetToBeginning();
			tweenScalePieceAmount.PlayForward();
		}

		// The marker follows the animated value truncated to int: needing 10, an animation from 8
		// to 11 shows it from the step that reaches 10. Gold and cash leave the marker as Play set
		// it.
		switch( type )
		{
			case NetBase.E_ITEM.Char:
				{
					SACSVCharacterLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.characterLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetCharLevel( this.id ) );
					this.goLevelUp.SetActive( ( int )value >= _stData.pieceAmount.value ? true : false );
				}
				break;
			case NetBase.E_ITEM.Costume:
				{
					SACSVCostumeLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.costumeLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel( this.id ) );
					this.goLevelUp.SetActive( ( int )value >= _stData.pieceAmount.value ? true : false );
				}
				break;
			case NetBase.E_ITEM.Weapon:
				{
					SACSVWeaponLevel.S_Data _stData = GSingleton<SACSVManager>.Inst.weaponLevel.GetData( this.id, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel( this.id ) );
					this.goLevelUp.SetActive( ( int )value >= _stData.pieceAmount.value ? true : false );
				}
				break;
		}

		// Once the value reaches the target, any held sound is released through _ReleaseSound.
		if( Mathf.Approximately( this.uiValueAniPieceAmount.target, value ) )
		{
			_ReleaseSound();
		}
	}
	#endregion
}
