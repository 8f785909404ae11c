/*
 * Makes a rigidbody crate liftable by telekinesis: drag events take control and FixedUpdate steers
 * its velocity toward the latest drag position on the z = 0 plane, while the player object is told
 * when lifting begins, moves and ends, and TKEnergyManager is notified on lift and on drop.
 * Collisions keep a table of touching bodies and their summed mass. Fire or a laser ray can set a
 * flammable crate burning, which after 15 seconds fades a shader value and destroys it unless
 * water puts it out first. Positions can be locked or unlocked from outside, and HasMoved records
 * any drag since the last reset.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("TK/Moveable")]
public class TeleKinesis : MonoBehaviour
{
	public float dragSmoothness = 3;
	
	public Vector3 rotation = Vector3.zero;
	
	public float rotationDamping = 2.0f;
	
	public ParticleSystem TK_Effect;
	
	public GameObject Fire;
	
	public float maxVelocity = 3f; //we just need some sort of upper bounds on speeds so you can't throw items

	public bool Flammable;

	public bool IsOnRope;

	// thumping effect when crate hits the ground
	public AudioClip clipCrateCollision;
	public AudioClip clipCrateFreeze;
	public AudioClip clipCrateUnfreeze;
	public AudioClip clipLiftLoop;
	public AudioClip clipBurningLoop;
	public AudioClip clipBurnUp;
	public AudioClip clipFireExtinguish;

	AudioSource audioBurnLoop;
	AudioSource audioLiftLoop;
	GameObject _fireInstance;

	GameObject kyleModel;
	Vector3 deltaPosition;
	bool isControlled;
	bool isMoving;
	Vector3 movePosition; //position to move it to
	bool _positionLocked;
	ParticleSystem spawnedParticleSystem;
	Quaternion  targetRotation;
	
	TKEnergyManager _energyManager;
	bool _wasMoving;    //was moving before we get locked in this position
	bool _hasMoved;
	bool _isOnFire;
	float _fireStartTime;
	float _combinedMass;
	TKScalePan _connectedScale;
	Hashtable _passengers;

	AudioSource _audio;

	Renderer crateRenderer;
	
	public Hashtable Passengers 
	{
		get { return _passengers; }
	}
	
	public float CombinedMass
	{
		get { return _combinedMass; }
	}
	
	public bool IsOnFire
	{
		get { return _isOnFire; }
	}
	
	public bool IsControlled
	{
		get { return isControlled; }
	}
	
	// Use this for initialization
	void Start () 
	{
		_combinedMass = rigidbody.mass;
		_connectedScale = null;

		// Both tuning values are raised once here, so with the default maxVelocity of 3 the cap in
		// use is 8, and dragSmoothness becomes 6.
		maxVelocity += 5f;
		dragSmoothness += 3f;

		_passengers = new Hashtable ();
		// The crate counts itself in _passengers under its own instance ID, so CombinedMass starts
		// at its own mass.
		_passengers[GetInstanceID()] = rigidbody.mass;
	}

	void Awake()
	{
		// pull Kyle by tag
		kyleModel = GameObject.FindGameObjectWithTag("Player");
		_energyManager = GameObject.Find("GameState").GetComponent<TKEnergyManager>();

		// audio source
		_audio = gameObject.AddComponent<AudioSource>();
		_audio.maxDistance = 1000f;
		_audio.minDistance = 20f;

		// settings
		_audio.volume = 1f;

		// pre-cache
		audioBurnLoop = AddAudio (clipBurningLoop, true, false, 0.8f);
		audioLiftLoop = AddAudio (clipLiftLoop, true, false, 0.3f);

		// blokky platforms use a 'crate mesh' child to help
		// shader shenanigans
		if(transform.Find("crate mesh") != null) {
			crateRenderer = transform.Find("crate mesh").renderer;
		} else {
			crateRenderer = renderer;
		}
	}

	void OnDisable()
	{

	}

	void OnDestroy()
	{
	}
	
	//==================================================================================================
	//==================================================================================================
		
	void FixedUpdate()
	{
		if(isControlled) {

			float distanceToMovePosition = (rigidbody.position - movePosition).magnitude;
			// Once a drag has ended, the target is pinned to where the crate is now, so it stops
			// there instead of travelling on to the last drag position.
			if(_wasMoving && !isMoving) { 
				movePosition = rigidbody.position;
				_wasMoving = false;
			}
			if( Mathf.Approximately(distanceToMovePosition, 0) ) {
				distanceToMovePosition = 0;
			}
			distanceToMovePosition *= dragSmoothness;
			distanceToMovePosition /= rigidbody.mass;
			// Speed is distance times dragSmoothness over mass, capped at maxVelocity: 2 units
			// away with smoothness 6 and mass 4 gives 3 units per second toward movePosition, so
			// heavier crates follow more slowly.
			rigidbody.velocity = (-1 * Mathf.Min(maxVelocity, distanceToMovePosition) * ( rigidbody.position - movePosition ).normalized);
			if ( !IsOnRope ) rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, targetRotation, Time.fixedDeltaTime * rotationDamping);

			//ensure we are still on the z plane
			if(rigidbody.position.z != 0f) { 
				rigidbody.MovePosition( new Vector3(rigidbody.position.x, rigidbody.position.y, 0f) );
			}
			
			//ensure our controller knows our y position for lifting them
			if(isMoving) {
				kyleModel.SendMessage("LiftMove", rigidbody.position);
			}
		}
		
		// A locked crate that is not kinematic has its velocity zeroed every physics step, and
		// with gravity off after positionLocked it stays where it was left.
		if(_positionLocked && !rigidbody.isKinematic) {
			rigidbody.velocity = Vector3.zero;
		}
	}
	
	AudioSource AddAudio(AudioClip clip, bool loop, bool playAwake, float vol)
	{
		AudioSource newAudio = gameObject.AddComponent<AudioSource>();
		
		newAudio.clip = clip;
		newAudio.loop = loop;
		newAudio.maxDistance = 1000f;
		newAudio.minDistance = 20f;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;
		
		return newAudio;
	}

	void PlayAudioClip(AudioClip clip, float volumeMultiplier)
	{
		if (clip != null)
			_audio.PlayOneShot(clip, volumeMultiplier);
	}

	//==============================================================================
	//events
	//==============================================================================
	
	public void OnDragBegin(Vector3 startPos)
	{
		// don't do any movement if we are moving towards or holding up kyle
		RaycastHit hitInfo;
		// The ray runs across the top of the crate, 0.2 past each side and 0.4 above it; if the
		// player stands there, the drag is refused.
		Vector3 rayOrigin = new Vector3(rigidbody.collider.bounds.min.x - 0.2f, rigidbody.collider.bounds.max.y + 0.4f, 0f);
		float rayDistance = (rigidbody.collider.bounds.max.x + 0.2f) - (rigidbody.collider.bounds.min.x - 0.2f);

		Vector3 rayDirection = new Vector3(1, 0, 0);
		
		Debug.DrawLine (rayOrigin, new Vector3 (rayOrigin.x + rayDistance, rayOrigin.y, rayOrigin.z), Color.red, 10.0f);
		if(Physics.Raycast (rayOrigin, rayDirection, out hitInfo, rayDistance)) {
			if (hitInfo.transform.tag == "Player") {
			return;
			}
		}



		bool startingMove = false;
		// Energy is charged only when control begins, not when a crate already held in place is
		// grabbed again.
		if( !isControlled ) {
			startingMove = true;
		}
		
		_positionLocked = false;
		isControlled = true;
		isMoving = true;
		_wasMoving = true;
		rigidbody.isKinematic = false;
		// Targeting the current position keeps the crate still until the first OnDragMove.
		movePosition = rigidbody.position;
	
		rigidbody.useGravity = false;
		if ( !IsOnRope ) rigidbody.freezeRotation = true; // don't freeze rotation on rope
		
		targetRotation = Quaternion.Euler(rotation);

		if(TK_Effect != null) {
			TK_Effect.Play();
		}
		
		//tell the player controller that we're lifting an object
		kyleModel.SendMessage("LiftBegin", transform);

		audioLiftLoop.Play();
		
		if ( startingMove )
		{
			_energyManager.OnLift(rigidbody.mass);
		}
		
		_hasMoved = true;
	}
	
	/// <summary>
	/// Releases both the drag and the hold and turns gravity back on; unlike OnTap it does not call
	/// the energy manager, so its caller does.
	/// </summary>
	public void ForceDrop ()
	{
		if(isMoving) {
			isMoving = false;
			
			kyleModel.SendMessage("LiftEnd", transform);

			audioLiftLoop.Stop();
		}
		
		if(isControlled) {
			
			isControlled = false;
			_positionLocked = false;
			rigidbody.useGravity = true;
			rigidbody.freezeRotation = false;
			
			if(TK_Effect != null) {
				TKUtil.Log ("Turning off TK Effect");
				PlayAudioClip(clipCrateUnfreeze, 0.5f);
				TK_Effect.Stop();
			}
		}
	}

	public void OnDragMove(Vector3 pos)
	{
		if(isControlled && isMoving) {
			//ignore the Z since we force this to the plane
			movePosition = new Vector3(pos.x, pos.y, 0f);
		}
	}
	
	public void OnDragEnd(Vector3 position)
	{
		// Ending a drag keeps the crate controlled with gravity off, so FixedUpdate holds it in
		// place; energy is only returned by OnTap or positionLocked.
		if(isControlled && isMoving) {
			
			isMoving = false;
			
			kyleModel.SendMessage("LiftEnd", transform);

			audioLiftLoop.Stop();
			PlayAudioClip(clipCrateFreeze, 0.5f);
		}
	}

	void OnCollisionEnter( Collision collision )
	{
		PlayAudioClip(clipCrateCollision, 0.4f);


		// A body already counted (another of its colliders, or an exit that was missed) is not
		// added again.
		if( collision.rigidbody && !_passengers.ContainsKey(collision.transform.GetInstanceID()) ) {
			_passengers.Add(collision.transform.GetInstanceID(), collision.rigidbody.mass);
			_combinedMass += collision.rigidbody.mass;
		}
		
		// When the controlled crate runs into the player while the player stands on top of it, the
		// crate is dropped.
		if(collision.gameObject.layer == LayerMask.NameToLayer("Player") )
		{
			TKUtil.Log ("I hit Kyle!");

			if(isControlled && isMoving) {
				RaycastHit hitResult;
				Vector3 rayOrigin = new Vector3(rigidbody.collider.bounds.min.x - 0.2f, rigidbody.collider.bounds.max.y + 0.4f, 0f);
				float rayDistance = (rigidbody.collider.bounds.max.x + 0.2f) - (rigidbody.collider.bounds.min.x - 0.2f);

				Vector3 rayDirection = new Vector3(1, 0, 0);
				if(Physics.Raycast(rayOrigin, rayDirection, out hitResult, rayDistance)) {
					if (hitResult.transform.tag == "Player") {
						ForceDrop ();
						_energyManager.OnDrop (rigidbody.mass);
					}
				}
			}
		}
	}
	
	void OnCollisionExit( Collision collision )
	{
		if( collision.rigidbody ) {
			_combinedMass -= collision.rigidbody.mass;
			_passengers.Remove(collision.transform.GetInstanceID());
			
			// Floors the total at the crate's own mass so unmatched exits cannot take it lower.
			if(_combinedMass < rigidbody.mass) {
				_combinedMass = rigidbody.mass;
			}
		}
	}

	public void RopeDetached()
	{
		IsOnRope = false;
	}
	
	
	public void OnTap(Vector3 position)
	{
		if(isControlled) {
			isControlled = false;
			//grav on
			rigidbody.useGravity = true;
			rigidbody.freezeRotation = false;
			
			if(TK_Effect != null) {
				TKUtil.Log ("Turning off TK Effect");
				PlayAudioClip(clipCrateUnfreeze, 0.5f);
				TK_Effect.Stop();
			}
			
			_energyManager.OnDrop(rigidbody.mass);

			_positionLocked = false;
		} else {
			// Tapping a free crate grabs and releases it at once, leaving it held in place and
			// charged for lifting.
			OnDragBegin(position);
			OnDragEnd(position);
		}
	}

	public void positionLocked(bool kinematic)
	{
		kinematic = true;
		if(kinematic) {
			_positionLocked = true;
		}
		positionLocked();
	}
	
	//position, but not really... locked
	public void positionLocked()
	{
		// Releases control but leaves gravity off, so the crate hangs at its set rotation instead
		// of falling; positionUnlocked turns gravity back on.
		isControlled = false;
		if(isMoving) {
			kyleModel.SendMessage("LiftEnd", transform);
			audioLiftLoop.Stop();
		}
		isMoving = false;
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.useGravity = false;
		rigidbody.freezeRotation = false;
		
		rigidbody.rotation = Quaternion.Euler(rotation);
		
		_energyManager.OnDrop(rigidbody.mass);
		
		if(TK_Effect != null) {
			TKUtil.Log ("Turning off TK Effect");
			PlayAudioClip(clipCrateUnfreeze, 0.5f);
			TK_Effect.Stop();
		}
	}
	
	
	public void positionUnlocked()
	{
		// A crate under control keeps its physics settings; only the lock flag is cleared.
		if(!isControlled) {
			isMoving = false;
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			rigidbody.freezeRotation = false;
		}
		
		_positionLocked = false;
	}


	/// <summary>
	/// Check the HasMoved() flag
	/// </summary>
	/// <returns><c>true</c>, if has moved was set since the last reset, <c>false</c> otherwise.</returns>
	public bool HasMoved()
	{
		return _hasMoved;
	}

	public void ResetHasMoved()
	{
		_hasMoved = false;
	}

	public void HitFireOrLaser()
	{
		// ignore already burning crates, or those can't burn
		if (Flammable && !_isOnFire)
		{
			_isOnFire = true;
			_fireStartTime = Time.time;

			TKUtil.Log ("Crate Caught on Fire");

			// Only one fire effect is created per crate, parented so it moves with it.
			if (Fire != null && _fireInstance == null)
			{
				// minor adjustments to fire position
				_fireInstance = Instantiate(Fire) as GameObject;
				_fireInstance.transform.parent = transform;
				_fireInstance.transform.localPosition = new Vector3(0, 0, 0.25f);
				_fireInstance.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
				_fireInstance.particleSystem.Play();
			}

			// play the burn loop
			audioBurnLoop.Play ();

			Invoke("BurnUpCrate", 15f);
		}
	}

	void BurnUpCrate()
	{
		// HitWater clears the flag and cancels this pending burn.
		if(_isOnFire) {
			// blokky platforms macro to tween the shader
			if(crateRenderer.material.HasProperty("_echoMix")) {
				TKUtil.Log ("Crate is burning up");
				PlayAudioClip(clipBurnUp, 1f);

				StartCoroutine(CrateBurning());
			}
		}
	}

	IEnumerator CrateBurning()
	{
		float mix = crateRenderer.material.GetFloat("_echoMix");

		// Raises _echoMix by 0.04 every 0.08 s until it reaches 0.8; from 0 that is about 20
		// steps, roughly 1.6 s, before the crate is destroyed.
		while( mix < 0.8 ) {
			mix = crateRenderer.material.GetFloat("_echoMix");
			mix += 0.04f;
			crateRenderer.material.SetFloat ("_echoMix", mix);
			yield return new WaitForSeconds( 0.08f );
		}
		
		// burn up
		audioBurnLoop.Stop();
		Destroy (gameObject);
	}

	public void HitWater()
	{
		if (_isOnFire)
		{
			_isOnFire = false;
			_fireStartTime = 0;

			TKUtil.Log ("Fire has been put out!");

			if (_fireInstance != null)
			{
				_fireInstance.particleSystem.Stop();
				// The fire object is removed one second after its particles are stopped.
				Destroy(_fireInstance, 1);
			}

			audioBurnLoop.Stop();
			CancelInvoke("BurnUpCrate");
			PlayAudioClip(clipFireExtinguish, 1f);
		}
	}
	
	
	/// <summary>
	/// A ray entering the crate is treated like fire, so a laser can ignite a flammable crate.
	/// </summary>
	private void OnRayEnter( RayInfo rayInfo )
	{
		HitFireOrLaser();
	}
};
