/*
 * Powerup camera phases, and the background themes that select block sprites and particle
 * materials.
 */
using UnityEngine;

public class Enums {
}

public enum PowerupSubstate {
    None, PowerupZoomIn, PowerupZoomOut, PowerupFlying
}

public enum BackgroundType {
    Mountain, Desert, SnowMountain, Cave, Beach
}
