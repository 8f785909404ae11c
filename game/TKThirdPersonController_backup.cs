/*
 * Moves a character left and right along the world x axis with a CharacterController and picks its
 * animation. Button callbacks set direction flags, and FixedUpdate turns them into a smoothed
 * speed, applies gravity, calls Move, crossfades a clip and turns the body. Ledge triggers call
 * OnHitLedge and OnLeaveLedge. A jumpable ledge hit while moving toward it, or a low step bumped
 * while grounded, makes ApplyJumping compute a launch velocity from the target collider's bounds.
 * That velocity goes into verticalSpeed, x included, and DidJump (reached by SendMessage) marks
 * the jump. The collisionFlags kept from each Move feed IsGrounded in the following step.
 */
using UnityEngine;

/// <summary>
/// Awake and FixedUpdate fetch the CharacterController with GetComponent and use it without a null
/// check, so the attribute makes sure one is present.
/// </summary>
[RequireComponent(typeof(CharacterController))]

public class TKThirdPersonController_backup : MonoBehaviour
{
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip runAnimation;
	public AnimationClip jumpPoseAnimation;
	private Animation _animation;

	/// <summary>
	/// FixedUpdate chooses the clip from this value; UpdateSmoothedMovementDirection sets Idle or
	/// Walking while grounded, and DidJump sets Jumping.
	/// </summary>
	enum CharacterState {
		Idle = 0,
		Walking = 1,
		Trotting = 2,
		Running = 3,
		Jumping = 4,
	}
	
	private CharacterState _characterState;
	
	/// <summary>
	/// The walk, trot and run values cap the playback speed, which otherwise follows the
	/// controller's velocity magnitude; the jump pose plays forward at jumpAnimationSpeed until the
	/// apex, then backward at landAnimationSpeed.
	/// </summary>
	public float walkMaxAnimationSpeed = 0.75f;
	public float trotMaxAnimationSpeed = 1.0f;
	public float runMaxAnimationSpeed = 1.0f;
	public float jumpAnimationSpeed = 1.15f;
	public float landAnimationSpeed = 1.0f;
	
	/// <summary>
	/// Used twice: as the raw input value (h is -2, 0 or 2) and as the multiplier for the clamped
	/// target speed, so a held button aims moveSpeed at 2.
	/// </summary>
	private float walkSpeed = 2.0f;
	
	public float jumpHeight = 3.0f;
	
	// The gravity for the character
	public float gravity = 10.0f;
	/// <summary>
	/// Degrees per second, turned into radians per step for RotateTowards once the character is
	/// near walking speed.
	/// </summary>
	private float rotateSpeed = 900.0f;

	/// <summary>
	/// Lerp factor per second: at 10 with a 0.02 s step, moveSpeed closes 20% of its gap to the
	/// target speed on each step.
	/// </summary>
	public float speedSmoothing = 10f;
	
	/// <summary>
	/// Counts grounded time since the last start or stop of movement; it resets when that changes
	/// or while jumping in the air.
	/// </summary>
	private float lockCameraTimer = 0.0f;
	
	// The current move direction in x-z
	private Vector3 moveDirection = Vector3.zero;
	// The current vertical speed
	private Vector3 verticalSpeed = Vector3.zero;

	/// <summary>
	/// Horizontal ground speed, smoothed toward its target; FixedUpdate ignores it while jumping.
	/// </summary>
	private float moveSpeed = 0.0f;
	
	// The last collision flags returned from controller.Move
	private CollisionFlags collisionFlags;
	
	/// <summary>
	/// Stays -1 until the first DidJump stores Time.time.
	/// </summary>
	private float lastJumpTime = -1.0f;


	// Are we jumping? (Initiated by a ledge and not grounded yet)
	private bool jumping = false;
	/// <summary>
	/// Set by ApplyGravity once the jump's vertical speed reaches zero or less. IsGrounded needs it
	/// during a jump, so ground contact on the launch steps does not count as a landing.
	/// </summary>
	private bool jumpingReachedApex = false;
	
