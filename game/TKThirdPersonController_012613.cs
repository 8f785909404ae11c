using UnityEngine;

[RequireComponent (typeof(CharacterController))]
public class TKThirdPersonController_012613 : MonoBehaviour {
	public float walkMaxAnimationSpeed = 0.75f;
	public float trotMaxAnimationSpeed = 1.0f;
	public float runMaxAnimationSpeed = 1.0f;
	public float jumpAnimationSpeed = 1.15f;
	public float landAnimationSpeed = 1.0f;
	
	public float walkSpeed = 2.0f;
	private float rotateSpeed = 900.0f;
	public float jumpHeight = 3.0f;
	
	public float gravity = 10.0f;
	public float speedSmoothing = 10.0f;
	private float jumpOffset = 0.25f;
	
	private Vector3 moveDirection = Vector3.zero;
	private Vector3 verticalSpeed = Vector3.zero;
	
	private float lastJumpTime = -1;
	
	private enum CharacterState
	{
		Idle = 0,
		Walking = 1,
		Trotting = 2,
		Running = 3,
		Jumping = 4,
	}
	
	public TKThirdPersonController_012613() : base() {
	}
	
	void start () {
	
	}
	protected Animator animator;
	
		
	private CharacterController controller;
	private Transform currentGround;
	private float lockCameraTimer = 0.0f;
	private float moveSpeed = 0.0f;
	private CollisionFlags collisionFlags ; 
	
	private bool jumping = false;
	private bool jumpingReachedApex = false;
	private bool isControllable = true;
	private bool isMoving = false;
	private bool isMovingLeft = false;
	private bool isMovingRight = false;
	private bool isOnLedge = false;
	private bool canJumpLedge =  false;
	private LedgeJumpEvent currentLedge;
	private float groundOffset;
	private bool areKeysPressed;
	private bool isFalling = false;

	void Awake ()
	{	
		moveDirection = transform.TransformDirection(Vector3.forward);
		
		controller = GetComponent<CharacterController>();
		animator = GetComponent<Animator>();
		if(animator)
		{
			TKUtil.Log("Animator Found");	
		}
		
		groundOffset = 0f;
		TKUtil.Log("ground Offset: " + groundOffset);
	}
	
	public void HidePlayer()
	{
		GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = false;
		// isControllable false also stops ApplyGravity from changing vertical speed.
		isControllable = false;
		verticalSpeed = Vector3.zero;
	}
	
	public void ShowPlayer()
	{
		GameObject.Find("rootJoint").GetComponent<SkinnedMeshRenderer>().enabled = true;
		isControllable = true;
	}
	
	public void onLeftPressed(GameObject button)
	{
		isMovingLeft = true;
	}
	
	public void onLeftReleased(GameObject button)
	{
		isMovingLeft = false;
	}
	
	public void onRightPressed(GameObject button)
	{
		isMovingRight = true;
	}
	
	public void onRightReleased(GameObject button)
	{
		isMovingRight = false;
	}
	
