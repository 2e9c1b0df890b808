/*
 * Shows a beam effect that follows objSrc's bullet transform, or its root without one. Update
 * hides it once the source is gone, dies or its press skill ends.
 */
using UnityEngine;

// 누르기 스킬의 빔 이펙트, 누르기가 끝나면 사라진다
public class SAObjectBeam : MonoBehaviour
{
	private SAObjectEffect m_objEffect;
	private string m_strPrefab;

	public SAObject objSrc { get; set; }

	public void Show(string prefab)
	{
		// Showing the same prefab again while its effect is still active does nothing.
		if (m_strPrefab == prefab && null != m_objEffect && m_objEffect.gameObject.activeSelf)
		{
			return;
		}
		Hide();
		m_strPrefab = prefab;
		if (null != objSrc)
		{
			m_objEffect = SAObjectEffect.Create(prefab, null != objSrc.tmBullet ? objSrc.tmBullet : objSrc.tmCache);
		}
	}

	public void Hide()
	{
		if (null != m_objEffect && m_objEffect.gameObject.activeSelf)
		{
			m_objEffect.Destroy();
		}
		m_objEffect = null;
		m_strPrefab = null;
	}

	void Update()
	{
		if (null != m_objEffect && (null == objSrc || 0 == objSrc.skill.pressSkillID || 0 >= objSrc.hp))
		{
			Hide();
		}
	}

	void OnDisable()
	{
		Hide();
	}
}