	/// <summary>
	/// When false, input is zeroed and gravity is skipped; HidePlayer and ShowPlayer toggle it.
	/// </summary>
	private bool isControllable = true;

	/// <summary>
	/// Set each step from the filtered input value; a change of this value resets lockCameraTimer.
	/// </summary>
	private bool isMoving = false;
	private bool isMovingLeft;
	private bool isMovingRight;

	/// <summary>
	/// Set by OnHitLedge and cleared by OnLeaveLedge. A ledge that cannot be jumped blocks movement
	/// toward its direction, and a jumpable one lets ApplyJumping launch even when not grounded.
	/// </summary>
	private bool isOnLedge = false;
	private bool canJumpLedge = false;

	/// <summary>
	/// Dereferenced by UpdateSmoothedMovementDirection only while isOnLedge is true, which is the
	/// time it is non-null.
	/// </summary>
	private LedgeJumpEvent currentLedge;

	/// <summary>
	/// Half the controller height, so position.y minus this gives the feet height when the pivot
	/// sits at the centre of the capsule.
	/// </summary>
	private float groundOffset;
	/// <summary>
	/// True when the raw input is non-zero after the controllability check but before the ledge
	/// blocking, so it can be true while a ledge holds h at zero.
	/// </summary>
	private bool areKeysPressed;

	/// <summary>
	/// IsFalling reports a fall only while this is false; wall and building hits set it false.
	/// </summary>
	private bool isFalling;



	
	void Awake ()
	{
		// Seeds a non-zero facing, so the LookRotation call in the first grounded FixedUpdate gets
		// a valid vector.
		moveDirection = transform.TransformDirection(Vector3.forward);

		CharacterController c = GetComponent<CharacterController>();
		groundOffset = c.height/2;
		TKUtil.Log("ground Offset: "+ groundOffset);

		// Any missing clip below nulls _animation, which turns off the whole animation block in
		// FixedUpdate rather than only that clip.
		_animation = (Animation) GetComponent("Animation");
		
		if(!_animation)
			TKUtil.Log("The character you would like to control doesn't have animations. Moving her might look weird.");
		if(!idleAnimation) {
			_animation = null;
			TKUtil.Log("No idle animation found. Turning off animations.");
		}
		if(!walkAnimation) {
			_animation = null;
			TKUtil.Log("No walk animation found. Turning off animations.");
		}
		if(!runAnimation) {
			_animation = null;
			TKUtil.Log("No run animation found. Turning off animations.");
		}
		if(!jumpPoseAnimation) {
			_animation = null;
			TKUtil.Log("No jump animation found and the character has canJump enabled. Turning off animations.");
		}

	}

	/// <summary>
	/// Finds the object named rootJoint by scene search on every call and hides its renderer.
	/// Clearing verticalSpeed matters because ApplyGravity returns early while not controllable and
	/// would otherwise leave a stale velocity in the movement.
	/// </summary>
	public void HidePlayer() {
		GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = false;
		isControllable = false;
		verticalSpeed = Vector3.zero;
	}

	public void ShowPlayer() {
		GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = true;
		isControllable = true;
	}

	/// <summary>
	/// The four button callbacks only set or clear the flags; UpdateSmoothedMovementDirection reads
	/// them on the next physics step.
	/// </summary>
	public void onLeftPressed(GameObject button) {
		isMovingLeft = true;
	}

	public void onLeftReleased(GameObject button) {
		isMovingLeft = false;
	}

	public void onRightPressed(GameObject button) {
		isMovingRight = true;
	}

	public void onRightReleased(GameObject button) {
		isMovingRight = false;
	}
	