	private void UpdateSmoothedMovementDirection ()
	{
		bool grounded = IsGrounded ();
		
		// Always rotate player to face forward in 2D
		Vector3 forward = Vector3.forward;
		// For forward (0,0,1) this is (1,0,0), so h maps directly onto world x.
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		
		float h = 0.0f;
		
		// Set the direction that we're moving based on 
		// input for the Horizontal axis.
		if(isMovingLeft)
		{
			h = -1.0f * walkSpeed;
		}
		else if(isMovingRight)
		{
			h = 1.0f * walkSpeed;
		}
		else
		{
			h = 0f;
		}
		if(!isControllable)
		{
			h = 0f;
		}
		
		// Store whether or not the player is using keyboard input
		if(h == 0)
		{
			areKeysPressed = false;
		}
		else 
		{
			areKeysPressed = true;		
		}
		
		// If the player is on a ledge and hasn't enough
		// force to jump off... restrict movement in the 
		// opposite direction they stand
		if(isOnLedge && !canJumpLedge)
		{
			if((currentLedge.Direction == ledgeTrigger.TriggerDirection.Left) && (h < 0))
			{
				// trying to move left, player standing on right side
				// don't move
				h = 0;	
			}
			
			if((currentLedge.Direction == ledgeTrigger.TriggerDirection.Right) && (h > 0))
			{
				// trying to move right, player standing on left side
				// don't move
				h = 0;	
			}
		}
		
		bool wasMoving = isMoving;
		// h is ±walkSpeed or 0, so any held button counts unless walkSpeed is 0.1 or less.
		isMoving = Mathf.Abs (h) > 0.1;
		
		// Target direction along the 2D axis
		var targetDirection = h* right;
		
		// Grounded controls
		if (grounded)
		{	
			// Lock camera for short period when transitioning moving & standing still
			lockCameraTimer += Time.deltaTime;
			if (isMoving != wasMoving)
			{
				lockCameraTimer = 0.0f;
			}
			
			// We store speed and direction seperately,
			// so that when the character stands still we still have a valid forward direction
			// moveDirection is always normalized, and we only update it if there is user input.
			if (targetDirection != Vector3.zero)
			{
				// If we are really slow, just snap to the target direction
				if (moveSpeed < walkSpeed * 0.9 && grounded)
				{
					// Below 90% of walkSpeed (1.8 for 2.0), facing snaps instead of turning.
					moveDirection = targetDirection.normalized;
				}
				// Otherwise smoothly turn towards it
				else
				{
					moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
					
					moveDirection = moveDirection.normalized;
				}
			}
			
			// Smooth the speed based on the current target direction
			float curSmooth = speedSmoothing * Time.deltaTime;
			
			// Choose target speed
			float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
			
			// targetDirection has length walkSpeed, clamped to 1 and scaled back, so a held button
			// aims at walkSpeed and a release aims at 0.
			if (isMoving)
			{
				targetSpeed *= walkSpeed;
			}
			
			// With speedSmoothing 10 and a 0.02 s step, each step covers 20% of the remaining gap.
			moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
		}
		// In air controls
		else
		{
			if (jumping)
			{
				// While jumping, we don't check to see if we're standing on anything, 
				// So we don't need the counter that waits for a bit after moving to start the camera locking
				lockCameraTimer = 0.0f;
			}
		}
	}
	
	public void LiftBegin()
	{
		animator.SetBool("isLifting",true);
	}
	
	public void LiftEnd()
	{
		animator.SetBool("isLifting", false);
	}
	
	public bool IsGrounded () {
		if(!jumping)
		{			
			return (collisionFlags & CollisionFlags.Below) != 0;
		}
		
		// While jumping, ground contact counts only after the apex, so the contact still reported
		// on the launch frame does not end the jump at once.
		return ((collisionFlags & CollisionFlags.Below) != 0) && jumpingReachedApex;
	}
	
