/// <summary>
/// Owns one instance of each table parser and one GCSVManager that loads them. The field
/// initializers create the parsers, and the constructor registers each instance with the manager
/// under its CSV path. Each typed property then calls Load on the manager with that same instance
/// before returning it, so tables are reached on demand through the properties. The class derives
/// from GSingleton&lt;SACSVManager&gt;.
/// </summary>
public class SACSVManager : GSingleton<SACSVManager>
{
	/// <summary>
	/// Shared loader: the constructor registers every parser with it, and every typed property
	/// getter calls Load on it.
	/// </summary>
	private GCSVManager m_csvManager = new GCSVManager();

	/// <summary>
	/// Field initializers run before the constructor body, so each parser already exists when it is
	/// passed to m_csvManager.Add.
	/// </summary>
	private SACSVConfig m_config = new SACSVConfig();
	private SACSVUserLevel m_userLevel = new SACSVUserLevel();
	private SACSVArenaGrade m_arenaGrade = new SACSVArenaGrade();
	private SACSVArenaUnlock m_arenaUnlock = new SACSVArenaUnlock();
	private SACSVBoxInfo m_boxInfo = new SACSVBoxInfo();
	private SACSVBoxReward m_boxReward = new SACSVBoxReward();
	private SACSVMail m_mail = new SACSVMail();
	private SACSVShop m_shop = new SACSVShop();
	private SACSVShopPackage m_shopPackage = new SACSVShopPackage();

	private SACSVSystemSound m_systemSound = new SACSVSystemSound();

	private SACSVCharacterVoice m_characterVoice = new SACSVCharacterVoice();
	private SACSVCharacter m_character = new SACSVCharacter();
	private SACSVCharacterLevel m_characterLevel = new SACSVCharacterLevel();
	private SACSVCostume m_costume = new SACSVCostume();
	private SACSVCostumeLevel m_costumeLevel = new SACSVCostumeLevel();
	private SACSVWeapon m_weapon = new SACSVWeapon();
	private SACSVWeaponLevel m_weaponLevel = new SACSVWeaponLevel();
	private SACSVSkill m_skill = new SACSVSkill();
	private SACSVSkillLevel m_skillLevel = new SACSVSkillLevel();
	private SACSVSkillDesc m_skillDesc = new SACSVSkillDesc();
	private SACSVSummon m_summon = new SACSVSummon();
	private SACSVBullet m_bullet = new SACSVBullet();
	private SACSVBuff m_buff = new SACSVBuff();

	private SACSVMap m_map = new SACSVMap();

	private SACSVMonster m_monster = new SACSVMonster();

	private SACSVEmoticon m_emoticon = new SACSVEmoticon();

	private SACSVInGameItem m_inGameItem = new SACSVInGameItem();

	private SACSVInGameItemBox m_inGameItemBox = new SACSVInGameItemBox();

	/// <summary>
	/// The class and its path string are spelled Ingame, while the field and property use InGame.
	/// </summary>
	private SACSVIngameDefenceObject m_inGameDefenceObject = new SACSVIngameDefenceObject();

	// blackout
	private SACSVBlackoutReward m_blockoutReward = new SACSVBlackoutReward();

	// tutorial
	private SACSVTutorial m_tutorial = new SACSVTutorial();
	private SACSVTutorialTerms m_tutorialTerms = new SACSVTutorialTerms();
	/// <summary>
	/// The field and property keep the turorial spelling, so renaming either means updating every
	/// caller.
	/// </summary>
	private SACSVTutorialFunction m_turorialFunc = new SACSVTutorialFunction();


	/// <summary>
	/// Registers each parser with the shared manager under a path of the form CSV/ plus the class
	/// name. Its property later passes the same instance to Load, so a new table needs a field, an
	/// Add call here and a property.
	/// </summary>
	public SACSVManager()
	{
		m_csvManager.Add(m_config, "CSV/SACSVConfig");
		m_csvManager.Add(m_userLevel, "CSV/SACSVUserLevel");
		m_csvManager.Add(m_arenaGrade, "CSV/SACSVArenaGrade");
		m_csvManager.Add(m_arenaUnlock, "CSV/SACSVArenaUnlock");
		m_csvManager.Add(m_boxInfo, "CSV/SACSVBoxInfo");
		m_csvManager.Add(m_boxReward, "CSV/SACSVBoxReward");
		m_csvManager.Add(m_mail, "CSV/SACSVMail");
		m_csvManager.Add(m_shop, "CSV/SACSVShop");
		m_csvManager.Add(m_shopPackage, "CSV/SACSVShopPackage");

		m_csvManager.Add(m_systemSound, "CSV/SACSVSystemSound");

		m_csvManager.Add(m_characterVoice, "CSV/SACSVCharacterVoice");
		m_csvManager.Add(m_character, "CSV/SACSVCharacter");
		m_csvManager.Add(m_characterLevel, "CSV/SACSVCharacterLevel");
		m_csvManager.Add(m_costume, "CSV/SACSVCostume");
		m_csvManager.Add(m_costumeLevel, "CSV/SACSVCostumeLevel");
		m_csvManager.Add(m_weapon, "CSV/SACSVWeapon");
		m_csvManager.Add(m_weaponLevel, "CSV/SACSVWeaponLevel");
		m_csvManager.Add(m_skill, "CSV/SACSVSkill");
		m_csvManager.Add(m_skillLevel, "CSV/SACSVSkillLevel");
		m_csvManager.Add(m_skillDesc, "CSV/SACSVSkillDesc");
		m_csvManager.Add(m_summon, "CSV/SACSVSummon");
		m_csvManager.Add(m_bullet, "CSV/SACSVBullet");
		m_csvManager.Add(m_buff, "CSV/SACSVBuff");

		m_csvManager.Add(m_map, "CSV/SACSVMap");

		m_csvManager.Add(m_monster, "CSV/SACSVMonster");

		m_csvManager.Add(m_emoticon, "CSV/SACSVEmoticon");

		m_csvManager.Add(m_inGameItem, "CSV/SACSVInGameItem");
		m_csvManager.Add(m_inGameItemBox, "CSV/SACSVInGameItemBox");
		m_csvManager.Add(m_inGameDefenceObject, "CSV/SACSVIngameDefenceObject");

		m_csvManager.Add(m_blockoutReward, "CSV/SACSVBlackoutReward");

		m_csvManager.Add(m_tutorial, "CSV/SACSVTutorial");
		m_csvManager.Add(m_tutorialTerms, "CSV/SACSVTutorialTerms");
		m_csvManager.Add(m_turorialFunc, "CSV/SACSVTutorialFunction");
	}

