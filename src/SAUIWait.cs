/// <summary>
/// Spinner shown above everything while a request is waiting for its answer.
/// </summary>
public class SAUIWait : GUIBase
{
	public override void Awake()
	{
		base.Awake();

		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
}
