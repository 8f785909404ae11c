using UnityEngine;

/// <summary>
/// Base for hazards that another object controls; Controller is the object that receives messages
/// from the element.
/// </summary>
public class TKElemental : MonoBehaviour {
	

	public bool ActiveAtStart;
	
	protected Transform _controller; // The person that controlls this element
	protected bool _isActivated; // Is it on or off?
	
	public Transform Controller {
		get {
			return _controller;
		}
		
		set {
			_controller = value;
		}
	}
	

	
	public bool IsActivated {
		get {
			return _isActivated;
		}
	}

	// Use this for initialization
	protected virtual void Start () {
		_isActivated = ActiveAtStart;
	}

}