	/// <summary>
	/// Turns the button flags into moveDirection, moveSpeed and the grounded character state; in
	/// the air it only resets the camera timer, so the jump velocity alone drives motion.
	/// </summary>
	void UpdateSmoothedMovementDirection () {
		bool grounded = IsGrounded();
		
		Vector3 forward = Vector3.forward;
		// With forward fixed at (0,0,1) this gives right = (1,0,0), so input moves the character
		// only along world x whatever the camera or body facing.
		Vector3 right = new Vector3(forward.z, 0, -forward.x);

		float h = 0.0f; 

		// Left is checked first, so if both buttons are held the character goes left.
		if(isMovingLeft) {
			h = -1 * walkSpeed;
		} else if(isMovingRight) {
			h = walkSpeed;
		} else {
			h = 0;
		}

		if(!isControllable) {
			h = 0;
		}

		if(h == 0) {
			areKeysPressed = false;
		} else {
			areKeysPressed = true;
		}

		// A non-jumpable ledge facing Left drops leftward input and one facing Right drops
		// rightward input, so the character stops at the edge instead of walking off.
		if(isOnLedge && !canJumpLedge) {
			if(currentLedge.Direction == ledgeTrigger.TriggerDirection.Left) {
				if(h < 0) {
					h = 0;
				}
			}

			if(currentLedge.Direction == ledgeTrigger.TriggerDirection.Right) {
				if(h > 0) {
					h = 0;
				}
			}
		}

		bool wasMoving = isMoving;
		// With h at 0 or ±2, the 0.1 threshold separates idle from walking.
		isMoving = (Mathf.Abs (h) > 0.1f);
				
		// For example, holding left gives h = -2 and targetDirection = (-2,0,0).
		Vector3 targetDirection = h * right;
			
		// Grounded controls
		if (grounded)
		{
			lockCameraTimer += Time.deltaTime;
			if (isMoving != wasMoving)
				lockCameraTimer = 0.0f;

			// Below 90% of walkSpeed (1.8) the facing snaps to the input; at speed it turns at
			// rotateSpeed instead.
			if (targetDirection != Vector3.zero) {
				if(moveSpeed < walkSpeed * 0.9f) {
					moveDirection = targetDirection.normalized;
				} else {
					moveDirection = Vector3.RotateTowards (moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
					moveDirection = moveDirection.normalized;
				}
			}
				
			// Smooth the speed based on the current target direction
			float curSmooth = speedSmoothing * Time.deltaTime;
				
			// Choose target speed
			//* We want to support analog input but make sure you cant walk faster diagonally than just forward or sideways
			float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);

			// Reset on every grounded step. During a jump IsGrounded stays false until after the
			// apex, so the Jumping state set by DidJump survives the launch steps.
			_characterState = CharacterState.Idle;

			if(isMoving)
			{
				// For held input, targetDirection has magnitude 2, Min clamps it to 1 and
				// walkSpeed scales it back to 2.
				targetSpeed *= walkSpeed;
				_characterState = CharacterState.Walking;
			}

			// For example, from rest with curSmooth 0.2, moveSpeed goes 0, 0.4, 0.72, … toward 2.
			moveSpeed = Mathf.Lerp (moveSpeed, targetSpeed, curSmooth);
		}	
		else if (jumping)
		{
			// Control in the air
			lockCameraTimer = 0.0f;
		}
		
	}
	
	/// <summary>
	/// Reads the flags from the most recent Move, so results between Move calls describe the
	/// previous step's contact.
	/// </summary>
	public bool IsGrounded ()
	{
		if(jumping == false) {
			return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
		} else {
			return ((collisionFlags & CollisionFlags.CollidedBelow) != 0) && jumpingReachedApex;
		}
	}

