/*
 * Base class for tower abilities, holding their tuning data and running each use from activation
 * to cooldown. TargetingStart checks stun, workers and cooldown, spends a worker, then either
 * starts the cast at once or hands targeting to the player. A target then arrives through
 * SetTargetPointAndStartCast or SetTargetStructureAndStartCast, while TargetingCancel refunds the
 * worker. CastStart marks the caster as casting and records the start loop. CastThink calls
 * Execute once m_castTime has elapsed, or CastCancel if the caster is stunned or gone. Execute
 * starts the cooldown and an activation window, which Think or TransitionToDay ends through
 * ActivationComplete.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoClasses;

public class AbilCommand : Command
{
	public FixedPoint								m_range							= 0;
	public FixedPoint								m_castTime						= 0.25f; 
	public FixedPoint 								m_activationDuration			= 0; // how long an ability stays on after activation
	public FixedPoint								m_cooldown						= 1;
	public FixedPoint 								m_seriesOfExplosionsDistancePerExplosion = 0;
	public int										m_seriesOfExplosionsCount		= 0;
	public FixedPoint 								m_delayBetweenLaunches			= 0;
	public int										m_missileCount					= 1;
	public FixedPoint 								m_lineTargetingWidth			= 0;
	public TargetTypes								m_targetType							= TargetTypes.self;
	public CursorTypes								m_targetingCursor				= CursorTypes.bag;
	public Sprite									m_targetingSprite				= null;
	public ProjectileUnit							m_projectile					= null;
	public ProjectileProps							m_projectileProps				= null;
	public Buff										m_buffToApply					= null;
	public AnimParams								m_animFlagOnCastStart			= AnimParams.NONE;
	public AudioData								m_castStartSound;
	public AudioData								m_executeSound;
	public StructureUnit							m_caster						{ get; protected set; }
	public FixedPoint 								m_finalRange					{ get; protected set; }
	public FixedPoint								m_targetingSpriteScale			{ get; protected set; }	
	public FVector2									m_targetPoint					{ get; protected set; }	
	public StructureUnit							m_targetStructure				{ get; protected set; }
	public FixedPoint								m_currentLineTargetingWidth		{ get; protected set; }
	public int										m_useCount						{ get; protected set; }
	/// <summary>
	/// Starts far in the past, so no cooldown is pending until the first StartCooldown;
	/// TransitionToNight restores this value.
	/// </summary>
	private int										m_cooldownStartLoop				= -2147483647;
	private bool									m_casting						= false;
	private int 									m_castStartLoop;
	/// <summary>
	/// Worker unit spawned for this use. It stays on the structure through the activation window
	/// and is removed by CastCancel, TargetingCancel or ActivationComplete.
	/// </summary>
	private WorkerUnit								m_worker						= null;
	private bool									m_activated						= false;
	private int 									m_activationEndLoop;
	/// <summary>
	/// The m_current fields hold the upgraded values; the public fields above stay as the base to
	/// which each Update method adds its bonus.
	/// </summary>
	protected ProjectileUnit						m_currentProjectile				= null;
	protected ProjectileProps						m_currentProjectileProps		= null;
	protected Buff									m_currentBuffToApply			= null;
	protected FixedPoint 							m_currentCDR					= 0;
	protected int									m_currentNumberOfMissiles		= 1;

	void Awake()
	{
		m_currentProjectile					= m_projectile;
		// The props are copied so that upgrades change only this copy, and m_projectileProps stays
		// the base for recomputing.
		m_currentProjectileProps			= m_projectileProps.Copy();
		m_currentBuffToApply				= m_buffToApply;
		m_currentNumberOfMissiles			= m_missileCount;
		m_currentLineTargetingWidth			= m_lineTargetingWidth;
		m_targetingSpriteScale				= m_projectileProps.m_damageRadius;
		m_useCount							= 0;
		// Start later calls UpdateRange, which reads m_caster, so the caster must be set here.
		m_caster							= GetComponent<StructureUnit>();
	}
	
	
	
	void Start()
	{
		UpdateRange();
	}
	
	
	
	public void Think()
	{
		// Ends the activation window once the game loop reaches the end loop that Execute set.
		if (m_activated && GameSystem.Get().m_gameLoop >= m_activationEndLoop)
		{
			ActivationComplete();
		}
	}
	
	
	
	public void TargetingStart()
	{
		GameSystem		gSystem		= GameSystem.Get();
		Player			player			= Player.Get();
			
		
		if ( !m_caster )
		{
			return;
		}
		
		if ( m_caster.m_stunned )
		{
			AudioEngine.Play(player.m_errorSoundTowerActivation);
			return;
		}
			
		// Each check plays the error sound and returns before any worker is spent. The worker and
		// cooldown checks are skipped when free abilities are on in the debug settings.
		if ( !player.HasWorkers(1) && gSystem.m_debugSettings.m_freeAbils == false )
		{
			m_caster.FlashNoWorkerIcon();
			AudioEngine.Play(player.m_errorSoundTowerActivation);
			return;
		}
		
		if ( IsOnCooldown() && gSystem.m_debugSettings.m_freeAbils == false )
		{
			m_caster.FlashCooldownIcon();
			AudioEngine.Play(player.m_errorSoundTowerActivation);
			return;
		}
		
		// The worker count drops before the worker unit is spawned, so TargetingCancel or
		// CastCancel must give it back.
		if ( !GameSystem.Get().m_debugSettings.m_freeAbils )
		{
			Player.Get().ModifyWorkers(-1);
		}
		
		if ( !GameSystem.Get().m_debugSettings.m_freeAbils )
		{
			m_worker					= player.SpawnWorkerOnStructure(m_caster, WorkerJob.ability);
		}
		
		// Self-targeted abilities cast at once; the others wait for the player to pick a target.
		if ( m_targetType == TargetTypes.self )
		{
			CastStart();
		}
		else
		{
			player.AbilTargetingStart(this);
		}
	}
	
	
	
	public void SetTargetPointAndStartCast(FVector2 target)
	{
		m_targetPoint	= target;
		
		CastStart();
	}
	
	
	
	public void SetTargetStructureAndStartCast(StructureUnit target)
	{
		// A missing structure returns without casting and without refunding the worker.
		if (!target)
		{
			return;
		}
		
		m_targetStructure	= target;
		
		CastStart();
	}
	
	
	
	public void TargetingCancel()
	{
		if ( m_worker )
		{
			m_worker.Remove(false);
		}
		
		Player.Get().ModifyWorkers(1);
	}
	
	
	
	protected virtual void CastStart()
	{
		
		if (m_animFlagOnCastStart != AnimParams.NONE)
		{
			AnimationSystem.SetParamBool( m_caster.m_animator, m_animFlagOnCastStart, true );
		}
		
		if (m_castStartSound)
		{
			AudioEngine.Play(m_castStartSound);
		}
		
		if ( m_worker )
		{
			AudioEngine.Play(m_worker.m_abilitySound);
		}
					
		m_caster.SetCastingAbility(true);
		StartCastTime();
		
		GameSystem.Get().AbilityCastStart(this);
				
		m_caster.UpdateStructureUIAbilityReadyState();
	}
	
	
	
	public void CastThink()
	{
		if ( !m_caster || m_caster.m_stunned )
		{
			CastCancel();
			return;
		}
			
		// Example: a cast that started at loop 100, with a cast time that converts to 4 loops,
		// runs Execute on the first call at loop 104 or later.
		if ( GameSystem.Get().m_gameLoop >= m_castTime.ToGameLoops() + m_castStartLoop )
		{
			Execute();
		}
	}
	
	
	
	public void PlaybackCastStart(AbilityCastDataProto castData)
	{
		// A replayed cast spends a worker count without spawning a worker unit, and it returns
		// silently when no worker is available.
		if ( !Player.Get().HasWorkers(1) )
		{
			return;
		}
		
		UnitSystem uSystem	= UnitSystem.Get();
		
		m_targetStructure	= uSystem.StructureUnitWithTag(castData.m_targetUnitTag);
		m_targetPoint		= new FVector2( (FixedPoint)castData.m_targetPointX, (FixedPoint)castData.m_targetPointY );
		
		if ( !m_caster )
		{
			MonoBehaviour.print("ERROR Ability " + gameObject.name + " attempting to be cast from playback, but could not find caster unit.");
			return;
		}
		
		if ( m_targetType == TargetTypes.structure && !m_targetStructure )
		{
			MonoBehaviour.print("ERROR Ability " + gameObject.name + " attempting to be cast from playback, but could not find target unit.");
			return;
		}
		
		Player.Get().ModifyWorkers(-1);
		
		CastStart();
	}
	
	
	
	public void CastCancel()
	{
		// Undoes CastStart: it clears the animation flag, ends the casting state, removes the
		// worker unit and refunds the worker count.
		if (m_caster && m_animFlagOnCastStart != AnimParams.NONE)
		{
			AnimationSystem.SetParamBool( m_caster.m_animator, m_animFlagOnCastStart, false );
		}
		
		CastComplete();
		
		if ( m_worker )
		{
			m_worker.Remove(false);
		}
		
		Player.Get().ModifyWorkers(1);
	}
	
	
	
	public void CastComplete()
	{
		// Shared by Execute and CastCancel; it does not touch workers.
		m_casting						= false;
		if ( m_caster )
		{
			m_caster.SetCastingAbility(false);
			m_caster.UpdateStructureUIAbilityReadyState();
		}
		
		GameSystem.Get().AbilityCastComplete(this);
	}
	
	
	
	public void TransitionToDayCastInterruption()
	{
		// Ends a cast at daybreak like CastCancel does, but without removing or refunding the
		// worker.
		if (m_animFlagOnCastStart != AnimParams.NONE)
		{
			AnimationSystem.SetParamBool( m_caster.m_animator, m_animFlagOnCastStart, false );
		}
		
		CastComplete();
	}
	
	
	
	public override void Execute()
	{
		base.Execute();
		
		// The cooldown starts on execution, not at cast start, so the cast time is not part of the
		// cooldown.
		StartCooldown();
		
		if ( m_executeSound )
		{
			AudioEngine.Play(m_executeSound);
		}
		
		m_useCount++;
		
		m_activated						= true;
		// The activation window opens now and Think ends it once m_activationDuration has passed;
		// the worker stays until then.
		m_activationEndLoop				= GameSystem.Get().m_gameLoop + m_activationDuration.ToGameLoops();
		
		CastComplete();
	}
	
	
	
	public override bool IsEnabled()
	{
		if ( !m_caster )
		{
			return false;
		}
		
		// The casting flag belongs to the caster, so a cast of any ability on that caster disables
		// this command.
		return base.IsEnabled() && !m_caster.m_castingAbility;
	}
	
	
	
	public virtual bool AbilityReadyToUse()
	{
		// Unlike TargetingStart, this ignores the debug free-abilities setting and always requires
		// at least one worker.
		return Player.Get().m_resources.workers > 0 && !m_caster.m_stunned && !IsCasting() && !IsOnCooldown();
	}
	
	
	
	public virtual void ActivationComplete()
	{
		m_activated	= false;
		
		if ( m_worker )
		{
			m_worker.Remove(false);
		}
		
		UISystem.Get().m_resourcesPanel.EggbirdBeginRest();
	}
	
	
	
	public void StartCastTime()
	{
		m_casting 			= true;
		m_castStartLoop		= GameSystem.Get().m_gameLoop;
	}
	
	
	
	public bool IsCasting()
	{
		return m_casting;
	}
	
	
	
	public int GetCurrentCooldownLoops()
	{
		// Cooldown reduction scales the base: 10 seconds with m_currentCDR 0.25 gives 7.5 seconds,
		// which is then converted to loops.
		return FixedPoint.ToGameLoops( m_cooldown * ( 1 - m_currentCDR ));
	}
	
	
	
	public void StartCooldown()
	{
		m_cooldownStartLoop	= GameSystem.Get().m_gameLoop;
	}
	
	
	
	public bool IsOnCooldown()
	{
		// The lockout covers the cooldown plus the activation duration, both counted from the loop
		// at which Execute started the cooldown.
		return GameSystem.Get().m_gameLoop < m_cooldownStartLoop + GetCurrentCooldownLoops() + m_activationDuration.ToGameLoops();
	}
	
	public FixedPoint CooldownRemaining()
	{
		int totalCooldown = GetCurrentCooldownLoops() + m_activationDuration.ToGameLoops();
		
		// Remaining loops are clamped to the range 0 to total. With 100 total loops started at
		// loop 50, loop 120 leaves 30 and loop 200 leaves 0; the initial sentinel start also
		// clamps to 0.
		return FixedPoint.GameLoopsToTime( Mathf.Clamp( totalCooldown + m_cooldownStartLoop - GameSystem.Get().m_gameLoop, 0, totalCooldown ));
	}
	
	
	
	public virtual void TransitionToDay()
	{
		if ( m_activated )
		{
			ActivationComplete();
		}
	}
	
	
	
	public void TransitionToNight()
	{
		// Resets the cooldown so every ability is ready when night begins.
		m_cooldownStartLoop			= -2147483647;
	}
	
	
	
	public void UpdateCDR(FixedPoint cdr)
	{
		m_currentCDR = cdr;
	}
	
	
	
	public void UpdateProjectile(ProjectileUnit projectile)
	{
		// Passing null restores the base projectile; UpdateBuff follows the same rule.
		if (projectile == null)
		{
			m_currentProjectile = m_projectile;
		}
		else
		{
			m_currentProjectile = projectile;
		}
	}
	
	
	
	public void UpdateProjectileDamage(int bonus)
	{
		// Bonuses replace each other rather than stack: base damage 10 with bonus 3 gives 13
		// however often this is called.
		m_currentProjectileProps.m_damage = m_projectileProps.m_damage + bonus;
	}
	
	
	
	public void UpdateProjectileSplashRadius(FixedPoint bonus)
	{
		m_currentProjectileProps.m_damageRadius	= m_projectileProps.m_damageRadius + bonus;
		
		// Update the targeting reticle size
		m_targetingSpriteScale	= m_currentProjectileProps.m_damageRadius;
	}	
	
	
	
	public void UpdateBuff(Buff buff)
	{
		if ( buff == null )
		{
			m_currentBuffToApply = m_buffToApply;
		}
		else
		{
			m_currentBuffToApply = buff;
		}
	}
	
	
	
	public void UpdatePercentCurrentHPDamage(int bonus)
	{
		m_currentProjectileProps.m_percentCurrentHPDamage = m_projectileProps.m_percentCurrentHPDamage + bonus;
	}
	
	
	
	public void UpdatePercentMaxHPDamage(int bonus)
	{
		m_currentProjectileProps.m_percentMaxHPDamage = m_projectileProps.m_percentMaxHPDamage + bonus;
	}
	
	
	
	public void UpdateRange()
	{
		FixedPoint mult		= 1f;
		
		// The multipliers of all structure buffs combine. Range 5 with multipliers 1.2 and 1.5
		// gives 9, plus the caster's inner radius; with no buffs the multiplier stays 1.
		for (int i = 0; i < m_caster.m_structureBuffs.Count; i++)
		{
			mult			*= m_caster.m_structureBuffs[i].m_abilityRangeMultiplier;
		}
		
		m_finalRange	= m_range * mult + m_caster.InnerRadius();
	}		
	
	
	
	public void UpdateNumberOfMissiles(int bonus)
	{
		m_currentNumberOfMissiles		= m_missileCount + bonus;
	}	
	
	
	
	public void UpdateLineTargetingWidth(FixedPoint bonus)
	{
		m_currentLineTargetingWidth	= m_lineTargetingWidth + bonus;
	}	
}
