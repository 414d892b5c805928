/*
 * Tests of tower abilities. Each test boots a level with Boot.Level, places the cake, then casts
 * either by typing a command line through Boot.Type or by calling the ability's members directly.
 * It advances game time with Boot.Run and checks eggs, HP, speeds, cooldown loops, animator
 * parameters and usage counters. Creep and Tower give fixed positions for area and targeting
 * checks. Player, UnitSystem and DataCollection are shared singletons, so every test starts from
 * Boot.Level, which clears the host before loading.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoClasses;
using UnityEngine;
using Xunit;

// The towers' abilities, cast from their buttons, and the animations they drive.
public class AbilityTests
{
	// A creep that stands where it spawns.
	static EnemyUnit Creep(string id, int x, int y)
	{
		EnemyUnit creep = Object.Instantiate(Scenes.s_creeps[id]);
		creep.Spawn(new GridCoords(x, y));
		// Speed is zeroed after Spawn; the targeting test later sets speeds itself to make creeps
		// move.
		creep.m_speed = 0;
		return creep;
	}

	static StructureUnit Tower(int x, int y)
	{
		// The cell (3, 6) holds the StrawberryShooter in Level01 and the Cleaver in BalanceTest,
		// and both tests rely on that.
		return UnitSystem.Get().StructureAtCell(new GridCoords(x, y));
	}

	[Fact]
	public void ASelfCastSpendsAnEggBuffsItsTowerCoolsDownAndEndsWithTheDay()
	{
		Boot.Level("Level01");
		Play.PlaceCake();
		// Level01 starts with 3 eggs, which the worker counts below count down from.
		StructureUnit strawberry = Tower(3, 6);
		Assert.True(strawberry.m_abilityButton.GetVisibleInHierarchy());

		// Casting through the typed button command spends one egg, 3 to 2. The cast is still in
		// progress until the 0.3 s run below ends it with attack speed doubled.
		Boot.Type("StructureUnit[StrawberryShooter].AbilityButtonClicked");
		Assert.Equal(2, Player.Get().m_resources.workers);
		Assert.True(strawberry.m_castingAbility);
		Boot.Run(0.3f);
		Assert.False(strawberry.m_castingAbility);
		Assert.Equal(2, (int)strawberry.AttackSpeedMultiplier());
		Assert.Equal(1, DataCollection.Get().abilityUsageData[0].strawberryFired);
		Assert.False(strawberry.m_abilityButton.IsEnabled());

		// A second click during the cooldown must neither spend an egg nor cast; it only shows the
		// cooldown icon.
		Boot.Type("StructureUnit[StrawberryShooter].AbilityButtonClicked");
		Assert.Equal(2, Player.Get().m_resources.workers);
		Assert.True(strawberry.m_cooldownIcon.activeSelf);

		// Time since the cast is 0.3 + 5.5 = 5.8 s with the egg still out, then 8.8 s with it
		// back, which brackets the 8 s cooldown worked out in the upgrade test.
		Boot.Run(5.5f);
		Assert.Equal(2, Player.Get().m_resources.workers);
		Boot.Run(3f);
		Assert.Equal(3, Player.Get().m_resources.workers);

		// After Play.Night(true) the doubled multiplier must be back to 1.
		Play.Night(true);
		Assert.Equal(1, (int)strawberry.AttackSpeedMultiplier());
	}

	[Fact]
	public void TargetedCastsHitThePointAndTheLineTheyAreAimedAt()
	{
		Boot.Level("BalanceTest");
		Play.PlaceCake();
		EnemyUnit atPoint = Creep("Beetle", 4, 0);
		EnemyUnit beyondSplash = Creep("Beetle", 2, 0);

		// The catapult's button does not cast at once; it switches the player into abilityTarget
		// mode, and the next click on a cell gives the point.
		Boot.Type("StructureUnit[WatermelonCatapult].AbilityButtonClicked");
		Assert.Equal(StructurePlacementMode.abilityTarget, Player.Get().m_placementMode);
		Boot.Type("Player.ClickCell 4 0");
		Boot.Run(2f);
		// Beetles start at 20 HP, as the untouched one shows. The one on the aimed cell loses 8,
		// while the one two cells away is outside the splash.
		Assert.Equal(12, atPoint.m_currentHP);
		Assert.Equal(20, beyondSplash.m_currentHP);

		EnemyUnit first = Creep("Beetle", 7, 0);
		EnemyUnit second = Creep("Beetle", 7, 1);
		// The carrot is aimed at (7, 3), and the creeps at (7, 0) and (7, 1) lie on that line.
		// Each must take the same 6 damage, 20 to 14.
		Boot.Type("StructureUnit[CarrotTower].AbilityButtonClicked");
		Boot.Type("Player.ClickCell 7 3");
		Boot.Run(6f);
		Assert.Equal(14, first.m_currentHP);
		Assert.Equal(14, second.m_currentHP);
		Assert.Equal(1, DataCollection.Get().abilityUsageData[0].carrotFired);
	}

	[Fact]
	public void CleaverFrostingAndRollingPinStrikeAroundTheirTower()
	{
		Boot.Level("BalanceTest");
		Play.PlaceCake();

		// With no creep in reach, the cleaver shows its no-target icon and keeps the egg, so the
		// count stays at 3.
		Boot.Type("StructureUnit[Cleaver].AbilityButtonClicked");
		Boot.Run(0.3f);
		Assert.True(Tower(3, 6).m_noTargetIcon.activeSelf);
		Assert.Equal(3, Player.Get().m_resources.workers);
		// The Beetle, not the Ant, must be the one struck and slowed.
		EnemyUnit weaker = Creep("Ant", 3, 4);
		EnemyUnit stronger = Creep("Beetle", 4, 5);
		Boot.Type("StructureUnit[Cleaver].AbilityButtonClicked");
		Boot.Run(0.3f);
		Assert.True(stronger.m_currentHP <= 10);
		Assert.True(stronger.SpeedMultiplier() < 1);

		EnemyUnit frosted = Creep("Beetle", 6, 4);
		Boot.Type("StructureUnit[Frosting].AbilityButtonClicked");
		Boot.Run(0.3f);
		// Frosting must halve the creep's speed and leave exactly one VisualFX in the scene.
		Assert.Equal(0.5f, (float)frosted.SpeedMultiplier());
		Assert.Single(Object.FindObjectsOfType<VisualFX>());

		EnemyUnit rolledOver = Creep("Beetle", 5, 0);
		EnemyUnit onTheWay = Creep("Beetle", 5, 3);
		// This click and radial command set up the RollingPinTrap at (5, 6) that the next line
		// casts. Both creeps on column 5 must drop to 10 HP or less.
		Boot.Type("Player.ClickCell 5 6");
		Boot.Type("RadialMenu.CommandClicked 6");
		Boot.Type("StructureUnit[RollingPinTrap].AbilityButtonClicked");
		Boot.Run(1.5f);
		Assert.True(rolledOver.m_currentHP <= 10);
		Assert.True(onTheWay.m_currentHP <= 10);
		Assert.Equal(1, DataCollection.Get().abilityUsageData[0].rollingPinFired);
	}

	[Fact]
	public void AbilitiesRefuseWhenStunnedOrWithoutEggsAndCooldownsShortenWithUpgrades()
	{
		Boot.Level("Level01");
		Play.PlaceCake();
		StructureUnit strawberry = Tower(3, 6);
		AbilCommand ability = strawberry.m_abilities[0];
		AudioSource audio = AudioEngine.Get().m_audioSource;

		// A stunned tower refuses the cast, and the last sound played must be the one named Error.
		strawberry.m_stunned = true;
		ability.TargetingStart();
		Assert.Equal("Error", audio.played.Last().name);
		Assert.False(ability.IsCasting());
		strawberry.m_stunned = false;

		// With no eggs the cast is refused too, shown by the no-worker icon instead of the error
		// sound.
		Player.Get().m_resources.workers = 0;
		ability.TargetingStart();
		Assert.True(strawberry.m_noWorkerIcon.activeSelf);
		Assert.False(ability.IsCasting());

		// At 16 loops per second, as the RuleTests numbers show (1.5 s gives 24 loops), 128 loops
		// is 8 s. The upgrade must cut it to 96 loops, 6 s, a quarter off.
		Assert.Equal(128, ability.GetCurrentCooldownLoops());
		// Resources take eggs, flour and spice in that order, so this gives enough to buy the
		// upgrade chosen with radial command 2.
		Player.Get().m_resources = new Resources(3, 50, 1);
		Boot.Type("Player.ClickCell 3 6");
		Boot.Type("RadialMenu.CommandClicked 2");
		Boot.Run(2.5f);
		Assert.Equal(96, ability.GetCurrentCooldownLoops());

		// A recorded cast plays back on its target
		AbilityCastDataProto cast = new AbilityCastDataProto { m_targetUnitTag = strawberry.m_tag, m_targetPointX = 1.5f, m_targetPointY = 2.5f };
		// Playback takes its target from the recorded tag and point rather than from player input,
		// and starts the cast at once.
		ability.PlaybackCastStart(cast);
		Assert.Same(strawberry, ability.m_targetStructure);
		Assert.Equal(new FVector2(1.5f, 2.5f), ability.m_targetPoint);
		Assert.True(ability.IsCasting());
	}

	[Fact]
	public void TargetsAreTheFarthestAdvancedOfThoseWithTheMostHP()
	{
		Boot.Level("Level07");
		EnemyUnit ahead = Creep("Ant", 2, 4);
		EnemyUnit strong = Creep("Beetle", 1, 4);
		EnemyUnit strongAhead = Creep("Beetle", 0, 4);
		// The Ant moves at twice the Beetles' speed. strong stops after half a second, while
		// strongAhead moves for the whole second.
		ahead.m_speed = 2;
		strong.m_speed = strongAhead.m_speed = 1;
		Play.PlaceCake();
		Boot.Run(0.5f);
		strong.m_speed = 0;
		Boot.Run(0.5f);
		List<EnemyUnit> enemies = new List<EnemyUnit> { ahead, strong, strongAhead };
		// Of the two Beetles, strongAhead must count as farther advanced, since it kept moving
		// longer. Over all three, the faster Ant must be the farthest advanced.
		Assert.Same(strongAhead, TargetFilters.TargetFarthestAdvanced(TargetFilters.TargetHighestHP(enemies)));
		Assert.Same(ahead, TargetFilters.TargetFarthestAdvanced(enemies));
		// With these flags, CanHit must drop a creep once it is flying.
		strongAhead.m_flying = true;
		Assert.DoesNotContain(strongAhead, TargetFilters.CanHit(enemies, true, false));
	}

	[Fact]
	public void AnimationsSetOnlyWhatTheControllerHas()
	{
		Boot.Level("BalanceTest");
		Play.PlaceCake();
		// Clicking sets the casting bool at once, and the fire parameter is set once the 0.3 s
		// cast ends.
		Animator cleaver = Tower(3, 6).m_animator;
		Creep("Beetle", 3, 4);
		Boot.Type("StructureUnit[Cleaver].AbilityButtonClicked");
		Assert.True(cleaver.GetBool("casting"));
		Boot.Run(0.3f);
		Assert.True(cleaver.GetBool("fire"));
		// Parameters the controller lacks are skipped instead of added, so NONE never reads true,
		// and the resources panel never gains fire.
		AnimationSystem.SetParamBool(cleaver, AnimParams.NONE, true);
		Assert.False(cleaver.GetBool("NONE"));
		AnimationSystem.TriggerAnim(UISystem.Get().m_resourcesPanel.m_animator, AnimTriggers.fire);
		Assert.False(UISystem.Get().m_resourcesPanel.m_animator.GetBool("fire"));

		Play.WinLevel();
		Animator victory = UISystem.Get().m_victoryDefeatPanel.m_animator;
		Assert.True(AnimationSystem.IsAnimatorInState(victory, AnimStates.victory));
		// The victory panel's controller gives the defeat state 1.5 s. A state the cleaver's
		// controller lacks gives a length of 0.
		Assert.Equal(1.5f, AnimationSystem.GetAnimStateLength(victory, AnimStates.defeat));
		Assert.Equal(0f, AnimationSystem.GetAnimStateLength(cleaver, AnimStates.victory));
	}
}
