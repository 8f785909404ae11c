using UnityEngine;

/// <summary>
/// Pressure plate that fires OnActivated on the first qualifying weight and OnDeactivated when the
/// last one leaves, optionally after a delay.
/// </summary>
public class TKPushButton : TKReceiver 
{
	/// <summary>
	/// Set this to the button's off material
	/// </summary>
	public Material buttonOff;
	
	/// <summary>
	/// Set this to the button's on material
	/// </summary>
	public Material buttonOn;
	
	/// <summary>
	/// Weight required to push button
	/// </summary>
	public float requiredMass = 1;
	
	/// <summary>
	/// If set above 0, will start a timer when a weight is released.
	/// When the timer exceeds timeInSeconds, button turns off.
	/// </summary>
	public float timeInSeconds;
	private bool isPressed = false;
	private bool isTimerRunning = false;
	
	/// <summary>
	/// Number of qualifying bodies on the plate; only the change from 0 to 1 presses it and the
	/// return to 0 releases it.
	/// </summary>
	private int pressCount = 0;
	private float startTime = 0;
	
	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Delayed release: with timeInSeconds 2 and a weight lifted at time 10, the plate pops up
		// on the first frame at or after 12.
		if(isTimerRunning && (Time.time - startTime >= timeInSeconds))
		{
			isTimerRunning = false;
			this.isPressed = false;
			renderer.material = buttonOff;
			gameObject.animation.CrossFade("PressurePlateUp");
			
			this.OnDeactivated(transform);
		}
	}
	
	public void PressurePlateDown()
	{
		pressCount = pressCount + 1;	
		// A weight arriving during the release delay cancels the pending pop-up; the plate is
		// still pressed.
		isTimerRunning = false;
		// A second weight landing only raises the count, so linked devices get one activation
		// however many bodies are on the plate.
		if(this.isPressed || pressCount > 1)
		{
			TKUtil.Log("button already depressed, leaving function");
			return;
		}
		
		this.isPressed = true;
		gameObject.animation.CrossFade("PressurePlateDown");
		audio.Play();
		renderer.material = buttonOn;
		
		this.OnActivated(transform);
	}
	
	public void PressurePlateUp()
	{
		pressCount = pressCount - 1;
		if(pressCount <= 0)
		{
			if(timeInSeconds > 0)
			{
				// The timer path leaves isPressed true until Update runs out the delay.
				this.isTimerRunning = true;
				startTime = Time.time;
				return;
			}
			
			pressCount = 0;
			this.isPressed = false;
			renderer.material = buttonOff;
			gameObject.animation.CrossFade("PressurePlateUp");
			
			this.OnDeactivated(transform);
		}
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if(collision.rigidbody == null)
		{
			TKUtil.Log("Couldn't Find Ridigbody, leaving event");
			return;
		}
		
		// Exception for objects set to jump
		if(collision.transform.tag == "NonJumpable")
			return;
		
		if ( collision.rigidbody.mass >= requiredMass)
		{
			TKUtil.Log("Calling ButtonDown");
			// Heavy bodies get setKinematic(false) sent to them; objects without a receiver are
			// ignored.
			collision.transform.SendMessage("setKinematic", false, SendMessageOptions.DontRequireReceiver);
			this.PressurePlateDown();
		}
	}
	
	void OnCollisionExit (Collision collision)
	{
		if(collision.transform.tag == "NonJumpable")
			return;
		
		if(collision.rigidbody == null)
			return;
		
		// Exit applies the same mass test as enter so the count stays balanced for each body.
		if ( collision.rigidbody.mass >= requiredMass)
			this.PressurePlateUp();
		
	}
}
