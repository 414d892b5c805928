/*
 * Builds, in code, everything the scenes and prefabs would hold. Register stores the options,
 * makes every prefab and data object once through MakePrefabs, and registers one builder per
 * scene. Each builder later runs when its scene loads and reads the static dictionaries and lists
 * that MakePrefabs filled. Inside MakePrefabs the order matters: creeps come before the swarms and
 * level data that look them up by ID, and swarms come before towers, whose almanac pages pick from
 * them. Builders create roots inactive or without a parent, fill their fields, and only then
 * activate them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// What the game's scenes and prefabs hold, built in code (the scenes themselves are Unity's): the game system with its
// panels, the splash screen, the world map and one small scene per level.
public static class Scenes
{
	public const string C_SPLASH = "SplashScreen";
	public const string C_WORLD_MAP = "WorldMap";
	/// <summary>
	/// Index i here pairs with index i of s_levelCreeps, so the two arrays must keep the same
	/// length and order.
	/// </summary>
	public static readonly string[] s_levelIDs = { "Tutorial02", "Level01", "Level04", "Level06", "Level07", "Level08", "BalanceTest" };
	/// <summary>
	/// Each entry is a space-separated list of creep IDs, split in MakePrefabs; "Ant Beetle Fly"
	/// gives three creeps.
	/// </summary>
	static readonly string[] s_levelCreeps = { "Ant Beetle", "Ant Beetle Fly", "Ant Beetle Fly", "Ant Beetle BroAnt", "Ant Fly", "Ant Beetle", "Ant Beetle Fly" };	// As their spawn data
	/// <summary>
	/// BalanceTest places these in order along row 6, starting at x = 2.
	/// </summary>
	public static readonly string[] s_towerNames = { "StrawberryShooter", "Cleaver", "WatermelonCatapult", "RollingPinTrap", "Frosting", "CarrotTower" };

	/// <summary>
	/// Filled by Structure under the name passed to it, so a repeated name replaces the earlier
	/// prefab; Place instantiates from here.
	/// </summary>
	public static Dictionary<string, StructureUnit> s_structures;
	public static Dictionary<string, EnemyUnit> s_creeps;
	static Dictionary<string, LevelData> s_levelData;
	static List<SwarmPattern> s_swarmPatterns;
	static List<TowerAlmanacData> s_towerPages;
	static AudioData s_clickSound, s_errorSound;
	static RunMode s_runMode;
	static string s_latestGameBuildID;
	static string[] s_debugSettings;

	// Makes the prefabs and registers every scene's builder.
	// The run mode, and what the start's options set in the inspector: the latest game build and debug settings by name.
	public static void Register(RunMode runMode, string latestGameBuildID = "", params string[] debugSettings)
	{
		// The options are kept in statics because BuildGameSystem reads them later, when the scene
		// actually loads.
		s_runMode = runMode;
		s_latestGameBuildID = latestGameBuildID;
		s_debugSettings = debugSettings;
		MakePrefabs();
		SceneManager.RegisterScene(GameConstants.C_GAME_SYSTEM_SCENE, BuildGameSystem);
		SceneManager.RegisterScene(C_SPLASH, BuildSplashScreen);
		SceneManager.RegisterScene(C_WORLD_MAP, BuildWorldMap);
		// Each builder closure captures its own level ID, so loading "Level04" builds Level04.
		foreach (string levelID in s_levelIDs)
		{
			string id = levelID;
			SceneManager.RegisterScene(id, () => BuildLevel(id));
		}
	}

	#region Helpers

	/// <summary>
	/// The data object's name is set here because some data is listed by name, such as the clip
	/// names Execute reports.
	/// </summary>
	static T Data<T>(string name) where T : ScriptableObject
	{
		T data = ScriptableObject.CreateInstance<T>();
		data.name = name;
		return data;
	}

	static Sprite Art(string name)
	{
		return new Sprite { name = name };		// Blank placeholder
	}

	static T Prefab<T>(string name) where T : Component
	{
		return Host.Build<T>(name, typeof(UIControl), true);
	}

	// A control built under its parent, waking with the parent's hierarchy; without a parent it stays inactive until woken.
	public static T Control<T>(string name, Component parent, bool visible = true) where T : Component
	{
		// The visible flag is set while the control is still inactive, before it is parented and
		// activated.
		T control = Host.Build<T>(name, typeof(UIControl), false, parent);
		if (control is UIControl)
			(control as UIControl).m_visible = visible;
		if (parent)
		{
			// worldPositionStays false keeps the local transform instead of recomputing it against
			// the parent.
			control.transform.SetParent(parent.transform, false);
			control.gameObject.SetActive(true);
		}
		return control;
	}

	// A part that Build made a child turned into a prefab.
	static T AsPrefab<T>(T part) where T : Component
	{
		// Detaching the part makes it a root, so it is no longer part of the hierarchy of the
		// control that built it.
		Host.MarkAsset(part.gameObject);
		part.transform.SetParent(null, false);
		return part;
	}

	// An animator whose controller holds these parameters (name:Type) and clips.
	static Animator Animated(GameObject target, string parameters, params string[] clips)
	{
		// Parameters are written as "name:Type" separated by spaces: "casting:Bool fire:Trigger"
		// gives a Bool named casting and a Trigger named fire. Every clip gets a length of 1.5.
		Animator animator = target.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController
		{
			parameters = parameters.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(p => new AnimatorControllerParameter { name = p.Split(':')[0], type = System.Enum.Parse<AnimatorControllerParameterType>(p.Split(':')[1]) }).ToArray(),
			animationClips = clips.Select(c => new AnimationClip { name = c, length = 1.5f }).ToArray()
		};
		return animator;
	}

	/// <summary>
	/// Stores the string key itself, such as "UI/Play", as the label's text.
	/// </summary>
	static void Text(UILabel label, string key)
	{
		label.m_textComponent.text = key;
	}

	/// <summary>
	/// Only the visible flag is cleared; the objects stay active.
	/// </summary>
	static void Hide(params UIControl[] controls)
	{
		foreach (UIControl control in controls)
			control.m_visible = false;
	}

	static void Wake(Component root)
	{
		root.gameObject.SetActive(true);
	}

	#endregion

	#region Prefabs and data

	/// <summary>
	/// The order is required: Swarm and LevelDataFor look up s_creeps, and TowerPrefab reads
	/// s_swarmPatterns and s_towerPages.
	/// </summary>
	static void MakePrefabs()
	{
		s_clickSound = Sound("Click");
		s_errorSound = Sound("Error");

		s_creeps = new Dictionary<string, EnemyUnit>();
		// Arguments after the ID are hit points, speed, strength and whether the creep flies.
		Creep("Ant", 6, 1.5f, 1, false);
		Creep("Beetle", 20, 1f, 3, false);
		Creep("Fly", 4, 2f, 2, true);
		Creep("BroAnt", 12, 1.2f, 2, false);

		s_swarmPatterns = new List<SwarmPattern>();
		Swarm("Ants", "Ant");
		Swarm("Beetles", "Beetle");
		Swarm("Flies", "Fly");
		Swarm("BroAnts", "BroAnt");
		Swarm("AntsAndBeetles", "Ant", "Beetle");

		s_structures = new Dictionary<string, StructureUnit>();
		// The cake is the only 2×2 structure and costs nothing.
		StructureUnit cake = Structure("Cake", 2, new Resources(0, 0, 0), 1f, 10);
		cake.m_isCake = true;
		Structure("Wall", 1, new Resources(1, 5, 0), 1f, 10);

		StructureUnit wheat = Structure("Wheat", 1, new Resources(), 0f, 1);
		Harvestable harvestable = wheat.gameObject.AddComponent<Harvestable>();
		// The wheat's harvest value is the resources it gives; they are kept in the Resources
		// order used by the other costs.
		harvestable.m_resourceValue = new Resources(-1, 15, 1);
		wheat.gameObject.AddComponent<CommandBreakHarvestable>().m_tooltip = "Command/Harvest";

		StructureUnit carrot = Structure("Carrot", 1, new Resources(), 0f, 1);
		// The carrot is its own mounted unit.
		carrot.m_unitMountedOnThisStructure = carrot;
		carrot.gameObject.AddComponent<CommandBreakCarrot>().m_tooltip = "Command/Chop";

		s_towerPages = new List<TowerAlmanacData>();
		// TowerPrefab arguments after the name are range, attacks per second, damage, damage
		// radius and the tower's projectile (null for none).
		AbilStrawberryShooter strawberry = TowerPrefab<AbilStrawberryShooter>("StrawberryShooter", 3f, 2f, 1, 0f, Projectile("Seed", 10f));
		strawberry.m_buffToApply = BuffPrefab("StrawberryFrenzy", 0f, 1f, 2f);
		strawberry.m_activationDuration = 5;

		AbilCleaverTower cleaver = TowerPrefab<AbilCleaverTower>("Cleaver", 1.5f, 1f, 4, 0f, null);
		cleaver.GetComponent<Tower>().m_rotationEnabled = true;
		cleaver.m_projectileProps.m_damage = 10;
		cleaver.m_buffToApply = BuffPrefab("Bleeding", 2f, 0.75f, 1f);

		AbilWatermelonCatapult watermelon = TowerPrefab<AbilWatermelonCatapult>("WatermelonCatapult", 5f, 0.5f, 3, 1f, Projectile("Watermelon", 5f));
		watermelon.m_targetType = TargetTypes.point;
		watermelon.m_range = 6;
		// The catapult's ability fires the same projectile prefab as the tower.
		watermelon.m_projectile = watermelon.GetComponent<Tower>().m_projectile;
		watermelon.m_projectileProps.m_damage = 8;
		watermelon.m_projectileProps.m_damageRadius = 1.5f;

		// The rolling pin tower has no tower projectile; only its ability has one, and it stays
		// attached for 2.
		AbilRollingPinTrap rollingPin = TowerPrefab<AbilRollingPinTrap>("RollingPinTrap", 0f, 0.5f, 3, 0.5f, null);
		rollingPin.GetComponent<Tower>().m_rangeAffectedByPathing = true;
		rollingPin.m_projectile = Projectile("RollingPin", 6f);
		rollingPin.m_projectile.m_attachTime = 2;
		rollingPin.m_projectileProps.m_damage = 10;
		rollingPin.m_projectileProps.m_damageRadius = 0.75f;
		// The rolling pin gets four facing commands, one per axis direction.
		Facing(rollingPin.gameObject, "Right", 1, 0);
		Facing(rollingPin.gameObject, "Up", 0, 1);
		Facing(rollingPin.gameObject, "Left", -1, 0);
		Facing(rollingPin.gameObject, "Down", 0, -1);

		AbilFrostingTower frosting = TowerPrefab<AbilFrostingTower>("Frosting", 2f, 1f, 1, 0f, Projectile("Sprinkle", 10f));
		frosting.m_effectRadius = 2;
		frosting.m_buffToApply = BuffPrefab("Frosted", 4f, 0.5f, 1f);
		frosting.m_visualFX = Prefab<VisualFX>("FrostFX");

		AbilCarrotTower carrotTower = TowerPrefab<AbilCarrotTower>("CarrotTower", 4f, 1f, 2, 0f, Projectile("CarrotMissile", 8f));
		carrotTower.m_targetType = TargetTypes.direction;
		carrotTower.m_range = 6;
		carrotTower.m_lineTargetingWidth = 2;
		carrotTower.m_missileCount = 4;
		carrotTower.m_delayBetweenLaunches = 0.25f;
		carrotTower.m_sideRelativeStartAngle = 30;
		carrotTower.m_sideRelativeEndAngle = 60;
		// Like the catapult, the carrot ability reuses the tower's missile prefab.
		carrotTower.m_projectile = carrotTower.GetComponent<Tower>().m_projectile;
		carrotTower.m_projectileProps.m_damage = 3;

		s_levelData = new Dictionary<string, LevelData>();
		LevelDataFor(C_SPLASH);
		LevelDataFor(C_WORLD_MAP);
		// The splash screen and world map get level data with no creeps; each real level gets the
		// creeps of its paired string, in that order.
		for (int i = 0; i < s_levelIDs.Length; i++)
			LevelDataFor(s_levelIDs[i], s_levelCreeps[i].Split(' '));
	}

	static AudioData Sound(string name)
	{
		AudioData sound = Data<AudioData>(name);
		// The clip carries the same name as the data, and that name is what Execute prints when
		// the clip plays.
		sound.m_clip = new AudioClip { name = name };
		return sound;
	}

	static void Creep(string id, int hp, float speed, int strength, bool flying)
	{
		EnemyUnit creep = Prefab<EnemyUnit>(id);
		creep.m_id = id;
		creep.m_displayName = "Creep/" + id + "/Name";
		creep.m_maxHP = hp;
		creep.m_speed = speed;
		creep.m_strength = strength;
		creep.m_flying = flying;
		creep.m_icon = Art(id + "Icon");
		creep.m_circleCollider = creep.gameObject.AddComponent<FCircleCollider>();
		creep.m_almanacPage = Data<CreepAlmanacData>(id + "Page");
		creep.m_almanacPage.m_name = creep.m_displayName;
		creep.m_almanacPage.m_image = creep.m_icon;
		creep.m_almanacPage.m_description = "Almanac/Creep/" + id + "/Description";
		s_creeps[id] = creep;
	}

	/// <summary>
	/// Needs at least one creep, because the preview image is taken from the first creep.
	/// </summary>
	static void Swarm(string id, params string[] creeps)
	{
		SwarmPattern swarm = Data<SwarmPattern>(id);
		swarm.m_id = id;
		swarm.m_displayName = "Swarm/" + id + "/Name";
		foreach (string creep in creeps)
			swarm.m_creeps.Add(s_creeps[creep]);
		swarm.m_previewImage = swarm.m_creeps[0].m_icon;
		s_swarmPatterns.Add(swarm);
	}

	/// <summary>
	/// Square structures only: size sets both width and height. Every structure gets the same
	/// cancel command and error keys.
	/// </summary>
	static StructureUnit Structure(string name, int size, Resources cost, float buildTime, int hp)
	{
		StructureUnit structure = Prefab<StructureUnit>(name);
		structure.m_displayName = "Structure/" + name + "/Name";
		structure.m_width = size;
		structure.m_height = size;
		structure.m_cost = cost;
		structure.m_buildTime = buildTime;
		structure.m_maxHP = hp;
		structure.m_spriteRenderer = structure.gameObject.AddComponent<SpriteRenderer>();
		structure.m_spriteRenderer.sprite = Art(name);
		// The ability button starts hidden.
		structure.m_abilityButton.m_visible = false;
		Text(structure.m_abilityButton.m_buttonLabel, "UI/Ability");

		CommandCancel cancel = structure.gameObject.AddComponent<CommandCancel>();
		cancel.m_tooltip = "Command/Cancel/Structure";
		cancel.m_cakeCancelTooltip = "Command/Cancel/Cake";
		cancel.m_harvestCancelTooltip = "Command/Cancel/Harvest";
		cancel.m_upgradeCancelTooltip = "Command/Cancel/Upgrade";
		cancel.m_notEnoughWheatError = "Error/NotEnoughFlourToCancel";
		cancel.m_wallInTheWayError = "Error/WallInTheWay";
		cancel.m_blocksThePathError = "Error/BlocksThePath";
		cancel.m_rollingPinAttachedError = "Error/RollingPinAttached";

		s_structures[name] = structure;
		return structure;
	}

	/// <summary>
	/// Every tower is 1×1, costs Resources(1, 20, 0), takes 2 to build and has 10 HP, and its
	/// ability starts with a cooldown of 8. The properties written to the tower here are separate
	/// from the ability's own projectile properties, which start fresh.
	/// </summary>
	static T TowerPrefab<T>(string name, float range, float attacksPerSecond, int damage, float damageRadius, ProjectileUnit projectile) where T : AbilCommand
	{
		StructureUnit structure = Structure(name, 1, new Resources(1, 20, 0), 2f, 10);
		structure.m_animator = Animated(structure.gameObject, "casting:Bool fire:Trigger");
		structure.m_noTargetIcon = Icon(structure, "NoTargetIcon");
		structure.m_noWorkerIcon = Icon(structure, "NoWorkerIcon");
		structure.m_cooldownIcon = Icon(structure, "CooldownIcon");

		Tower tower = structure.gameObject.AddComponent<Tower>();
		tower.m_range = range;
		tower.m_attacksPerSecond = attacksPerSecond;
		tower.m_projectile = projectile;
		tower.m_projectileProps.m_damage = damage;
		tower.m_projectileProps.m_damageRadius = damageRadius;
		tower.m_rangeIndicator = Icon(structure, "RangeIndicator");

		T ability = structure.gameObject.AddComponent<T>();
		ability.m_tooltip = "Ability/" + name + "/Tooltip";
		ability.m_projectileProps = new ProjectileProps();
		ability.m_cooldown = 8;
		ability.m_animFlagOnCastStart = AnimParams.casting;

		// A single upgrade object serves as both almanac upgrade names; only the description keys
		// differ.
		UpgradeData upgrade = Data<UpgradeData>(name + "Upgrade1");
		upgrade.m_name = "Upgrade/" + name + "/Name";
		upgrade.m_description = "Upgrade/Description";
		upgrade.m_cost = new Resources(1, 10, 1);
		upgrade.m_damageBonus = 2;
		upgrade.m_cooldownReduction = 0.25f;
		structure.m_upgrades.Add(upgrade);
		UpgradeCommand upgradeCommand = structure.gameObject.AddComponent<UpgradeCommand>();
		upgradeCommand.m_costsString = "Upgrade/Costs";
		upgradeCommand.m_notEnoughEggsString = "Error/NotEnoughEggs";
		upgradeCommand.m_notEnoughFlourString = "Error/NotEnoughFlour";
		upgradeCommand.m_notEnoughSpiceString = "Error/NotEnoughSpice";
		upgradeCommand.m_cantUpgradeWhileUnderConstructionString = "Error/UnderConstruction";

		TowerAlmanacData page = Data<TowerAlmanacData>(name + "Page");
		string path = "Almanac/Tower/" + name + "/";
		page.m_name = structure.m_displayName;
		page.m_image = structure.m_spriteRenderer.sprite;
		page.m_splashDamage = damageRadius > 0f;
		page.m_description = path + "Description";
		page.m_abilityDescription = path + "Ability";
		page.m_upgrade1Name = upgrade.m_name;
		page.m_upgrade1Description = path + "Upgrade1";
		page.m_upgrade2Name = upgrade.m_name;
		page.m_upgrade2Description = path + "Upgrade2";
		page.m_tower = tower;
		// Pages take swarm patterns in turn by page index. With 5 patterns, StrawberryShooter
		// through Frosting get Ants, Beetles, Flies, BroAnts and AntsAndBeetles, and CarrotTower,
		// the sixth, wraps back to Ants.
		page.m_mostEffectiveAgainstList.Add(s_swarmPatterns[s_towerPages.Count % s_swarmPatterns.Count]);
		structure.m_almanacPage = page;
		s_towerPages.Add(page);
		return ability;
	}

	/// <summary>
	/// Creates the icon as an inactive child of the structure, so it starts hidden.
	/// </summary>
	static GameObject Icon(StructureUnit structure, string name)
	{
		GameObject icon = new GameObject(name);
		icon.SetActive(false);
		icon.transform.SetParent(structure.transform, false);
		return icon;
	}

	static ProjectileUnit Projectile(string name, float speed)
	{
		ProjectileUnit projectile = Prefab<ProjectileUnit>(name);
		projectile.m_speed = speed;
		return projectile;
	}

	static Buff BuffPrefab(string name, float duration, float speedMultiplier, float attackSpeedMultiplier)
	{
		Buff buff = Prefab<Buff>(name);
		buff.m_duration = duration;
		buff.m_speedMultiplier = speedMultiplier;
		buff.m_attackSpeedMultiplier = attackSpeedMultiplier;
		return buff;
	}

	static void Facing(GameObject tower, string name, int x, int y)
	{
		CommandChangeFacing facing = tower.AddComponent<CommandChangeFacing>();
		facing.m_facing = new FVector2(x, y);
		facing.m_tooltip = "Command/Face" + name;
	}

	/// <summary>
	/// Creeps are added in the order given, and a repeated ID is added twice.
	/// </summary>
	static void LevelDataFor(string id, params string[] creeps)
	{
		LevelData level = Data<LevelData>(id);
		level.m_id = id;
		level.m_displayName = "Level/" + id + "/Name";
		foreach (string creep in creeps)
			level.m_creeps.Add(s_creeps[creep]);
		s_levelData[id] = level;
	}

	#endregion

	#region The game system's scene

	/// <summary>
	/// The root stays inactive while its components are added and wired, so they wake only when it
	/// is activated at the end, with every field already set.
	/// </summary>
	static void BuildGameSystem()
	{
		GameObject root = new GameObject("GameSystem");
		root.SetActive(false);

		GameSystem gameSystem = root.AddComponent<GameSystem>();
		gameSystem.m_runMode = s_runMode;
		gameSystem.m_debuggingEnabled = s_runMode == RunMode.debug;
		gameSystem.m_debugOrRelease = s_runMode == RunMode.debug ? DebugOrRelease.debug : DebugOrRelease.release;
		gameSystem.m_buildID = "1.0.0";
		gameSystem.m_latestPatcherBuildID = 1;
		gameSystem.m_latestGameBuildID = s_latestGameBuildID;
		// Each name must be a public field of DebugSettings; reflection sets that field to true on
		// the game system's settings.
		foreach (string setting in s_debugSettings)
			typeof(DebugSettings).GetField(setting).SetValue(gameSystem.m_debugSettings, true);
		gameSystem.m_levels.AddRange(s_levelData.Values);
		gameSystem.m_worldMapLevel = s_levelData[C_WORLD_MAP];
		gameSystem.m_splashScreenLevel = s_levelData[C_SPLASH];
		// BalanceTest is the default startup level.
		gameSystem.m_defaultStartupLevel = s_levelData["BalanceTest"];
		gameSystem.m_freeDemoLevelList.Add(s_levelData["Level01"]);
		gameSystem.m_freeDemoLevelList.Add(s_levelData["Level04"]);
		gameSystem.m_tutorialLevels.Add("Tutorial02");
		gameSystem.m_demoLevels.AddRange(new[] { "Level01", "Level04" });
		gameSystem.m_stageDemoLevel = "Level01";

		root.AddComponent<GameStrings>();
		root.AddComponent<DataQuerySystem>();
		root.AddComponent<DataCollection>();
		root.AddComponent<VFXManager>();

		AudioEngine audioEngine = root.AddComponent<AudioEngine>();
		audioEngine.m_masterMixer = new AudioMixer { name = "MasterMixer" };
		audioEngine.m_audioSource = root.AddComponent<AudioSource>();

		UnitSystem unitSystem = root.AddComponent<UnitSystem>();
		unitSystem.m_wallUnit = s_structures["Wall"];
		unitSystem.m_swarmPatterns.AddRange(s_swarmPatterns);

		Player player = root.AddComponent<Player>();
		player.m_errorSoundTowerActivation = s_errorSound;
		player.m_footprintPrefab = Prefab<FootprintVisual>("Footprint");
		player.m_footprintPrefab.m_spriteRenderer = player.m_footprintPrefab.gameObject.AddComponent<SpriteRenderer>();
		player.m_footprintPrefab.m_pulseColorAlphaAdjustment = -0.5f;
		// The pathing line hangs under the game system's root and starts hidden.
		player.m_pathingLine = Line("PathingLine", root.transform);

		BuildUI(root);
		root.SetActive(true);
	}

	/// <summary>
	/// Program.Cell compares the line's start colour with m_color to choose between '*' and '!'.
	/// </summary>
	static PathingLine Line(string name, Transform parent)
	{
		GameObject lineObject = new GameObject(name);
		lineObject.transform.SetParent(parent, false);
		PathingLine line = lineObject.AddComponent<PathingLine>();
		line.m_lineRenderer = lineObject.AddComponent<LineRenderer>();
		line.m_color = Color.white;
		line.m_errorColor = Color.red;
		line.m_visible = false;
		lineObject.SetActive(false);
		return line;
	}

	/// <summary>
	/// The UI hangs under the game system, so it wakes along with the root.
	/// </summary>
	static void BuildUI(GameObject root)
	{
		UISystem ui = Control<UISystem>("UI", root.GetComponent<GameSystem>());
		ui.m_buttonClickSound = s_clickSound;
		// These panels start hidden; the level panel is hidden further down.
		Hide(ui.m_tooltipLabel, ui.m_settingsPanel, ui.m_almanacPanel, ui.m_tutorialPanel, ui.m_debugPanel, ui.m_waveEditorPanel,
			ui.m_victoryDefeatPanel, ui.m_postLevelSurveyPanel, ui.m_gameCompletePanel, ui.m_freeDemoCompletePanel, ui.m_bugReportPanel,
			ui.m_allWavesPanel, ui.m_creditsPanel, ui.m_resourcesPanel.m_spiceTutorial2);
		Text(Control<UILabel>("Text", ui.m_gameCompletePanel), "UI/GameComplete");
		Text(Control<UILabel>("Text", ui.m_freeDemoCompletePanel), "UI/FreeDemoComplete");
		Text(Control<UILabel>("Text", ui.m_bugReportPanel), "UI/BugReport");
		Text(Control<UILabel>("Text", ui.m_allWavesPanel), "UI/AllWaves");
		Text(Control<UILabel>("Text", ui.m_creditsPanel), "UI/Credits");
		Text(Control<UILabel>("Text", ui.m_timeRewinderButton), "UI/TimeRewinder");
		Text(Control<UILabel>("Text", ui.m_loadingPanel), "UI/Loading");

		// The in-level panels live under the level panel
		foreach (UIControl panel in new UIControl[] { ui.m_buildingPanel, ui.m_readyDefendButton, ui.m_timeRewinderButton, ui.m_resourcesPanel,
			ui.m_spawnPreviewPanel, ui.m_tutorialPanel, ui.m_tutorialGraphicsPanel, ui.m_victoryDefeatPanel, ui.m_postLevelSurveyPanel })
			panel.transform.SetParent(ui.m_levelPanel.transform, false);
		// Hiding the level panel also hides every in-level panel that was just moved under it.
		ui.m_levelPanel.m_visible = false;

		BuildSettingsPanel(ui.m_settingsPanel);
		BuildAlmanac(ui.m_almanacPanel);
		BuildHUD(ui);
		BuildWaveEditor(ui.m_waveEditorPanel);

		TutorialPanel tutorial = ui.m_tutorialPanel;
		tutorial.m_maxSize = new Vector2(1100f, 400f);
		Text(tutorial.m_clickToContinueLabel, "Tutorial/ClickToContinue");
		TutoriralGraphicsPanel arrows = ui.m_tutorialGraphicsPanel;
		Hide(arrows.m_wallArrow, arrows.m_strawberryArrow, arrows.m_flourCostArrow, arrows.m_flourStashArrow, arrows.m_upgradiumArrow, arrows.m_cakeArrow, arrows.m_incomingWavesArrow);

		DebugPanel debug = ui.m_debugPanel;
		Text(Control<UILabel>("Title", debug), "UI/Debug/Title");

		RadialMenu radialMenu = Control<RadialMenu>("RadialMenu", ui, false);
		// The command button is detached to serve as a prefab rather than as a live child of the
		// menu.
		radialMenu.m_commandButtonPrefab = AsPrefab(radialMenu.m_commandButtonPrefab);
		Text(radialMenu.m_almanacButton.m_buttonLabel, "UI/Almanac");
	}

	static void BuildSettingsPanel(SettingsPanel settings)
	{
		Text(Control<UILabel>("Title", settings), "UI/Settings/Title");
		Text(settings.m_resolutionsLabel, "UI/Settings/Resolution");
		Text(settings.m_qualityLabel, "UI/Settings/Quality");
		Text(settings.m_applyButton.m_buttonLabel, "UI/Settings/Apply");
		Text(settings.m_restartLevelButton.m_buttonLabel, "UI/Settings/Restart");
		Text(settings.m_returnToMapButton.m_buttonLabel, "UI/Settings/ReturnToMap");
		Text(settings.m_debugButton.m_buttonLabel, "UI/Settings/Debug");
		Text(settings.m_resetDemoButton.m_buttonLabel, "UI/Settings/ResetDemo");
		Text(settings.m_exitToDesktopButton.m_buttonLabel, "UI/Settings/Quit");
		Text(Control<UIButton>("creditsButton", settings).m_buttonLabel, "UI/Settings/Credits");
		// Besides its labels, the settings panel gets a fixed mobile height.
		settings.m_mobileHeight = 500f;
	}

	static void BuildAlmanac(AlmanacPanel almanac)
	{
		almanac.m_towerPageOrder = s_towerPages;
		almanac.m_creepPageOrder = new List<CreepAlmanacData>();
		foreach (EnemyUnit creep in s_creeps.Values)
			almanac.m_creepPageOrder.Add(creep.m_almanacPage);
		almanac.m_variableRangeString = "Almanac/VariableRange";
		// The built creep list prefab is destroyed at once and replaced by a spawn-wave prefab's
		// button, so the almanac lists creeps as icons with counts.
		Object.DestroyImmediate(almanac.m_creepListPrefab.gameObject);
		almanac.m_creepListPrefab = SpawnWavePrefab("CreepListItem").GetComponent<UIButton>();
		Text(almanac.m_mostEffectiveAgainstLabel, "Almanac/MostEffectiveAgainst");
		Text(almanac.m_previousPageButton.m_buttonLabel, "UI/Previous");
		Text(almanac.m_nextPageButton.m_buttonLabel, "UI/Next");
		Text(almanac.m_creepsTabButtonLeft.m_buttonLabel, "Almanac/Towers");
		Text(almanac.m_creepsTabButtonRight.m_buttonLabel, "Almanac/Creeps");
		// The tower page's parts under the tower panel, the creep pages under the creep panel
		foreach (Transform part in almanac.transform.Cast<Transform>().ToArray())
		{
			if (part.name.StartsWith("creepPage"))
				part.SetParent(almanac.m_creepPanel.transform, false);
			else if (part.name != "towerPanel" && (part.name.StartsWith("tower") || part.name.StartsWith("mostEffective") || part.name == "creepListStartPosition"))
				part.SetParent(almanac.m_towerPanel.transform, false);
		}
	}

	// A creep icon with its count, as the spawn preview and the almanac show it.
	static GameObject SpawnWavePrefab(string name)
	{
		// The added UIButton, Button and Image let this object serve where a UIButton prefab is
		// expected, as with the almanac's creep list.
		SpawnPreviewWave wave = Prefab<SpawnPreviewWave>(name);
		wave.m_almanacTooltipHint = "SpawnPreview/AlmanacHint";
		wave.m_newCreepTooltipHint = "SpawnPreview/NewCreepHint";
		wave.m_newCreepImage.m_visible = false;
		UIButton button = wave.gameObject.AddComponent<UIButton>();
		button.m_buttonComponent = wave.gameObject.AddComponent<Button>();
		button.m_imageComponent = wave.gameObject.AddComponent<Image>();
		return wave.gameObject;
	}

	static void BuildHUD(UISystem ui)
	{
		BuildingPanel building = ui.m_buildingPanel;
		building.m_cakeButton.m_structurePrefab = s_structures["Cake"];
		building.m_cakeButton.name = "Cake";
		Text(building.m_cakeButton.m_buttonLabel, "Structure/Cake/Name");
		// The wall and the six towers each get a button under the books, labelled with its
		// structure's display key; the cake keeps its own dedicated button.
		foreach (string name in new[] { "Wall", "StrawberryShooter", "Cleaver", "WatermelonCatapult", "RollingPinTrap", "Frosting", "CarrotTower" })
		{
			BuildingButton button = Control<BuildingButton>(name, building.m_books);
			button.m_structurePrefab = s_structures[name];
			Text(button.m_buttonLabel, s_structures[name].m_displayName);
			building.m_buildingButtons.Add(button);
		}

		Text(ui.m_readyDefendButton.m_buttonLabel, "UI/Ready");
		Text(Control<UIButton>("settingsButton", ui.m_levelPanel).m_buttonLabel, "UI/Settings/Title");		// Wired to SettingsPanel.ToggleVisible

		SpawnPreviewPanel preview = ui.m_spawnPreviewPanel;
		preview.m_spawnWavePrefab = SpawnWavePrefab("SpawnWave");
		preview.m_waveStringLink = "SpawnPreview/Wave";

		SpeedToggleButton speed = Control<SpeedToggleButton>("SpeedToggle", ui.m_levelPanel);
		speed.m_normalSpeedIcon = Art("NormalSpeed");
		speed.m_fastSpeedIcon = Art("FastSpeed");
		speed.m_normalSpeedTooltip = "UI/Speed/Normal";
		speed.m_fastSpeedTooltip = "UI/Speed/Fast";

		VictoryDefeatPanel victory = ui.m_victoryDefeatPanel;
		victory.m_victoryString = "UI/Victory";
		victory.m_defeatString = "UI/Defeat";
		victory.m_endlessEnabledTooltip = "UI/Endless/Enabled";
		victory.m_endlessDisabledTooltip = "UI/Endless/Disabled";
		victory.m_victoryStinger = Sound("VictoryStinger");
		victory.m_defeatStinger = Sound("DefeatStinger");
		victory.m_animator = Animated(victory.gameObject, "", "victory", "defeat");
		ui.m_resourcesPanel.m_animator = Animated(ui.m_resourcesPanel.gameObject, "rest:Trigger");
		Text(victory.m_continueButton.m_buttonLabel, "UI/Continue");
		Text(victory.m_restartLevelButton.m_buttonLabel, "UI/Settings/Restart");
		Text(victory.m_playEndlessButton.m_buttonLabel, "UI/Endless");
		Text(victory.m_worldMapButton.m_buttonLabel, "UI/Settings/ReturnToMap");
		Text(victory.m_demoContinueButton.m_buttonLabel, "UI/Continue");
		Text(victory.m_demoRestartLevelButton.m_buttonLabel, "UI/Settings/Restart");
		Hide(victory.m_restartLevelButton);

		PostLevelSurveyPanel survey = ui.m_postLevelSurveyPanel;
		Text(Control<UILabel>("Question", survey), "UI/Survey");
		// Five stars, Star1 to Star5; their colours are the ones Program.StarColour reports as
		// filled, hover and empty.
		for (int i = 1; i <= 5; i++)
		{
			StarRatingButton star = Control<StarRatingButton>("Star" + i, survey);
			star.m_normalColor = Color.yellow;
			star.m_hoverColor = Color.white;
			star.m_emptyColor = Color.gray;
			survey.m_stars.Add(star);
		}
	}

	static void BuildWaveEditor(WaveEditorPanel editor)
	{
		// Both the wave config and the list button are detached to serve as prefabs, and content
		// panels are built to receive their copies.
		editor.m_waveConfigPrefab = AsPrefab(editor.m_waveConfigPrefab);
		editor.m_waveConfigContentPanel = Control<UIControl>("Waves", editor).transform;
		SpawnPointList list = editor.m_spawnPointsList;
		list.m_listButton = AsPrefab(list.m_listButton);
		list.m_contentPanel = Control<UIControl>("Content", list).transform;
		Text(Control<UILabel>("Title", editor), "UI/WaveEditor/Title");
	}

	#endregion

	#region Menus

	/// <summary>
	/// Built without a parent, the panel stays inactive until Wake, after every field is set.
	/// </summary>
	static void BuildSplashScreen()
	{
		SplashScreenPanel splash = Control<SplashScreenPanel>("SplashScreenPanel", null);
		Hide(splash.m_updateAvailablePanel, splash.m_downloadPanel, splash.m_errorLabel);
		// The progress bar, status and error labels move under the download panel, so hiding that
		// panel hides them too.
		foreach (UIControl part in new UIControl[] { splash.m_downloadProgress, splash.m_statusLabel, splash.m_errorLabel })
			part.transform.SetParent(splash.m_downloadPanel.transform, false);
		Text(Control<UILabel>("Title", splash), "UI/Title");
		Text(splash.m_playButton.m_buttonLabel, "UI/Play");
		Text(splash.m_settingsButton.m_buttonLabel, "UI/Settings/Title");
		Text(Control<UILabel>("Text", splash.m_updateAvailablePanel), "UI/UpdateAvailable");
		Text(Control<UIButton>("downloadButton", splash.m_updateAvailablePanel).m_buttonLabel, "UI/Download");
		splash.m_downloadString = "UI/Download/Downloading";
		splash.m_extractString = "UI/Download/Extracting";
		splash.m_deleteString = "UI/Download/Deleting";
		splash.m_copyString = "UI/Download/Copying";
		splash.m_cleanupString = "UI/Download/CleaningUp";
		splash.m_doneString = "UI/Download/Done";
		splash.m_errorString = "UI/Download/Error";
		splash.m_downloadFailString = "UI/Download/Failed";
		Wake(splash);
	}

	static void BuildWorldMap()
	{
		WorldMapPanel map = Control<WorldMapPanel>("WorldMapPanel", null);
		map.m_endOfGameLevel = s_levelData["Level08"];
		map.m_endOfFreeDemoLevel = s_levelData["Level04"];
		map.m_world2UnlockLevel = s_levelData["Level04"];
		map.m_world3UnlockLevel = s_levelData["Level07"];
		map.m_world2Clouds = Control<UIControl>("World2Clouds", map).transform;
		map.m_world3Clouds = Control<UIControl>("World3Clouds", map).transform;
		Text(map.m_almanacButton.m_buttonLabel, "UI/Almanac");
		Text(Control<UIButton>("settingsButton", map).m_buttonLabel, "UI/Settings/Title");
		Hide(map.m_tutorialPanel1, map.m_tutorialArrow1, map.m_tutorialPanel2, map.m_tutorialArrow2);
		map.m_tutorialPanel1.m_maxSize = map.m_tutorialPanel2.m_maxSize = new Vector2(800f, 300f);

		MapNodePopupPanel popup = map.m_mapNodePopupPanel;
		popup.m_visible = false;
		// The popup gets three creep images and three new-creep images.
		for (int i = 0; i < 3; i++)
		{
			popup.m_creepImages.Add(Control<UIImage>("Creep" + i, popup));
			popup.m_newCreepImages.Add(Control<UIImage>("NewCreep" + i, popup));
		}
		Text(Control<UIButton>("playButton", popup).m_buttonLabel, "UI/Play");
		UILeaderboard leaderboard = popup.m_leaderboard;
		leaderboard.m_entryPrefab = AsPrefab(leaderboard.m_entryPrefab);
		leaderboard.m_entryCount = 8;
		leaderboard.m_leaderboardDefaultName = "Leaderboard/DefaultName";
		leaderboard.m_fakeLeaderboardNamePath = "Leaderboard/Fake/";
		// Scores for the made-up leaderboard entries.
		leaderboard.m_fakeLeaderboardScores = new List<int> { 900, 600, 300 };
		Text(leaderboard.m_loadingLabel, "Leaderboard/Loading");
		Text(leaderboard.m_errorLabel, "Leaderboard/Error");

		map.m_strawberryLevels = new List<MapNode>();
		map.m_carrotLevels = new List<MapNode>();
		map.m_pineappleLevels = new List<MapNode>();
		MapNode previous = null;
		// The nodes form a chain: each node's prerequisite is the node before it, and Level01 has
		// none. Level08 goes to the pineapple group, Level06 and Level07 to the carrot group, and
		// Level01 and Level04 to the strawberry group.
		foreach (string levelID in new[] { "Level01", "Level04", "Level06", "Level07", "Level08" })
		{
			MapNode node = Control<MapNode>(levelID, map);
			node.m_levelData = s_levelData[levelID];
			node.m_prerequisiteLevel = previous;
			node.m_victoryLevelSprites = new List<Sprite> { Art("NodeNotWon"), Art("NodeWon"), Art("NodeUntouched") };
			Text(Control<UILabel>("Name", node), node.m_levelData.m_displayName);
			(levelID == "Level08" ? map.m_pineappleLevels : levelID == "Level06" || levelID == "Level07" ? map.m_carrotLevels : map.m_strawberryLevels).Add(node);
			previous = node;
		}
		Wake(map);
	}

	#endregion

	#region Levels

	/// <summary>
	/// Every level is a 12×8 grid on an inactive root, filled in and then activated at the end.
	/// </summary>
	static void BuildLevel(string levelID)
	{
		GameObject root = new GameObject(levelID);
		root.SetActive(false);
		Level level = root.AddComponent<Level>();
		level.m_gridWidth = 12;
		level.m_gridHeight = 8;
		// Level01 has 4 days, Tutorial02 and BalanceTest have 2, and every other level has 3.
		level.m_dayCount = levelID == "Level01" ? 4 : (levelID == "Tutorial02" || levelID == "BalanceTest" ? 2 : 3);
		level.m_workerCount = 3;
		level.m_goldPerDay = new List<int> { 40, 25, 25, 25 };
		// Spawn data is loaded from the resources path plus the level ID; "as" leaves the field
		// null when nothing of that type is found.
		level.m_spawnDataFile = UnityEngine.Resources.Load(GameConstants.C_SPAWN_DATA_PATH + levelID) as TextAsset;
		level.m_endlessSpawnDataFile = UnityEngine.Resources.Load(GameConstants.C_SPAWN_DATA_PATH + levelID + "Endless") as TextAsset;
		level.m_tutorialLevel = levelID == "Tutorial02";
		// Bounds centred at (6, 4), the middle of the 12×8 grid, and extending 6 cells beyond it
		// on each side; the camera starts at that centre.
		level.m_cameraBounds = new Bounds(new Vector3(6f, 4f, 0f), new Vector3(24f, 14f, 0f));

		GameObject cameraObject = new GameObject("MainCamera");
		cameraObject.transform.SetParent(root.transform, false);
		level.m_mainCamera = cameraObject.AddComponent<MainCamera>();
		level.m_mainCamera.m_camera = cameraObject.AddComponent<Camera>();
		cameraObject.transform.position = level.m_cameraBounds.center;
		level.m_mainCamera.m_edgeBuffer = 1f;
		level.m_mainCamera.m_mouseSpeed = 1f;
		level.m_mainCamera.m_touchSpeed = 0.02f;
		level.m_mainCamera.m_5_4_Size = level.m_mainCamera.m_4_3_Size = 6f;
		level.m_mainCamera.m_16_10_Size = 5.5f;
		level.m_mainCamera.m_default_Size = level.m_mainCamera.m_16_9_Size = 5f;

		// Level04 gets spawn points at (0, 2) and (0, 6); every other level gets one at (0, 4).
		int spawnPoints = levelID == "Level04" ? 2 : 1;
		for (int i = 0; i < spawnPoints; i++)
		{
			GameObject spawnObject = new GameObject("SpawnPoint" + i);
			spawnObject.transform.SetParent(root.transform, false);
			SpawnPoint spawnPoint = spawnObject.AddComponent<SpawnPoint>();
			spawnPoint.m_gridPosition = new GridCoords(0, spawnPoints == 1 ? 4 : 2 + 4 * i);
			spawnPoint.m_debugPathingLine = Line("DebugPath", spawnObject.transform);
			level.m_spawnPoints.Add(spawnPoint);
		}

		switch (levelID)
		{
			case "Tutorial02":
				Tutorial02 tutorial = root.AddComponent<Tutorial02>();
				tutorial.m_strawberryTowerPrefab = s_structures["StrawberryShooter"];
				tutorial.m_strawberryTowerPosition = new GridCoords(5, 6);
				tutorial.m_wallPosition1 = new GridCoords(4, 3);
				tutorial.m_cakePlacementSprite = Marker(root, "CakePlacementSprite");
				tutorial.m_wallPlacementSprite = Marker(root, "WallPlacementSprite");
				tutorial.m_strawberryHoverHintSprite = Marker(root, "StrawberryHoverHintSprite");
				tutorial.m_spawnArrow = Marker(root, "SpawnArrow");
				tutorial.m_pathArrows = Marker(root, "PathArrows");
				tutorial.m_strawberryArrow = Marker(root, "StrawberryArrow");
				Place("StrawberryShooter", 5, 6);
				break;
			case "Level01":
				root.AddComponent<Level01>().m_wheatArrow = Marker(root, "WheatArrow");
				Place("Wheat", 4, 1);
				Place("Wheat", 6, 6);
				Place("Wheat", 7, 1);
				Place("StrawberryShooter", 3, 6);		// The one its script's day-4 hint asks to power up
				break;
			case "Level04":
				root.AddComponent<Level04>();
				break;
			case "Level06":
				root.AddComponent<Level06>();
				// Two rocks at (3, 4) and (6, 4), created as their own root objects rather than
				// under the level root.
				foreach (int x in new[] { 3, 6 })
				{
					BroAntThrowable rock = new GameObject("Rock").AddComponent<BroAntThrowable>();
					rock.m_gridPosition = new GridCoords(x, 4);
					rock.SetPosition(rock.m_gridPosition.Center());
					rock.m_spriteRenderer = rock.gameObject.AddComponent<SpriteRenderer>();
				}
				break;
			case "Level07":
				root.AddComponent<Level07>();
				break;
			case "Level08":
				root.AddComponent<Level08>();
				Place("Carrot", 5, 2);
				Place("Carrot", 5, 6);
				break;
			case "BalanceTest":
				root.AddComponent<BalanceTest>();
				for (int i = 0; i < s_towerNames.Length; i++)
					Place(s_towerNames[i], 2 + i, 6);
				break;
		}
		root.SetActive(true);
	}

	// A sprite or arrow of the level's script, hidden until the script shows it.
	static GameObject Marker(GameObject root, string name)
	{
		// Inactive and under the level root, so it leaves the scene along with the level.
		GameObject marker = new GameObject(name);
		marker.SetActive(false);
		marker.transform.SetParent(root.transform, false);
		return marker;
	}

	// A structure that stands in the level from the start.
	public static StructureUnit Place(string name, int x, int y)
	{
		// Copies the registered prefab, which throws on a name that was never registered, and sets
		// its cell through SetGridPosition.
		StructureUnit structure = Object.Instantiate(s_structures[name]);
		structure.SetGridPosition(new GridCoords(x, y));
		return structure;
	}

	#endregion
}
