/*
 * Base component for game actors that handles their look, health, damage feedback, helper
 * components and lookups. Awake copies each child renderer's material into a fade copy and a
 * grayscale copy. The color, alpha and grayscale setters then swap renderers between the source
 * and those copies, and Update eases the current values toward their targets every frame.
 * SetDamage puts damage numbers and a red flash in a queue, and Update and the OnPlayDamage
 * coroutine play them out over later frames. Destroy returns the object to a neutral state for
 * reuse, while OnDestroy puts the source materials back and frees the copies. Static helpers build
 * the shared layer-mask table and turn "Type_index" strings into live objects.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SAObject : MonoBehaviour
{
    /// <summary>
    /// The first eight members (Ray_*) index slots in layerMask that hold bit masks for raycasts,
    /// and Default through BoxOpen index slots that hold raw layer numbers. Total sizes the table,
    /// and the members after it are aliases of earlier slots.
    /// </summary>
    public enum			E_LAYER_MASK
    {
        Ray_Character,
        Ray_Wall,
        Ray_Object,
        Ray_Forest,
        Ray_UI,
        Ray_WallObject,
        Ray_Monster,
        Ray_Box,

        Default,
        UI,
        Wall,
        Character,
        Object,
        Forest,
        UITop,
        Room,
        Monster,
        Box,
        BoxOpen,
        Total,

        COLLOSION_CHARACTER = Ray_WallObject,
        COLLOSION_MAP = Ray_Wall,
        FOREST = Ray_Forest,
        PLAYER = Character,
        PLAYER_COLLISION_OBJECT = Object,
    };
    /// <summary>
    /// Each value equals an E_LAYER_MASK member, so casting it to int reads the matching slot of
    /// layerMask; UI_Render and UITop share one slot.
    /// </summary>
    public enum			E_LAYER
    {
        Search = E_LAYER_MASK.Ray_WallObject,
        AI = E_LAYER_MASK.Ray_Character,
        Forest = E_LAYER_MASK.Ray_Forest,
        Player = E_LAYER_MASK.Character,
        UI = E_LAYER_MASK.UI,
        UITop = E_LAYER_MASK.UITop,
        UI_Render = E_LAYER_MASK.UITop,
        GUI_3D_BASE = E_LAYER_MASK.UI,
        GUI_3D_OBJECT3 = E_LAYER_MASK.Object,
    };
    public enum			E_WEAPON_POS { Left, Right, Total };
    public const string	CHAR_PARAM_END = "End";
    public const string	CHAR_PARAM_SKILLEND = "SkillEnd";
    /// <summary>
    /// The base class reports Total from type, and NONE (-1) lies outside the range that Total
    /// counts.
    /// </summary>
    public enum			E_OBJECT
    {
        Player,
        Summon,
        ItemBox,
        Defence,
        Monster,
        Antenna,
        Rocket,
        Practice,
        Total,

        Me = Player,
        Devil = Monster,
        NONE = -1,
    };
    public enum E_COLLISION
    {
        None,
        Wall,
        Object,
        Character,
        Total,

        NOT = None,
    };
    /// <summary>
    /// Serializable pair of object kind and index, filled by Str2Idx and resolved to a live object
    /// by GetIndexTarget.
    /// </summary>
    [System.Serializable]
    public struct S_Index
    {
        public E_OBJECT				type;
        public int					index;

        //--------------------------------------------------------------------------------------------

        public S_Index(E_OBJECT _type, int _index)
        {
            type = _type;
            index = _index;
        }
    }
    /// <summary>
    /// One tracked renderer with its source material and the two private copies that _AddRenderer
    /// makes; the copies belong to this component and are destroyed in _RemoveRenderer or
    /// OnDestroy.
    /// </summary>
    private struct S_Renderer
    {
        public Renderer				renderer;
        public Material				materialSrc;
        public Material				materialAlpha;
        public Material				materialGrayscale;
    };
    /// <summary>
    /// One pending damage number with the time it should appear; both values are read and written
    /// only through the GCryptValue wrappers' value property.
    /// </summary>
    private struct S_Damage
    {
        private GCryptValue<float>	m_cvTime;
        private GCryptValue<int>	m_cvDamage;

        //--------------------------------------------------------------------------------------------

        public float time
        {
            get { return m_cvTime.value; }
            set { m_cvTime.value = value; }
        }
        public int damage
        {
            get { return m_cvDamage.value; }
            set { m_cvDamage.value = value; }
        }
    };

    //--------------------------------------------------------------------------------------------

    public Transform			tmHitPos;
    public Transform[]			tmAttackPos;
    public Transform			tmBlockPos;
    public Transform			tmBullet;

    /// <summary>
    /// Backing store for index, kept through the same wrapper as the other protected values.
    /// </summary>
    private GCryptValue<int>	m_cvIndex;

    private GColliderCast		m_colliderCast;
    private Animator			m_animator;
    private Transform			m_tmCache;

    private SAObjectAI			m_objectAI;
    protected SAUIObjectHP		m_uiHP;
    /// <summary>
    /// Local offset handed to the HP bar's world-to-screen follower when the bar is first taken
    /// from the pool.
    /// </summary>
    protected Vector3			m_vUIHPPos = Vector3.zero;

    private SAPlayerSkillSlot	m_skillSlot;
    private SAObjectSkill		m_skill;
    private SABuffManager		m_buff;

    public bool					ride { get; set; }
    public bool					enableMovingSkill { get; set; }

    private GCryptValue<int>	m_cvHP;
    private bool				m_IsDeath;

    private GCryptValue<float>	m_cvNextAttackRate;

    /// <summary>
    /// Every renderer that the material-swapping setters touch; entries are added in Awake or by
    /// _AddRenderer.
    /// </summary>
    private List<S_Renderer>			m_listRenderer = new List<S_Renderer>();
    /// <summary>
    /// Press-skill timing per "type_index_skill" key, used by GetPressApplyTime and
    /// UpdatePressApplyTime and cleared in OnDestroy.
    /// </summary>
    private Dictionary<string, int>		m_hashPressApplyTime = new Dictionary<string, int>();

    /// <summary>
    /// m_color is the tint applied now and m_colorTo is where Update eases it; when they differ,
    /// Update moves m_color a step each frame.
    /// </summary>
    private Color				m_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color				m_colorTo = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private float				m_fAlpha = 1.0f;

    private PunTeams.Team		m_eTeam;

    private SAObjectBeam		m_objBeam;

    private SAObjectLightning	m_objLightning;

    private SANavMeshObstacle	m_navMeshObstacle;
    public Collider				colliderForest { get; set; }

    private SAObjectWeaponBullet	m_objWeaponBullet;

    /// <summary>
    /// Damage numbers waiting for their show time, added by SetDamage and drained by Update or
    /// Destroy.
    /// </summary>
    private GQueue<S_Damage>	m_queueDamage = new GQueue<S_Damage>();
    private Coroutine			m_coroutineDamage;
    private float				m_fGrayscale;
    /// <summary>
    /// Frame number and show time of the latest queued damage number, used to space out several
    /// hits that land in one frame.
    /// </summary>
    private int					m_nDamageFrameCount;
    private float				m_fDamageTime;

    public float				searchDistance { get; set; }
    private GCryptValue<bool>	m_cvPushSearchTarget;
    private GCryptValue<bool>	m_cvEnableRotate;

    public float							alphaSpeed { get; set; }
    public float							colorSpeed { get; set; }
    public float							alphaTarget { get; set; }
    public float							alphaRateTarget { get; set; }

    public Vector3							pushSearchLocalPos { get; set; }

    /// <summary>
    /// m_IsVisible holds the requested visibility and m_IsSetVisible what the renderers actually
    /// use once changed-character and room hiding are applied.
    /// </summary>
    private bool							m_IsVisible = true;
    private bool							m_IsSetVisible = true;

    /// <summary>
    /// Countdown that keeps movingObstacle true; UpdateMovingObstacle refreshes it and Update
    /// releases the effect when it runs out.
    /// </summary>
    private float							m_fMovingObstacleTime;
    private SAObject						m_objMovingObstacle;
    private bool							m_IsMovingObstacle;

    /// <summary>
    /// Per-instance copies of cast masks built in Awake from the static table.
    /// </summary>
    private int								m_nLayerMaskCharWall;
    private int								m_nLayerMaskWall;

    private bool							m_IsRoomHide;

    public bool								enableRoomHide { get; set; }
    protected RuntimeAnimatorController		m_acEmoticon;

    protected RuntimeAnimatorController		m_acSrc;
    protected Coroutine						m_coroutineEmotion;
    /// <summary>
    /// True while an emotion coroutine is running, because the handle is cleared only when
    /// OnPlayEmotion finishes or Destroy stops it.
    /// </summary>
    public bool								playEmotion
    {
        get { return (null != m_coroutineEmotion); }
    }

    private static Dictionary<string, int>	sh = null;

    /// <summary>
    /// Built once, on first access, and then shared by all instances. Ray_* slots hold 1 &lt;&lt;
    /// layer, so if "Wall" were layer 8 and "Object" layer 9, Ray_WallObject would be 256 | 512 =
    /// 768; the other slots hold the layer number itself.
    /// </summary>
    public static int[]			layerMask
    {
        get
        {
            if (null == g_nLayerMask)
            {
                g_nLayerMask = new int[(int)E_LAYER_MASK.Total];
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Character] = 1 << LayerMask.NameToLayer("Character");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Wall] = 1 << LayerMask.NameToLayer("Wall");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Object] = 1 << LayerMask.NameToLayer("Object");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Forest] = 1 << LayerMask.NameToLayer("Forest");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_UI] = 1 << LayerMask.NameToLayer("UI");
                // Built from the two slots above it, so it must come after them.
                g_nLayerMask[(int)E_LAYER_MASK.Ray_WallObject] = g_nLayerMask[(int)E_LAYER_MASK.Ray_Wall] | g_nLayerMask[(int)E_LAYER_MASK.Ray_Object];
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Monster] = 1 << LayerMask.NameToLayer("Monster");
                g_nLayerMask[(int)E_LAYER_MASK.Ray_Box] = 1 << LayerMask.NameToLayer("Box");

                g_nLayerMask[(int)E_LAYER_MASK.Default] = LayerMask.NameToLayer("Default");
                g_nLayerMask[(int)E_LAYER_MASK.UI] = LayerMask.NameToLayer("UI");
                g_nLayerMask[(int)E_LAYER_MASK.Wall] = LayerMask.NameToLayer("Wall");
                g_nLayerMask[(int)E_LAYER_MASK.Character] = LayerMask.NameToLayer("Character");
                g_nLayerMask[(int)E_LAYER_MASK.Object] = LayerMask.NameToLayer("Object");
                g_nLayerMask[(int)E_LAYER_MASK.Forest] = LayerMask.NameToLayer("Forest");
                g_nLayerMask[(int)E_LAYER_MASK.UITop] = LayerMask.NameToLayer("UI_Top");
                g_nLayerMask[(int)E_LAYER_MASK.Room] = LayerMask.NameToLayer("Room");
                g_nLayerMask[(int)E_LAYER_MASK.Monster] = LayerMask.NameToLayer("Monster");
                g_nLayerMask[(int)E_LAYER_MASK.Box] = LayerMask.NameToLayer("Box");
                g_nLayerMask[(int)E_LAYER_MASK.BoxOpen] = LayerMask.NameToLayer("BoxOpen");
            }
            return g_nLayerMask;
        }
    }
    private static int[]		g_nLayerMask = null;

    //--------------------------------------------------------------------------------------------

    public virtual void					Awake()
    {
        // Only renderers present under this object at Awake are picked up; renderers added later
        // need _AddRenderer.
        Renderer[]		renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            _AddRenderer(renderers[i]);
        }

        // layerMaskWall stops casts at walls and objects, and layerMaskCharWall also stops them at
        // characters and monsters.
        m_nLayerMaskWall = layerMask[(int)E_LAYER_MASK.Ray_Wall] | layerMask[(int)E_LAYER_MASK.Ray_Object];
        m_nLayerMaskCharWall = layerMask[(int)E_LAYER_MASK.Ray_Character] | layerMask[(int)E_LAYER_MASK.Ray_Monster] | m_nLayerMaskWall;

        // Resources.Load gives null when nothing exists at the path, and the as-cast also turns a
        // wrong asset type into null, so m_acEmoticon may be null.
        m_acEmoticon = Resources.Load("Controllers/Player/anim_emotion") as RuntimeAnimatorController;
        enableRoomHide = true;
    }
    /// <summary>
    /// Registers a renderer for tinting, fading and grayscale by making two material copies and
    /// choosing shaders by the source shader's name. A renderer without a shared material is
    /// ignored, so the setters never see it.
    /// </summary>
    protected void				_AddRenderer(Renderer renderer)
    {
        if (null == renderer || null == renderer.sharedMaterial)
        {
            return;
        }

        S_Renderer		obj;
        obj.renderer = renderer;
        obj.materialSrc = renderer.sharedMaterial;
        // Both copies start as clones of the source, so a shader name that no case matches keeps
        // the source shader in both copies.
        obj.materialAlpha = new Material(renderer.sharedMaterial);
        obj.materialGrayscale = new Material(renderer.sharedMaterial);

        switch (obj.materialAlpha.shader.name)
        {
            case "Unlit/Texture":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/Diffuse Unlit Transparent");
                break;
            case "Taltevik/Default/PhantomDiffuse":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Transparent");
                break;
            case "Taltevik/Default/PhantomDiffuse Unlit":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Unlit Transparent");
                obj.materialGrayscale.shader = Shader.Find("Taltevik/Default/PhantomDiffuse Unlit Grayscale");
                break;
            case "Mobile/Particles/Alpha Blended":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/Alpha Blended");
                // Particle shaders also get a mid-gray half-alpha base color on the copy.
                obj.materialAlpha.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                break;
            case "Mobile/Particles/Additive":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/Additive");
                obj.materialAlpha.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                obj.materialGrayscale.shader = Shader.Find("Taltevik/Default/Additive Grayscale");
                obj.materialGrayscale.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                break;
            case "Taltevik/Default/Master Shader":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/Master Shader");
                // The copies get a render queue above the source material's default so that faded
                // geometry draws after the rest.
                obj.materialAlpha.renderQueue = 3001;
                obj.materialGrayscale.shader = Shader.Find("Taltevik/Default/Master Shader Grayscale");
                obj.materialGrayscale.renderQueue = 3001;
                break;
            case "Taltevik/Default/HalfLambertRim":
                obj.materialAlpha.shader = Shader.Find("Taltevik/Default/HalfLambertRim Transparent");
                obj.materialAlpha.renderQueue = 3001;
                obj.materialGrayscale.shader = Shader.Find("Taltevik/Default/HalfLambertRim Grayscale");
                obj.materialGrayscale.renderQueue = 3001;
                break;
        }
        m_listRenderer.Add(obj);
    }
    /// <summary>
    /// Unregisters a renderer and puts its source material back before destroying the two copies,
    /// so it never points at a destroyed material. The loop runs from the end, so RemoveAt does not
    /// shift entries still to be checked, and every duplicate entry for the same renderer is
    /// removed.
    /// </summary>
    protected void				_RemoveRenderer(Renderer renderer)
    {
        if (null == renderer)
        {
            return;
        }

        int		cnt = m_listRenderer.Count;
        while (0 < cnt)
        {
            if (m_listRenderer[--cnt].renderer == renderer)
            {
                m_listRenderer[cnt].renderer.sharedMaterial = m_listRenderer[cnt].materialSrc;
                if (null != m_listRenderer[cnt].materialAlpha)
                {
                    DestroyImmediate(m_listRenderer[cnt].materialAlpha);
                }
                if (null != m_listRenderer[cnt].materialGrayscale)
                {
                    DestroyImmediate(m_listRenderer[cnt].materialGrayscale);
                }
                m_listRenderer.RemoveAt(cnt);
            }
        }
    }
    /// <summary>
    /// Resets the visual state each time the object is enabled, for example when it is reused. The
    /// alpha and grayscale setters run here; the alpha setter returns early if alpha is already
    /// about 1.
    /// </summary>
    public virtual void					OnEnable()
    {
        grayscale = 0.0f;
        alpha = 1.0f;
        alphaRateTarget = 1.0f;
        alphaTarget = 1.0f;
        alphaSpeed = 1.0f;
        colorSpeed = 1.0f;
        pushSearchTarget = false;
        // colorUpdate sets both the current tint and its target, so Update does not ease back from
        // a leftover color.
        colorUpdate = Color.white;
        if (null != m_objWeaponBullet)
        {
            m_objWeaponBullet.gameObject.SetActive(true);
        }
    }
    public virtual void					OnDisable()
    {
        if (null != m_objWeaponBullet)
        {
            m_objWeaponBullet.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Runs Destroy's gameplay teardown first, then points each surviving renderer back at its
    /// source material and frees the copies. Entries whose renderer has already been destroyed are
    /// skipped.
    /// </summary>
    private void						OnDestroy()
    {
        Destroy();

        if (0 < m_listRenderer.Count)
        {
            for (int i = 0; i < m_listRenderer.Count; ++i)
            {
                if (null == m_listRenderer[i].renderer)
                {
                    continue;
                }

                m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                DestroyImmediate(m_listRenderer[i].materialAlpha);
                DestroyImmediate(m_listRenderer[i].materialGrayscale);
            }
            m_listRenderer.Clear();
        }

        m_hashPressApplyTime.Clear();
    }
    public virtual void					Update()
    {
        // On Blackout maps the room-hide check runs every frame while enableRoomHide is true;
        // other map types do nothing here.
        if (enableRoomHide)
        {
            if (null != SAPlayManager.Inst.map)
            {
                SACSVMap.S_Data		csvMap = SAPlayManager.Inst.csvMap;
                switch (csvMap.type.value)
                {
                    case SACSVMap.E_TYPE.Blackout:
                        SAMapBlackout.SetRoomHideObject(this);
                        break;
                }
            }
        }

        // Moves alpha toward alphaTarget * alphaRateTarget by at most smoothDeltaTime * alphaSpeed
        // and never overshoots. Example: alpha 1, target 0.5, speed 2 and delta 0.1 give a step of
        // 0.2 and a new alpha of 0.8.
        if (!Mathf.Approximately(m_fAlpha, alphaTarget * alphaRateTarget))
        {
            float	fDistance = alphaTarget * alphaRateTarget - m_fAlpha;
            float	fDelta = GDateTime.smoothDeltaTime * alphaSpeed;

            fDelta = Mathf.Min(Mathf.Abs(fDistance), fDelta);
            alpha += (0.0f < fDistance ? 1.0f : -1.0f) * fDelta;
        }

        // Moves the tint in a straight line through RGBA space, by at most smoothDeltaTime *
        // colorSpeed per frame. Example: from white to (0.8,0.2,0.2,1) the distance is about 0.85,
        // so with colorSpeed 20 and delta 0.016 (step 0.32) it takes three frames.
        if (m_color != m_colorTo)
        {
            Vector4		vColor = m_color;
            Vector4		vColorTo = m_colorTo;
            Vector4		vDistance = (vColorTo - vColor);

            float		fDelta = GDateTime.smoothDeltaTime * colorSpeed;
            fDelta = Mathf.Min(fDelta, vDistance.magnitude);

            vColor += vDistance.normalized * fDelta;

            // Going through the color setter makes the renderer materials follow each step.
            color = vColor;
        }

        // Shows every queued damage number whose time has come and stops at the first one that is
        // not due yet, so a later head entry also holds back the entries behind it.
        while (0 < m_queueDamage.Count)
        {
            S_Damage		obj = m_queueDamage.Peek();
            if (obj.time <= Time.time)
            {
                SAUIPlayDamage.Create(tmCache, obj.damage);
                m_queueDamage.Dequeue();
            }
            else
            {
                break;
            }
        }

        // The timer only counts down while positive. movingObstacle stays true until it reaches
        // zero, and then the spawned effect goes back to the pool.
        if (0.0f < m_fMovingObstacleTime)
        {
            m_fMovingObstacleTime -= GDateTime.smoothDeltaTime;
            if (0.0f >= m_fMovingObstacleTime)
            {
                _ReleaseMovingObstacle();
                m_fMovingObstacleTime = 0.0f;
                movingObstacle = false;
            }
            else
            {
                movingObstacle = true;
            }
        }
    }
    /// <summary>
    /// Applies a tint to all tracked renderers. Any channel below 1 switches them to the fade copy
    /// with the tint in _Color, and alpha 0 turns them off. Back at full white they return to the
    /// source material only if alpha is also about 1; otherwise the tint is just written into the
    /// fade copy.
    /// </summary>
    public virtual		Color			color
    {
        get { return m_color; }
        set
        {
            // An equal value returns at once, so renderers are touched only on real changes.
            if (m_color == value)
            {
                return;
            }

            m_color = value;
            if (1.0f > m_color.r || 1.0f > m_color.g || 1.0f > m_color.b || 1.0f > m_color.a)
            {
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    if (Mathf.Approximately(m_color.a, 0.0f))
                    {
                        m_listRenderer[i].renderer.enabled = false;
                    }
                    else
                    {
                        // Re-enabling follows m_IsSetVisible, so a tint cannot show a hidden
                        // object.
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialAlpha)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialAlpha;
                        }
                        m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                    }
                }
            }
            else
            {
                if (Mathf.Approximately(m_fAlpha, 1.0f))
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only stores the target; Update moves color toward it frame by frame.
    /// </summary>
    public				Color			colorTo
    {
        get { return m_colorTo; }
        set
        {
            m_colorTo = value;
        }
    }
    /// <summary>
    /// Write-only shortcut that sets the current color and the target together, which skips the
    /// easing.
    /// </summary>
    public				Color			colorUpdate
    {
        set
        {
            color = value;
            colorTo = value;
        }
    }
    /// <summary>
    /// Sets fade strength on all tracked renderers. Values of 1 or more go back to the source
    /// material only when the tint is full white. Values below 1 use the fade copy with _Alpha set,
    /// and a value of about 0 turns the renderers off. The value is also passed to the weapon
    /// bullet as its current alpha and its target.
    /// </summary>
    public virtual float				alpha
    {
        get { return m_fAlpha; }
        set
        {
            float		fSrcAlpha = m_fAlpha;
            float		fSetAlpha = value;
            // Near-equal values return early, so values that differ only by float error leave the
            // renderers alone.
            if (Mathf.Approximately(fSrcAlpha, fSetAlpha))
            {
                return;
            }

            m_fAlpha = value;
            if (1.0f <= fSetAlpha)
            {
                if (1.0f <= m_color.r && 1.0f <= m_color.g && 1.0f <= m_color.b && 1.0f <= m_color.a)
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    if (Mathf.Approximately(fSetAlpha, 0.0f))
                    {
                        m_listRenderer[i].renderer.enabled = false;
                    }
                    else
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialAlpha)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialAlpha;
                        }
                        m_listRenderer[i].materialAlpha.SetColor("_Color", m_color);
                        m_listRenderer[i].materialAlpha.SetFloat("_Alpha", fSetAlpha);
                    }
                }
            }

            if (null != m_objWeaponBullet)
            {
                m_objWeaponBullet.alpha = value;
                m_objWeaponBullet.alphaTarget = value;
            }
        }
    }
    /// <summary>
    /// Values of 0 or less go back to the source material when the tint is white, and positive
    /// values switch to the grayscale copy with _LuminosityAmount set to the value. Unlike alpha,
    /// the value is stored and passed to the weapon bullet even when it has not changed.
    /// </summary>
    public virtual float				grayscale
    {
        get
        {
            return m_fGrayscale;
        }
        set
        {
            m_fGrayscale = value;
            if (0.0f >= value)
            {
                if (1.0f <= m_color.r && 1.0f <= m_color.g && 1.0f <= m_color.b && 1.0f <= m_color.a)
                {
                    for (int i = 0; i < m_listRenderer.Count; ++i)
                    {
                        m_listRenderer[i].renderer.enabled = m_IsSetVisible;
                        if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialSrc)
                        {
                            m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialSrc;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_listRenderer.Count; ++i)
                {
                    m_listRenderer[i].renderer.enabled = m_IsSetVisible;
                    if (m_listRenderer[i].renderer.sharedMaterial != m_listRenderer[i].materialGrayscale)
                    {
                        m_listRenderer[i].renderer.sharedMaterial = m_listRenderer[i].materialGrayscale;
                    }
                    m_listRenderer[i].materialGrayscale.SetFloat("_LuminosityAmount", value);
                }
            }

            if (null != m_objWeaponBullet)
            {
                m_objWeaponBullet.grayscale = value;
            }
        }
    }

    public virtual PunTeams.Team		team
    {
        get { return m_eTeam; }
        set { m_eTeam = value; }
    }

    /// <summary>
    /// The base class reports Total, so code that branches on type treats a plain SAObject as none
    /// of the real kinds.
    /// </summary>
    public virtual E_OBJECT				type
    {
        get { return E_OBJECT.Total; }
    }

    public virtual int					id
    {
        get { return 0; }
    }

    public virtual int					index
    {
        get { return m_cvIndex.value; }
        set { m_cvIndex.value = value; }
    }

    /// <summary>
    /// Looked up once from the children and then cached. The animation-state checks below read the
    /// field directly, so they answer false until this property has been read at least once.
    /// </summary>
    public Animator						animator
    {
        get
        {
            if (null == m_animator)
            {
                m_animator = GetComponentInChildren<Animator>();
            }
            return m_animator;
        }
    }

    /// <summary>
    /// Adds a GColliderCast component on first use, so the first cast may attach a new component.
    /// </summary>
    public GColliderCast				colliderCast
    {
        get
        {
            if (null == m_colliderCast)
            {
                m_colliderCast = gameObject.AddComponent<GColliderCast>();
            }
            return m_colliderCast;
        }
    }

    public Transform					tmCache
    {
        get
        {
            if (null == m_tmCache)
            {
                m_tmCache = transform;
            }
            return m_tmCache;
        }
    }

    /// <summary>
    /// The first read adds a disabled AI component whose type depends on the current map: Blackout
    /// maps get SAObjectAIBlackout and every other map gets SAObjectAIAntenna. Any assignment
    /// destroys the current AI and the assigned value is never stored, so the only meaningful write
    /// is objectAI = null.
    /// </summary>
    public SAObjectAI					objectAI
    {
        get
        {
            if (null == m_objectAI)
            {
                SACSVMap.S_Data		csvMap = SAPlayManager.Inst.csvMap;
                switch (csvMap.type.value)
                {
                    case SACSVMap.E_TYPE.Blackout:
                        m_objectAI = gameObject.AddComponent<SAObjectAIBlackout>();
                        break;
                    default:
                        m_objectAI = gameObject.AddComponent<SAObjectAIAntenna>();
                        break;
                }
                m_objectAI.enabled = false;
                m_objectAI.objSrc = this;
            }
            return m_objectAI;
        }
        set
        {
            if (null != m_objectAI)
            {
                Destroy(m_objectAI);
                m_objectAI = null;
            }
        }
    }

    public virtual SAUIObjectHP			uiHP
    {
        get
        {
            if (null == m_uiHP)
            {
                // The pool may return null, in which case the getter returns null and tries again
                // on the next read.
                if (null != (m_uiHP = GUIManager.Inst.GetPool<SAUIObjectHP>(GUIBase.E_SHOW_TYPE.Default)))
                {
                    m_uiHP.objSrc = this;
                    m_uiHP.uiWorldToScreen.target = tmCache;
                    m_uiHP.uiWorldToScreen.wolrdLocalPos = m_vUIHPPos;
                }
            }
            return m_uiHP;
        }
        // Only null has an effect: it hides the bar and lets go of it, and other values are
        // ignored.
        set
        {
            if (null == value && null != m_uiHP)
            {
                m_uiHP.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiHP = null;
            }
        }
    }

    public float						nextAttackRate
    {
        get { return m_cvNextAttackRate.value; }
        set { m_cvNextAttackRate.value = value; }
    }

    /// <summary>
    /// Reuses a skill slot that is already attached; only one added here gets objSrc set and starts
    /// disabled.
    /// </summary>
    public SAPlayerSkillSlot			skillSlot
    {
        get
        {
            if (null == m_skillSlot)
            {
                if (null == (m_skillSlot = GetComponent<SAPlayerSkillSlot>()))
                {
                    m_skillSlot = gameObject.AddComponent<SAPlayerSkillSlot>();
                    m_skillSlot.objSrc = this;
                    m_skillSlot.enabled = false;
                }
            }
            return m_skillSlot;
        }
    }
    /// <summary>
    /// Reuses an attached buff manager or adds a disabled one; buff feeds movementSpeedRate,
    /// enableMoving, visible and IsSkillReady.
    /// </summary>
    public SABuffManager				buff
    {
        get
        {
            if (null == m_buff)
            {
                if (null == (m_buff = GetComponent<SABuffManager>()))
                {
                    m_buff = gameObject.AddComponent<SABuffManager>();
                    m_buff.enabled = false;
                }
            }
            return m_buff;
        }
    }
    /// <summary>
    /// Reuses an attached skill component or adds one that points back to this object; the Send*
    /// methods all forward to it.
    /// </summary>
    public SAObjectSkill				skill
    {
        get
        {
            if (null == m_skill)
            {
                if (null == (m_skill = gameObject.GetComponent<SAObjectSkill>()))
                {
                    m_skill = gameObject.AddComponent<SAObjectSkill>();
                    m_skill.objSrc = this;
                }
            }
            return m_skill;
        }
    }

    /// <summary>
    /// Death is set from the new value only when maxHP is positive; the base maxHP is 0, so in the
    /// base class setting hp never changes the death flag.
    /// </summary>
    public virtual int					hp
    {
        get { return m_cvHP.value; }
        set
        {
            m_cvHP.value = value;

            if (0 < maxHP)
            {
                if (0 >= value)
                {
                    SetDeath(true, false);
                }
                else
                {
                    SetDeath(false, false);
                }
            }
        }
    }
    public virtual int					maxHP
    {
        get { return 0; }
        set { }
    }
    public virtual float				size
    {
        get { return 1.0f; }
    }
    /// <summary>
    /// One plus the buff status speed bonus; a bonus of 0.2 gives 1.2.
    /// </summary>
    public float						movementSpeedRate
    {
        get
        {
            float	resultRate = 1.0f;

            SACSVBuff.S_Status	status = buff.status;
            resultRate += status.movementSpeedRate.value;

            return resultRate;
        }
    }
    /// <summary>
    /// (1 + weaponMovementSpeed) * movementSpeedRate. With the base weaponMovementSpeed of 1 and a
    /// rate of 1.2 this gives 2 * 1.2 = 2.4. The setter does nothing.
    /// </summary>
    public virtual float				movementSpeed
    {
        get
        {
            float	resultSpeed = 1.0f + weaponMovementSpeed;

            return resultSpeed * movementSpeedRate;
        }
        set
        {
        }
    }
    /// <summary>
    /// Movement is refused in this order: stun, stop status or moving obstacle, bullets still
    /// queued in the skill, an action skill playing, riding, push search, and no HP left. During a
    /// "Skill"-tagged animation or a held press skill, movement is allowed only when
    /// enableMovingSkill is set.
    /// </summary>
    public virtual bool					enableMoving
    {
        get
        {
            if (buff.Has(SACSVBuff.E_TYPE.Stun))
            {
                return false;
            }

            SACSVBuff.S_Status		status = buff.status;
            if (status.stop.value || movingObstacle)
            {
                return false;
            }

            if (0 < skill.bulletCount)
            {
                return false;
            }

            if (skill.isPlayActionSkill)
            {
                return false;
            }

            if (ride)
            {
                return false;
            }

            if (pushSearchTarget)
            {
                return false;
            }

            if (0 >= hp)
            {
                return false;
            }

            if (IsAnimationState("Skill") || 0 != skill.pressSkillID)
            {
                if (enableMovingSkill)
                {
                    return true;
                }
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Finds or adds the beam helper; an added one is pointed back at this object.
    /// </summary>
    public SAObjectBeam					objBeam
    {
        get
        {
            if (null == m_objBeam)
            {
                if (null == (m_objBeam = gameObject.GetComponent<SAObjectBeam>()))
                {
                    m_objBeam = gameObject.AddComponent<SAObjectBeam>();
                    m_objBeam.objSrc = this;
                }
            }
            return m_objBeam;
        }
    }

    /// <summary>
    /// Same find-or-add pattern for the lightning helper.
    /// </summary>
    public SAObjectLightning			objLightning
    {
        get
        {
            if (null == m_objLightning)
            {
                if (null == (m_objLightning = gameObject.GetComponent<SAObjectLightning>()))
                {
                    m_objLightning = gameObject.AddComponent<SAObjectLightning>();
                    m_objLightning.objSrc = this;
                }
            }
            return m_objLightning;
        }
    }

    /// <summary>
    /// Find-or-add for the nav-mesh obstacle helper; an added one also starts disabled.
    /// </summary>
    public SANavMeshObstacle			navMeshObstacle
    {
        get
        {
            if (null == m_navMeshObstacle)
            {
                if (null == (m_navMeshObstacle = gameObject.GetComponent<SANavMeshObstacle>()))
                {
                    m_navMeshObstacle = gameObject.AddComponent<SANavMeshObstacle>();
                    m_navMeshObstacle.objSrc = this;
                    m_navMeshObstacle.enabled = false;
                }
            }
            return m_navMeshObstacle;
        }
    }

    public SAObjectWeaponBullet			objWeaponBullet
    {
        get { return m_objWeaponBullet; }
    }
    public virtual float				attackSpeed
    {
        get { return 1.0f; }
    }
    public virtual float				weaponMovementSpeed
    {
        get { return 1.0f; }
    }
    public virtual float				weaponAttackDistance
    {
        get { return 0.0f; }
    }
    public virtual float				weaponAttackAngle
    {
        get { return 0.0f; }
    }
    public virtual float				weaponAttackStartAngleWidth
    {
        get { return 0.0f; }
    }
    public bool							pushSearchTarget
    {
        get { return m_cvPushSearchTarget.value; }
        set { m_cvPushSearchTarget.value = value; }
    }
    /// <summary>
    /// Stores the flag and sets visible to its own value again so that the effective visibility is
    /// worked out afresh. The weapon bullet gets the same treatment by setting its visible to its
    /// own value.
    /// </summary>
    public bool							roomHide
    {
        get { return m_IsRoomHide; }
        set
        {
            m_IsRoomHide = value;
            visible = m_IsVisible;

            if (null != objWeaponBullet)
            {
                m_objWeaponBullet.roomHide = value;
                m_objWeaponBullet.visible = m_objWeaponBullet.visible;
            }
        }
    }
    /// <summary>
    /// Stores the requested value, then forces it off during a character change or while
    /// room-hidden. Renderers are touched only when the effective value changes, so repeated equal
    /// writes cost nothing.
    /// </summary>
    public bool							visible
    {
        get { return m_IsVisible; }
        set
        {
            bool	visible = value;

            m_IsVisible = visible;
            if (buff.isChangeChar)
            {
                visible = false;
            }
            else if (m_IsRoomHide)
            {
                visible = false;
            }

            if (m_IsSetVisible != visible)
            {
                m_IsSetVisible = visible;
                visibleRenderer = visible;
            }
        }
    }
    /// <summary>
    /// Sets every tracked renderer directly without updating m_IsSetVisible, so a later color or
    /// alpha change can enable them again.
    /// </summary>
    public bool							visibleRenderer
    {
        set
        {
            for (int i = 0, iEnd = m_listRenderer.Count; i < iEnd; ++i)
            {
                m_listRenderer[i].renderer.enabled = value;
            }
        }
    }
    public bool							setVisible
    {
        get { return m_IsSetVisible; }
    }

    public virtual bool					movingObstacle
    {
        get { return m_IsMovingObstacle; }
        set
        {
            m_IsMovingObstacle = value;
        }
    }

    public int							layerMaskWall
    {
        get { return m_nLayerMaskWall; }
    }

    public int							layerMaskCharWall
    {
        get { return m_nLayerMaskCharWall; }
    }

    public virtual bool					isTargetPos
    {
        get { return false; }
    }
    public virtual Vector3				targetBeginPos
    {
        get { return tmCache.position; }
    }
    public virtual Vector3				targetEndPos
    {
        get { return tmCache.position; }
    }
    public virtual float				targetTime
    {
        get { return 0.0f; }
        set { }
    }
    public virtual float				targetMaxHeight
    {
        get { return 0.0f; }
    }
    public virtual float				targetDuration
    {
        get { return 0.0f; }
    }
    public virtual int					targetPriority
    {
        get { return 0; }
    }
    public virtual bool					enabledRotation
    {
        get { return m_cvEnableRotate.value; }
        set { m_cvEnableRotate.value = value; }
    }

    public virtual bool					isMine
    {
        get { return true; }
    }
    public virtual bool					isSendRPC
    {
        get { return false; }
        set { }
    }

    /// <summary>
    /// Returns the object to a neutral state, for reuse or before removal. Any running emotion is
    /// stopped and the saved animator controller put back before other teardown, and pending damage
    /// numbers are shown at once instead of being dropped. StopAllCoroutines at the end catches
    /// coroutines that are not tracked.
    /// </summary>
    public virtual void					Destroy()
    {
        if (null != m_coroutineEmotion)
        {
            StopCoroutine(m_coroutineEmotion);
            m_coroutineEmotion = null;
        }

        if (null != m_acSrc)
        {
            animator.runtimeAnimatorController = m_acSrc;
            m_acSrc = null;
        }

        if (null != m_skillSlot)
        {
            skillSlot.ResetUI(false, true);
            skillSlot.Destroy();
        }

        if (null != m_coroutineDamage)
        {
            StopCoroutine(m_coroutineDamage);
            m_coroutineDamage = null;
        }

        if (null != m_buff)
        {
            buff.RemoveAll();
        }

        m_nDamageFrameCount = 0;
        m_fDamageTime = 0.0f;
        // Resetting the flag lets a later SetDeath(false, false) see no change and skip the
        // animator.
        m_IsDeath = false;

        while (0 < m_queueDamage.Count)
        {
            S_Damage		obj = m_queueDamage.Dequeue();
            SAUIPlayDamage.Create(tmCache, obj.damage);
        }

        if (null != m_objectAI)
        {
            objectAI = null;
        }

        if (null != m_uiHP)
        {
            uiHP = null;
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Changes the Death flag and the animator's "Death" bool only when the value differs, unless
    /// update forces it. Returns whether anything was applied.
    /// </summary>
    public virtual bool					SetDeath(bool isDeath, bool update)
    {
        if (m_IsDeath != isDeath || update)
        {
            m_IsDeath = isDeath;
            animator.SetBool("Death", isDeath);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Heals that are zero, or targets with HP exactly 0, do nothing. Otherwise HP is raised and
    /// capped at maxHP, the positive amount pops up right away, and when a skill caused the heal
    /// its effect and sound at step seq play on this object.
    /// </summary>
    public virtual void					SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp = 0)
    {
        if (0 == heal || 0 == hp)
        {
            return;
        }

        int		resultHP = hp + heal;
        // Going through the hp setter also refreshes the death flag.
        hp = Mathf.Min(resultHP, maxHP);

        SAUIPlayDamage.Create(tmCache, heal);

        if (0 != skillID)
        {
            SACSVSkill.S_Data	csvSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
            SAObjectEffect.Create(csvSkill.damageEffect[seq].value, tmCache, true, false);
            GSoundManager.Inst.Add(csvSkill.damageSound[seq].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
        }
    }

    /// <summary>
    /// Only shows damage feedback: the number goes into the queue, the skill's hit effect and sound
    /// play, and a red flash starts. HP is not changed here. Returns false only for zero damage.
    /// </summary>
    public virtual bool					SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp = 0, bool Invincibility = false, int shieldResult = 0)
    {
        if (0 == damage)
        {
            return false;
        }

        // Hits in the same frame are spaced 0.08 seconds apart. Example: three hits in the frame
        // at time 10.0 show at 10.0, 10.08 and 10.16.
        if (m_nDamageFrameCount == Time.frameCount)
        {
            m_fDamageTime += 0.08f;
        }
        else
        {
            m_nDamageFrameCount = Time.frameCount;
            m_fDamageTime = Time.time;
        }

        S_Damage	obj = new S_Damage();
        obj.time = m_fDamageTime;
        // Stored as a negative number so the popup shows it as a loss, as opposed to the positive
        // heal popups.
        obj.damage = -damage;
        m_queueDamage.Enqueue(obj);

        if (0 != skillID)
        {
            SACSVSkill.S_Data	csvSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
            SAObjectEffect.Create(csvSkill.damageEffect[seq].value, tmCache, true, false);
            GSoundManager.Inst.Add(csvSkill.damageSound[seq].value, false, tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
        }

        // StartCoroutine cannot run on an inactive object, and one running flash is reused for
        // later hits rather than stacked.
        if (gameObject.activeSelf && null == m_coroutineDamage)
        {
            m_coroutineDamage = StartCoroutine(OnPlayDamage());
        }

        return true;
    }
    /// <summary>
    /// Flash sequence driven through colorTo: red, then light red, then red again, waiting each
    /// time until Update's easing reaches the target. The last step back to white is not awaited,
    /// and clearing the handle lets the next hit start a new flash.
    /// </summary>
    private IEnumerator					OnPlayDamage()
    {
        colorTo = new Color(0.8f, 0.2f, 0.2f, 1.0f);
        colorSpeed = 20.0f;
        while (colorTo != color)
        {
            yield return null;
        }

        colorTo = new Color(1.0f, 0.5f, 0.5f, 1.0f);
        colorSpeed = 30.0f;
        while (colorTo != color)
        {
            yield return null;
        }

        colorTo = new Color(0.8f, 0.2f, 0.2f, 1.0f);
        colorSpeed = 30.0f;
        while (colorTo != color)
        {
            yield return null;
        }

        colorTo = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        colorSpeed = 20.0f;

        m_coroutineDamage = null;
    }

    /// <summary>
    /// The base class has no targeted movement: this overload reports false and the others below do
    /// nothing.
    /// </summary>
    public virtual bool					SetTargetPos(int timestamp, Vector3 target, float duration, float maxHeight = 0.0f, int priority = 0)
    {
        return false;
    }

    public virtual void					SetTargetPos(int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time)
    { }

    public virtual void					SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    { }

    public virtual void					SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    { }

    /// <summary>
    /// A skill is usable only when the object is not stunned, has HP above 0, is not mid character
    /// change, and the skill slot allows that skill.
    /// </summary>
    public virtual bool					IsSkillReady(int skillID, bool checkIsInTransition)
    {
        if (buff.Has(SACSVBuff.E_TYPE.Stun))
        {
            return false;
        }

        if (0 == hp)
        {
            return false;
        }

        if (buff.isChangeChar)
        {
            return false;
        }

        if (false == skillSlot.IsUse(skillID))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// An empty name leaves any current bullet reference as it is. A pooled bullet is placed under
    /// tmBullet, pointed back here and moved to this object's layer so casts and cameras treat it
    /// the same way.
    /// </summary>
    protected void				_LoadWeaponBullet(string prefab)
    {
        if (false == string.IsNullOrEmpty(prefab))
        {
            if (null != (m_objWeaponBullet = SAPlayManager.Inst.pool.Add<SAObjectWeaponBullet>(prefab, gameObject.activeSelf, tmBullet)))
            {
                m_objWeaponBullet.objSrc = this;
                GLayer.SetLayer(objWeaponBullet.gameObject, gameObject.layer);
            }
        }
    }
    /// <summary>
    /// Lets the bullet clean up before it goes back to the pool under the play manager's transform,
    /// and then drops the reference.
    /// </summary>
    protected void				_ReleaseWeaponBullet()
    {
        if (null != m_objWeaponBullet)
        {
            m_objWeaponBullet.Destroy();
            SAPlayManager.Inst.pool.Remove(m_objWeaponBullet.gameObject, SAPlayManager.Inst.tmCache);
            m_objWeaponBullet = null;
        }
    }

    /// <summary>
    /// Picks the player that should act for a sender. A connected player sender is returned only
    /// when it is the local player; another connected player gives null. Other senders, or a player
    /// that cannot be found or is not connected, fall back to the local player on the Photon master
    /// client and to null elsewhere.
    /// </summary>
    protected SAObjectPlayer	_GetSenderPlayer(E_OBJECT sendType, int sendIndex)
    {
        if (E_OBJECT.Player == sendType)
        {
            SAObjectPlayer		objPlayer = SAPlayManager.Inst.FindObjectPlayer(sendIndex);
            if (null != objPlayer && null != objPlayer.objSync && true == objPlayer.objSync.connected)
            {
                if (SAPlayManager.Inst.myPlayer == objPlayer)
                {
                    return objPlayer;
                }
                return null;
            }
        }

        if (GPhotonManager.Inst.isMasterClient)
        {
            return SAPlayManager.Inst.myPlayer;
        }
        return null;
    }

    /// <summary>
    /// In the base class each Send* call goes straight to the local skill component without any
    /// network step.
    /// </summary>
    public virtual void					SendSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
    }

    public virtual void					SendSkillUse(int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
    {
        // The current Photon timestamp is stamped on, and zeros fill the two arguments that this
        // signature does not supply.
        skill.OnSkillUse(GPhotonManager.Inst.timeStamp, senderIndex, skillID, skillLevel, pos, rot, dir, target, 0, 0, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
    }
    public virtual void					SendPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
    {
        skill.OnPressSkillApply(senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
    }

    public virtual void					SendPushSearch(E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
    {
        skill.OnPushSearch(type, index, charID, skillID, buffID, damage, localPos);
    }

    public virtual void					SendTargetPos(E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
    {
        skill.OnTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
    }

    //--------------------------------------------------------------------------------------------

    public Vector3						GetColliderCastPos(Vector3 pos, Vector3 dir, Quaternion rot, float distance, bool charCollision)
    {
        return GetColliderCastPos(pos, pos + (dir * distance), rot, charCollision);
    }

    /// <summary>
    /// Casts this object's collider shape from pos toward target and stops 0.1 units short of the
    /// first hit. Example: a 10-unit move that hits at 4 ends 3.9 units along the path. With no
    /// hit, or an empty mask, it returns target unchanged.
    /// </summary>
    public Vector3						GetColliderCastPos(Vector3 pos, Vector3 target, Quaternion rot, bool charCollision)
    {
        int			layerMask = (charCollision ? m_nLayerMaskCharWall : m_nLayerMaskWall);
        if (0 != layerMask)
        {
            GColliderCast.S_Collider		stColliderCast;

            Vector3		dir = target - pos;
            Vector3		dirNormal = dir.normalized;
            if (colliderCast.colliderCast.Cast(pos, rot, dirNormal, out stColliderCast, dir.magnitude, layerMask))
            {
                return pos + (dirNormal * (stColliderCast.distance - 0.1f));
            }
        }
        return target;
    }

    /// <summary>
    /// Classifies the first hit by its layer: Wall, then Object, and any other layer counts as
    /// Character. With no hit it returns None.
    /// </summary>
    public E_COLLISION					IsCollsion(Vector3 pos, Vector3 dir, Quaternion rot, float distance, int layerMask)
    {
        GColliderCast.S_Collider		stColliderCast;
        if (colliderCast.colliderCast.Cast(pos, rot, dir, out stColliderCast, distance, layerMask))
        {
            if (stColliderCast.collider.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                return E_COLLISION.Wall;
            }
            if (stColliderCast.collider.gameObject.layer == LayerMask.NameToLayer("Object"))
            {
                return E_COLLISION.Object;
            }
            return E_COLLISION.Character;
        }
        return E_COLLISION.None;
    }

    //--------------------------------------------------------------------------------------------

    public virtual void					UpdateMovingObstacle(string prefabEffect)
    {
        // Calling this every frame keeps the obstacle state alive. The timer lasts at least 0.05
        // seconds, or two frames if longer: a delta of 0.016 gives 0.05 and a delta of 0.04 gives
        // 0.08.
        m_fMovingObstacleTime = Mathf.Max(0.05f, GDateTime.smoothDeltaTime * 2.0f);

        // The effect is spawned once and reset to the object's origin; later calls only refresh
        // the timer.
        if (null == m_objMovingObstacle)
        {
            if (null != (m_objMovingObstacle = SAPlayManager.Inst.pool.Add<SAObject>(prefabEffect, true, tmCache)))
            {
                m_objMovingObstacle.tmCache.localPosition = Vector3.zero;
                m_objMovingObstacle.tmCache.localRotation = Quaternion.identity;
                m_objMovingObstacle.tmCache.localScale = Vector3.one;
            }
        }
    }
    private void						_ReleaseMovingObstacle()
    {
        if (null != m_objMovingObstacle)
        {
            SAPlayManager.Inst.pool.Remove(m_objMovingObstacle.gameObject, SAPlayManager.Inst.tmCache);
            m_objMovingObstacle = null;
        }
    }

    //--------------------------------------------------------------------------------------------

    public int							GetPressApplyTime(E_OBJECT type, int index, int skillID, int timestamp)
    {
        // The key joins the numeric type, the index and the skill, for example "0_3_1001".
        string key = string.Format("{0}_{1}_{2}", (int)type, index, skillID);

        int			time = 0;
        // The first query for a key records the given timestamp and returns it; later queries
        // return the stored time.
        if (false == m_hashPressApplyTime.TryGetValue(key, out time))
        {
            time = timestamp;
            m_hashPressApplyTime.Add(key, time);
        }

        return time;
    }
    /// <summary>
    /// A known key is moved to timestamp + delay, while a new key starts at the plain timestamp
    /// without the delay.
    /// </summary>
    public void							UpdatePressApplyTime(E_OBJECT type, int index, int skillID, int delay, int timestamp)
    {
        string		key = string.Format("{0}_{1}_{2}", (int)type, index, skillID);

        if (m_hashPressApplyTime.ContainsKey(key))
        {
            m_hashPressApplyTime[key] = timestamp + delay;
        }
        else
        {
            m_hashPressApplyTime.Add(key, timestamp);
        }
    }

    /// <summary>
    /// True when the current base-layer state does not carry the tag, meaning the tagged state has
    /// been left. It is false when there is no cached animator or the object is inactive.
    /// </summary>
    public bool							IsEndAnimationState(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        if (false == m_animator.GetCurrentAnimatorStateInfo(0).IsTag(tag))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// True only while the tagged state is current and has played through at least once
    /// (normalizedTime 1 or more).
    /// </summary>
    public bool							IsEndAnimation(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        AnimatorStateInfo		info = m_animator.GetCurrentAnimatorStateInfo(0);
        if (info.IsTag(tag) && 1.0f <= info.normalizedTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Used by enableMoving with the "Skill" tag; it is false while inactive or before the animator
    /// has been cached.
    /// </summary>
    public bool							IsAnimationState(string tag)
    {
        if (null == m_animator || false == gameObject.activeSelf)
        {
            return false;
        }

        return m_animator.GetCurrentAnimatorStateInfo(0).IsTag(tag);
    }

    //--------------------------------------------------------------------------------------------

    public void							SetEmotion(string trigger, bool loop = false, bool update = false)
    {
        if (update)
        {
            if (null != m_coroutineEmotion)
            {
                StopCoroutine(m_coroutineEmotion);
            }

            if (null != m_acSrc)
            {
                animator.runtimeAnimatorController = m_acSrc;
                m_acSrc = null;
            }
        }

        else if (null != m_coroutineEmotion || string.IsNullOrEmpty(trigger))
        {
            return;
        }

        if (0 < hp)
        {
            m_coroutineEmotion = StartCoroutine(OnPlayEmotion(trigger, loop));
        }
    }
    /// <summary>
    /// Swaps in the emotion controller after saving the current one and fires the trigger. Waiting
    /// until the end of the frame lets the trigger take effect before states are checked. The loop
    /// ends when a "Ready" state is reached outside a transition, or when HP drops to 0.
    /// </summary>
    protected virtual IEnumerator		OnPlayEmotion(string trigger, bool loop)
    {
        // Clearing the press skill ends any held skill so it cannot run alongside the emotion.
        skill.pressSkillID = 0;

        m_acSrc = animator.runtimeAnimatorController;
        animator.runtimeAnimatorController = m_acEmoticon;
        animator.SetTrigger(trigger);
        animator.SetBool("End", false);

        yield return new WaitForEndOfFrame();

        while (0 < hp)
        {
            AnimatorStateInfo		asi = animator.GetCurrentAnimatorStateInfo(0);
            if (false == animator.IsInTransition(0) && asi.IsTag("Ready"))
            {
                break;
            }

            // In looping mode the clip restarts from the beginning each time it finishes, so the
            // loop keeps going until the Ready state is reached or HP runs out.
            if (loop && 1.0f <= asi.normalizedTime)
            {
                animator.Play(asi.fullPathHash, 0, 0.0f);
            }

            yield return null;
        }

        animator.runtimeAnimatorController = m_acSrc;
        m_acSrc = null;

        // Swapping controllers drops animator parameters, so death that happened during the
        // emotion is applied again.
        if (0 >= hp)
        {
            animator.SetBool("Death", true);
        }

        m_coroutineEmotion = null;
    }

    //--------------------------------------------------------------------------------------------

    public static string				Idx2Str(E_OBJECT obj, int index)
    {
        return string.Format("{0}_{1}", obj, index);
    }
    /// <summary>
    /// Inverse of Idx2Str. The name before the first underscore is parsed ignoring case and the
    /// second part is parsed as the index, so "player_3" gives Player and 3. Parts after a second
    /// underscore are ignored.
    /// </summary>
    public static void					Str2Idx(string data, out E_OBJECT type, out int index)
    {
        string[]		tok = data.Split('_');

        type = (E_OBJECT)System.Enum.Parse(typeof(E_OBJECT), tok[0], true);
        index = GValueParse.IntParse(tok[1]);
    }
    public static S_Index				Str2Idx(string data)
    {
        S_Index		stIndex;
        Str2Idx(data, out stIndex.type, out stIndex.index);

        return stIndex;
    }

    /// <summary>
    /// Finds the live object for a kind and index. Map-based kinds need a map and cast it to the
    /// map type they expect. Rocket, Total, NONE or a miss give null.
    /// </summary>
    public static SAObject				GetIndexTarget(S_Index stIndex)
    {
        switch (stIndex.type)
        {
            case E_OBJECT.Player:
                SAObjectPlayer		objPlayer = SAPlayManager.Inst.FindObjectPlayer(stIndex.index);
                if (null != objPlayer)
                {
                    return objPlayer;
                }
                break;
            case E_OBJECT.Summon:
                SAObjectSummon		objSummon = SAPlayManager.Inst.summon.Find(stIndex.index);
                if (null != objSummon)
                {
                    return objSummon;
                }
                break;
            case E_OBJECT.ItemBox:
                if (null != SAPlayManager.Inst.map)
                {
                    SAMapObjectItemBox		objItem = SAPlayManager.Inst.map.FindItemBox(stIndex.index);
                    if (null != objItem)
                    {
                        if (null != objItem.objItemBox)
                        {
                            return objItem.objItemBox;
                        }
                    }
                }
                break;
            case E_OBJECT.Defence:
                if (null != SAPlayManager.Inst.map)
                {
                    SAMapObjectDefence	objDefence = (SAPlayManager.Inst.map as SAMapAntenna).FindDefence(stIndex.index);
                    if (null != objDefence)
                    {
                        if (null != objDefence.objDefence)
                        {
                            return objDefence.objDefence;
                        }
                    }
                }
                break;
            case E_OBJECT.Antenna:
                if (null != SAPlayManager.Inst.map)
                {
                    SAMapObjectAntenna	objAntenna = (SAPlayManager.Inst.map as SAMapAntenna).FindAntenna(stIndex.index);
                    if (null != objAntenna)
                    {
                        if (null != objAntenna.objAntenna)
                        {
                            return objAntenna.objAntenna;
                        }
                    }
                }
                break;
            case E_OBJECT.Practice:
                if (null != SAPlayManager.Inst.map)
                {
                    SAMapObjectPractice	objPractice = (SAPlayManager.Inst.map as SAMapPractice).FindPractice(stIndex.index);
                    if (null != objPractice)
                    {
                        if (null != objPractice.obj)
                        {
                            return objPractice.obj;
                        }
                    }
                }
                break;
            case E_OBJECT.Monster:
                {
                    SAObjectMonster		objMonster = SAPlayManager.Inst.monster.Find(stIndex.index);
                    if (null != objMonster)
                    {
                        return objMonster;
                    }
                }
                break;
        }

        return null;
    }
    /// <summary>
    /// An object counts as valid when it exists and its own active flag is set; the active state of
    /// its parents is not checked.
    /// </summary>
    public static bool					IsValid(SAObject obj)
    {
        if (null == obj)
        {
            return false;
        }

        if (false == obj.gameObject.activeSelf)
        {
            return false;
        }

        return true;
    }
}
