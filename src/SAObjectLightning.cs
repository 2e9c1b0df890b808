/*
 * Spawns a lightning effect on objSrc that reaches the given points and removes itself after
 * duration seconds; Hide and OnDisable return it early.
 */
using UnityEngine;

// 대상들을 잇는 번개 이펙트
public class SAObjectLightning : MonoBehaviour
{
	private SAObjectEffect m_objEffect;

	public SAObject objSrc { get; set; }

	public void Show(string prefab, Vector3[] target, float duration)
	{
		Hide();
		if (null == objSrc || null == (m_objEffect = SAObjectEffect.Create(prefab, objSrc.tmCache)))
		{
			return;
		}
		// Replaces the follow default of zero, so the effect expires on its own.
		m_objEffect.destroyDuration = duration;
		SAObjectEffectLightning lightning = m_objEffect.GetComponentInChildren<SAObjectEffectLightning>();
		if (null != lightning)
		{
			lightning.target = target;
		}
	}

	public void Hide()
	{
		if (null != m_objEffect && m_objEffect.gameObject.activeSelf)
		{
			m_objEffect.Destroy();
		}
		m_objEffect = null;
	}

	void OnDisable()
	{
		Hide();
	}
}