	/// <summary>
	/// Exposes the manager itself without calling Load, unlike every other property here.
	/// </summary>
	public GCSVManager csv { get { return m_csvManager; } }
	/// <summary>
	/// Each getter calls Load on every access and returns the same registered instance; whether
	/// repeated calls reread the file is decided inside GCSVManager.Load.
	/// </summary>
	public SACSVConfig config { get { m_csvManager.Load(m_config); return m_config; } }
	public SACSVUserLevel userLevel { get { m_csvManager.Load(m_userLevel); return m_userLevel; } }
	public SACSVArenaGrade arenaGrade { get { m_csvManager.Load(m_arenaGrade); return m_arenaGrade; } }
	public SACSVArenaUnlock arenaUnlock { get { m_csvManager.Load(m_arenaUnlock); return m_arenaUnlock; } }
	public SACSVBoxInfo boxInfo { get { m_csvManager.Load(m_boxInfo); return m_boxInfo; } }
	public SACSVBoxReward boxReward { get { m_csvManager.Load(m_boxReward); return m_boxReward; } }
	public SACSVMail mail { get { m_csvManager.Load(m_mail); return m_mail; } }
	public SACSVShop shop { get { m_csvManager.Load(m_shop); return m_shop; } }
	public SACSVShopPackage shopPackage { get { m_csvManager.Load(m_shopPackage); return m_shopPackage; } }

	public SACSVSystemSound systemSound { get { m_csvManager.Load(m_systemSound); return m_systemSound; } }

	public SACSVCharacterVoice characterVoice { get { m_csvManager.Load(m_characterVoice); return m_characterVoice; } }
	public SACSVCharacter character { get { m_csvManager.Load(m_character); return m_character; } }
	public SACSVCharacterLevel characterLevel { get { m_csvManager.Load(m_characterLevel); return m_characterLevel; } }
	public SACSVCostume costume { get { m_csvManager.Load(m_costume); return m_costume; } }
	public SACSVCostumeLevel costumeLevel { get { m_csvManager.Load(m_costumeLevel); return m_costumeLevel; } }
	public SACSVWeapon weapon { get { m_csvManager.Load(m_weapon); return m_weapon; } }
	public SACSVWeaponLevel weaponLevel { get { m_csvManager.Load(m_weaponLevel); return m_weaponLevel; } }
	public SACSVSkill skill { get { m_csvManager.Load(m_skill); return m_skill; } }
	public SACSVSkillLevel skillLevel { get { m_csvManager.Load(m_skillLevel); return m_skillLevel; } }
	public SACSVSkillDesc skillDesc { get { m_csvManager.Load(m_skillDesc); return m_skillDesc; } }
	public SACSVSummon summon { get { m_csvManager.Load(m_summon); return m_summon; } }
	public SACSVBullet bullet { get { m_csvManager.Load(m_bullet); return m_bullet; } }
	public SACSVBuff buff { get { m_csvManager.Load(m_buff); return m_buff; } }

	public SACSVMap map { get { m_csvManager.Load(m_map); return m_map; } }

	public SACSVMonster monster { get { m_csvManager.Load(m_monster); return m_monster; } }

	public SACSVEmoticon emoticon { get { m_csvManager.Load(m_emoticon); return m_emoticon; } }

	/// <summary>
	/// A query such as inGameItem.GetData(id) goes through this getter, so one expression both
	/// loads the parser and reads from it.
	/// </summary>
	public SACSVInGameItem inGameItem { get { m_csvManager.Load(m_inGameItem); return m_inGameItem; } }
	public SACSVInGameItemBox inGameItemBox { get { m_csvManager.Load(m_inGameItemBox); return m_inGameItemBox; } }
	public SACSVIngameDefenceObject inGameDefenceObject { get { m_csvManager.Load(m_inGameDefenceObject); return m_inGameDefenceObject; } }

	/// <summary>
	/// The property name matches the field spelling blockoutReward, while the class and path read
	/// Blackout.
	/// </summary>
	public SACSVBlackoutReward blockoutReward { get { m_csvManager.Load(m_blockoutReward); return m_blockoutReward; } }

	/// <summary>
	/// Each tutorial getter passes only its own parser to Load.
	/// </summary>
	public SACSVTutorial tutorial { get { m_csvManager.Load(m_tutorial); return m_tutorial; } }
	public SACSVTutorialTerms tutorialTerms { get { m_csvManager.Load(m_tutorialTerms); return m_tutorialTerms; } }
	public SACSVTutorialFunction turorialFunc { get { m_csvManager.Load(m_turorialFunc); return m_turorialFunc; } }
}