	private Vector3 CalculateJumpVerticalSpeed (LedgeJumpEvent ledge)
	{
		float yStart = transform.position.y - groundOffset;
		TKUtil.Log("yStart: " + yStart);
		
		float yEnd = ledge.HitObject.collider.bounds.max.y;
		TKUtil.Log("yEnd: " + yEnd);
		
		// Get the height from controller position to the top of the ledge
		float height = yEnd - yStart;
		TKUtil.Log("height: " + height);
		
		int launchAngle = ledge.Angle;
		
		// Calculate the X Velocity
		float velX = 0f;
		float velY = 0f;
		
		// Figure out our distance calculation
		float distance;
		if(ledge.Direction == ledgeTrigger.TriggerDirection.Right)
		{
			// The ray sweep starts jumpOffset ahead of the pivot, and the distance is padded by
			// twice that. Its sign carries direction: Distance 1.5 gives 2.0 to the right and -2.0
			// to the left.
			distance = ledge.Distance + 2 * jumpOffset;
		}
		else 
		{
			distance = -1f * ledge.Distance - 2 * jumpOffset;
		}
		TKUtil.Log("distance: " + distance);
		// Validate launch angle / height
		if((height < 0 && launchAngle > 0) || (height > jumpHeight))
		{
			// Ledges higher than jumpHeight, or below us with an upward angle, are rejected. Zero
			// tells ApplyJumping not to start a jump.
			return Vector3.zero;	
		}
		
		// Angle 89 or more reaches exactly the ledge top: gravity 10 and height 1.8 give velY =
		// sqrt(36) = 6 with a fixed 0.5 sideways drift. Angles 1 to 88 floor height at 0.5 and use
		// velY = sqrt(2.4*g*h) and velX = g*distance/(2*velY): height 1 and distance 2 give about
		// 4.9 and 2.04.
		if(launchAngle >= 89)
		{
			launchAngle = 89;
			
			// Calculate the Y Vel
			velY = Mathf.Sqrt(2 * gravity * height);
			
			// X Vel
			velX = (ledge.Direction == ledgeTrigger.TriggerDirection.Left) ? -0.5f : 0.5f;
			TKUtil.Log("X Velocity: " + velX);
			TKUtil.Log("Y Velocity: " + velY);
		}
		else if(launchAngle >= 1)
		{
			// Jump to higher ground
			
			// Min the height
			height = Mathf.Max(height, 0.5f);
			
			// Calculate the Y Velocity
			velY = Mathf.Sqrt(2.4f * gravity * height);
			
			// Now X Vel
			velX = gravity * distance / (2 * velY);
		}
		else {
			
			// Hard coded initial velocity
			velY = 3;
			
			// Calculate yPeak = known initial velocity and gravity
			float yPeak = (velY * velY) / (2 * gravity);
			
			// Increase the height
			height = yPeak - height;
			
			// Time to peak plus time to fall the remaining height
			float time = Mathf.Sqrt(2 * height / gravity) + (velY / gravity);
			
			// Calculate the X Velocity
			velX = distance / time;
			
			// Angles of 0 or below launch at a fixed velY of 3, peaking 9/20 = 0.45 up. A ledge 1
			// below gives 1.45 to fall, time sqrt(0.29)+0.3 ≈ 0.84 s, and velX ≈ 2.38 over
			// distance 2.
			TKUtil.Log("yPeak: " + yPeak + "height: " + height + ", time: " + time + ", velX: " + velX);
		}
		
		TKUtil.Log("Launch Angle: " + launchAngle);
		TKUtil.Log("X Velocity: " + velX);
		TKUtil.Log("Y Velocity: " + velY);
		// Change the animation
		if(animator)
		{
			animator.SetBool("isJumping", true);
		}
		
		// X holds the horizontal launch speed. While jumping, FixedUpdate moves by this vector
		// alone, so input has no effect in the air.
		return new Vector3(velX, velY, 0);
	}
	
	private void ApplyJumping (LedgeJumpEvent ledge)
	{
		if (IsGrounded() || (canJumpLedge && !jumping))
		{	
			verticalSpeed = CalculateJumpVerticalSpeed(ledge);
			
			// Returning before DidJump leaves jumping false, so a rejected ledge changes no state.
			if(verticalSpeed == Vector3.zero)
			{
				return;
			}
			
			// SendMessage also reaches this object's private DidJump, which sets the jump flags.
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
		}
		else
			TKUtil.Log("Not grounded");
	}
	
	private void DidJump ()
	{
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;
		
		TKUtil.Log("Entered Did Jump");
	}
	
