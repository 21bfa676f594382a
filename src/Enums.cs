/// <summary>
/// The game's small enums. Values stored as ints (GameInfo.LastChallengeMode) follow this order.
/// </summary>
public enum GameMode { ENDLESS, CLASSIC, SPEED, RACE, WORD, TWOTRACK, STAGEMODE, LEVEL, FREELIVE, LADDERGAME }

/// <summary>
/// Build mode set on StageManager; a scene leaves it at RELEASE.
/// </summary>
public enum DEVMODE { RELEASE, UI, GREENBG, TESTMAP, ABTEST }

public enum ChallengeState { LOCKED, CURRENT, CLEAR }

public enum SkinType { Material, Model, SkinMeshAni }

public enum SkinMissionType { NONE, MISSION }

public enum SkinColorType { NONE, COLOR }

public enum VibrateLevel { Light, Medium, Heavy }

public enum ColorType { RED, GREEN, YELLOW }

/// <summary>
/// Gate width of an AreaGimmick; First keeps the default width.
/// </summary>
public enum AreaSize { First, Second, Third }

public enum RewardType { Coin, Heart }
