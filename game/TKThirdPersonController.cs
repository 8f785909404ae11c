/*
 * Moves a side-scrolling character along x with a CharacterController. Finger presses set a left
 * or right intent, and each FixedUpdate turns that into facing and smoothed speed, applies
 * gravity, probes for ledges, moves the controller, and picks an animation and sounds. Ledge
 * probing raycasts below and ahead of the leading edge. When the ground ends or a low wall is hit,
 * it computes a launch velocity for a reachable landing spot, or else shrugs. Lifting is driven
 * from outside through LiftBegin, LiftMove and LiftEnd, which only record state that the animation
 * block later reads. The jump is started through a SendMessage to DidJump, and DidJumpReachApex
 * and DidLand are sent to any receiver on this GameObject.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class TKThirdPersonController : MonoBehaviour
{
    /// <summary>
    /// Values are assigned and compared one at a time, so although they are powers of two the state
    /// is always a single value, never a set of combined bits.
    /// </summary>
    enum CharacterState
    {
        Idle = 0,
        Walking = 1,
        Lifting = 2,
        Jumping = 4,
        Dead = 8,
        Victory = 16,
        Exiting = 32,
        Dropping = 64,
        Shrugging = 128,
        LeverPull = 256
    }

    /// <summary>
    /// Sub-state while _characterState is Lifting; set by LiftBegin and LiftMove and read only by
    /// the animation switch in FixedUpdate.
    /// </summary>
    private enum LiftDirection
    {
        Idle = 0,
        Up,
        Down,
        Push,
        Pull,
        Begin,
        Rotate
    }

    // The speed when walking
	public float walkMaxAnimationSpeed  = 0.75f;
    /// <summary>
    /// Each of these is the playback speed of the matching clip; landAnimationSpeed is applied
    /// negated, so the jump clip plays backwards after the apex.
    /// </summary>
    public float liftAnimationSpeed = 1.0f;
    public float jumpAnimationSpeed = 1.0f;
    public float landAnimationSpeed = 1.0f;
    public float liftIdleAnimationSpeed = 1.0f;
    public float liftUpAnimationSpeed = 1.0f;
    public float liftDownAnimationSpeed = 1.0f;
    public float pushAnimationSpeed = 1.0f;
    public float pullAnimationSpeed = 1.0f;
    public float deathAnimationSpeed = 1.0f;
    public float victoryAnimationSpeed = 1.0f;
    public float liftRotateAnimationSpeed = 1.0f;
    public float dropAnimationSpeed = 1.0f;
    public float shrugAnimationSpeed = 1.0f;
    /// <summary>
    /// If any one of the idle, walk, lift or jump clips is unset, Awake drops _animation and the
    /// whole animation block is skipped; the other clips are used without checks.
    /// </summary>
    public AnimationClip idleAnimation;
    public AnimationClip walkAnimation;
    public AnimationClip liftAnimation;
    public AnimationClip jumpAnimation;
    public AnimationClip liftIdleAnimation;
    public AnimationClip liftUpAnimation;
    public AnimationClip liftDownAnimation;
    public AnimationClip pushAnimation;
    public AnimationClip pullAnimation;
    public AnimationClip deathAnimation;
    public AnimationClip victoryAnimation;
    public AnimationClip liftRotateAnimation;
    public AnimationClip dropAnimation;
    public AnimationClip shrugAnimation;
    /// <summary>
    /// Sound pools cycled round-robin by PlayAudioClip, each with its own index field; a pool must
    /// hold at least one clip whenever it is played.
    /// </summary>
    public AudioClip[] clipWalkCycle;
    public AudioClip[] clipLand;
    public AudioClip[] clipSigh;
    public AudioClip[] clipNoJump;
    public AudioClip[] clipJump;
    /// <summary>
    /// Optional effects started in LiftBegin and stopped in LiftEnd; the hand pair is only used
    /// when both are set.
    /// </summary>
    public ParticleSystem TK_Effect;
    public ParticleSystem RH_Effect;
    public ParticleSystem LH_Effect;

    /// <summary>
    /// Direction the character should end up facing. When grounded with no input, moveDirection is
    /// rotated toward it, which is how LiftMove turns the character toward a lifted object.
    /// </summary>
    private Vector3 liftRotateDirection = Vector3.zero;

	public float walkSpeed 					= 2.0f;

    /// <summary>
    /// Degrees per second for that turn; at a 0.02 s step this is 18 degrees per step, so a half
    /// turn takes 10 steps.
    /// </summary>
    private float rotateSpeed = 900.0f;
    /// <summary>
    /// Highest rise the ledge logic accepts; it also sets the ledge scan length (1.5 times this)
    /// and the top of the wall scan.
    /// </summary>
    public float jumpHeight 				= 3.0f; 
	/// <summary>
	/// Downward acceleration, used both to integrate verticalSpeed and in the launch formulas of
	/// CalculateJumpVerticalSpeed.
	/// </summary>
	public float gravity 					= 10.0f;
	/// <summary>
	/// Rate for the Lerp of moveSpeed; at 10 with a 0.02 s step, each step covers 20% of the
	/// remaining gap.
	/// </summary>
	public float speedSmoothing 			= 10.0f;
	
	private Animation _animation;
    /// <summary>
    /// Found by name in Awake and sent OnLoose on death; a scene with no object named GameState
    /// fails in Awake.
    /// </summary>
    private Transform gameState;
    private int _currentSighClip = 0;
    private int _currentJumpClip = 0;
    private int _currentNoJumpClip = 0;
    private int _currentLandClip = 0;
    private float _jumpOffset = 0.15f;
	private CharacterController controller;
	/// <summary>
	/// Last surface found under the character; CheckAvailableJump gives up when its scan reaches
	/// this object first.
	/// </summary>
	private Transform currentGround;
    private CharacterState _characterState;
    private LiftDirection _liftDirection;
	
	private Vector3 moveDirection 			= Vector3.zero;
    private Vector3 rightDirection = Vector3.zero;
    /// <summary>
    /// Despite the name this holds a full velocity: during a jump its x carries the horizontal
    /// launch speed, and FixedUpdate moves by it alone while jumping.
    /// </summary>
    private Vector3 verticalSpeed           = Vector3.zero;
	/// <summary>
	/// Smoothed ground speed along moveDirection; only updated while grounded, and forced to 0 when
	/// a ledge stops the character.
	/// </summary>
	private float moveSpeed 			    = 0.0f;
	/// <summary>
	/// Result of the last controller.Move, read by IsGrounded; during the next Move's collision
	/// callbacks it still holds the previous step's flags.
	/// </summary>
	private CollisionFlags collisionFlags; 
	/// <summary>
	/// Set to 80% of the standing height and used while jumping; the animation block's default
	/// branch restores the original.
	/// </summary>
	private float jumpCapsuleHeight			= 0.0f;
    private float origCapsuleHeight = 0.0f;
	private bool jumping 					= false;
	/// <summary>
	/// Set once upward speed reaches zero; until then IsGrounded reports false even when touching
	/// ground, so the take-off step is not taken for a landing.
	/// </summary>
	private bool jumpingReachedApex 		= false;
    /// <summary>
    /// True when finger intent is active and control is allowed, unlike the IsMoving method, which
    /// reads input axes.
    /// </summary>
    private bool isMoving                   = false;
	private float lastJumpTime				= -1.0f;
	/// <summary>
	/// Finger intent flags; at most one is true, set by onFingerMovementPress and cleared on
	/// release or death.
	/// </summary>
	private bool isMovingLeft 				= false;
	private bool isMovingRight 				= false;
    /// <summary>
    /// Cleared by HidePlayer, OnVictory, OnWin and OnDeath; while false, input is ignored, gravity
    /// is frozen and z is no longer pinned to 0.
    /// </summary>
    private bool isControllable             = true;

    private bool _isOnStickyPlatform;

    /// <summary>
    /// Time of the last ledge-jump search; with _ledgeJumpDelay it limits searches, and shrug
    /// sounds, to one per second.
    /// </summary>
    private float _lastLedgeJumpCheck = 0f;
    private float _ledgeJumpDelay = 1f;

    private Vector3 _lastMoveDirection = Vector3.zero;
    private Vector3 _lastCollisionSide = Vector3.zero;

	/// <summary>
	/// Subtracted from the pivot height wherever the code needs the feet; at 0 the pivot itself is
	/// used as the feet.
	/// </summary>
	private float groundOffset 				= 0f;
    private bool isFalling = false;
    private int currentAudioClip = 0;
    /// <summary>
    /// Footstep timing: a walk clip plays at most once every walkClipInterval seconds.
    /// </summary>
    private float lastWalkClipTime = 0f;
    private float walkClipInterval = 0.4f;
    private HeadLookController headLookController;
    private Transform liftedObject;
    private Vector3 lastObjectPosition;
    void start () {
        
    }
	/// <summary>
	/// Caches components, derives the capsule heights and sets the starting facing before any
	/// FixedUpdate runs.
	/// </summary>
	void Awake () {
		controller = GetComponent<CharacterController>();
        groundOffset = 0;
        // For a standing height of 2 this gives 1.6; the original is kept so it can be restored
        // after the jump.
        jumpCapsuleHeight = controller.height * .8f;
        origCapsuleHeight = controller.height;

        headLookController = GetComponent<HeadLookController>();
        gameState = GameObject.Find("GameState").transform;

        Vector3 forward = Vector3.forward;

        // Rotates forward a quarter turn in the horizontal plane: (0,0,1) gives (1,0,0), so
        // movement runs along world x and the character starts facing right.
        rightDirection = new Vector3(forward.z, 0, -forward.x);
        moveDirection = rightDirection;
        liftRotateDirection = moveDirection;

        _animation = GetComponent<Animation>();
		if(!_animation)
			TKUtil.Log("The character you would like to control doesn't have animations. Moving her might look weird.");
		// A missing core clip turns off all animation, because the animation block looks these
		// clips up by name without checks.
		if(!idleAnimation) {
			_animation = null;
			TKUtil.Log("No idle animation found. Turning off animations.");
		}
		if(!walkAnimation) {
			_animation = null;
			TKUtil.Log("No walk animation found. Turning off animations.");
		}
		if(!liftAnimation) {
            _animation = null;
			TKUtil.Log("No lift animation found. Turning off animations.");
		}
		if(!jumpAnimation) {
			_animation = null;
			TKUtil.Log("No jump animation found and the character has canJump enabled. Turning off animations.");
		}

        lastWalkClipTime = Time.time;
	}

    /// <summary>
    /// Advances the index before playing, so starting from 0 the first sound is element 1 and then
    /// it wraps; with three clips the order is 1, 2, 0, 1. An empty array wraps to 0 and fails on
    /// the lookup.
    /// </summary>
    private void PlayAudioClip(AudioClip[] clip, ref int clipIndex, float volumeMultiplier)
    {
        clipIndex++;
        if (clipIndex >= clip.Length)
        {
            clipIndex = 0;
        }
        audio.PlayOneShot(clip[clipIndex], volumeMultiplier);
    }
    /// <summary>
    /// Hides the mesh on the scene object named rootJoint and stops control. Zeroing verticalSpeed
    /// while gravity is frozen keeps the hidden character from falling.
    /// </summary>
    public void HidePlayer()
    {
        GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = false;
        isControllable = false;
        verticalSpeed = Vector3.zero;
    }

    public void ShowPlayer()
    {
        GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = true;
        isControllable = true;
    }
    /// <summary>
    /// Intent comes from which side of the character the touch lands on in world x, and a touch at
    /// exactly its x counts as right. The intent holds until release, so a held finger keeps
    /// walking.
    /// </summary>
    public void onFingerMovementPress(Vector3 position)
    {
        if (isControllable)
        {

            if (position.x >= transform.position.x)
            {
                isMovingRight = true;
                isMovingLeft = false;
            }
            else
            {
                isMovingLeft = true;
                isMovingRight = false;
            }
        }
    }
    public void onFingerMovementRelease()
    {
        isMovingRight = false;
        isMovingLeft = false;
    }
    public void OnVictory()
    {
        isControllable = false;
        _characterState = CharacterState.Victory;
    }

    /// <summary>
    /// Ignored while the jump flag is set, so the exit walk never starts mid-air from a jump.
    /// </summary>
    public void OnWin()
    {
        if (!jumping)
        {
            isControllable = false;
            _characterState = CharacterState.Exiting;
        }
    }

    /// <summary>
    /// Turns finger intent into facing, speed and the walking state; it runs first in each
    /// FixedUpdate, so the later steps see this step's direction.
    /// </summary>
    void UpdateSmoothedMovementDirection ()
	{
        bool grounded = IsGrounded();

        float fingerHorizontal = 0f;
        if (isMovingLeft)
        {
            fingerHorizontal = -1 * walkSpeed;
        }
        else if (isMovingRight)
        {
            fingerHorizontal = walkSpeed;
        }
        if (!isControllable)
        {
            fingerHorizontal = 0;
        }
        isMoving = Mathf.Abs(fingerHorizontal) > 0.1;
        // targetDirection points along x with length walkSpeed, e.g. 2 for the default.
        Vector3 targetDirection = fingerHorizontal * rightDirection;
		if (grounded) {
            // With no input the character turns toward liftRotateDirection at rotateSpeed. The
            // large magnitude limit means only the angle changes, and normalizing keeps
            // moveDirection at unit length. Victory and exiting face +z instead, so they are
            // excluded here.
            if (targetDirection == Vector3.zero 
                && liftRotateDirection != moveDirection
                && _characterState != CharacterState.Exiting
                && _characterState != CharacterState.Victory)
            {
                moveDirection = Vector3.RotateTowards(
                    moveDirection,
                    liftRotateDirection,
                    rotateSpeed * Mathf.Deg2Rad * Time.deltaTime,
                    10000.0f
                );
                moveDirection = moveDirection.normalized;

            }
		    // Input overrides any pending turn and resets the lift target, so the character does
		    // not turn back once input stops.
		    if (targetDirection != Vector3.zero) {
                moveDirection = targetDirection.normalized;
                liftRotateDirection = moveDirection;
            }		    
			
			// Smooth the speed based on the current target direction
			float curSmooth = speedSmoothing * Time.deltaTime;
			
			// Choose target speed
			float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
			
			// Walking and Jumping drop back to Idle on every grounded step and are set again only
			// while input is present, so landing or stopping falls back to Idle; states such as
			// Lifting or Dropping are left alone.
			if(_characterState == CharacterState.Walking
                || _characterState == CharacterState.Jumping)
				_characterState = CharacterState.Idle;

            // With the default walkSpeed of 2, targetSpeed is min(2, 1) = 1 and becomes 2 here;
            // during a shrug it stays at 1 and the state does not become Walking.
            if (isMoving && _characterState != CharacterState.Shrugging)
			{
				targetSpeed *= walkSpeed;
                _characterState = CharacterState.Walking;
			}
			
			// From rest with a target of 2 and a factor of 0.2, moveSpeed goes 0.4, 0.72, 0.98
			// over three steps.
			moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
			
		}

        // These run after the grounded block and even in the air, so they override any input
        // result: victory stands still facing +z, and exiting walks along +z with vertical speed
        // cancelled. Both have isControllable false, so FixedUpdate no longer pins z to 0.
        if (_characterState == CharacterState.Victory)
        {
            moveDirection = Vector3.forward;
            moveSpeed = 0;
        }
        if (_characterState == CharacterState.Exiting)
        {
            verticalSpeed = Vector3.zero;
            moveDirection = Vector3.forward;
            moveSpeed = walkSpeed;
            TKUtil.Log("Exiting at speed: " + moveSpeed);

        }
	}

    /// <summary>
    /// The drop clip plays once in FixedUpdate and then returns the state to Idle; LiftEnd keeps
    /// Dropping rather than overwriting it.
    /// </summary>
    public void RanOutOfEnergy()
    {
        PlayAudioClip(clipSigh, ref _currentSighClip, 1.4f);
        _characterState = CharacterState.Dropping;
    }
	
    /// <summary>
    /// The animation block plays the pull clip once at double speed and then returns to Idle.
    /// </summary>
    public void PullLever()
    {
        TKUtil.Log("TRACEIN->PullLever()");
        _characterState = CharacterState.LeverPull;
    }

    /// <summary>
    /// Starts lifting only while controllable; lastObjectPosition seeds the deltas that LiftMove
    /// compares against.
    /// </summary>
    public void LiftBegin(Transform liftObject)
    {

        if (isControllable)
        {
            _characterState = CharacterState.Lifting;
            _liftDirection = LiftDirection.Begin;
            liftedObject = liftObject;
            if (TK_Effect != null)
            {
                TK_Effect.Play();
            }
            if (RH_Effect != null && LH_Effect != null)
            {
                RH_Effect.Play();
                LH_Effect.Play();
            }
            lastObjectPosition = liftObject.position;
        }
    }

    /// <summary>
    /// Called with the lifted object's new position. It first sets the facing target to the side
    /// the object is on. If the character does not face it yet, the sub-state is Rotate and
    /// UpdateSmoothedMovementDirection turns the character toward it.
    /// </summary>
    public void LiftMove(Vector3 position)
    {

        if (isControllable)
        {
            Vector3 diff = position - lastObjectPosition;


            if (position.x > transform.position.x || Mathf.Approximately(position.x, transform.position.x))
            {
                liftRotateDirection = rightDirection;
            }
            else
            {
                liftRotateDirection = -1 * rightDirection;
            }

            // Unity's Vector3 == compares with a small tolerance rather than exactly.
            if (liftRotateDirection == moveDirection)
            {
                // The dominant axis of the movement since the last call decides, and changes
                // within 0.01 count as still. Facing right, a delta of (0.05, 0.02) is Push,
                // (-0.05, 0.02) is Pull, (0.02, 0.05) is Up and (0.005, 0.003) is Idle.
                if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                {

                    if (diff.x > 0.01f)
                    {
                        _liftDirection = (moveDirection == rightDirection)
                            ? LiftDirection.Push
                            : LiftDirection.Pull;

                    }
                    else if (diff.x < -0.01f)
                    {
                        _liftDirection = (moveDirection == rightDirection)
                            ? LiftDirection.Pull
                            : LiftDirection.Push;
                    }
                    else
                    {
                        _liftDirection = LiftDirection.Idle;
                    }
                }
                else
                {
                    if (diff.y > 0.01f)
                    {
                        _liftDirection = LiftDirection.Up;
                    }
                    else if (diff.y < -0.01f)
                    {
                        _liftDirection = LiftDirection.Down;
                    }
                    else
                    {
                        _liftDirection = LiftDirection.Idle;
                    }
                }
            }
            else
            {
                _liftDirection = LiftDirection.Rotate;
            }
            // Updated only while controllable, so the next delta is measured from the last
            // position accepted.
            lastObjectPosition = position;
        }
    }

    /// <summary>
    /// Dropping survives this reset so its one-shot clip can finish and return to Idle by itself.
    /// </summary>
    public void LiftEnd(Transform liftObject)
    {
        if (isControllable)
        {

            if (_characterState != CharacterState.Dropping)
            {
                _characterState = CharacterState.Idle;
            }

            liftedObject = null;

            if (TK_Effect != null)
            {
                TK_Effect.Stop();
            }
            if (RH_Effect != null && LH_Effect != null)
            {
                RH_Effect.Stop();
                LH_Effect.Stop();
            }

        }
    }

    public void OnStickyPlatform()
    {
        _isOnStickyPlatform = true;
    }

    public void OffStickyPlatform()
    {
        _isOnStickyPlatform = false;
    }

    /// <summary>
    /// Movement, gravity, ledge checks and landing all go through this, so the apex rule decides
    /// when a jump counts as landed.
    /// </summary>
    public bool IsGrounded ()
	{
		if (!jumping)
		{
            return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
        } 
        else 
        {
            return (collisionFlags & CollisionFlags.CollidedBelow) != 0 && jumpingReachedApex;
        }
	}

    // calculates the speed needed to jump a certain distance at an angle, 
    // you can specify the max angle in the ledgeTrigger
    Vector3 CalculateJumpVerticalSpeed(LedgeJumpEvent ledge)
    {
        // Returns a full launch velocity (x, y, 0), or Vector3.zero to refuse; the sign of
        // distance carries the direction.
        int angle = ledge.Angle;
        float speedX = 0;
        float speedY = 0;

        float distance;
        if (ledge.Direction == ledgeTrigger.TriggerDirection.Right)
        {
            distance = ledge.Distance;
        }
        else
        {
            distance = -1 * ledge.Distance;
        }

        TKUtil.Log("distance: " + distance);
        TKUtil.Log("Launch Angle: " + angle );

        // Positive when the landing spot is above the launch point.
        float heightDiff = ledge.HitPoint.y - ledge.Origin.y;

        float heightOffset = 0;
        if (angle < -45)
        {
            heightOffset = .4f;
        }
        // && binds before ||, so this refuses either a spot below the origin found on an upward
        // ray, or one higher than jumpHeight, plus 0.4 for steep downward rays.
        if (heightDiff < 0 && angle > 0 || heightDiff > jumpHeight + heightOffset)
        {
            TKUtil.Log("Too High To Jump: " + heightDiff);
            return Vector3.zero;
        }


        // Near-vertical: sqrt(2 g h) is just enough to rise h, e.g. g = 10 and h = 1.25 give 5.
        // The x speed is a small fixed drift of 0.5 toward the ledge.
        if (angle >= 85)
        {
            speedY = Mathf.Sqrt(2f * gravity * heightDiff); 
            speedX = ledge.Direction == ledgeTrigger.TriggerDirection.Left ? -.5f : .5f;
        }
        else if (angle >= 1)
        {
            // Angled up: the height gets a 0.2 margin and a 0.5 minimum, then the distance is
            // spread over the rise time times 1.4. With g = 10, h = 1 becomes 1.2, speedY is about
            // 4.90 and time about 0.686 s, so a distance of 2 gives speedX about 2.92, never under
            // 1 in magnitude.
            heightDiff += .2f;
            heightDiff = Mathf.Max(heightDiff, .5f);
            speedY = Mathf.Sqrt(2f * gravity * heightDiff); 
            float time = Mathf.Sqrt(2f * heightDiff / gravity) * 1.4f;
            speedX = distance / time;
            speedX = speedX > 0
                ? Mathf.Max(speedX, 1)
                : Mathf.Min(speedX, -1);
        } else {
            // Level or downward: a fixed 3.5 upward, with the flight time estimated from a fall of
            // twice the peak height plus the drop. With g = 10 the peak is 0.6125, so a drop of 1
            // gives 2.225 and a time of about 0.867 s. A distance of 1.5 then gives speedX about
            // 1.73, never under 0.6 in magnitude.
            speedY = 3.5f;
            float yPeak = speedY * speedY / (2 * gravity);
            heightDiff = 2 * yPeak + Mathf.Abs(heightDiff);
            float time = Mathf.Sqrt(heightDiff * 2/gravity) * 1.3f;
            speedX = distance / time;
            speedX = ledge.Direction == ledgeTrigger.TriggerDirection.Right
                ? Mathf.Max(speedX, .6f)
                : Mathf.Min(speedX, -.6f);
            TKUtil.Log("yPeak: " + yPeak + "height: " 
                + heightDiff + ", time: " + time 
                + ", velX: " + speedX);
        }

        TKUtil.Log("X Velocity: " + speedX);
        TKUtil.Log("Y Velocity: " + speedY);
        TKUtil.Log("Height: " + heightDiff);
        return new Vector3(speedX, speedY, 0);
    }


    // applies the jump to our controller 
    void ApplyJumping (LedgeJumpEvent ledge)
	{
		// Only jumps from the ground; a zero result means the spot was refused and nothing
		// changes. DidJump is reached through SendMessage, which also reaches any other component
		// on this object that has that method.
		if (IsGrounded()) {
			verticalSpeed = CalculateJumpVerticalSpeed(ledge);
            if (verticalSpeed == Vector3.zero)
            {
                return;
            }
			
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
            
		} else {
            TKUtil.Log("Not grounded");
        }
	}

    /// <summary>
    /// Marks the jump. Resetting the apex flag makes IsGrounded ignore ground contact until the
    /// rise ends, and the capsule shrinks for the flight.
    /// </summary>
    void DidJump()
    {
        PlayAudioClip(clipJump, ref _currentJumpClip, 1.3f);
        jumping = true;
        jumpingReachedApex = false;
        lastJumpTime = Time.time;
       
        TKUtil.Log("Entered Did Jump");
        _characterState = CharacterState.Jumping;
        controller.height = jumpCapsuleHeight;
    }

	/// <summary>
	/// Runs each step unless exiting, and does nothing in the air. If a short ray from the leading
	/// edge finds nothing below within 0.5, the character is at a drop: it is stopped, and at most
	/// once per second it looks for a jump or shrugs.
	/// </summary>
	void CheckLedges ()
	{
        float controllerSpeedX = controller.velocity.x;

        if (!IsGrounded())
        {
            return;
        }

		Vector3 ledgeRayDir;
        Vector3 ledgeRayOrigin;
        // The leading side comes from current velocity with matching facing, or from finger
        // intent; with neither, nothing is checked.
        if (
            (controllerSpeedX > .1f && moveDirection.x == 1f)
            || isMovingRight)
        {
			// Turning the camera's right vector -90 degrees about its view axis gives the camera's
			// down direction, so this probes downward from 0.2 above the pivot.
			ledgeRayDir = Quaternion.AngleAxis(-90, Camera.mainCamera.transform.forward) * Camera.mainCamera.transform.right;
		    ledgeRayOrigin = new Vector3(transform.collider.bounds.max.x, transform.position.y + .2f, 0);
        }
        else if (
            (controllerSpeedX < -.1f && moveDirection.x == -1f)
            || isMovingLeft)
        {
			// Same downward direction, built from the mirrored vectors and cast from the left
			// edge.
			ledgeRayDir = Quaternion.AngleAxis(-90, -Camera.mainCamera.transform.forward) * -Camera.mainCamera.transform.right;
		    ledgeRayOrigin = new Vector3(transform.collider.bounds.min.x, transform.position.y + .2f, 0);
        }
        else
        {
            return;
        }

		RaycastHit hit;
		if (!Physics.Raycast(ledgeRayOrigin, ledgeRayDir, out hit, .5f))
		{
            moveSpeed = 0;
            if (Time.time > _lastLedgeJumpCheck + _ledgeJumpDelay)
            {
                _lastLedgeJumpCheck = Time.time;
                LedgeJumpEvent ledge = CheckAvailableJump(controllerSpeedX);
                // A jump needs both a landing spot and active input; otherwise the shrug plays,
                // which also keeps Walking from being set until the shrug clip ends.
                if (ledge.CanJump && isMoving)
                {
                    ApplyJumping(ledge);
                }
                else
                {
                    PlayAudioClip(clipNoJump, ref _currentNoJumpClip, 1.2f);
                    _characterState = CharacterState.Shrugging;
                }
            }
		} else 
        {
            // Remembered so CheckAvailableJump will not pick the surface already stood on.
            currentGround = hit.transform;
        }
	}

    /// <summary>
    /// Searches the moving side for a landing spot by sweeping rays from straight up at 90 degrees
    /// down to -79, one degree apart, 170 rays in all, each 1.5 times jumpHeight long. The first
    /// hit that passes every test wins, so higher angles, and so higher spots, are preferred.
    /// </summary>
    LedgeJumpEvent CheckAvailableJump(float currVelocity)
    {
        int angle = 90;

        // CanJump stays false unless a spot is found; with no finger intent the direction is left
        // unset and the empty result returns at once.
        LedgeJumpEvent ledge = new LedgeJumpEvent();
        ledge.CanJump = false;

        RaycastHit hit;
        RaycastHit testHit;
        Vector3 ldgRayDir;
        Vector3 ledgeTestRayDir;
        Vector3 ldgRayOrigin;

        if (isMovingRight)
        {
		    ldgRayOrigin  = new Vector3(
                transform.collider.bounds.max.x,
                transform.position.y - groundOffset, 
                0
            );

            ledge.Direction = ledgeTrigger.TriggerDirection.Right;
            ledge.Origin = ldgRayOrigin;
        }
        else if (isMovingLeft)
        {
		    ldgRayOrigin  = new Vector3(
                transform.collider.bounds.min.x,
                transform.position.y - groundOffset,
                0
            );

            ledge.Direction = ledgeTrigger.TriggerDirection.Left;
            ledge.Origin = ldgRayOrigin;
        }
        else
        {
            return ledge;
        }
        angle = 90;
       
        for (; angle > -80; angle--)
        {
            if (ledge.Direction == ledgeTrigger.TriggerDirection.Right)
            {
			    ldgRayDir  = Quaternion.AngleAxis(angle, Camera.mainCamera.transform.forward) * Camera.mainCamera.transform.right;
            }
            else
            {
			    ldgRayDir  = Quaternion.AngleAxis(angle, -Camera.mainCamera.transform.forward) * -Camera.mainCamera.transform.right;
            }

            float rayLength = 1.5f * jumpHeight;
            int layerMask = Physics.DefaultRaycastLayers;
            if (Physics.Raycast(ldgRayOrigin, ldgRayDir, out hit, rayLength, layerMask))
            {
                // The character itself, RayRefractor objects and NonJumpable-tagged objects are
                // passed over, and the sweep moves on to the next angle.
                if (hit.transform == transform)
                {
                    continue;
                }

                if (hit.transform.GetComponent<RayRefractor>() != null)
                {
                    continue;
                }
                if (hit.transform.gameObject.tag == "NonJumpable")
                {
                    continue;
                }

                var hitObject = hit.transform;

                // Reaching the current ground first ends the search with no jump, without trying
                // lower angles.
                if (hitObject == currentGround)
                {
                    TKUtil.Log("hit our current ground: " + currentGround.name);
                    return ledge;
                }

				float heightDiff = hit.point.y - ldgRayOrigin.y;
                float heightOffset = 0;
                if (angle < -45)
                {
                    heightOffset = .4f;
                }
				// Too large a rise or drop rejects only this ray; the sweep goes on.
				if (Mathf.Abs(heightDiff) > jumpHeight + heightOffset)
				{
				    TKUtil.Log("Too High: "  + heightDiff);
				} else
				{
                    // The test point is 0.1 back toward the character and 0.1 above the hit. If it
                    // lies inside the hit collider, the ray struck a side rather than a top
                    // surface.
                    Vector3 ledgeTestRayOrigin;

                    if (ledge.Direction == ledgeTrigger.TriggerDirection.Right)
                    {
                        ledgeTestRayDir = new Vector3(1f, 0, 0); 
                        ledgeTestRayOrigin = new Vector3(
                            hit.point.x - .1f,
                            hit.point.y + 0.1f,
                            hit.point.z + 0f);

                    } else {
                        ledgeTestRayDir = new Vector3(-1f, 0, 0); 
                        ledgeTestRayOrigin = new Vector3(
                            hit.point.x + .1f,
                            hit.point.y + .1f,
                            hit.point.z + 0f);
                    }

                    if (hit.transform.collider.bounds.Contains(ledgeTestRayOrigin))
                    {
                        continue;
                    }
                    TKUtil.Log("LTOrigin: " + ledgeTestRayOrigin + ", Hit Point: " + hit.point);
                    // A clear 0.4 ray forward from the test point means there is standing room on
                    // top; a blocked one rejects the spot.
                    if (Physics.Raycast(ledgeTestRayOrigin, ledgeTestRayDir, out testHit, .4f, layerMask))
                    {
                        continue;
                    } else {
                        ledge.CanJump = true;
                        // Distance is horizontal only; CalculateJumpVerticalSpeed applies the sign
                        // from Direction.
                        ledge.Distance = Mathf.Abs(ldgRayOrigin.x - hit.point.x);
                        ledge.Angle = angle;
                        ledge.HitObject = hit.collider.transform;
                        ledge.HitPoint = hit.point;
                        return ledge;
                    }
				}
			}
		}

        return ledge;
    }

    /// <summary>
    /// Integrates vertical velocity only while controllable; with control off it stays at its last
    /// value.
    /// </summary>
    void ApplyGravity ()
	{
		if (isControllable)
		{
			// Apply gravity
	        if (jumping && !jumpingReachedApex && verticalSpeed.y <= 0f)
			{
	            jumpingReachedApex = true;

                TKUtil.Log("Jumping Reached Apex at : " + Time.time);
                SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
	        }

			// Landing zeroes the whole vector, including any horizontal jump speed.
			if (IsGrounded())
                verticalSpeed = Vector3.zero;
			else
                verticalSpeed.y -= gravity * Time.deltaTime;
		}
	}

	/// <summary>
	/// One simulation step, and the order matters. Direction, speed and gravity come first. Facing
	/// and ledge checks follow and may zero moveSpeed or launch a jump before movement is computed
	/// and applied. Animation, footsteps and landing then read the new collision flags.
	/// </summary>
	void FixedUpdate()
	{
		// Calculate actual motion
        UpdateSmoothedMovementDirection();

		// Apply gravity
		ApplyGravity ();
        IsFalling();

	    // Look in the direction of movement
        if (IsGrounded())
	    {
            transform.rotation = Quaternion.LookRotation(moveDirection);
        }
	    // See if we are trying to move off the edge
	    if (_characterState != CharacterState.Exiting)
            CheckLedges();

		// Calculate actual motion
		Vector3 movement;
        // While jumping, ground speed is ignored and the jump vector carries the horizontal motion
        // too.
        if (!jumping)
        {
            movement = moveDirection * moveSpeed + verticalSpeed;
        }
        else
        {
            movement = verticalSpeed;
        }
		movement *= Time.deltaTime;

        // Pins the character to the z = 0 plane while controllable.
        if (transform.position.z != 0 && isControllable)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }

        if (_lastMoveDirection == _lastCollisionSide && !jumping)
        {
            TKUtil.Log("You are walking into the same wall..." + _lastMoveDirection + " : " + _lastCollisionSide);
        } else {

		    // Move the controller
		    collisionFlags = controller.Move (movement);
        }


        // _lastCollisionSide is cleared after each Move; OnControllerColliderHit sets it again
        // during the next Move.
        _lastMoveDirection = moveDirection;
        _lastCollisionSide = Vector3.zero;

		// ANIMATION sector
		if(_animation) {
            // The jump clip plays forward until the apex and then backwards at the landing speed,
            // so one clip covers both rise and fall.
            if (_characterState == CharacterState.Jumping)
            {
                if (!jumpingReachedApex)
                {
                    _animation[jumpAnimation.name].speed = jumpAnimationSpeed;
                    _animation[jumpAnimation.name].wrapMode = WrapMode.ClampForever;
                    _animation.CrossFade(jumpAnimation.name);
                }
                else
                {
                    _animation[jumpAnimation.name].speed = -landAnimationSpeed;
                    _animation[jumpAnimation.name].wrapMode = WrapMode.ClampForever;
                    _animation.CrossFade(jumpAnimation.name);
                }
			}
            else if (_characterState == CharacterState.Dead)
            {
                _animation[deathAnimation.name].speed = deathAnimationSpeed;
                _animation[deathAnimation.name].wrapMode = WrapMode.ClampForever;
                _animation.CrossFade(deathAnimation.name);
            }
            else if (_characterState == CharacterState.Victory)
            {
                _animation[victoryAnimation.name].speed = victoryAnimationSpeed;
                _animation[victoryAnimation.name].wrapMode = WrapMode.ClampForever;
                _animation.CrossFade(victoryAnimation.name);
            }
            else if (_characterState == CharacterState.Exiting)
            {
                _animation[walkAnimation.name].speed = Mathf.Clamp(
                    controller.velocity.magnitude, 0.0f, walkMaxAnimationSpeed);

                _animation.CrossFade(walkAnimation.name);
            }
            else if (_characterState == CharacterState.Dropping)
            {
                _animation[dropAnimation.name].speed = dropAnimationSpeed;
                _animation[dropAnimation.name].wrapMode = WrapMode.ClampForever;
                _animation.CrossFade(dropAnimation.name);
                // Dropping, Shrugging and LeverPull are one-shot: once the clamped clip reaches
                // its length the state returns to Idle, so UpdateSmoothedMovementDirection can set
                // Walking again.
                AnimationState myState = _animation[dropAnimation.name];
                if (myState.time >= myState.length)
                {
                    _characterState = CharacterState.Idle;
                }
            }
            else if (_characterState == CharacterState.Shrugging)
            {
                _animation[shrugAnimation.name].speed = shrugAnimationSpeed;
                _animation[shrugAnimation.name].wrapMode = WrapMode.ClampForever;
                _animation.CrossFade(shrugAnimation.name);
                AnimationState myState = _animation[shrugAnimation.name];
                if (myState.time >= myState.length)
                {
                    _characterState = CharacterState.Idle;
                }
            }
            else if (_characterState == CharacterState.LeverPull)
            {
                _animation[pullAnimation.name].speed = pullAnimationSpeed * 2f;
                _animation[pullAnimation.name].wrapMode = WrapMode.ClampForever;
                _animation.CrossFade(pullAnimation.name);
                AnimationState myState = _animation[pullAnimation.name];
                if (myState.time >= myState.length)
                {
                    _characterState = CharacterState.Idle;
                }
            }
            else if (_characterState == CharacterState.Lifting)
            {
                switch (_liftDirection)
                {
                    case LiftDirection.Begin:
                        _animation[liftAnimation.name].speed = liftAnimationSpeed;
                        _animation[liftAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(liftAnimation.name);
                        break;
                    case LiftDirection.Idle:
                        _animation[liftIdleAnimation.name].speed = liftIdleAnimationSpeed;
                        _animation[liftIdleAnimation.name].wrapMode = WrapMode.Loop;
                        _animation.CrossFade(liftIdleAnimation.name);
                        break;
                    case LiftDirection.Down:
                        _animation[liftDownAnimation.name].speed = liftDownAnimationSpeed;
                        _animation[liftDownAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(liftDownAnimation.name);
                        break;
                    case LiftDirection.Up:
                        _animation[liftUpAnimation.name].speed = liftUpAnimationSpeed;
                        _animation[liftUpAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(liftUpAnimation.name);
                        break;
                    case LiftDirection.Pull:
                        _animation[pullAnimation.name].speed = pullAnimationSpeed;
                        _animation[pullAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(pullAnimation.name);
                        break;
                    case LiftDirection.Push:
                        _animation[pushAnimation.name].speed = pushAnimationSpeed;
                        _animation[pushAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(pushAnimation.name);
                        break;
                    case LiftDirection.Rotate:
                        _animation[liftRotateAnimation.name].speed = liftRotateAnimationSpeed;
                        _animation[liftRotateAnimation.name].wrapMode = WrapMode.Loop;
                        _animation.CrossFade(liftRotateAnimation.name);
                        break;
                    default:
                        _animation[liftAnimation.name].speed = liftAnimationSpeed;
                        _animation[liftAnimation.name].wrapMode = WrapMode.ClampForever;
                        _animation.CrossFade(liftAnimation.name);
                        break;

                }
                // While lifting, the head look target follows the lifted object each step.
                if (headLookController != null && liftedObject != null)
                {
                    headLookController.target = liftedObject.position;
                }
            }
            else
            {
                // Leaving the jump state restores the full capsule. The controller grows about its
                // center, so for a height of 2 it extends 0.2 at each end, which the 0.2 lift
                // offsets. This sits inside the animation block, so it only runs when animations
                // are enabled.
                if (!Mathf.Approximately(origCapsuleHeight, controller.height))
                {
                    controller.height = origCapsuleHeight;
                    transform.position = new Vector3(transform.position.x, transform.position.y + .2f, transform.position.z);
                }

                // Below about 0.32 units per second counts as standing.
                if (controller.velocity.sqrMagnitude < 0.1)
                {
                    _animation.CrossFade(idleAnimation.name);
                }
                else
                {
                    if (_characterState == CharacterState.Walking)
                    {
                        // Walk clip speed follows real velocity, capped by walkMaxAnimationSpeed,
                        // so a slow start animates slowly.
                        _animation[walkAnimation.name].speed = Mathf.Clamp(
                            controller.velocity.magnitude, 0.0f, walkMaxAnimationSpeed);

                        _animation.CrossFade(walkAnimation.name);
                    }
                }
            }
		}

        // Plays at most one footstep per walkClipInterval, and only while moving on the ground.
        if (audio && isMoving && IsGrounded())
        {
            var time = Time.time;
            
            if (time > lastWalkClipTime + walkClipInterval)
            {
                lastWalkClipTime = time;
                PlayAudioClip(clipWalkCycle, ref currentAudioClip, .5f);
            }


        }
        
        // In the air the character faces its horizontal motion; near-zero motion keeps the current
        // rotation.
        if (!IsGrounded())
        {

            Vector3 movDirection = movement;
            movDirection.y = 0;
            if (movDirection.sqrMagnitude > 0.001)
                transform.rotation = Quaternion.LookRotation(movDirection);

        }
        else if (jumping)
        {
            // The first grounded step after a jump's apex counts as landing. A downward ray from
            // 0.5 above the collider center, 1.2 long, records the surface landed on for later
            // ledge checks.
            jumping = false;
            TKUtil.Log("landed at: " + Time.time);
            PlayAudioClip(clipLand, ref _currentLandClip, 1f);
            SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);

            Vector3 ledgeRayOrigin = new Vector3(
                transform.collider.bounds.center.x,
                transform.collider.bounds.center.y + .5f,
                transform.collider.bounds.center.z);

            Vector3 ledgeRayDir = Quaternion.AngleAxis(-90, Camera.mainCamera.transform.forward) 
                    * Camera.mainCamera.transform.right;

            RaycastHit hit;
		    if (Physics.Raycast(ledgeRayOrigin, ledgeRayDir, out hit, 1.2f))
		    {
                currentGround = hit.transform;
			}
        }

	}

    /// <summary>
    /// Ends control and clears intent and speed; the loss is reported to the GameState object by
    /// message.
    /// </summary>
    public void OnDeath()
    {
        isControllable = false;
        _characterState = CharacterState.Dead;
        moveSpeed = 0;
        isMovingLeft = false;
        isMovingRight = false;
        gameState.SendMessage("OnLoose", SendMessageOptions.DontRequireReceiver);
        TKUtil.Log("Oh Noes, you died!");
    }

    /// <summary>
    /// Any ray entering this object kills the character, whatever rayInfo holds.
    /// </summary>
    private void OnRayEnter (RayInfo rayInfo)
    {
        OnDeath();
    }

	/// <summary>
	/// The controller calls this during Move for each contact, and hits while moving upward are
	/// ignored. The side flags tested are from the previous Move, because the current Move's result
	/// is only assigned after its callbacks.
	/// </summary>
	void OnControllerColliderHit (ControllerColliderHit hit)
	{
        _lastCollisionSide = Vector3.zero;
        if (hit.gameObject.tag == "Laser")
        {
            TKUtil.Log("YOu got hit by a laser");
        }
		if (hit.moveDirection.y > 0.01) 
			return;
		
        if ((collisionFlags & CollisionFlags.CollidedSides) != 0)
        {

			if (hit.transform.GetComponent<RayRefractor>() != null)
			{
				return;
			}

            if (hit.gameObject.tag == "NonJumpable")
            {
                return;
            }

            if (IsGrounded())
            {

                // Walking into a wall starts an upward scan in 0.05 steps, from just above the
                // feet to just under jumpHeight, with 0.25-long horizontal rays. Once a wall has
                // been seen, the first clear ray above 0.5 marks its top and a near-vertical jump
                // is made to that height.
                if (isMovingLeft || isMovingRight)
                {
                    RaycastHit hit2;
                    float ledgeTop = transform.position.y - groundOffset + jumpHeight - .01f;
                    float ledgeBottom = transform.position.y - groundOffset + .5f;
                    // This starting value is replaced before the loop.
                    float checkHeight = transform.position.y - groundOffset + .5f;
                    bool isCollidingWall = false;
                    Vector3 direction = isMovingLeft 
                        ? -Camera.mainCamera.transform.right 
                        : Camera.mainCamera.transform.right;

                    checkHeight = transform.position.y - groundOffset + 0.05f;
                    for (; checkHeight <= ledgeTop; checkHeight += .05f)
                    {
                        Vector3 origin = isMovingLeft
                            ? new Vector3(collider.bounds.min.x, checkHeight, 0f)
                            : new Vector3(collider.bounds.max.x, checkHeight, 0f);
                        // We are checking to see if the player has reached the top of the ledge

                        // if we collide with a ray refractor then we don't really see it
                        // so we need to ignore those
                        if (!Physics.Raycast(origin, direction, out hit2, .25f))
                        {
                            if (checkHeight > ledgeBottom && isCollidingWall)
                            {
                                LedgeJumpEvent ledge = new LedgeJumpEvent();
                                // Angle 89 selects the near-vertical branch in
                                // CalculateJumpVerticalSpeed. A wall about 1.2 high with the feet
                                // at 0 first clears near 1.25, giving an upward speed of 5 with g
                                // = 10.
                                ledge.Angle = 89;
                                ledge.CanJump = true;
                                ledge.Distance = .1f;
                                ledge.HitPoint = origin;
                                ledge.Origin = new Vector3(origin.x, transform.position.y - groundOffset, 0);
                                ledge.HitObject = hit.transform;
                                ledge.Direction = isMovingLeft ? ledgeTrigger.TriggerDirection.Left : ledgeTrigger.TriggerDirection.Right;
                                ledge.IsWall = true;
                                ApplyJumping(ledge);
                                break;
                            }
                        } else {
                            // RayRefractor and NonJumpable hits do not count as wall.
                            if (hit2.transform.GetComponent<RayRefractor>() != null)
                            {
                                continue;
                            }
                            if (hit2.transform.gameObject.tag == "NonJumpable")
                            {
                                continue;
                            }
                            isCollidingWall = true;
                        }
                    }
                    // Prevents clipping against the wall when jumping over an object

                    _lastCollisionSide = isMovingLeft 
                        ? -1 * walkSpeed * rightDirection
                        : walkSpeed * rightDirection;
                }
            }
        }
    }

    /// <summary>
    /// Returns the full velocity vector, not only its y part.
    /// </summary>
    public Vector3 VerticalSpeed()
    {
        return verticalSpeed;
    }

    public float GetSpeed()
    {
        return moveSpeed;
    }
	
	public bool IsJumping () 
	{
		return jumping;
	}

    /// <summary>
    /// True when descending faster than 2 units per second outside a jump.
    /// </summary>
    public bool IsFalling()
    {
        if (verticalSpeed.y <= -2 && !isFalling && !IsJumping())
        {
            return true;
        }
        return false;
    }
		
	public bool HasJumpReachedApex () 
	{
		return jumpingReachedApex;
	}

    /// <summary>
    /// Reads the Vertical and Horizontal input axes rather than the finger intent used for
    /// movement; true when their absolute sum passes 0.5.
    /// </summary>
    public bool IsMoving()
    {
        return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5;
    }

	public float LastJumpTime()
	{
		return lastJumpTime;
	}

    public Vector3 MoveDirection () 
	{
		return moveDirection;
	}
}
