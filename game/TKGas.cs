/*
 * Reports fire to the controller of the gas. When a Moveable object enters the trigger, a ray is
 * cast toward it, and while it stays this repeats at most every 0.2 s. If the first Moveable
 * object within 4 units along the ray is a TeleKinesis object that is on fire, the controller
 * receives GasCaughtFire.
 */
using UnityEngine;

public class TKGas : TKElemental {

	private float _lastRayCast = 0;
	private float _rayCastInterval = 0.2f; // Only RayCast every fifth of a second

	
	private GameObject _player;
	private TKThirdPersonController _playerController;
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	void Awake () {	
		_player = GameObject.Find("Kyle");
		_playerController = _player.GetComponent<TKThirdPersonController>();
	}
	
	void OnTriggerEnter(Collider other) {
		CheckElementalCollision(other);
	}
	
	void OnTriggerStay(Collider other) {
		// Colliders that are the parent of this gas, or share its parent, are skipped.
		if (other.transform == this.transform.parent || (this.transform.parent != null && other.transform.parent == this.transform.parent)) {
			return;
		}

		// Every collider staying in the step the timer runs out is checked, not only the first.
		if (Time.time > _lastRayCast + _rayCastInterval || Time.time == _lastRayCast) {
			CheckElementalCollision(other);
			_lastRayCast = Time.time;
		}		
	}
	void CheckElementalCollision(Collider other) {
		if (other.gameObject != null && other.gameObject.activeInHierarchy && other.gameObject.layer == LayerMask.NameToLayer("Moveable")) {
			RaycastHit hit;
			
			Vector3 pos = transform.position;
			Vector3 dir = (other.transform.position - pos).normalized;
			
			Debug.DrawRay(pos, dir, Color.yellow, 30f);
		
			// The ray can stop at a Moveable object other than the one in the trigger; the object
			// it hits is the one tested for fire.
			if (Physics.Raycast(pos, dir, out hit, 4f, 1 << LayerMask.NameToLayer("Moveable"))) {
				
				TKUtil.Log("Gas Collided with: " + other.name + " On Layer: " + other.gameObject.layer);
				
				if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Moveable")) {
						TeleKinesis tk = hit.transform.gameObject.GetComponent<TeleKinesis>();
						if (tk != null) {
							if (tk.IsOnFire) {
								_controller.SendMessage("GasCaughtFire", SendMessageOptions.DontRequireReceiver);
							}
						}
				}
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
