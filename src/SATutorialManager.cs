/*
 * Runs one tutorial at a time from table data. While idle, each reported action is checked against
 * the start terms, skipping terms already finished and terms whose previous term is unfinished;
 * the first match becomes the running term and enters its first step. While running, only actions
 * that match the current step raise its counter. When the counter reaches the step's count, play
 * moves to the next step, which runs its stage function and shows its UI. A next ID of 0, or a
 * missing row, finishes the term, records it and reports it to the server.
 */
using System.Collections.Generic;
using UnityEngine;

// 튜토리얼 진행 : 조건(terms)이 맞으면 시작하고, 단계별 행동(SAActon)을 채우면 다음 단계로
public class SATutorialManager : GSingletonMono<SATutorialManager>
{
	/// <summary>
	/// Progress of the current step: value is the amount counted so far and count is the amount
	/// needed.
	/// </summary>
	public struct S_Data
	{
		public int value;
		public int count;
	}

	/// <summary>
	/// IDs of finished terms; adding the same ID twice has no effect.
	/// </summary>
	private HashSet<int> m_hashComplete = new HashSet<int>();
	private int m_nTermID;
	private int m_nStepID;
	private S_Data m_stProgress;

	public bool isPlay { get; private set; }
	public int termID { get { return m_nTermID; } }
	public int stepID { get { return m_nStepID; } }

	public void AddComplete(int termID)
	{
		m_hashComplete.Add(termID);
	}

	public bool IsComplete(int termID)
	{
		return m_hashComplete.Contains(termID);
	}

	public void Init()
	{
		Reset();
		// Reports a None action, so terms with startType None and no startID begin straight away.
		UpdateTerms(SAActon.E_TYPE.None, 0, 0);
	}

	public void Reset()
	{
		// This runs before the step ID is zeroed, because _HideUI does nothing when the step ID is
		// 0.
		_HideUI();
		isPlay = false;
		m_nTermID = 0;
		m_nStepID = 0;
		m_stProgress = new S_Data();
	}

	public void Destroy()
	{
		Reset();
		m_hashComplete.Clear();
	}

	public void UpdateTerms(SAActon.E_TYPE type, int id, int value)
	{
		if (false == isPlay)
		{
			_CheckStart(type, id);
			return;
		}

		SACSVTutorial.S_Data csv = GSingleton<SACSVManager>.Inst.tutorial.GetData(m_nStepID);
		// A step action ID of 0 accepts any ID of the right action type.
		if (csv.actionType.value != type || (0 != csv.actionID.value && csv.actionID.value != id))
		{
			return;
		}

		// Each matching report counts at least 1, so a count of 3 needs three reports with value
		// 0, while a single report with value 5 finishes the step.
		m_stProgress.value += Mathf.Max(1, value);
		GSingletonMono<GUIManager>.Inst.Get<SAUITutorialProgress>().OnChangeCB(m_stProgress);
		if (m_stProgress.value >= m_stProgress.count)
		{
			_SetStep(csv.nextID.value);
		}
	}

	private void _CheckStart(SAActon.E_TYPE type, int id)
	{
		// The first term in enumeration order that passes all checks starts; any other term waits
		// for a later report.
		foreach (KeyValuePair<int, SACSVTutorialTerms.S_Data> pair in GSingleton<SACSVManager>.Inst.tutorialTerms.hashList)
		{
			SACSVTutorialTerms.S_Data term = pair.Value;
			if (m_hashComplete.Contains(pair.Key))
			{
				continue;
			}
			if (0 != term.prevID.value && false == m_hashComplete.Contains(term.prevID.value))
			{
				continue;
			}
			if (term.startType.value != type || (0 != term.startID.value && term.startID.value != id))
			{
				continue;
			}

			m_nTermID = pair.Key;
			isPlay = true;
			_SetStep(term.tutorialID.value);
			return;
		}
	}

