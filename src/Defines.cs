/// <summary>
/// Shared game constants and enumerations: grid and screen sizes, counts under EConstDotory,
/// character and walk animations, directions, system states, transformation skins, shop goods, map
/// event kinds, medal attributes, sound and effect ids, puzzle cell states, map types, statuses and
/// leaderboard categories. Several enums end in a Max or MAX member whose value equals the number
/// of members before it, so it can serve as an array size or loop bound.
/// </summary>
public enum EVal { 
	MEDAL_SPACE = 16,
	GRD_W = 80,		//map width
	GRD_H = 20,		//map height
	MAX_STAR = 40,
	MAX_CLOUD = 15,
	MAX_ITEMS = 12,
	WIDTH_PIXEL = 720,
	HEIGHT_PIXEL = 720,
	/// <summary>
	/// 18 cells of 40 pixels give 720, which matches WIDTH_PIXEL and HEIGHT_PIXEL. GRD_W by GRD_H
	/// is a separate, larger 80 by 20 grid.
	/// </summary>
	WIDTH_CELL = 40,
	HEIGHT_CELL = 40,
	CELL_X_MAX = 18,
	CELL_Y_MAX = 18,
	MAX_JEWELRY = 7,
	MAX_DX = 60,
}
public enum EConstDotory { 
	Revive = 5,
	MedalOpen = 15,
	AIDECheat = 10,
	GetBoss = 3,
	Recover = 1,
	Burger = 3,
	ChangeItem = 1,
	JewelryFull = 3,
}
///0일때는 Idle 상태임
public enum ECHARANI {
	Idle = 0,
	Attack,
	Damage,
	Defense,
	Speak,
	Surprise,
	Max
}
public enum EDir {
	Right = 0,
	Left = 1,
	Up = 2,
	Down = 3
}
//몬스터나 호글렛이 행동하는 시스템 상태
public enum EGameSystem {
	REST,
	MOVE,
	ATTACK,
	IDLE,
}
//변신 스킨
public enum ESkin { 
	/// <summary>
	/// Values start at 1. EGood lists the same skins two higher, so CAP1 is 3 and WHITE is 7.
	/// </summary>
	Cap1 = 1,
	Cap2 = 2,
	Car1 = 3,
	Car2 = 4,
	White = 5,
}

public enum EGood {
	SMALL = 0,
	MIDDLE = 1,
	BIG = 2,
	CAP1 = 3,
	CAP2 = 4,
	CAR1 = 5,
	CAR2 = 6,
	WHITE = 7,
	AI = 8,
	MAX = 9,
}
public enum EMapEvent { 
	NONE = 0,
	FOOD = 1,
	ITEM = 2,
	MEDAL = 3,
	JEWELRY = 4,
	ENEMY = 5,
	MAX = 6,
}
public enum EMedalAttr { 
	MEDAL_NONE = 0,
	MEDAL_AT = 1,
	MEDAL_HP = 2,
	MEDAL_DX = 3,
	MEDAL_POISON = 4,
	MEDAL_SLOW = 5,
	MEDAL_STUN = 6,
	MEDAL_ATDOUBLE = 7,
	MEDAL_ATTRIPLE = 8,
	MEDAL_STUN_MUST = 9,
	MEDAL_HASTE = 10,
	MEDAL_DEFENCE = 11,
	MEDAL_ULTRA = 12,
	MEDAL_PENET1 = 13,
	MEDAL_PENET2 = 14,
	MEDAL_POISONANTI = 15,
	MEDAL_SLOWANTI = 16,
	MEDAL_STUNANTI = 17,
	MEDAL_DRAIN = 18,
	MEDAL_HP_PERCENT = 19,
	MEDAL_REFRESH = 20,
}

public enum SoundName
{
    BGM_Battle1,
    BGM_BattleBOSS,
    BGM_main,
    BGM_NPC,
    BGM_stage1,
    BGM_stage2,
    BGM_stage3,
    BGM_StoryBOSS,
    new_pygmies_minigame,
    new_pygmies_exgate_battle,
    new_pygmies_exgate_bgm,
    SOUND_ACTmedal_use,
    SOUND_Death,
    SOUND_Defeat,
    SOUND_Defence,
    SOUND_Eat,
    SOUND_Eventup,
    SOUND_ITEMoptain,
    SOUND_MenuChoice,
    SOUND_Rullet,
    SOUND_ScreenShutdown,
    SOUND_ScreenShutdownFull,
    SOUND_Shield,
    SOUND_Starve,
    SOUND_Warning,
    SOUND_profilePlus,   
    sound_puzzle_bomber,
    Max,
}

public enum EPUZZLE {
	STATE_NONE,
	STATE_BREAK,
	STATE_DOWN,
	STATE_RIGHT,
}

public enum EBattleEffect {
	ActMedal,
	AttackPenet,
	DefendNoDamage,
	StatusHaste,
	StatusPoision,
	StatusPoisionHit,
	StatusSlow,
	StatusStun,
	Max,
}
public enum EANIMATION { 
	/// <summary>
	/// Walk entries run Right, Down, Left, Up, unlike EDir's Right, Left, Up, Down. An EDir value
	/// therefore cannot be cast straight to a walk animation: EDir.Left (1) would give
	/// EANI_WALK_DOWN.
	/// </summary>
	EANI_WALK_RIGHT = 0,
	EANI_WALK_DOWN,
	EANI_WALK_LEFT,
	EANI_WALK_UP,
	EANI_ATTACK,
	EANI_DAMAGE,
	EANI_TENTION,
	EANI_EAT,
	EANI_SURPRISE,
	EANI_SLEEP,
	EANI_YAWN,
	EANI_DOWNSEE,
	EANI_KNGKNG,
	EANI_STAND,
	EANI_DEFENSE,
	EANI_MAX,

}
public enum EMapType { 
	Hoglet,
	Boss,
	Mission,
	NPC,
	Network,
	DUNGEON1,
	DUNGEON2,
	DUNGEON3,
	DUNGEON_EXIT,
	DUNGEON_NEXT,
}

public enum EStatus {
	Rest,
	Move,
	Attack,
	Eat,
	Tension,
}

public enum ELeaderBoard
{
	Events,
	Kill,
	Stage,
    Puzzle,
}
