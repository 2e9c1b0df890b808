/*
 * Presents a box's rewards as a grid of selectable SAUIOpenBoxItem objects and sends the chosen
 * one to the server. Assigning data adds one pooled item per usable entry, and clicks go through
 * OnClickSelectCB, which records selectIndex and lights the confirm button. Hiding hides the items
 * and empties the list.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

public class SAUIOpenBoxSelect : GUIBase
{
	#region Inspector
	public UIGrid uiGrid;
	public UISprite uiSpriteButton;
	#endregion

	#region Member Variable.
	private SAUIOpenBox.S_Data m_stData;

	private List<SAUIOpenBoxItem> m_listItem = new List<SAUIOpenBoxItem>();
	#endregion

	#region Property
    public int selectIndex 
    {
		get; set;
    }

    /// <summary>
    /// Walks the parallel id and amount arrays, skipping entries with id 0 unless the box type is
    /// gold or cash, whose entries use id 0. Items are appended, so the list must be emptied by
    /// hiding before data is set again.
    /// </summary>
    public SAUIOpenBox.S_Data data 
    {
		get
		{
			return m_stData;
		}

		set
		{
			m_stData = value;

			for( int i = 0; i < m_stData.id.Length; ++i )
			{
                if( m_stData.type.value != NetBase.E_ITEM.Gold && m_stData.type.value != NetBase.E_ITEM.Cash && m_stData.id[i].value == 0 )
                    continue;

				_AddItem( m_stData.type.value, m_stData.id[i].value, m_stData.amount[i].value );
			}
		}
    }
	#endregion

	#region Public Method
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
	{
		if( base.Show( IsShow, ePopup, eType ) == false )
			return false;

        // Showing clears the selection and grays the button until an item is picked; hiding hides
        // every item and clears the list.
        if( IsShow == true )
        {
            this.selectIndex = -1;
            this.uiSpriteButton.grayscale = 1;
        }
        else
        {
            if( 0 < m_listItem.Count )
            {
                for( int i = 0, max = m_listItem.Count; i < max; ++i )
                {
                    m_listItem[i].Show( false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
                }

                m_listItem.Clear();
            }
        }

		return true;
	}
	#endregion

	#region Protected Method
	/// <summary>
	/// type is set before id because the id setter reads it. New items are named by id (42 becomes
	/// "00042"), the others by list position ("O_00002" for the third).
	/// </summary>
	protected void _AddItem( NetBase.E_ITEM type, int id, int amount )
	{
        SAUIOpenBoxItem _uiObj = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>( E_SHOW_TYPE.Default );
        _uiObj.type = type;
        _uiObj.id = id;
        _uiObj.amount = amount;
		_uiObj.callbackSelect = OnClickSelectCB;
		_uiObj.selected = false;

		_uiObj.tmCache.parent = this.uiGrid.transform;
		_uiObj.tmCache.localPosition = Vector3.zero;
		_uiObj.tmCache.localRotation = Quaternion.identity;
		_uiObj.tmCache.localScale = Vector3.one;

		if( _uiObj.isNew )
		{
			_uiObj.name = string.Format( "{0:D5}", id );
		}
		else
		{
			_uiObj.name = string.Format( "O_{0:D5}", m_listItem.Count );
		}

		_uiObj.Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default );

		m_listItem.Add( _uiObj );
	}

	public virtual void OnClickSelect()
	{
        if( this.selectIndex == -1 )
            return;

        // selectIndex indexes the item list, whose items keep the id and amount they show, since
        // empty entries of the data arrays were skipped.
        SAWeb.Request<NetBase.RewardSelect.Req>( SAWeb.OnWebResponseCB, new NetBase.RewardSelect.Req( (int)m_stData.type.value, m_listItem[this.selectIndex].id, m_listItem[this.selectIndex].amount ) );
		// Hiding clears the item list, so it must come after the request has been built from that
		// list.
		this.Show( false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
	}
	#endregion

	#region Callback Method
	/// <summary>
	/// The first pick un-grays the button. Only the clicked item stays selected; if it is not in
	/// the list, every item is deselected and selectIndex keeps its value.
	/// </summary>
	private void OnClickSelectCB( SAUIOpenBoxItem uiItem )
	{
        if( selectIndex == -1 )
        {
            this.uiSpriteButton.grayscale = 0;
        }

		for( int i = 0, max = m_listItem.Count; i < max; ++i )
		{ 
			if( m_listItem[ i ] == uiItem )
			{
				selectIndex = i;
				m_listItem[ i ].selected = true;
			}
			else
			{
				m_listItem[ i ].selected = false;
			}
		}
	}
	#endregion
}
