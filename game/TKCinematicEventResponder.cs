/*
 * When its game event completes, it can cross-fade an animation clip on Actor and walk Actor
 * through Waypoints in order at MovementSpeed, turning it to face each one on the horizontal
 * plane. After the last waypoint, or after one clip length when there are no waypoints and the
 * clip plays Once, EndTween stops the movement. It then cross-fades to the follow-up clip, but
 * only while the event clip is still playing.
 */
using UnityEngine;

public class TKCinematicEventResponder : TKEventResponder {
	
	public Transform Actor;
	public AnimationClip animationClip;
	public float animationClipSpeed = 1.0f;
	public WrapMode AnimationWrapMode;
	public Vector3[] Waypoints;
	public bool RotateTowardsWaypoint = true;
	public float MovementSpeed;
	public AnimationClip AfterTweenAnimationClip;
	public float AfterTweenAnimationClipSpeed = 1.0f;
	public WrapMode AfterTweenAnimationWrapMode;	
	
	private Animation _animation;
	private Vector3 _actorMovePosition;
	private bool _isTweening;
	private int _currentWaypoint;
	
	// Use this for initialization
	void Start () {
		InitGameEvent();
		_isTweening = false;
		_currentWaypoint = 0;
		// Actor must be assigned, because its GameObject is read here unconditionally; a missing
		// Animation component is only logged when an event clip is set.
		_animation = Actor.gameObject.GetComponent<Animation>();
		if (_animation == null && animationClip != null) {
			TKUtil.LogError("Actor does not have any animation");
		}
	}
	
	protected override void HandleGameEventOnComplete(TKGameEvent ge) {
		if (_animation != null && animationClip != null) {
			PlayAnimation();
		}
		if (Waypoints.Length > 0) {
			StartTween();
		}
	}
	
	protected override void HandleGameEventOnFail(TKGameEvent ge) {
	}
	
	private void PlayAnimation() {
		_animation[animationClip.name].speed = animationClipSpeed;
		_animation[animationClip.name].wrapMode = AnimationWrapMode;
		_animation.CrossFade(animationClip.name);
		if (Waypoints.Length < 1 && AnimationWrapMode == WrapMode.Once) {
			// With no waypoints, nothing else calls EndTween, so it is scheduled by name to run
			// after one clip length.
			Invoke("EndTween", animationClip.length);
		}
	}
	
	private void StartTween() {
		_isTweening = true;
		_currentWaypoint = 0;
		_actorMovePosition = Waypoints[_currentWaypoint];
	}
	
	private void EndTween() {
		_isTweening = false;
		if (_animation != null && AfterTweenAnimationClip != null) {
			// do not play new animation clip if the event animation is NOT playing.
			if( animationClip == null || ! _animation.IsPlaying( animationClip.name ) )  {
				return;
			}
			_animation[AfterTweenAnimationClip.name].speed = AfterTweenAnimationClipSpeed;
			_animation[AfterTweenAnimationClip.name].wrapMode = AfterTweenAnimationWrapMode;
			_animation.CrossFade(AfterTweenAnimationClip.name);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (_isTweening) {
			if (RotateTowardsWaypoint) {
				Actor.LookAt(_actorMovePosition);			
				// LookAt can tilt the actor toward a waypoint above or below it; keeping only the
				// yaw keeps the actor upright.
				Actor.rotation = Quaternion.Euler(0, Actor.rotation.eulerAngles.y, 0);
			}
			Actor.position = Vector3.MoveTowards(Actor.position, _actorMovePosition, MovementSpeed * Time.deltaTime);	
			if (TKUtil.VectorsEqual(Actor.position, _actorMovePosition, 0.01f)) {
				// Reaching a waypoint moves on to the next one; after the last one, EndTween stops
				// the movement.
				_currentWaypoint++;
				if (_currentWaypoint >= Waypoints.Length) {
					EndTween();	
				} else {
					_actorMovePosition = Waypoints[_currentWaypoint];	
				}
			}
		}
	}
}
