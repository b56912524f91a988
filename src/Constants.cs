/*
 * Shared tuning values for block size, radii, camera speed and zoom, gravity and jump, scoring and
 * powerups. It also holds the remote config keys used for ad timing.
 */
using UnityEngine;

public class Constants
{

	public const float BLOCK_WIDTH = 115;
	public const float PLAYER_RADIUS = 40;
	public const float POWERUP_RADIUS = 100;

	public const float CAMERA_SPEED = 300;

	public const float GRAVITY = -6000;

	public const float JUMP_SPEED = 2035;

	public const float SCORE_INTERVAL = 100;

	public const int POWERUP_UNITS = 100;
	public const int POWERUP_INTERVAL = 80;

	public const float CAMERA_ZOOM_START = 375;
	public const float CAMERA_ZOOM_END = 940;

	public const int MIN_HEIGHT = 3;
	public const float PRE_GAME_OVER_WAIT = 1.0f;


	/// <summary>
	/// These keys match the defaults registered in AutoInitializer.
	/// </summary>
	public const string RETURN_INTERSTITIAL_INTERVAL = "return_interstitial_interval";
	public const string ADS_SCORE_THRESHOLD = "ads_score_threshold";
	public const string GAME_OVER_INTERSTITIAL_INTERVAL = "game_over_interstitial_interval";
}
