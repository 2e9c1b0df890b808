/*
 * Draws player markers on the minimap from a fixed pool of sprites. OnPlayerConnect gives a free
 * sprite to a joining Photon player's ID, starting fully transparent, and frees it when that
 * player leaves. Show clears all assignments. Each frame, Update colors any still-transparent
 * marker as self, ally or enemy once the player object exists. It then positions the marker
 * through the static GetPos, hiding enemies that are invisible or too far away.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayMinimap : GUIBase
{
	public Transform tmModePos;
	public UISprite[] uiSpritePlayer;
	public UISprite uiSpriteBG;

	/// <summary>
	/// Maps a Photon player ID to its marker sprite; a sprite is assigned to at most one ID.
	/// </summary>
	private Dictionary<int, UISprite> m_hashPlayer = new Dictionary<int, UISprite>();

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (base.Show(IsShow, ePopup, eType) == false)
		{
			return false;
		}

		if (IsShow == true)
		{
			for (int i = 0; i < uiSpritePlayer.Length; i++)
			{
				uiSpritePlayer[i].gameObject.SetActive(false);
			}

			m_hashPlayer.Clear();
		}

		return true;
	}

	void Update()
	{
		foreach (var pair in m_hashPlayer)
		{
			// A fully transparent marker was set up by OnPlayerConnect but not yet colored;
			// coloring waits until the player object can be found.
			if (Mathf.Approximately(pair.Value.alpha, 0f))
			{
				SAObjectPlayer player = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(pair.Key);
				if (player != null)
				{
					if (SAPlayManager.IsSameTeam(pair.Key) == true)
					{
						if (pair.Key == GSingletonPun<GPhotonManager>.Inst.localUser.ID)
						{
							pair.Value.color = SAConfig.COLOR_MINIMAP_MY;
						}
						else
						{
							pair.Value.color = SAConfig.COLOR_MINIMAP_ALLY;
						}
					}
					else
					{
						pair.Value.color = SAConfig.COLOR_MINIMAP_ENEMY;
					}
				}
			}

			_UpdatePos(pair.Key, pair.Value);
		}
	}

	public void OnPlayerConnect(bool connect, PhotonPlayer player)
	{
		if (connect == true)
		{
			UISprite uiSprite = null;
			// A join for an ID that is already tracked is ignored; if every sprite is taken, the
			// player gets no marker.
			if (m_hashPlayer.TryGetValue(player.ID, out uiSprite) == false)
			{
				uiSprite = _FindPlayerSprite();
				if (uiSprite != null)
				{
					m_hashPlayer.Add(player.ID, uiSprite);
					uiSprite.color = new Color(0f, 0f, 0f, 0f);
				}
			}
		}
		else
		{
			UISprite uiSprite = null;
			if (m_hashPlayer.TryGetValue(player.ID, out uiSprite) == true)
			{
				uiSprite.gameObject.SetActive(false);
				m_hashPlayer.Remove(player.ID);
			}
		}
	}

	#region Private
	private void _UpdatePos(int id, UISprite uiSprite)
	{
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer == null)
		{
			return;
		}

		SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(id);
		if (objPlayer != null)
		{
			bool isShow = true;
			// Teammates always show; enemies are hidden when fully transparent or more than 10
			// units from the local player, e.g. a distance of 12 hides and 8 shows.
			if (objPlayer.team != GSingletonMono<SAPlayManager>.Inst.myPlayer.team)
			{
				if (Mathf.Approximately(objPlayer.alpha, 0f) == true)
				{
					isShow = false;
				}
				else if (10f < (objPlayer.tmCache.position - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).magnitude)
				{
					isShow = false;
				}
			}

			if (isShow == true)
			{
				uiSprite.cachedTransform.localPosition = GetPos(objPlayer.tmCache.position);
			}

			uiSprite.gameObject.SetActive(isShow);
		}
		else
		{
			uiSprite.gameObject.SetActive(false);
		}
	}

	private UISprite _FindPlayerSprite()
	{
		for (int i = 0; i < uiSpritePlayer.Length; i++)
		{
			// A free sprite is inactive and unassigned; activating it on handout keeps it from
			// being given out twice.
			if (uiSpritePlayer[i].gameObject.activeSelf == false && m_hashPlayer.ContainsValue(uiSpritePlayer[i]) == false)
			{
				uiSpritePlayer[i].gameObject.SetActive(true);
				return uiSpritePlayer[i];
			}
		}
		return null;
	}
	#endregion

	#region Static Method
	/// <summary>
	/// Converts a world position to a local minimap position by swapping axes: world z maps to
	/// negative x and world x to y, each scaled by background size over map size. With map size
	/// (100, 200), a 400x300 background and world (50, 0, 20): x = -20/200*400 = -40 and y =
	/// 50/100*300 = 150.
	/// </summary>
	public static Vector3 GetPos(Vector3 vWorldPos)
	{
		Vector3 vPos = Vector3.zero;

		vPos.x = (-vWorldPos.z) / GSingletonMono<SAPlayManager>.Inst.csvMap.size.y * GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimap>().uiSpriteBG.width;
		vPos.y = (vWorldPos.x) / GSingletonMono<SAPlayManager>.Inst.csvMap.size.x * GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimap>().uiSpriteBG.height;

		return vPos;
	}
	#endregion
}