	private void CheckLedges ()
	{		
		// Cast ray forward at player, top and bottom of collider
		// If no hit, check for ledges, pass to ledgeChecker();
		RaycastHit hitInfo;
		Vector3 direction, position;
		
		// double check for velocity ( running into ledge )
		float speed = controller.velocity.x; 
		
		// Player must be grounded to jump on ledge...
		if(!IsGrounded())
		{
			return;	
		}
		
		// Check moving right first
		if(((speed > 0.1f) && (moveDirection.x == 1f)) || isMovingRight)
		{
			// First calclate our raycast vector
			
			// Start at a -Z 85 degree rotation from normal
			direction = Quaternion.AngleAxis(-85, Camera.mainCamera.transform.forward) * Camera.mainCamera.transform.right;	
			
			// Position based on moving direction
			position = new Vector3(transform.collider.bounds.max.x, transform.position.y + 0.25f, 0f);
			TKUtil.Log("Moving Right (" + moveDirection + ") - Speed: " + speed);
		} // Check moving left
		else if(((speed < -0.1f) && (moveDirection.x == -1f)) || isMovingLeft)
		{
			// First calclate our raycast vector
			
			// Start at a -Z 85 degree rotation from normal
			direction = Quaternion.AngleAxis(-85, -Camera.mainCamera.transform.forward) * -Camera.mainCamera.transform.right;	
			
			// Position based on moving direction
			position = new Vector3(transform.collider.bounds.min.x, transform.position.y + 0.25f, 0f);
			TKUtil.Log("Moving Left (" + moveDirection + ") - Speed: " + speed);
		}
		else // Nothing to check
		{
			return;	
		}
		
		// The ray points 85 degrees below horizontal from the leading edge. Missing within 0.5
		// means the ground ends just ahead.
		Debug.DrawRay(position, direction, Color.blue, 5f);
		
		// Cast the ray
		if(!Physics.Raycast(position, direction, out hitInfo, 0.5f))
		{
			TKUtil.Log("Hit Ledge");
			
			// Stop moving forward to prevent wall climbing
			moveSpeed = 0;
			
			// Pass to ledge checker
			LedgeJumpEvent ledge = CheckAvailableJump(speed);
			
			// A jump is tried only while a direction is still held.
			if(ledge.CanJump && isMoving)
			{
				ApplyJumping(ledge);	
			}
		} else {
			Debug.DrawLine(position, hitInfo.point, Color.green, 10f);
			
			// Store our current ground
			currentGround = hitInfo.transform;
			
			// Tell the hitObject to move it's haulTo position
			if(hitInfo.transform.tag == "Moveable")
			{
				// No DontRequireReceiver is given, so every "Moveable" object must have
				// LockPosition or Unity logs an error.
				hitInfo.transform.SendMessage("LockPosition");
			}
		}
	}
	
