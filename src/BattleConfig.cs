public struct BattleConfig
{
	/// <summary>
	/// Same name as in BattleAnimationConfig but 0.3 here against 1 there, so change the one the
	/// caller actually qualifies.
	/// </summary>
	public const float NEW_WAVE_FADE_IN_TIME = 0.3f;					// Fade in time for new monsters
	public const float ENEMY_MOVE_TO_HIT_TIME = 0.6f;
	public const float ENEMY_RETURN_TIME = 0.2f;
	public const int ENEMY_DEPTH_WHEN_ATTACK = 20;
	/// <summary>
	/// Keep ATTACK_FX_MIN_TIME at or below ATTACK_FX_MAX_TIME.
	/// </summary>
	public const float ATTACK_FX_MIN_TIME = 0.001f;
	public const float ATTACK_FX_MAX_TIME = 0.05f;
	public const float HIT_FX_TIME = 0.05f;
	/// <summary>
	/// Sound names are plain strings, so a misspelled name still compiles.
	/// </summary>
	public const string CRITICAL_WOUND_SOUND = "charge";				// The sound to play when an enemy gets hit by a critical wound
	public const string BASH_SOUND = "dead";							// The sound to play when getting hit by an enemy bash
	public const string DIMENSION_SOUND1 = "Boss_Boom1";				// The sound to play when a dimension attack is used (1st sound)
	public const string DIMENSION_SOUND2 = "Boss_Boom2";				// The sound to play when a dimension attack is used (2nd sound)
	public const string HEAL_SOUND = "heal";							// The sound to play when healing cast by enemy
	public const string SHIELD_SOUND = "shield";						// The sound to play when shield cast by enemy
	public const string BATTLE_WIN_SOUND = "battle_win";				// The sound to play when player wins a battle
	public const string BATTLE_LOSE_SOUND = "battle_lose";				// The sound to play when player loses a battle
	public const string DEMON_BITE_SOUND = "W_attack";					// The sound to play when player gets bitten
	public const string VANISH_CASTING_SOUND = "sf_Bonus";				// The sound to play when a monster uses vanish attack
	public const float ENEMY_SKILL_CONDITION = 0.35f;					// AI control
	public const int SKILL_FX_OBJECT_NUM = 20;
	/// <summary>
	/// A const value is copied into each caller at compile time, so code built against an old value
	/// keeps it until rebuilt.
	/// </summary>
	public const int MAXIMUM_MP = 100;									// Max MP
	public const int MP_RECOVER_RATIO = 60;								// MP recovery ratio (when shot)
	public const int TAP_RECOVER_RATIO = 6;								// MP recovery ratio (when tap screen)		
	public const float MISSION_TIMEOUT = 300;								// Mission timeout, automatic lose after this time
	public const int FINAL_BOSS_ID = 61;								// Final boss id (the last mission boss), when defeat this monster, end of game
	public const int FINAL_TOWER_BOSS_ID = 71;							// Final tower id (the last tower boss), when defeat this monster, end the tower
	public const string TUTORIAL_BASIC_ATTACK = "Tutorial Basic Attack";
	public const string TUTORIAL_BASIC_ABILITY = "Tutorial Basic Ability";
	public const string TUTORIAL_DEFEAT_MONSTER = "Tutorial Defeat Monster";
	public const string TUTORIAL_AUTO_ATTACK = "Tutorial Auto Attack";	

	// Skill sound
	public const string FLARE_SOUND = "Flare";
}
