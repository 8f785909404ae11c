using UnityEngine;

/// <summary>
/// Button router is a simple input action routing script for prototyping purposes.
/// </summary>
[AddComponentMenu("TK/Button Router")]
public class TKButtonRouter : MonoBehaviour {

	/// <summary>
	/// The target object to send messages to.  Target may be set via the inspector or via code.
	/// </summary>
	public GameObject target;
	
	/// <summary>
	/// OnPress will fire when a tap becomes an extended touch or mouse press that stays on the collider.
	/// </summary>
	public string onPressFunctionName;
	/// <summary>
	/// OnRelease will fire when a press is release on the collider.
	/// </summary>
	public string onReleaseFunctionName;
	
	/// <summary>
	/// Setting this parameter to true will also send input messages to any child objects of the target
	/// object.
	/// </summary>
	public bool includeChildren = false;
	
	/// <summary>
	/// The Trigger enumeration specifies the six supported state transitions to which this 
	/// script can route messages.  These states then have a specified messaging 
	/// target called when they fire.
	/// </summary>
	public enum Trigger{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void Awake ()
	{
		if(target == null)
		{
			target = GameObject.Find("GameState");
		}
	}
	
	void OnEnable ()
	{
	}
	
	
	void OnPress(bool isPressed)
	{
		if (enabled)
		{
		    if(isPressed)
			{
				SendPressed();
			}
			else
			{
				SendReleased();
			}
		}
	}
	

	void OnClick()
	{
	}
	
	void OnDoubleClick()
	{
	}
	
	void SendPressed()
	{
		if (string.IsNullOrEmpty(this.onPressFunctionName)) return;
		if (target == null) target = gameObject;
		
		if (this.includeChildren)
		{
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			foreach(Transform child in transforms)
			{
				child.gameObject.SendMessage(this.onPressFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage (this.onPressFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		
		Camera.mainCamera.SendMessage("onCharacterMove", SendMessageOptions.DontRequireReceiver);
	}
	
	void SendReleased()
	{
		if (string.IsNullOrEmpty(this.onReleaseFunctionName)) return;
		if (target == null) target = gameObject;
		
		if (this.includeChildren)
		{
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			foreach(Transform child in transforms)
			{
				child.gameObject.SendMessage(onReleaseFunctionName, gameObject, 
										SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage (this.onReleaseFunctionName, gameObject, 
							SendMessageOptions.DontRequireReceiver);
		}		
	}
}
