using UnityEngine;

/// <summary>
/// Base for devices that raise activate and deactivate events, passing the source transform to
/// listeners.
/// </summary>
public abstract class TKReceiver : MonoBehaviour 
{
	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
	
	public delegate void EventDelegate(Transform sender);
  public event EventDelegate OnActivate;
	public event EventDelegate OnDeactivate;
	/// <summary>
	/// Raises OnActivate only when at least one listener is attached.
	/// </summary>
	public virtual void OnActivated(Transform sender)
	{
		if (OnActivate != null)
			OnActivate(sender);
	}
	
	public virtual void OnDeactivated(Transform sender)
	{
		if (OnDeactivate != null)
			OnDeactivate(sender);
	}
}