	/// <summary>
	/// Returns a full launch velocity (x and y) that lets gravity carry the character from its feet
	/// onto, or down to, the target collider. The ledge's Angle picks one of three cases.
	/// </summary>
	private Vector3 CalculateJumpVerticalSpeed (LedgeJumpEvent ledge)
	{
		float yStart = transform.position.y - groundOffset;
		TKUtil.Log("yStart: " + yStart);

		// Top surface of the collider being jumped onto.
		float yEnd = ledge.HitObject.collider.bounds.max.y;
		TKUtil.Log("yEnd: " + yEnd);

		float height = yEnd - yStart;
		TKUtil.Log("height: " + height);

		float xStart = transform.position.x;
		// The near face of the collider: its right side (max.x) when the ledge faces Left and its
		// left side (min.x) otherwise, so distance is signed.
		float xEnd = ledge.Direction == ledgeTrigger.TriggerDirection.Left ? ledge.HitObject.collider.bounds.max.x : ledge.HitObject.collider.bounds.min.x;
		float distance = xEnd - xStart;

		TKUtil.Log("distance: " + distance);

		int launchAngle = ledge.Angle;
		float velX = 0.0f;
		float velY = 0.0f;

		// Angles of 89 and up launch straight up: vy = sqrt(2·g·h) peaks exactly at height h, for
		// example g 10 and h 1.25 give vy 5, with only a small ±0.5 drift toward the ledge.
		if(launchAngle >= 89) {

			launchAngle = 89;
			velY = Mathf.Sqrt(2 * gravity * height);
			velX = ledge.Direction == ledgeTrigger.TriggerDirection.Left ? -0.5f : .5f;

			TKUtil.Log("X Velocity: " + velX);
			TKUtil.Log("Y Velocity: " + velY);


		} else if (launchAngle >= 1) {

			velY = Mathf.Sqrt(2 * gravity * height);
			velX = gravity * distance / (2 * velY);

		} else {

			// Angle 0 is a drop: a small 0.5 hop, then the horizontal speed is set to cover
			// distance during the fall time.
			velY = .5f;

			// Equals vy²/g, 0.025 at g 10. Subtracting it from a negative drop height (for example
			// -5 to -5.025) gives t = sqrt(2·5.025/10) ≈ 1.0 s, and d 3 then gives vx ≈ 3.
			float topY = 2f * (velY * velY) / (2f * gravity);
			height -= topY;

			float t = Mathf.Sqrt(-1f * height * 2f / gravity);
			velX = distance / t;

			TKUtil.Log("height: " + height + ", time: " + t + ", velX: " + velX);
		}
		
		TKUtil.Log("Launch Angle: " + launchAngle);

		TKUtil.Log("X Velocity: " + velX);
		TKUtil.Log("Y Velocity: " + velY);

		return new Vector3(velX, velY, 0);
	}

	private void ApplyJumping (LedgeJumpEvent ledge) {
		
		// Launches when grounded, or from a jumpable ledge as long as no jump is already in
		// progress.
		if (IsGrounded() || (canJumpLedge && jumping == false)) {

			verticalSpeed = CalculateJumpVerticalSpeed(ledge);

			// SendMessage runs DidJump on this object and on any other component of the same
			// GameObject that has that method.
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
		} else {

			TKUtil.Log("Not grounded");

		}
	}

	/// <summary>
	/// Starts a jump: clears the apex flag so IsGrounded reports false until the apex is passed,
	/// and records the time.
	/// </summary>
	private void DidJump ()
	{
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;

		TKUtil.Log("Entered Did Jump");

		_characterState = CharacterState.Jumping;
	}

	/// <summary>
	/// Called by ledge triggers. The ledge is stored first so UpdateSmoothedMovementDirection can
	/// block movement toward it. A jumpable ledge launches only if the matching direction button is
	/// held at the moment of this call.
	/// </summary>
	public void OnHitLedge (LedgeJumpEvent ledge ) {

		isOnLedge = true;
		currentLedge = ledge;

		if(!ledge.CanJump) {

			canJumpLedge = false;

			return;
		}

		canJumpLedge = true;

		if(ledge.Direction == ledgeTrigger.TriggerDirection.Right) {

			if(isMovingRight) {

				TKUtil.Log("Jumping Right");

				ApplyJumping(currentLedge);
			}

		} else if (ledge.Direction == ledgeTrigger.TriggerDirection.Left) {

			if(isMovingLeft) {
				TKUtil.Log("Jumping Left");
				ApplyJumping(currentLedge);
			}
		}
	}

	/// <summary>
	/// Clearing currentLedge together with isOnLedge keeps the ledge check in
	/// UpdateSmoothedMovementDirection from touching a null ledge.
	/// </summary>
	public void OnLeaveLedge () {

		canJumpLedge = false;
		isOnLedge = false;
		currentLedge = null;
	}