	private LedgeJumpEvent CheckAvailableJump (float currVelocity)
	{
		int currentAngle = 90;
		RaycastHit hitInfo;
		LedgeJumpEvent ledge = new LedgeJumpEvent();
		ledge.CanJump = false;
		
		// hold on to the empty ray
		RaycastHit extremeHitInfo;
		extremeHitInfo = new RaycastHit(); // empty
		
		// Sweep the ray from 90 down to -90 degrees, one degree at a time,
		// starting at the character's feet in front of the current direction.
		// If at any point the ray hits our currentGround, stop the sweep.
		
		for(currentAngle = 90; currentAngle > -90; currentAngle--)
		{	
			Vector3 direction;
			Vector3 position;
			if(isMovingRight)
			{
				direction = Quaternion.AngleAxis(currentAngle, Camera.mainCamera.transform.forward) * Camera.mainCamera.transform.right;
				position = new Vector3(transform.position.x + jumpOffset, transform.position.y - groundOffset, 0f);
				
				ledge.Direction = ledgeTrigger.TriggerDirection.Right;
			} 
			else if(isMovingLeft)
			{
				direction = Quaternion.AngleAxis(currentAngle, -Camera.mainCamera.transform.forward) * -Camera.mainCamera.transform.right;
				position = new Vector3(transform.position.x - jumpOffset, transform.position.y - groundOffset, 0f);
				
				ledge.Direction = ledgeTrigger.TriggerDirection.Left;
			}
			else
			{
				// With no direction held, the returned ledge keeps CanJump false.
				return ledge;	
			}
			

			// Ray length is jumpHeight + |0.5 - |angle|/180|. With jumpHeight 3 it is 3.0 straight
			// up, 3.5 level and about 3.0 near straight down.
			Debug.DrawRay(position, direction, Color.red, 10f);
			
			// A higher vertical height & velocity should allow for larger jump distances to be checked
			// But, also a little to the left or right the same distance, but not at a 90 degree angle.
			float distance = jumpHeight + Mathf.Abs((.5f) - ((1f * Mathf.Abs(currentAngle))/180));
			
			// Ignore the Ignore Raycast layer
			if(Physics.Raycast(position, direction, out hitInfo, distance, Physics.DefaultRaycastLayers))
			{	
				// If we hit the player, continue
				if(hitInfo.transform == transform)
				{
					continue;
				}
				
				TKUtil.Log("Raycast hit: " + hitInfo.collider.gameObject.name +", Distance: " + hitInfo.distance );
				// Hit something, do something
				Debug.DrawLine(position, hitInfo.point, Color.green, 10f);
				
				// If the hit object is our own ground, we're done, hitObject should already be stored
				if(hitInfo.transform == currentGround)
				{
					TKUtil.Log("hit our current ground");
					// Distance 0, the value of an empty RaycastHit, means no extreme hit has been
					// stored yet.
					if(extremeHitInfo.distance != 0)
					{
						ledge.CanJump = true;
						ledge.Distance = extremeHitInfo.distance;
						// The stored extreme hit came from the previous ray, one degree higher.
						ledge.Angle = currentAngle + 1;
						ledge.HitObject = extremeHitInfo.collider.transform;
					}
					
					return ledge;
				}
				
				// Our raycast is still in ledge checking mode, if the hit distance, is 
				// the same as the last raycast... just ignore it...
				if(currentAngle < 0)
				{
					if(extremeHitInfo.distance != 0)
					{
						// Below horizontal, the closest hit so far is kept. Once a ray lands
						// farther away, the previous hit marks the last reachable edge.
						if(extremeHitInfo.distance < hitInfo.distance)
						{
							// We've hit the point where there's no ledge to jump to anymore,
							// jump to the last possible extreme jump
							TKUtil.Log("found ledge to jump to: " + extremeHitInfo.distance);
							// This falls through to the final return with the angle moved back by
							// one.
							hitInfo = extremeHitInfo;
							
							// set the ledge angle to the next angle as we've decided to use extreme hitInfo
							currentAngle++;
						} else {
							// no more to see here, keep storing
							extremeHitInfo = hitInfo;
							
							// Skip to next raycast
							continue;
						}
					} else {
						// First encounter of possible extreme jump, store it, but continue checking
						TKUtil.Log("Storing first hitInfo");
						extremeHitInfo = hitInfo;
						
						// Skip to next raycast
						continue;
					}
				}
				
				// return this hitInfo object, player can jump here
				ledge.CanJump = true;
				ledge.Distance = hitInfo.distance;
				ledge.Angle = currentAngle;
				ledge.HitObject = hitInfo.collider.transform;
				
				return ledge;
			} 
		}
		
		// hit sky... we have to return the last possible jump.
		if(extremeHitInfo.distance != 0)
		{
			ledge.CanJump = true;
			ledge.Distance = extremeHitInfo.distance;
			// Here the loop has run out, so the angle is -90. That always selects the
			// fixed-velocity branch.
			ledge.Angle = currentAngle;
			ledge.HitObject = extremeHitInfo.collider.transform;
		}
		
		return ledge;
	}
	
	private void ApplyGravity ()
	{
		if (isControllable)
		{
			// When jumping up, once we reach the peak of the jump
			// we want to start applying gravity to the verticalspeed.y to simulate a real jump
			// So we need to check for the peak of a jump before applying gravity.
			if (jumping && !jumpingReachedApex && (verticalSpeed.y <= 0))
			{
				// The apex is flagged once, the first step vertical speed is no longer positive.
				jumpingReachedApex = true;
				SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
			}
	
			// Grounding zeroes both axes, which also cancels the horizontal jump speed.
			if (IsGrounded())
				verticalSpeed = Vector3.zero;
			else
			{
				verticalSpeed.y -= gravity * Time.deltaTime;
			}
		}
	}

