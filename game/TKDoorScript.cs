using UnityEngine;

//So this one is probably going to be used a few times. It requires a Door object with an animation attached to it
//as well as a "Button" object.

[AddComponentMenu("TK/DoorScript")]
public class TKDoorScript : MonoBehaviour {
	
	public Transform unlockButton;
	private Animation _animation;
	public AnimationClip openAnimation;
	public AnimationClip closeAnimation;
	public bool useTweens = false;
	public TKTween[] tweens;
	
	private TKReceiver _button;
	private bool _isOpen;
	private bool _animationEnabled = true;
	public Transform doorCollider;
	
	//Checks to see if animation component and anims attached to the object now.
	//If not, it will try tween component, animation is default.
	void Start () {
		_audio = GetComponent<AudioSource>();
		if(_audio != null)
			_audio.minDistance = 30.0f;
		_isOpen = false;
		
		if(!useTweens)
		{
			_animation = GetComponent<Animation>();
			if(!_animation)
			{
				TKUtil.LogError("No Animation component found on Door - animations are disabled");
				_animationEnabled = false;
			}
			else
			{
				if(!openAnimation)
				{
					TKUtil.LogError("No Open Animation found on Door - animations are disabled");
					_animationEnabled = false;
				}
		
				if(!closeAnimation)
				{
					TKUtil.LogError("No Close Animation found on Door - animations are disabled");
					_animationEnabled = false;
				}
			
			}
		}
		else
		{
			_animationEnabled = false;
		}
		
		if(unlockButton == null){
			if(openAutomatically)
			{
				if(_audio!=null)
				{
					_audio.Play();
				}
				_isOpen = true;
				if(_animationEnabled)
				{
					_animation.CrossFade(openAnimation.name);
				}
				else if(useTweens)
				{
					for(int i = 0; i < tweens.Length; i++)
					{
						tweens[i].TweenStart();
					}
				}
				
				if(doorCollider)
				{
					doorCollider.collider.isTrigger = true;
				}
			}
			else{
				TKUtil.LogError("No button assigned to door.  Door Will not unlock!");
			}
		}else{
			_button = unlockButton.GetComponent<TKReceiver>();
			_button.OnActivate += HandleButtonOnPressurePlateDown;
			_button.OnDeactivate += HandleButtonOnPressurePlateUp;
			
		}
		
	}
	
	void HandleButtonOnPressurePlateDown (Transform sender)
	{
		if(this._isOpen)
		{	
			return;
		}
		this._isOpen = true;
		if(_animationEnabled)
		{
			_animation.CrossFade(openAnimation.name);
		}
		else if(useTweens)
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				tweens[i].TweenStart();
			}
		}
		
		if(doorCollider)
		{
			doorCollider.collider.isTrigger = true;
		}
		if(_audio!=null)
		{
			_audio.Play();
		}
	}
	
	void HandleButtonOnPressurePlateUp (Transform sender)
	{
		if(!this._isOpen)
		{
			return;
		}
		this._isOpen = false;
		if(_animationEnabled)
		{
			_animation.CrossFade(closeAnimation.name);
		}
		else if(useTweens)
		{
			for(int i = 0; i < tweens.Length; i++)
			{
				tweens[i].TweenReverse();
			}
		}
		
		if(doorCollider)
		{
			doorCollider.collider.isTrigger = false;
		}
		if(_audio!=null)
		{
			_audio.Play();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private AudioSource _audio  ;
	public bool openAutomatically;

}