	/// <summary>
	/// The apex check comes before the grounded check, so a jump that lands on the same step it
	/// peaks still gets DidJumpReachApex.
	/// </summary>
	private void ApplyGravity ()
	{
		if (!isControllable)	// don't move player at all if not controllable.
			return;

		if(jumping && !jumpingReachedApex && verticalSpeed.y <= 0.0) {
			jumpingReachedApex = true;
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}

		if(IsGrounded()) {
			// Grounded zeroes the whole vector, including any x left over from a jump.
			verticalSpeed = Vector3.zero;
		} else {
			// Only y decays, by g·dt (0.2 per 0.02 s step at g 10); the jump's x speed stays
			// constant in the air.
			verticalSpeed.y -= gravity * Time.deltaTime;
		}
	}

	
	private void  FixedUpdate (){
		// Zeroes Unity's input axes, which IsMoving reads, while control is off.
		if (!isControllable)
		{
			// kill all inputs if not controllable.
			Input.ResetInputAxes();
		}

		// Order matters: input and gravity use the flags from the previous Move, while the
		// rotation and landing checks below use the flags from this step's Move.
		UpdateSmoothedMovementDirection();

		// Apply gravity
		ApplyGravity ();

		// Calculate actual motion
		Vector3 movement = Vector3.zero;
		
		// While jumping, ground speed is ignored and the computed launch velocity in verticalSpeed
		// is the only motion.
		if(!jumping) {
			movement = moveDirection * moveSpeed + verticalSpeed;
		} else {
			movement = verticalSpeed;
		}

		// From velocity per second to displacement for this step.
		movement *= Time.deltaTime;
		
		// Move the controller
		CharacterController controller = GetComponent<CharacterController>();
		// OnControllerColliderHit runs inside this call, before collisionFlags is updated.
		collisionFlags = controller.Move(movement);
		
		// ANIMATION sector
		if(_animation) {

			// ClampForever holds the last frame. The jump pose plays forward until the apex, then
			// a negative speed plays it back toward the start for the landing.
			if(_characterState == CharacterState.Jumping) 
			{
				if(!jumpingReachedApex) {
					_animation[jumpPoseAnimation.name].speed = jumpAnimationSpeed;
					_animation[jumpPoseAnimation.name].wrapMode = WrapMode.ClampForever;
					_animation.CrossFade(jumpPoseAnimation.name);
				} else {
					_animation[jumpPoseAnimation.name].speed = -landAnimationSpeed;
					_animation[jumpPoseAnimation.name].wrapMode = WrapMode.ClampForever;
					_animation.CrossFade(jumpPoseAnimation.name);
				}
			} 
			else 
			{
				// Idle when the controller's speed is under about 0.32 (squared 0.1).
				if(controller.velocity.sqrMagnitude < 0.1f)
				{
					_animation.CrossFade(idleAnimation.name);
				}
				else 
				{
					if(_characterState == CharacterState.Running) {
						_animation[runAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, runMaxAnimationSpeed);
						_animation.CrossFade(runAnimation.name);	
					}
					else if(_characterState == CharacterState.Trotting) {
						_animation[walkAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, trotMaxAnimationSpeed);
						_animation.CrossFade(walkAnimation.name);	
					}
					else if(_characterState == CharacterState.Walking) {
						_animation[walkAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, walkMaxAnimationSpeed);
						_animation.CrossFade(walkAnimation.name);	
					}
				}
			}
			
		}

		// On the ground the body faces moveDirection. In the air it faces the horizontal motion,
		// but only when that step's x-z displacement exceeds about 0.032 (squared 0.001), which
		// keeps LookRotation away from a near-zero vector.
		if(IsGrounded()) {
			transform.rotation = Quaternion.LookRotation(moveDirection);
		}
		else 
		{
			Vector3 xzMove = movement;
			xzMove.y = 0;
			if (xzMove.sqrMagnitude > 0.001f)
			{
				transform.rotation = Quaternion.LookRotation(xzMove);
			}
		}

		// Uses the flags from this step's Move, so a jump ends on the first step with floor
		// contact after the apex.
		if(IsGrounded() && jumping) 
		{
			jumping = false;
			TKUtil.Log("landed");
			
			SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
		}



	}