	private void _SetStep(int stepID)
	{
		// m_nStepID still holds the previous step here, so that step's UI is hidden; on the first
		// step the ID is 0 and nothing is hidden.
		_HideUI();
		m_nStepID = stepID;

		SACSVTutorial.S_Data csv = GSingleton<SACSVManager>.Inst.tutorial.GetData(stepID);
		if (0 == stepID || 0 == csv.id.value)
		{
			// 완료
			AddComplete(m_nTermID);
			SAWeb.Request<NetBase.TutorialComplete.Req>(SAWeb.OnWebResponseCB, new NetBase.TutorialComplete.Req(m_nTermID));
			isPlay = false;
			m_nTermID = 0;
			m_nStepID = 0;
			return;
		}

		m_stProgress.value = 0;
		// A count below 1 becomes 1, so every step needs at least one report.
		m_stProgress.count = Mathf.Max(1, csv.actionCount.value);
		_RunFunction(csv.functionID.value, csv.pos);

		GUIManager uiManager = GSingletonMono<GUIManager>.Inst;
		if (false == string.IsNullOrEmpty(csv.text.value))
		{
			SAUITutorialMessage uiMessage = uiManager.Get<SAUITutorialMessage>();
			uiMessage.SetText(csv.icon.value, csv.text.value);
			uiMessage.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		// A target UI name wins over a world point, so only one of the two pointers is shown.
		if (false == string.IsNullOrEmpty(csv.targetUI.value))
		{
			SAUITutorialIndicator uiIndicator = uiManager.Get<SAUITutorialIndicator>();
			uiIndicator.targetUIName = csv.targetUI.value;
			uiIndicator.localPos = csv.pos;
			uiIndicator.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		else if (false == string.IsNullOrEmpty(csv.prefabPoint.value))
		{
			SAUITutorialTargetDir uiTargetDir = uiManager.Get<SAUITutorialTargetDir>();
			uiTargetDir.prefabPoint = csv.prefabPoint.value;
			uiTargetDir.targetPos = csv.pos;
			uiTargetDir.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		if (csv.clickBG.value)
		{
			uiManager.Get<SAUITutorialClickBG>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		if (false == string.IsNullOrEmpty(csv.format.value))
		{
			SAUITutorialProgress uiProgress = uiManager.Get<SAUITutorialProgress>();
			uiProgress.format = csv.format.value;
			uiProgress.OnChangeCB(m_stProgress);
			uiProgress.play = true;
		}
	}

	// 단계 시작 기능 : UI 보이기/숨기기, 몬스터 생성 (단계 위치), 조작 막기/풀기
	private void _RunFunction(int functionID, Vector3 pos)
	{
		SACSVTutorialFunction.S_Data csv = GSingleton<SACSVManager>.Inst.turorialFunc.GetData(functionID);
		switch (csv.type.value)
		{
			case SACSVTutorialFunction.E_TYPE.ShowUI:
			case SACSVTutorialFunction.E_TYPE.HideUI:
				// ShowUI and HideUI look up param as a child path under the first UIRoot; if
				// nothing matches, nothing happens.
				Transform tm = 0 < UIRoot.list.Count ? UIRoot.list[0].transform.Find(csv.param.value) : null;
				GUIBase ui = null != tm ? tm.GetComponent<GUIBase>() : null;
				if (null != ui)
				{
					ui.Show(SACSVTutorialFunction.E_TYPE.ShowUI == csv.type.value, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				}
				break;
			case SACSVTutorialFunction.E_TYPE.SpawnMonster:
				// Spawns the monster whose ID is in value at the step's position.
				GSingletonMono<SAPlayManager>.Inst.monster.Add(csv.value.value, pos, Quaternion.identity);
				break;
			case SACSVTutorialFunction.E_TYPE.LockInput:
			case SACSVTutorialFunction.E_TYPE.UnlockInput:
				// LockInput hides the play input and UnlockInput shows it.
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().visible = SACSVTutorialFunction.E_TYPE.UnlockInput == csv.type.value;
				break;
		}
	}

	private void _HideUI()
	{
		if (0 == m_nStepID || false == GUIManager.IsValid())
		{
			return;
		}
		GUIManager uiManager = GSingletonMono<GUIManager>.Inst;
		uiManager.Get<SAUITutorialMessage>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		uiManager.Get<SAUITutorialIndicator>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		uiManager.Get<SAUITutorialTargetDir>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		uiManager.Get<SAUITutorialClickBG>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		uiManager.Get<SAUITutorialProgress>().play = false;
	}
}
