using UnityEngine;

public class TKFire : TKElemental {

	private float _lastRayCast = 0;
	private float _rayCastInterval = 0.5f; // Only RayCast every half a second
	
	private GameObject _player;
	private TKThirdPersonController _playerController;
	
	private bool _initialized = false;
	
	private void Awake () {	
		_player = GameObject.Find("Kyle");
		_playerController = _player.GetComponent<TKThirdPersonController>();
		
		// Trigger callbacks can arrive before Awake has found the player; this flag blocks them
		// until then.
		_initialized = true; // Script has initialized along with all the others.
	}
	
	void OnTriggerEnter(Collider other) {
		CheckElementalCollision(other);
	}
	
	void OnTriggerStay(Collider other) {
		
		// While overlapping, checks are throttled to one step every 0.5 s for this fire; every
		// collider staying in that step is checked.
		if (Time.time > _lastRayCast + _rayCastInterval || Time.time == _lastRayCast) {
			CheckElementalCollision(other);
			_lastRayCast = Time.time;
		}		
	}
	
	void CheckElementalCollision(Collider other) {
		
		// Script/objects have not fully intialized
		if (!_initialized) {
			return;
		}
		
		// Must be a player or a flammable object that is hit by the fire
		if (other.gameObject.layer == _player.layer ||
			other.gameObject.layer == LayerMask.NameToLayer("Moveable") ||
			other.gameObject.layer == LayerMask.NameToLayer("Flammable")) {
			RaycastHit hit;
			
			Vector3 pos = transform.position;
			// Aims at the bounds centre, but the range below uses the transform position, so the
			// ray can fall short of a large object.
			Vector3 dir = (other.collider.bounds.center - pos).normalized;
			
			Debug.DrawRay(pos, dir, Color.yellow, 10f);
			
			float distance = Vector3.Distance(pos, other.transform.position);
			if (distance <= 0) {
				return;
			}
			
			// Only the player, Moveable and Flammable layers block the ray, so other geometry does
			// not shield them.
			if (Physics.Raycast(pos, dir, out hit, distance, 
				(1 << _player.layer) + (1 << LayerMask.NameToLayer("Moveable")) + (1 << LayerMask.NameToLayer("Flammable")) ) ) {
				
				// The player dies only if the first thing hit is on the player layer and the
				// overlapping collider is too.
				if (hit.transform.gameObject.layer == _player.layer && other.gameObject.layer == _player.layer) { //Kyle was hit
					_playerController.OnDeath();
				} else if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Moveable")) { //Normal Moveable Object
						TeleKinesis tk = hit.transform.gameObject.GetComponent<TeleKinesis>();
						if (tk != null) {
							if (tk.Flammable) {
								tk.HitFireOrLaser();
							}
						}
				} else {
					// DontRequireReceiver lets Flammable objects without CatchOnFire be hit
					// without raising an error.
					hit.transform.SendMessage("CatchOnFire", SendMessageOptions.DontRequireReceiver); //Could be a burnable rope, which is not flammable, but will catch on fire
				}
			}
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