	/// <summary>
	/// Called by Unity for each contact during controller.Move. Hits made while moving upward, such
	/// as ceilings, are ignored.
	/// </summary>
	void OnControllerColliderHit (ControllerColliderHit hit) {

		if(hit.moveDirection.y > 0.01f) {
			return;
		}

		// Clearing the apex flag during a jump keeps IsGrounded false until ApplyGravity sets it
		// again, which happens on the next step if y speed is already zero or less.
		if(hit.gameObject.tag == "Walls" || hit.gameObject.tag == "Buildings") {

			jumpingReachedApex = false;
			isFalling = false;
		}

		// collisionFlags still holds the previous Move here, so the hit's own normal tells a landing
		// on the floor.
		if(verticalSpeed.y < -10f && IsFalling() && hit.normal.y > 0.7f) {
			// The default SendMessage options require a receiver, unlike the other messages sent
			// here, so some component on this object must implement PlayerFallDamage.
			SendMessage("PlayerFallDamage");
		}


		if((collisionFlags & CollisionFlags.CollidedSides) != 0) {
			TKUtil.Log("bump - " + IsGrounded());
		}

		// A side bump while grounded and moving may be a step the character can hop onto.
		if((collisionFlags & CollisionFlags.CollidedSides) != 0) {
			if(IsGrounded()) {

				// Height of the obstacle's top above the feet; for example a top at 1.6 with feet
				// at 1.0 gives 0.6, which is under the 1.0 limit.
				float diff = hit.collider.bounds.max.y - (transform.position.y - groundOffset);

				if(diff < 1.0f && isMoving) {

					// A normal with y of 0.1 or less means a near-vertical face, not a slope the
					// controller would climb.
					if(hit.normal.y <= 0.1f) {
						TKUtil.Log("hit Name:" + hit.gameObject.name + ", height: " + hit.collider.bounds.max.y + ", hit normal: " + hit.normal.y + ", Position: " + (transform.position.y - groundOffset));
						TKUtil.Log("Can Jump Up: " + diff);

						// A made-up ledge with Angle 89 sends CalculateJumpVerticalSpeed into its
						// straight-up branch, sized to the obstacle's top; the direction follows
						// the held button.
						LedgeJumpEvent le = new LedgeJumpEvent();
						le.Angle = 89;
						le.CanJump = true;
						le.Distance = diff;
						le.HitObject = hit.transform;
						le.Direction = this.isMovingLeft ? ledgeTrigger.TriggerDirection.Left : ledgeTrigger.TriggerDirection.Right;

						ApplyJumping(le);

					}

				}
			}
		}
	}
	
	/// <summary>
	/// During a jump this includes the horizontal launch speed as well as y.
	/// </summary>
	public Vector3 VerticalSpeed () {
		return verticalSpeed;
	}

	public float GetSpeed ()
	{
		return moveSpeed;
	}
	
	public bool IsJumping () 
	{
		return jumping;
	}

	/// <summary>
	/// True when descending at 2 units per second or faster outside a jump, and while isFalling is
	/// false.
	/// </summary>
	public bool IsFalling ()
	{
		if (verticalSpeed.y <= -2f && isFalling == false && IsJumping() == false) {

			return true;
		} else {
			return false;
		}
	}
	
	public bool HasJumpReachedApex ()
	{
		return jumpingReachedApex;
	}
	
	/// <summary>
	/// Reads the raw Unity Vertical and Horizontal axes, not the button flags: true when their
	/// absolute values sum to more than 0.5.
	/// </summary>
	public bool IsMoving ()  {
		return Mathf.Abs( Input.GetAxisRaw("Vertical") ) + Mathf.Abs( Input.GetAxisRaw("Horizontal") ) > 0.5f;
	}

	public bool AreMovingKeysDown ()
	{
		return areKeysPressed;
	}
		
	public float LastJumpTime () {
		return lastJumpTime;
	}
	
	public Vector3 MoveDirection () {
		return moveDirection;
	}
}
