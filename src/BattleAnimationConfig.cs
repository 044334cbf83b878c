/// <summary>
/// Names repeat BattleConfig's with different values; the struct the caller names decides which
/// applies.
/// </summary>
public struct BattleAnimationConfig
{
	// Battle animation settings
	public const float NEW_WAVE_FADE_IN_TIME = 1;					// Fade in time for new monsters
	public const float ENEMY_MOVE_TO_HIT_TIME = 0.3f;
	public const float ENEMY_RETURN_TIME = 0.1f;
	public const int ENEMY_DEPTH_WHEN_ATTACK = 20;
	public const float ATTACK_FX_MIN_TIME = 0.001f;
	public const float ATTACK_FX_MAX_TIME = 0.1f;
	public const float CHARACTER_SPRITE_HEIGHT = 256;
}