	void FixedUpdate ()
	{	
		if(!isControllable)
		{
			Input.ResetInputAxes();
		}
		
		// Update player Movement
		UpdateSmoothedMovementDirection();
		
		// Make 2D Axe's gravity
		ApplyGravity();
		
		// Check for falls
		IsFalling();
		
		// moveDirection changes only with input, so standing still keeps the last facing.
		if(IsGrounded())
			transform.rotation = Quaternion.LookRotation(moveDirection);
		
		CheckLedges();
		
		// Calculate actual motion
		Vector3 moveDelta = Vector3.zero;
			
		// apply jumping only when not jumping
		if(!jumping) {
			// Walking speed applies only on the ground. Vertical speed is added so falling still
			// moves the controller.
			moveDelta = moveDirection * moveSpeed + verticalSpeed;
		} else {
			// Jumping is controlled by verticalSpeed, just set that 
			moveDelta = verticalSpeed;
		}
		moveDelta *= Time.deltaTime;
		
		// Only allow moves on our 2D grid
		if(transform.position.z != 0)
			transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		
		// Move the controller
		collisionFlags = controller.Move(moveDelta);
		
		if(animator)
		{
			animator.SetBool ("isJumping", jumping);
			animator.SetBool ("isMoving", isMoving);
		}	
		
		if (!IsGrounded())
		{
			Vector3 xzMove = moveDelta;
			xzMove.y = 0;
			// The threshold keeps LookRotation from getting a near-zero vector.
			if (xzMove.sqrMagnitude > 0.001)
				transform.rotation = Quaternion.LookRotation(xzMove);
		}
		else
		{
			if (jumping)	// The method only comes here on grounded touch
			{
				// This runs only after Move reports ground below and the apex has passed, which is
				// when the jump counts as landed.
				jumping = false;
				TKUtil.Log("landed");
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnControllerColliderHit (ControllerColliderHit hit)
	{
		// Hits while moving upward are ignored.
		if (hit.moveDirection.y > 0.01) 
		{	
			return;
		}
		
		if (hit.gameObject.tag == "Walls" || hit.gameObject.tag == "Buildings")
		{
			jumpingReachedApex = false;
			isFalling = false;
		}
		
		// Check for fall; collisionFlags still holds the previous Move here, so the hit's own
		// normal tells a landing on the floor
		if(verticalSpeed.y < -10f && IsFalling() && hit.normal.y > 0.7f)
		{
			// Fires only when falling faster than 10 onto the floor. PlayerFallDamage must have a
			// receiver on this object.
			SendMessage("PlayerFallDamage");
		}
		
		// If moving while on collider, check to see if there's
		// actually ground in front of us to walk to,
		// if not, just stop moving... ontop of a wall...
		if((collisionFlags & CollisionFlags.Sides) != 0 && IsGrounded())
		{
			// Fire off a ray to each direction to double check if player is standing
			// Top of a floating plane or wall ontop of a wall
			if(isMovingLeft || isMovingRight)
			{
				Vector3 direction = isMovingLeft ? -Camera.mainCamera.transform.right : Camera.mainCamera.transform.right;
				Vector3 position = isMovingLeft ? new Vector3(collider.bounds.min.x, collider.bounds.center.y, 0) : new Vector3(collider.bounds.max.x, collider.bounds.center.y, 0);
				
				RaycastHit tempHit;
				
				if(!Physics.Raycast(position, direction, out tempHit, 0.25f))
				{
					Debug.DrawRay(position, direction, Color.magenta, 10f);
					
					// A side hit with nothing at mid-height within 0.25 means a low obstacle. A
					// short 89-degree hop to its top is launched.
					LedgeJumpEvent ledge = new LedgeJumpEvent();
					
					ledge.Angle = 89;
					ledge.CanJump = true;
					ledge.Distance = 0.1f;
					ledge.HitObject = hit.transform;
					
					ledge.Direction = (isMovingLeft) ? ledgeTrigger.TriggerDirection.Left : ledgeTrigger.TriggerDirection.Right;
						
					ApplyJumping(ledge);
				}
				else 
				{
					Debug.DrawLine(position, tempHit.point, Color.red, 10f);
				}
			}
		}
	}
	
	
	public Vector3 VerticalSpeed()
	{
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
	
	public bool IsFalling ()
	{
		if(verticalSpeed.y <= -2f && !isFalling && !IsJumping())
		{
			return true;
		}
		
		return false;
	}
	
	public bool HasJumpReachedApex ()
	{
		return jumpingReachedApex;
	}
	
	public bool IsMoving ()
	{
		// This reads the Input axes, not the on-screen button flags used for the isMoving field.
		return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5;
	}
	
	public bool AreMovingKeysDown()
	{
		return areKeysPressed;
	}
	
	public float LastJumpTime ()
	{
		return lastJumpTime;
	}
	
	public Vector3 MoveDirection ()
	{
		return moveDirection;
	}
}
