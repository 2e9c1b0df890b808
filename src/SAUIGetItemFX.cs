/*
 * Flies a batch of pooled item objects from a start point to a target. Setting count updates the
 * "+N" label, replays its tweens, and sets how many objects to spawn (at most 40) and the delay
 * between spawns. Show(true) runs OnPlay, which spawns each object and starts OnPlayItem for it.
 * Each item scatters outward for startDelay, then moves and shrinks toward tmTarget over duration,
 * calls callbackChange and returns to the pool. Once the list is empty, callbackEnd fires and the
 * panel hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIGetItemFX : GUIBase
{
  const int MAX_COUNT = 40;

  public UILabel uiLabelAmount;
  public Transform tmStart;
  public Transform tmTarget;
  public Vector3 objectScale = Vector3.one;
  public AnimationCurve animationCurveMove;
  public AnimationCurve animationCurveScale;
  public float minDistaance = 1f;
  public float maxDistaance = 2f;
  public float startDelay = 0.5f;
  public float duration = 1f;

  List<GameObject> m_listItem = new List<GameObject>();
  float m_fCreateDelay = 0f;
  int m_nCount = 0;
  UITweener[] m_uiTweenAmount;

  public System.Action callbackEnd { get; set; }
  public System.Action callbackChange { get; set; }
  public string prefab { get; set; }
  public int count
  {
    set
    {
      uiLabelAmount.text = string.Format("+{0}", value);

      for (int i = 0; i < m_uiTweenAmount.Length; i++)
      {
        m_uiTweenAmount[i].ResetToBeginning();
        m_uiTweenAmount[i].PlayForward();
      }

      // The spawn delay shrinks from 0.3 toward 0.05 as the count grows: a value of 20 gives
      // (40-20)/40*0.25+0.05 = 0.175 s, 40 or more gives 0.05, and 0 gives 0.3.
      if(m_nCount != value)
      {
        m_nCount = Mathf.Min(value, MAX_COUNT);
        m_fCreateDelay = (float)(MAX_COUNT - Mathf.Min(m_nCount, MAX_COUNT)) / (float)MAX_COUNT * 0.25f + 0.05f;
      }
    }
  }
  /// <summary>
  /// The time for the first item to finish, since it spawns at once, scatters for startDelay and
  /// then flies for duration.
  /// </summary>
  public float startTime { get { return (startDelay + duration); } }
  /// <summary>
  /// The spawn time of the last item plus startDelay; for example, a count of 20 gives 0.175*19+0.5
  /// = 3.825.
  /// </summary>
  public float endTime { get { return (m_fCreateDelay * (m_nCount - 1) + startDelay); } }

  public override void Awake()
  {
    base.Awake();

    this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;

    // Without a set start point, items start from this panel's own transform.
    if (null == tmStart)
      tmStart = this.tmCache;

    m_uiTweenAmount = uiLabelAmount.GetComponentsInChildren<UITweener>();
  }

  public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
  {
    if (false == base.Show(IsShow, ePopup, eType))
      return false;

    if (IsShow)
    {
      this.StartCoroutine(OnPlay());
    }
    else
    {
      // Returns any items still in flight to the pool; StopAllCoroutines below then halts OnPlay
      // and OnPlayItem so they do not remove them again.
      if (0 < m_listItem.Count)
      {
        for (int i = 0, cnt = m_listItem.Count; i < cnt; i++)
        {
          GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_listItem[i], GSingletonMono<SAPlayManager>.Inst.tmCache);
        }
        m_listItem.Clear();
      }

      this.StopAllCoroutines();
    }

    return true;
  }

  IEnumerator OnPlay()
  {
    for(int i = 0; i < m_nCount; i++)
    {
      // A null result from the pool skips both the item and the wait, and the loop goes on.
      GameObject go = GSingletonMono<SAPlayManager>.Inst.pool.Add(prefab, true, this.tmCache);
      if(null != go)
      {
        GLayer.SetLayer(go, this.gameObject.layer);

        m_listItem.Add(go);
        StartCoroutine(OnPlayItem(go));

        yield return new WaitForSeconds(m_fCreateDelay);
      }
    }

    // Waits until every OnPlayItem has removed its object from the list.
    while (0 < m_listItem.Count)
      yield return null;

    if (null != callbackEnd)
      callbackEnd();

    Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);    
  }

  IEnumerator OnPlayItem(GameObject go)
  {
    Transform tm = go.transform;
    Vector3 vPos = Vector3.zero;
    Vector3 vTarget = Vector3.zero;
    Vector3 vRotate = Vector3.zero;
    Vector2 ptDir = Random.insideUnitCircle;
    float fDistance = Random.Range(minDistaance, maxDistaance);
    float fTime = 0f;

    vPos = tmStart.position;
    vTarget = tmStart.position + (Vector3)ptDir * fDistance;
    vRotate = Random.insideUnitSphere;
    fTime = 0f;

    this.tmCache.position = vPos;
    tm.localScale = objectScale;
    while (fTime < startDelay)
    {
      float t = Mathf.Clamp01(fTime / duration);
      float v = animationCurveMove.Evaluate(t);
      tm.position = Vector3.Slerp(vPos, vTarget, v);
      // Unscaled time keeps the effect moving regardless of Time.timeScale; the spin rate scales
      // with the random axis length.
      tm.Rotate(vRotate * Time.unscaledDeltaTime * 500f);
      fTime += Time.unscaledDeltaTime;
      yield return null;
    }

    // The second phase starts from wherever the scatter left the item, at its current scale.
    Vector3 vScale = tm.localScale;
    vPos = tm.position;
    vTarget = tmTarget.position;
    vRotate = Random.insideUnitSphere;
    fTime = 0f;
    while (fTime < duration)
    {
      float t = Mathf.Clamp01(fTime / duration);
      float v = animationCurveMove.Evaluate(t);
      tm.position = Vector3.Lerp(vPos, vTarget, v);
      tm.Rotate(vRotate * Time.unscaledDeltaTime * 500f);
      float vs = animationCurveScale.Evaluate(t);
      // A scale curve value of 1 shrinks the item to zero.
      tm.localScale = Vector3.Lerp(vScale, Vector3.zero, vs);
      fTime += Time.unscaledDeltaTime;
      yield return null;
    }

    // Fires once for each item that arrives.
    if (null != callbackChange)
      callbackChange();

    m_listItem.Remove(go);
    GSingletonMono<SAPlayManager>.Inst.pool.Remove(go, GSingletonMono<SAPlayManager>.Inst.tmCache);
  }
}
