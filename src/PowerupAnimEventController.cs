/*
 * Plays an error-style Taptic notification when AnimationEventStartPowerup is called.
 */
using UnityEngine;

public class PowerupAnimEventController : MonoBehaviour
{
    public void AnimationEventStartPowerup()
    {
        TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
    }
}
