using UnityEngine;

/// <summary>
/// Touch on the lobby's 3D scene: a tap on a reward box acts like its slot on the team mode card
/// (info, or open when ready). Only on the lobby menu with no popup open.
/// </summary>
public class SASceneLobbyInput : MonoBehaviour
{
	public SASceneLobby sceneLobby { get; set; }

	void Update()
	{
		if (null == sceneLobby || false == Input.GetMouseButtonUp(0))
			return;

		SAUISceneLobby uiLobby = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>();
		if (SAUISceneLobby.E_MENU.Lobby != uiLobby.menu || uiLobby.isTweening || false == GSingletonMono<GUIManager>.Inst.IsEmptyList())
			return;

		Camera camera = Camera.main;
		if (null == camera)
			return;

		RaycastHit hit;
		if (false == Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 1000f, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_Box]))
			return;

		// The box model sits under its slot's position, so the hit is walked up to find the slot.
		for (Transform tm = hit.transform; null != tm; tm = tm.parent)
		{
			int nSlot = sceneLobby.GetBoxSlot(tm);
			if (0 <= nSlot)
			{
				SAUIRewardBoxItem uiItem = GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().GetItem(nSlot);
				if (null != uiItem)
					uiItem.OnClickSelect();
				return;
			}
		}
	}
}
