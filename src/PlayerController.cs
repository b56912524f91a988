/*
 * Moves the player with its own physics and drives sprite, animator, sound and haptics through a
 * small state machine. Callers start with InitGame or InitTutorial, then call MyUpdate each frame
 * for Walking, Jumping and Spinning, or MyUpdatePowerup with a substate during a powerup.
 * updateMovement applies gravity and resolves right, bottom and top collisions queried from
 * LevelManager; landing returns to Walking and clears the jump count. Jump allows three jumps
 * between landings, and the third becomes a spin. Powerup, PowerupGo and EndPowerup handle
 * horizontal flight until the end x is passed, which is reported to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public SpriteRenderer PlayerSprite;
    public Sprite[] RealSprites;
    public Sprite[] WalkingSprites;
    public Sprite Jumping;
    public Sprite Spinning;

    public Animator PlayerAnimator;
    public Animator TripleJumpAnimator;

    /// <summary>
    /// x is horizontal velocity (300 while running, up to 7200 in powerup flight) and y is vertical
    /// velocity, both in units per second.
    /// </summary>
    Vector3 speed;

    public State currentState;
    float spriteCounter;
    /// <summary>
    /// Only its parity is used, to alternate between the two walking sprites.
    /// </summary>
    int walkingCounter;

    /// <summary>
    /// Jumps made since the last landing. Jump refuses a fourth, and both landing and entering
    /// Powerup reset it to 0.
    /// </summary>
    int jumpCounter;

    /// <summary>
    /// Accumulated spin angle in degrees.
    /// </summary>
    float rotation;

    public const float SPRITE_TIME = 0.15f;
    public const float ROTATION_SPEED = -1200f;

    private const float PLAYER_WIDTH = 40f;
    private const float PLAYER_HEIGHT = 40f;

    /// <summary>
    /// Frames spent spinning since the third jump; it decides when shadows spawn.
    /// </summary>
    int shadowJumpCounter;

    float playerStartXPos;

    public enum State
    {
        Walking, Jumping, Spinning, PowerupStart, Powerup
    }

    public const string JUMPING = "Jumping";
    public const string WALKING = "Walking";
    public const string SPINNING = "Spinning";

    public const string POWERUP_START = "PowerupStart";
    public const string POWERUP_ACTIVE = "PowerupActive";
    
    /// <summary>
    /// Only x is compared; y just records the height at which the powerup began.
    /// </summary>
    private Vector2 powerupEndPosition;

    private void Awake()
    {
        speed = new Vector2(300, 0);
        currentState = State.Walking;
        spriteCounter = 0;
        walkingCounter = 0;

        rotation = 0;
    }

    public void InitGame()
    {
        Vector3 addPosition = gameObject.transform.position;

        // For Width 1000 this gives 300 - 500 = -200, which is 30% of the way across a span from
        // -500 to 500.
        playerStartXPos = MyScreen.Width * 0.3f - MyScreen.Width/2;
        
        gameObject.transform.position = new Vector3(playerStartXPos, addPosition.y, addPosition.z);
        // The counter is cleared before and after the opening hop, so Jump(true) passes its guard
        // and the hop does not use up one of the three jumps; passing true also skips the haptic.
        jumpCounter = 0;
        Jump(true);
        jumpCounter = 0;
    }

    public void InitTutorial()
    {
        // Unlike InitGame, this sets a fixed height and does no opening hop.
        setState(PlayerController.State.Walking);
        playerStartXPos = MyScreen.Width * 0.3f - MyScreen.Width / 2;
        gameObject.transform.position = new Vector3(playerStartXPos, 557.5f, 0);
    }

    public void updateInitializing(float normalizedTime)
    {
        // normalizedTime 0 puts the player 40 units past the camera's offscreen x, and 1 puts it
        // at the start x; 0.5 puts it halfway between.
        float newXpos = Mathf.Lerp(CameraController.Instance.GetOffscreenX() - 40, playerStartXPos, normalizedTime);
        Vector3 position = gameObject.transform.position;
        gameObject.transform.position = new Vector3(newXpos, position.y, position.z);
    }

    public void MyUpdate()
    {
        // Powerup states are not handled here; MyUpdatePowerup drives them.
        switch (currentState)
        {
            case State.Walking:
                updateMovement();
                break;
            case State.Spinning:
                updateMovement();
                updateShadowJump();
                break;
            case State.Jumping:
                updateMovement();
                break;
        }
    }

    public void MyUpdatePowerup(PowerupSubstate substate, float normalizedTime)
    {

        switch (substate)
        {
            // ZoomIn only waits for the zoom to finish and then switches to Powerup; the other two
            // substates both fly.
            case PowerupSubstate.PowerupZoomIn:
                updatePowerupZoomIn(normalizedTime);
                break;
            case PowerupSubstate.PowerupZoomOut:
                updatePowerup();
                break;
            case PowerupSubstate.PowerupFlying:
                updatePowerup();
                break;
        }
    }

    private void updateMovement()
    {
        // Gravity of 6000 units/s² is applied to speed before moving. A standing player therefore
        // gets a negative speed.y every frame, and the bottom check below snaps it back onto the
        // ground.
        speed.y += -6000f * Time.deltaTime;

        Vector3 oldPos = gameObject.transform.position;
        Vector3 newPos = oldPos + speed * Time.deltaTime;

        //Check right side collision
        CollisionData collision = LevelManager.Instance.GetClosestRightCollision(oldPos);
        // Blocks only when the right edge (x + PLAYER_WIDTH) starts at or left of the wall and
        // would end past it; the player is then placed flush against the wall.
        if (oldPos.x + PLAYER_WIDTH <= collision.CollisionLocation.x && newPos.x + PLAYER_WIDTH > collision.CollisionLocation.x)
            newPos.x = collision.CollisionLocation.x - PLAYER_WIDTH;
        else {
            // If the wall nearest the old position did not block, the wall nearest the new
            // position is tested too, which catches one that only becomes closest after this step.
            CollisionData collision2 = LevelManager.Instance.GetClosestRightCollision(newPos);
            if (oldPos.x + PLAYER_WIDTH <= collision2.CollisionLocation.x && newPos.x + PLAYER_WIDTH > collision2.CollisionLocation.x)
                newPos.x = collision2.CollisionLocation.x - PLAYER_WIDTH;
        }

        //Check bottom collision
        if (speed.y < 0)
        {
            // Landing is checked only while falling. y - PLAYER_HEIGHT is treated as the feet, so
            // the player is snapped to rest on the surface with speed.y set to zero.
            CollisionData collision1 = LevelManager.Instance.GetClosestBottomCollision(oldPos);
            if (oldPos.y >= collision1.CollisionLocation.y
                && newPos.y - PLAYER_HEIGHT < collision1.CollisionLocation.y)
            {
                speed.y = 0;
                newPos.y = collision1.CollisionLocation.y + PLAYER_HEIGHT;

                // Only a landing from a jump or spin resets the count, plays the sound and returns
                // to Walking, so a standing player re-lands each frame silently.
                if (currentState == State.Jumping || currentState == State.Spinning)
                {
                    jumpCounter = 0;
                    playLandingSe();
                    float timeToLand = Time.realtimeSinceStartup;
                    setState(State.Walking);
                }


            }
            else
            {
                // Second try, using the new x with the old y, finds ground under the spot the
                // player has moved to horizontally.
                CollisionData collision2 = LevelManager.Instance.GetClosestBottomCollision(new Vector3(newPos.x, oldPos.y));
                if (oldPos.y >= collision2.CollisionLocation.y
                && newPos.y - PLAYER_HEIGHT < collision2.CollisionLocation.y)
                {
                    speed.y = 0;
                    newPos.y = collision2.CollisionLocation.y + PLAYER_HEIGHT;

                    if (currentState == State.Jumping || currentState == State.Spinning)
                    {
                        jumpCounter = 0;
                        playLandingSe();
                        float timeToLand = Time.realtimeSinceStartup;
                        setState(State.Walking);
                    }
                }
            }
        }

        // Still Walking with a negative speed means no ground was found this frame, for example
        // after running off a ledge.
        if (currentState == State.Walking)
        {
            if (speed.y < 0)
            {
                // Assigned directly rather than through setState, so the sprite and animation stay
                // as they are and jumpCounter does not change.
                currentState = State.Jumping;
            }
        }

        //Check top collision
        if (speed.y > 0)
        {
            CollisionData collision1 = LevelManager.Instance.GetClosestTopCollision(oldPos);
            // A ceiling is checked only while rising; it zeroes the upward speed and places the
            // player just below it.
            if (oldPos.y <= collision1.CollisionLocation.y
                && newPos.y + PLAYER_HEIGHT > collision1.CollisionLocation.y)
            {
                speed.y = 0;
                newPos.y = collision1.CollisionLocation.y - PLAYER_HEIGHT;
            }
        }

        gameObject.transform.position = newPos;
    }

    private void updatePowerupZoomIn(float normalizedTime)
    {
        if (normalizedTime >= 1f)
        {
            setState(State.Powerup);
        }
    }

    private void updatePowerup()
    {
        gameObject.transform.position += new Vector3(speed.x * Time.deltaTime, 0, 0);
        // The move above uses the speed from before this frame's slowdown. From 7200 after
        // PowerupGo, speed drops 1800 per second and bottoms out at 500 after (7200 - 500) / 1800
        // ≈ 3.7 s.
        speed.x = Mathf.Clamp(speed.x - 1800 * Time.deltaTime, 500f, 7200f);

        if (transform.position.x > powerupEndPosition.x)
        {
            GameManager.Instance.PlayerPowerupEnd();
        }
    }

    private void setState(State newState)
    {
        // Resetting spriteCounter restarts walking frame timing on every state change.
        spriteCounter = 0;
        currentState = newState;

        switch (newState)
        {
            case State.Walking:
                // Walking visuals are deferred: the sprite resets next frame, and rotation and
                // animation reset the frame after, unless the player has left Walking by then.
                StartCoroutine(SetWalking());
                break;

            case State.Jumping:
                PlayerSprite.sprite = Jumping;
                PlayerAnimator.Play(JUMPING);
                break;
            case State.Spinning:
                PlayerSprite.sprite = Spinning;
                PlayerAnimator.Play(SPINNING);
                break;
            case State.PowerupStart:
                PlayerAnimator.Play(POWERUP_START);
                CameraController.Instance.SetPowerupWait(transform.position);
                break;
            case State.Powerup:
                TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
                Belravio.AudioManager.Instance.PlaySE(Belravio.Audio.SE.se_burst);
                Debug.Log("Changed to state powerup. REaltimeSinceStartup: " + Time.realtimeSinceStartup);
                // Clearing jumps here means the jump that EndPowerup grants still leaves all three
                // jumps available.
                jumpCounter = 0;
                BackgroundManager.Instance.StartPowerupStars();
                break;
        }
    }

    IEnumerator SetWalking()
    {
        yield return null;
        // Stops if a jump happened in the meantime, so a Jumping or Spinning sprite is not
        // overwritten by walking visuals.
        if (currentState != State.Walking) yield break;

        PlayerSprite.sprite = WalkingSprites[0];
        walkingCounter = 0;
        rotation = 0;
        yield return null;
        if (currentState != State.Walking) yield break;

        PlayerSprite.transform.rotation = Quaternion.Euler(Vector3.zero);
        PlayerAnimator.Play(WALKING);
    }

    private void updateWalkingSprite(float deltaTime)
    {
        // Adds up time and advances one frame per SPRITE_TIME, keeping the remainder: with 0.1 s
        // steps the total goes 0.1, then 0.2, which swaps the sprite and leaves 0.05.
        spriteCounter += deltaTime;
        if (spriteCounter > SPRITE_TIME)
        {
            spriteCounter -= SPRITE_TIME;
            walkingCounter++;
            PlayerSprite.sprite = WalkingSprites[walkingCounter % 2];
        }
    }

    private void updateSpinningSprite(float deltaTime)
    {
        // At -1200 degrees per second, 0.3 s of spinning turns the sprite -360 degrees, one full
        // turn.
        rotation += deltaTime * ROTATION_SPEED;
        PlayerSprite.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
    }

    private void updateShadowJump()
    {
        shadowJumpCounter++;
        // Spawns on spin frames 4, 8 and 12, so a spin leaves at most three shadows; later frames
        // spawn none until the next third jump resets the counter.
        if (shadowJumpCounter % 4 == 0 && shadowJumpCounter < 13)
        {
            spawnShadowImage();
        }
    }

    private void spawnShadowImage()
    {
        ShadowImageController shadowImage = PrefabManager.Instance.GetShadowImageController();
        shadowImage.Init(PlayerAnimator.transform);
    }

    private void playLandingSe()
    {
        Belravio.AudioManager.Instance.PlaySE(Belravio.Audio.SE.se_game_land_wav);
    }

    public bool IsPowerupState()
    {
        return (currentState == State.Powerup || currentState == State.PowerupStart);
    }

    public bool IsPowerupCollision(BlockController block)
    {
        // True when the block centre is within 100 units (PLAYER_HEIGHT * 2.5) of the player on
        // both axes.
        if (Mathf.Abs(block.transform.position.x - transform.position.x) < PLAYER_HEIGHT * 2.5f)
        {
            if (Mathf.Abs(block.transform.position.y - transform.position.y) < PLAYER_HEIGHT * 2.5f)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCollision(StarController star)
    {
        // Stars are ignored during Powerup, but not during PowerupStart.
        if (currentState == State.Powerup)
            return false;

        if (Mathf.Abs(star.transform.position.x - transform.position.x) < PLAYER_WIDTH * 2.5f)
        {
            // The +25 shifts the vertical test. A star 110 below the player gives |-110 + 25| =
            // 85, which is a hit; a star 110 above gives 135, which is a miss.
            if (Mathf.Abs(star.transform.position.y - transform.position.y + 25) < PLAYER_WIDTH * 2.5f)
            {
                return true;
            }
        }
        return false;
    }

    public void Jump(bool debugJump = false)
    {
        // At most three jumps between landings, and none in either powerup state.
        if (jumpCounter < 3 && currentState != State.Powerup && currentState != State.PowerupStart)
        {
            jumpCounter++;
            // The jump sets vertical speed outright rather than adding to it, so a mid-air jump
            // restarts the climb at 2035 whatever the current fall speed.
            speed.y = 2035;
            setState(State.Jumping);

            Belravio.AudioManager.Instance.PlaySE(Belravio.Audio.SE.se_game_jump);
            
            // On the third jump, Jumping is replaced at once by Spinning and the shadow frame
            // count restarts.
            if (jumpCounter == 3)
            {
                setState(State.Spinning);
                shadowJumpCounter = 0;
            }

            if (!debugJump)
            {
                TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
            }
        }
    }
    
    public void Powerup(float endPosition, bool instantPowerup)
    {
        // An instant powerup skips PowerupStart and its camera wait, and plays the active
        // animation directly.
        if (instantPowerup)
        {
            PlayerAnimator.Play(POWERUP_ACTIVE);
            setState(State.Powerup);
        }
        else
        {
            setState(State.PowerupStart);
        }

        var position = transform.position;
        powerupEndPosition = new Vector2(endPosition, position.y);
    }

    public void PowerupGo()
    {
        // Flight speed; updatePowerup then slows it and moves the player only along x.
        speed.x = 7200f;
        speed.y = 0;
    }

    public void EndPowerup()
    {
        // Restores running speed and launches a jump that jumpCounter does not count.
        speed.x = 300f;
        speed.y = 2035;
        setState(State.Jumping);
    }

    public void Hide()
    {
        // Moves the player to (-800, -800) rather than deactivating it.
        gameObject.transform.position = new Vector3(-800, -800, 0);
    }

    public float GetPlayerStartXPos()
    {
        return playerStartXPos;
    }
}
