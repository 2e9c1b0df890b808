/*
 * Pops up a floating "like" value over a world target. Create takes an instance from the pool,
 * sets its world offset, team marker, target and signed text, and shows it. Each show replays
 * every child tweener from the start, and OnEndTweenAlpha hides the popup again.
 */
using UnityEngine;


public class SAUIObjectLike : GUIBase
{
	public UILabel				uiLabelValue;
	public GUIWorldToScreen		uiWorldToScreen;
	public GameObject			goRed;
	public GameObject			goBlue;

	private UITweener[]			m_tween;
	private PunTeams.Team		m_eTeam;



    // Property
	public PunTeams.Team team
	{
		set
		{
			// Markers switch only when the team changes. A team other than red or blue leaves both
			// markers as they were.
			if (m_eTeam != value)
			{
				m_eTeam = value;


				switch (m_eTeam)
				{
				case PunTeams.Team.red:
					goRed.SetActive(true);
					goBlue.SetActive(false);
					break;

				case PunTeams.Team.blue:
					goRed.SetActive(false);
					goBlue.SetActive(true);
					break;
				}
			}
		}
	}



	//=============================================
	// [MonoBehaviour 함수]
	//=============================================
	public override void Awake()
	{
		base.Awake();


		// The child tweeners are collected once on Awake and replayed on every Show.
		m_tween = GetComponentsInChildren<UITweener>();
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
			int nLength = m_tween.Length;
			for (int i = 0; i < nLength; ++i)
			{
				m_tween[i].ResetToBeginning();
				m_tween[i].PlayForward();
			}
		}



        return true;
    }



	//=============================================
	// [멤버 함수]
	//=============================================
	public void OnEndTweenAlpha()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}



	//=============================================
	// [담당자 정의 함수]
	//=============================================
	public static void Create(Transform target, PunTeams.Team team, int value, Vector3 wolrdLocalPos)
	{
		SAUIObjectLike like = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectLike>(E_SHOW_TYPE.Default);
		like.uiWorldToScreen.wolrdLocalPos = wolrdLocalPos;
		like.team = team;
		like.uiWorldToScreen.target = target;
		// Positive values get a "+" prefix: 3 becomes "+3", while -2 stays "-2" and 0 stays "0".
		like.uiLabelValue.text = string.Format("{0}{1}", 0 < value ? "+" : string.Empty, value);
        like.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
	}
}
