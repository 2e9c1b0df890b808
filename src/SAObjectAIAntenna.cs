/*
 * AI variant that wanders. After the base update it runs item pursuit with room -1, which skips
 * the item search and keeps only the walk onto a box already hit enough times. In Idle it picks a
 * random point 1 to 5 units away and moves there once a path is set.
 */
using UnityEngine;

public class SAObjectAIAntenna : SAObjectAI
{
    public override void Update()
    {
        base.Update();

        if (null == objSrc || 0 >= objSrc.hp)
        {
            return;
        }

        if (!isUsedSkill)
        {
            _UpdateStateItem(-1);
        }
    }

    protected override void OnIdleEnter()
    {
        base.OnIdleEnter();
    }

    protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();

        Vector3 randomPos = _GetRandomPos(objSrc.tmCache.position, 1f, 5f);
		if (SetDestination(randomPos))
		{
			state = E_STATE.Moving;
		}
    }

    SAObjectLike _SearchLikeObject(float distance)
    {
        GList<SAObjectLike> listLikeObject = GSingletonMono<SAPlayManager>.Inst.like.FindList(objSrc.tmCache.position, distance);
        if (null != listLikeObject && 0 < listLikeObject.Count)
        {
            if (1 < listLikeObject.Count)
            {
                listLikeObject.Sort(SAPlayManager.CompareDistance);
            }

            return listLikeObject[0];
        }

        return null;
    }
}
