/// <summary>
/// "Server full" notice, worded for where the limit was hit: the Photon connect at login, the
/// Photon connect in the lobby, or the web capacity check.
/// </summary>
public class SAUIPhtonMaxCCU : GUIBase
{
	public enum E_TYPE
	{
		Login,
		InGame,
		Web,

		Total
	}

	private static readonly string[] TEXT_ID = { "TEXT_MAX_CCU_LOGIN", "TEXT_MAX_CCU_INGAME", "TEXT_MAX_CCU_WEB" };

	public UILabel uiLabelDesc;

	private E_TYPE m_eType = E_TYPE.Total;

	public E_TYPE type
	{
		get { return m_eType; }
		set
		{
			m_eType = value;
			if (E_TYPE.Total != value)
				uiLabelDesc.text = Localization.Get(TEXT_ID[(int)value]);
		}
	}

	public override void Awake()
	{
		base.Awake();

		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
}
