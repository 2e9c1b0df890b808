using UnityEngine;

/// <summary>
/// Loading screen. The scene adds steps to the loading state (0..1); the bar moves toward it at
/// speed per second, and the state is sent to the room through the local player's object.
/// completeLoading turns true once the bar has reached the end.
/// </summary>
public class SAUISceneLoading : GUIBase
{
	public UIProgressBar uiProgressBar;
	public UILabel uiLabelPercent;
	public float speed = 1f;

	private float m_fState = 0f;
	private float m_fValue = 0f;

	public bool completeLoading { get { return 1f <= m_fValue; } }

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			m_fState = 0f;
			m_fValue = 0f;
			_UpdateBar();
		}
		return true;
	}

	public void SetLoadingState(float state)
	{
		m_fState = Mathf.Clamp01(state);
		_SendState();
	}

	public void UpdateLoadingState(float delta)
	{
		m_fState = Mathf.Clamp01(m_fState + delta);
		_SendState();
	}

	void Update()
	{
		if (m_fValue != m_fState)
		{
			m_fValue = Mathf.MoveTowards(m_fValue, m_fState, speed * Time.deltaTime);
			_UpdateBar();
		}
	}

	private void _UpdateBar()
	{
		uiProgressBar.value = m_fValue;
		uiLabelPercent.text = string.Format("{0}%", Mathf.FloorToInt(m_fValue * 100f));
	}

	private void _SendState()
	{
		if (null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
			GSingletonPun<GPhotonManager>.Inst.objMyPlayer.SendRPCLoadingState(m_fState);
	}
}
