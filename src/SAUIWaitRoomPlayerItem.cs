/*
 * One wait-room player row, showing a nickname, a ready toggle whose state also sets the name's
 * effect color, and an indicator for the local player.
 */
using UnityEngine;

public class SAUIWaitRoomPlayerItem : GUIBase
{
	public int id
	{
		get;
		set;
	}
	
	public Color colorNameReady;
	public Color colorNameWait;

	public UILabel uiLabelNickName;
	public UIToggle uiToggleReady;

	public GameObject goMe;
	
	public virtual bool ready
	{
		get { return uiToggleReady.value; }
		set
		{
			// While the item is not visible, the toggle changes instantly without tweening.
			uiToggleReady.instantTween = !visible;
			uiToggleReady.value = value;
			if (value)
			{
				uiLabelNickName.effectColor = colorNameWait;
			}
			else
			{
				uiLabelNickName.effectColor = colorNameReady;
            }
		}
	}

	public bool me
	{
		set { goMe.SetActive( value); }
	}

	public void SetData(string nickName)
	{
		uiLabelNickName.text = nickName;
	}
}
