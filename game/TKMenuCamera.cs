/*
 * Controls the menu camera. On Awake it applies the low-detail and volume settings, warns if
 * settings failed to load, and flies along Waypoints while facing LookAtTarget. When a flight ends
 * it starts an idle shake around the resting point. ShowOptions and ShowMainMenu stop the shake,
 * tween to the options view or back, and resume shaking. Both do nothing unless a shake is
 * running.
 */
using UnityEngine;

[AddComponentMenu("TK/TK Menu Camera")]
public class TKMenuCamera : MonoBehaviour {

	// startup cinematic
	public Vector3[] Waypoints;
	public bool enableStartCinematic;
	public float duration;
	
	public Vector3 OptionsPosition;
	public Vector3 OptionsRotation;
	
	public Transform LookAtTarget;
	
	
	private AbstractTween _tween;
	
	// Options Cinematic
	private Vector3 MainRotation;
	private Vector3 MainPosition;
	private Vector3 OriginalPos;
	private Quaternion OriginalRot;
	private TKMessageBox _msgBox;
	
	public float ShakeIntensity;
	
	private bool Shaking;
	
	private void OnEnable() {
		
	}
	
	private void OnDisable() {
		
	}
	
	private void OnDestroy() {
		
	}
	
	// Use this for initialization
	void Start () {
		Shaking = false;
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake() {
		if(GlobalGameState.Instance.IsLowLevelOfDetail) {
			Debug.Log("Setting Low Level of Detail");
			GameObject[] Dels = GameObject.FindGameObjectsWithTag("DisableLowLOD");
			
			for(int i = 0; i < Dels.Length; i++) {
				// Objects tagged DisableLowLOD are deactivated only when the game runs at low
				// detail.
				Dels[i].SetActive(false);
			}
		}
		
		if(GlobalGameState.Instance.Settings != null) {
			// Master volume comes from the stored SFX option.
			AudioListener.volume = (float)GlobalGameState.Instance.Settings["Options"].Obj["SFX"].Number;
		}
		
		_msgBox = FindObjectOfType(typeof(TKMessageBox)) as TKMessageBox;
		if(GlobalGameState.Instance.Settings == null || !GlobalGameState.Instance.SettingsLoaded) {
			_msgBox.ShowAlert("We were unable to load\nthe default settings", "OK", null);
		}
		
		GoSpline MenuRoute = new GoSpline(Waypoints, false);
		
		// Makes one pass along the spline with ease-out, and the completion callback begins the
		// shake.
		_tween = Go.to(transform, duration, new TweenConfig()
			.positionPath(MenuRoute, false, LookAtType.TargetTransform, LookAtTarget)
			.setIterations(1)
			.setEaseType(EaseType.QuadOut)
			.onComplete(delegate(AbstractTween _tweenDummy) {
				DoShake();
				}
			)
		);
	}
	
	// Update is called once per frame
	void Update () {
		if(Shaking) {
			// A new leg starts only when the previous tween has stopped. This gives a chain of
			// 2-second linear moves to random points within ShakeIntensity of OriginalPos.
			if(_tween.state != TweenState.Running) {
				
				Vector3 newPos = OriginalPos + Random.insideUnitSphere * ShakeIntensity;
				_tween = Go.to(transform, 2, new TweenConfig()
				               .position(newPos, false)
				               .setEaseType(EaseType.Linear)
				               .setIterations(1)
				);
			}
		}
	}
	
	public void DoShake() {
		// Records the rest pose so StopShake can snap back to it.
		OriginalPos = transform.position;
		OriginalRot = transform.rotation;
		Shaking = true;
	}
	
	public void StopShake() {
		_tween.complete();
		transform.position = OriginalPos;
		transform.rotation = OriginalRot;
		
		Shaking = false;
	}
	
	// Camera Follow
	public void ShowOptions() {
		// Ignores the request during a flight or transition, when no shake is running.
		if(!Shaking) { return; }
		else {
			StopShake();
		}
		
		// Saved so ShowMainMenu can return to this position.
		MainRotation = transform.localRotation.eulerAngles;
		MainPosition = transform.localPosition;
		
		_tween = Go.to(transform, duration, new TweenConfig()
			.rotation(OptionsRotation, true)
			.position(OptionsPosition, false)
			.setIterations(1)
			.setEaseType(EaseType.CircInOut)
			.onComplete(delegate(AbstractTween _tweenDummy) {
				DoShake();
				}
			)
		);
	}
	
	public void ShowMainMenu() {
		if(!Shaking) { return; }
		else {
			StopShake();
		}
		
		_tween = Go.to(transform, duration, new TweenConfig()
			.rotation(-1f * OptionsRotation, true)
			.position(MainPosition, false)
			.setIterations(1)
			.setEaseType(EaseType.CircInOut)
			.onComplete(delegate(AbstractTween _tweenDummy) {
				DoShake();
				}
			)
		);
	}
	
	private void LateUpdate() {
	}
	
	private bool VectorsEqual(Vector3 v1, Vector3 v2, float percentDifference) {
		if((v1 - v2).sqrMagnitude <= (v1 * percentDifference).sqrMagnitude) {
			return true;
		}
		return false;
	}
}
