/*
 * Shows one box slot and its state, read from the user's box data for that slot. The slot setter
 * loads the box and its icon, and Update then re-derives the state each frame from the cached box.
 * The type setter switches the state objects only when the state changes. Clicking an open box
 * whose time is up shows the opening popup, sends the open request and fills the popup from the
 * response; other boxes open an info popup, and an empty slot shows a toast.
 */
using UnityEngine;

public sealed class SAUIRewardBoxItem : GUIBase
{
	/// <summary>
	/// Display states; Total counts them and serves as a starting value that no state change sets.
	/// </summary>
	public enum E_BOX_TYPE : int
	{
		Empty = 0,
		Ready,
		Openable,
		Opening,
		Total,			//! 상태 갯수.
	};

	#region Inspector
	public Collider colliderButton;

	public UILabel uiLabelFixedTime;
	public UILabel uiLabelLeftTime;

	public UITexture uiTextureIcon;

	public GameObject goEmptyState;
	public GameObject goInfo;
	public GameObject goReadyState;
	public GameObject goOpenableState;
	public GameObject goOpeningState;
	#endregion

	#region Member Variable.
	private SAUserManager.S_Box m_stBox = null;
	private int m_nSlot = 0;
	/// <summary>
	/// Starts at Total so the first real state always passes the change check in the type setter.
	/// </summary>
	private E_BOX_TYPE m_eBoxType = E_BOX_TYPE.Total;
	#endregion

	#region Property.
	/// <summary>
	/// Write-only. Loads the slot's box: an opened box shows as Opening, an unopened one as Ready,
	/// and the icon comes from the CSV row for the box grade. A null result leaves the slot Empty.
	/// </summary>
	public int slot
	{
		set
		{
			m_nSlot = value;

			if( null != ( m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData( m_nSlot ) ) )
			{
				if( m_stBox.isOpen )
				{
					this.type = E_BOX_TYPE.Opening;
				}
				else
				{
					this.type = E_BOX_TYPE.Ready;
				}

                SACSVBoxInfo.S_Data _stData = GSingleton<SACSVManager>.Inst.boxInfo.GetData( m_stBox.boxGrade );
                this.uiTextureIcon.mainTexture = Resources.Load<Texture>( string.Format( "UI/Textures/Box/{0}", _stData.icon.value ) );

                this.uiLabelFixedTime.text = SAConfig.TimeToString( m_stBox.leftTime );
			}
			else
			{
				this.type = E_BOX_TYPE.Empty;
			}
			
		}
	}

	/// <summary>
	/// Loads the box lazily when none is cached, choosing the state as slot does, then returns it;
	/// the result may be null.
	/// </summary>
	public SAUserManager.S_Box boxData
	{
		get
		{
			if( null == m_stBox )
			{
				if( null != ( m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData( m_nSlot ) ) )
				{
					if( m_stBox.isOpen )
					{
						this.type = E_BOX_TYPE.Opening;
					}
					else
					{
						this.type = E_BOX_TYPE.Ready;
					}

					SACSVBoxInfo.S_Data _stData = GSingleton<SACSVManager>.Inst.boxInfo.GetData( m_stBox.boxGrade );
					this.uiTextureIcon.mainTexture = Resources.Load<Texture>( string.Format( "UI/Textures/Box/{0}", _stData.icon.value ) );
				}
				else
				{
					this.type = E_BOX_TYPE.Empty;
				}
			}

			return m_stBox;
		}
	}

	/// <summary>
	/// Each state enables its own object and disables the rest; goInfo is shown for every state but
	/// Empty.
	/// </summary>
	public E_BOX_TYPE type
	{
		get
		{
			return m_eBoxType;
		}
		set
		{
			if( m_eBoxType != value )
			{
				m_eBoxType = value;

				switch( m_eBoxType )
				{
					case E_BOX_TYPE.Empty:
						this.goEmptyState.SetActive( true );
						this.goInfo.SetActive( false );
						this.goReadyState.SetActive( false );
						this.goOpenableState.SetActive( false );
						this.goOpeningState.SetActive( false );
						break;
					case E_BOX_TYPE.Ready:
						this.goEmptyState.SetActive( false );
						this.goInfo.SetActive( true );
						this.goReadyState.SetActive( true );
						this.goOpenableState.SetActive( false );
						this.goOpeningState.SetActive( false );
						break;
					case E_BOX_TYPE.Openable:
						this.goEmptyState.SetActive( false );
						this.goInfo.SetActive( true );
						this.goReadyState.SetActive( false );
						this.goOpenableState.SetActive( true );
						this.goOpeningState.SetActive( false );
						break;
					case E_BOX_TYPE.Opening:
						this.goEmptyState.SetActive( false );
						this.goInfo.SetActive( true );
						this.goReadyState.SetActive( false );
						this.goOpenableState.SetActive( false );
						this.goOpeningState.SetActive( true );
						break;
				}
			}
		}
	}

