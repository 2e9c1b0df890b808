/*
 * Spins the lobby character about its local Y axis by the horizontal drag distance.
 */
using UnityEngine;

public class SAUILobbyCharRotate : MonoBehaviour
{
	//! 캐릭터 회전
	public Transform tmRotate;

	//! 드레그 이벤트
	void OnDrag(Vector2 drag)
	{
		Vector3 vRotate = new Vector3(0.0f, -drag.x, 0.0f);
		tmRotate.localRotation = Quaternion.Euler(tmRotate.localRotation.eulerAngles + vRotate);
	}
}
