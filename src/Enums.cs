/// <summary>
/// Declares enumerations for tower range kinds, perks, resources, monster buffs, effects and
/// sounds, projectile and particle asset kinds, difficulty, notification kinds, time of day and
/// tutorial settings. They hold only named constants and no behavior.
/// </summary>
public enum TowerRangeType
{
    DamageRange,
    BufferRange,
    SilencerRange,
    ExplosiveProjectileRange
}

public enum PerkType
{
    /// <summary>
    /// Perk values are numbered explicitly from 1, so a default PerkType holds 0, which matches no
    /// named member.
    /// </summary>
    DamagePerk = 1,
    EffectPerk = 2,
    ReloadTimePerk = 3,
    RangePerk = 4,
    SettlerSlotPerk = 5,
    ResourceMaxPerk = 6,
    ResourceBasePerk = 7,
    SilenceTimePerk = 8,
    FlyingPerk = 9,
    SlowPerk = 10
}

public enum Resource
{
    Gold,
    Wood,
    Stone,
    Metal,
    Magic,
    Food
}

public enum MonsterBufferType
{
    MonsterSpeedBuff,
    MonsterResourceBuff
}

[System.Serializable]
public enum ProjectileType
{
    /// <summary>
    /// NonPooled comes first, so it is the default value 0 of a ProjectileType field.
    /// </summary>
    NonPooled,
    Arrow,
    BallistaArrow,
    BlueLaser,
    CannonBall,
    PlasmaBall,
    RedLaser    
}

public enum MonsterSound{
	plop,
	bounce,
	humanoid,
	wings,
	propeller,
	robot,
	crawling,
	chattering,
	floating,
	desturbing,	
	none,
	humanoidBig
}

public enum SituationalAudioType
{
    negative,
    neutral,
    positive
}

public enum Difficulty 
{
    Normal,
    Hard,
    Insane
}

public enum StatisticNotificationType 
{
    DaySuccess,
    Achievement,
    ResourceUpdate,
    MonsterKillUpdate
}

public enum TimeOfDay 
{
    Day,
    Night
}

public enum MonsterEffectType
{
    /// <summary>
    /// Numbering starts at 2, so 0 and 1 name no member; casting an integer keeps the number, so 4
    /// gives Explosive.
    /// </summary>
    Buffer = 2, 
    Healer = 3,
    Explosive = 4, 
    SubSpawner = 5,
    Destroyer = 6
}

[System.Serializable]
public enum ParticleSystemAssetType 
{
    MonsterExplosion,
    Simplehit,
    Explosion,
    LevelUpEffect,
    Implosion
}

public enum TowerBuffType 
{
    Damage,
    Range
}

public enum NonLinearTutorialType 
{
    /// <summary>
    /// None comes first, so it is the default value 0.
    /// </summary>
    None,BuildSpotSelection,BuildingSelection,LevelBased,MonsterBased,EventBased
}

public enum TutorialPrompt
{
    None, BaseInstantiation, ResourceBarShow, ResourceBarHide
}

public enum TutorialLocation 
{
    None, Top, Middle, Bottom, Above, Below
}