	#endregion

	#region Public Method
	/// <summary>
	/// Only a Ready box refreshes its fixed-time text after a language change; boxData is read
	/// first so a box gets loaded if needed.
	/// </summary>
	public override void OnLocalize()
	{
		base.OnLocalize();

		if( null != this.boxData )
		{
			if( m_eBoxType == E_BOX_TYPE.Ready )
			{
				this.uiLabelFixedTime.text = SAConfig.TimeToString( m_stBox.leftTime );
			}
		}
	}

	/// <summary>
	/// Runs every frame on the cached box. An opened box with leftTime at or below zero becomes
	/// Openable; with time left it stays Opening and its countdown label is updated. An unopened
	/// box is Ready, and no box means Empty.
	/// </summary>
	private void Update()
	{
		if( null == m_stBox )
		{
			this.type = E_BOX_TYPE.Empty;
		}
		else
		{
			if( m_stBox.isOpen )
			{
				if( 0 >= m_stBox.leftTime )
				{
					this.type = E_BOX_TYPE.Openable;
				} 
				else
				{
					this.type = E_BOX_TYPE.Opening;
					this.uiLabelLeftTime.text = SAConfig.TimeToString( m_stBox.leftTime );
				}
			}
			else
			{
				this.type = E_BOX_TYPE.Ready;
			}
		}
	}

	/// <summary>
	/// The popup is shown and the box marked opened before the server answers;
	/// OnWebResponseBoxOpenCB fills the popup in later.
	/// </summary>
	public void OnClickSelect()
	{
		if( null != this.boxData )
		{
			if( m_stBox.isOpen && 0f >= m_stBox.leftTime )
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;
				GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show( true, E_POPUP_TYPE.Fixed );
				SAWeb.Request<NetBase.BoxOpen.Req>( OnWebResponseBoxOpenCB, new NetBase.BoxOpen.Req( m_nSlot ) );
				GSingletonMono<SAUserManager>.Inst.OpenBox( m_nSlot );
			}
			else
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().slot = m_nSlot;
				GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().Show( true, E_POPUP_TYPE.Popup );
			}
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show( "TEXT_SHOW_TO_GET_BOX" );
		}
	}
	#endregion

	#region Callback Method
	/// <summary>
	/// On success the popup is reset and given type and grade from the reply, then gold and cash
	/// with id 0. Character, costume and weapon rewards are added only when their group and id
	/// array exist. A Local result fills it with a fixed set of rewards at this box's grade.
	/// Server, web and JSON failures disconnect using the request URI, and Redirects does nothing.
	/// </summary>
	private void OnWebResponseBoxOpenCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp )
	{
		NetBase.BoxOpen.Ack ack = null;

		switch( SAWeb.Response( req, resp, ref ack ) )
		{
		case SAWeb.E_RESPONSE.Success:
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ack.Rewards.Type;
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ack.Rewards.Grade;

			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold );
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash );

            if( ack.Rewards.Chars != null && ack.Rewards.Chars.Id != null )
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Char, ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv );
            }

            if( ack.Rewards.Costumes != null && ack.Rewards.Costumes.Id != null )
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv );
            }

            if( ack.Rewards.Weapons != null && ack.Rewards.Weapons.Id != null )
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Weapon, ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv );
            }
		break;
		case SAWeb.E_RESPONSE.Local:
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;

			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Gold, 0, 12345 );
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Cash, 0, 67 );

			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Char, 1, 1 );
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Char, 2, 2 );
			GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem( NetBase.E_ITEM.Char, 3, 3 );
		break;
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect( req.Uri.ToString() );
		break;
		case SAWeb.E_RESPONSE.Redirects:
		break;
		}
	}
	#endregion
}
