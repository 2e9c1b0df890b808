/*
 * Adds practice dummies to the antenna map. Awake gives each dummy this map and its array slot as
 * index, and enable, disable and destroy are passed on to every non-null dummy after the base map
 * handles them.
 */
using UnityEngine;

public class SAMapPractice : SAMapAntenna
{
    public SAMapObjectPractice[] dummy;

    public override void Awake()
    {
        base.Awake();

        for (int i = 0; i < dummy.Length; ++i)
        {
            if (null == dummy[i])
                continue;
            dummy[i].map = this;
            dummy[i].index = i;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        if (null != dummy)
            for (int i = 0; i < dummy.Length; ++i)
                if (null != dummy[i])
                    dummy[i].enabled = true;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        if (null != dummy)
            for (int i = 0; i < dummy.Length; ++i)
                if (null != dummy[i])
                    dummy[i].enabled = false;
    }

    public override void Destroy()
    {
        base.Destroy();

        if (null != dummy)
            for (int i = 0; i < dummy.Length; ++i)
                if (null != dummy[i])
                    dummy[i].Destroy();
    }

    /// <summary>
    /// Returns null for an index outside the array, so callers can pass any index.
    /// </summary>
    public SAMapObjectPractice FindPractice(int index)
    {
        if (0 > index || dummy.Length <= index)
            return null;

        return dummy[index];
    }
}
