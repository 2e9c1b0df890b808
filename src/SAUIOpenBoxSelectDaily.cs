/*
 * Daily variant of the selection popup: confirms with the daily reward request, taking id and
 * amount from the data arrays at selectIndex.
 */
using BestHTTP;
using UnityEngine;

public class SAUIOpenBoxSelectDaily : SAUIOpenBoxSelect 
{
	public override void OnClickSelect()
	{
        if( this.selectIndex == -1 )
            return;

        SAWeb.Request<NetBase.DailyBoxRewardSelect.Req>( SAWeb.OnWebResponseCB, new NetBase.DailyBoxRewardSelect.Req( (int)this.data.type.value, this.data.id[this.selectIndex].value, this.data.amount[this.selectIndex].value ) );
		this.Show( false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
	}
}
