/*
 * Runs a boss fight as a timed state machine. In Idle, Update waits TimeBetweenAttacks and then
 * schedules, through Invoke, a smash by the arm opposite the last one. Each attack method plays
 * its animation and sounds and schedules BossIdle, which restarts the wait. HitByCrate disables
 * each arm it hits; once both arms are gone, the boss switches to laser sweeps that alternate
 * sides. A head hit starts the death state, after which Update sends the win messages once.
 */
using UnityEngine;

public class TKBossScript : MonoBehaviour {
	
	public Transform GreenIndicator;
	public Transform DeathTrigger;
	
	public RayEmitter LaserEmittor;
	
	public Vector3 LeftGIPosition;
	public Vector3 RightGIPosition;
	public Vector3 LeftDTPosition;
	public Vector3 RightDTPosition;
	
	public Vector3 BossFallPosition;
	public Vector3 BossFallRotation;
	
	public float TimeBetweenAttacks = 3.5f;
	public float BossZLocation = 6.5f;
	
	public AudioClip clipBossSwing;
	public AudioClip clipBossDie;
	public AudioClip clipBossArmRaise;
	public AudioClip clipBossReset;
	public AudioClip clipDrPFinalForm;
	public AudioClip clipCrateExplode;	
	public AudioClip clipDrPSing;	
	public AudioClip clipDrPPunch;	
	
	/// <summary>
	/// Idle is the only state in which Update starts attacks. None leaves the boss inactive until
	/// BossIdle or ReturnToIdle is called. Dead makes pending attack and BossIdle calls return
	/// early.
	/// </summary>
	private enum BossStateEnum { Idle = 1, LeftAttack, RightAttack, Dead, None };
	
	private Quaternion _laserLeftRotation;
	private Quaternion _laserRightRotation;
	private Quaternion _laserHomeRotation;
	private Quaternion _laserTargetRotation;
	
	private bool _isLaserActive = false;
	
	private bool _leftArmActive = true;
	private bool _rightArmActive = true;
	
	private Animation _animation;
	private AudioSource _audio;
	private AudioSource _profAudio;	

	private float _startTime;
	
	private BossStateEnum _lastAttack;
	private BossStateEnum _bossState;
	
	private Transform _player;
	private Transform _gameState;

	public bool IsHeadVulnerable { get { return !_leftArmActive && !_rightArmActive; } }
	
	// Use this for initialization
	void Start () {
		_audio = gameObject.AddComponent<AudioSource>();
		_audio.volume = 1f;
		_audio.minDistance = 20f;
		_audio.maxDistance = 500f;

		_profAudio = gameObject.AddComponent<AudioSource>();
		_profAudio.volume = 1f;
		_profAudio.minDistance = 20f;
		_profAudio.maxDistance = 500f;
	}
	
	void Awake() {
		_player = GameObject.Find("Kyle").transform;
		_gameState = GameObject.Find("GameState").transform;
		
		_animation = GetComponent<Animation>();
		
		_bossState = BossStateEnum.None;
		// Seeding with RightAttack makes the first smash a left-hand one.
		_lastAttack = BossStateEnum.RightAttack;
		
		_leftArmActive = true;
		_rightArmActive = true;
		
		_laserHomeRotation = Quaternion.Euler(30, 180, 0);
		// LookAt is used only to capture the rotations aimed at the two sweep end points. The
		// emitter is left facing the second point until a laser attack resets it to the home
		// rotation.
		LaserEmittor.transform.LookAt(new Vector3(10, .2f, -1));
		_laserLeftRotation = LaserEmittor.transform.rotation;
		
		LaserEmittor.transform.LookAt(new Vector3(-8, .2f, -1));
		_laserRightRotation = LaserEmittor.transform.rotation;
		_isLaserActive = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		// With the default 3.5 s, an attack is chosen on the first frame more than 3.5 s after
		// _startTime was set.
		if (_bossState == BossStateEnum.Idle && Time.time > _startTime + TimeBetweenAttacks) {
			
			if (_lastAttack == BossStateEnum.LeftAttack) {
				
				if (_rightArmActive) { // Right Attack
					GreenIndicator.position = LeftGIPosition;
					// Timed from this frame, the smash starts at 2 s, and SetMarkers runs at 3.5 s
					// and places the death trigger for 0.7 s.
					Invoke("SetMarkers", 1.5f + 2f);
					Invoke("RightHandAttack", 2f);
					_bossState = BossStateEnum.RightAttack;
				} else {
					// A destroyed arm's turn is skipped by flipping _lastAttack. If the other arm
					// is alive, it attacks on the next frame; if both arms are gone, the laser
					// branch below reads the flipped value in this same frame.
					_lastAttack = BossStateEnum.RightAttack;
				}
				
			} else if (_lastAttack == BossStateEnum.RightAttack) {
				
				if (_leftArmActive) { // Left Attack
					GreenIndicator.position = RightGIPosition;
					Invoke("SetMarkers", 1.5f + 2f);
					Invoke("LeftHandAttack", 2f);
					_bossState = BossStateEnum.LeftAttack;
				} else {
					_lastAttack = BossStateEnum.LeftAttack;
					
				}
				
			} 
			
			// With both arms gone, the flip above makes the laser sides alternate: after a left
			// laser the flip gives RightAttack, so the right laser is scheduled next.
			if (!_rightArmActive && !_leftArmActive) {
				
				// A sweep still in progress blocks a new laser, even after Idle has been reached
				// again.
				if (!_isLaserActive) {
					
					if (_lastAttack == BossStateEnum.LeftAttack) {
						GreenIndicator.position = RightGIPosition;
						Invoke("RemoveDTMarker", 4.5f); //We want it to stay a little longer while boss is raising the laser
						Invoke("LeftLaserAttack", 2f);
						_bossState = BossStateEnum.LeftAttack;
					} else if (_lastAttack == BossStateEnum.RightAttack) {
						GreenIndicator.position = LeftGIPosition;
						Invoke("RemoveDTMarker", 4.5f);
						Invoke("RightLaserAttack", 2f);
						_bossState = BossStateEnum.RightAttack;
					}
				}
				
			}
		}
	
		// Update Laser Beam
		if (_isLaserActive == true) {
			// The laser turns at most 10 degrees per second toward the target, and the beam
			// switches off once the Euler angles match within 0.01.
			LaserEmittor.transform.rotation = Quaternion.RotateTowards(LaserEmittor.transform.rotation, _laserTargetRotation, 10 * Time.deltaTime);
			if (TKUtil.VectorsEqual(_laserTargetRotation.eulerAngles, LaserEmittor.transform.rotation.eulerAngles, 0.01f)) {
				LaserEmittor.IsActive = false;
				_isLaserActive = false;
			}
		}
		
		// Boss is Dead
		if (_bossState == BossStateEnum.Dead && Time.time > _startTime + 5) {
			
			
			if (_player != null) {
				_player.SendMessage("OnVictory");	
			}
			
			if (_gameState != null) {
				_gameState.SendMessage("OnWin");	
			}
			_bossState = BossStateEnum.None;
		} 
	}
	
	void PlayAudioClip (AudioClip clip, float volumeMultiplier) {
		if (clip != null) {
			_audio.PlayOneShot(clip, volumeMultiplier);	
		}
	}
	
	void PlayProfessorAudioClip (AudioClip clip, float volumeMultiplier) {
		if (clip != null) {
			_profAudio.PlayOneShot(clip, volumeMultiplier);	
		}
	}
	
	public void TwoHandedSmash() {
		transform.position = new Vector3(transform.position.x, transform.position.y, BossZLocation);
		
		TKUtil.Log("Two Handed Smash!");
		_animation["both hand smash"].wrapMode = WrapMode.ClampForever;
		_animation["both hand smash"].speed = .7f;
		_animation.CrossFade("both hand smash");
		PlayProfessorAudioClip(clipDrPSing, .7f);
		// At speed 0.7 the clip lasts length / 0.7 seconds. For a 2 s clip, BossIdle runs after
		// about 2.86 + 1 = 3.86 s.
		Invoke("BossIdle", _animation["both hand smash"].length / .7f + 1f);
	}
	
	public void BossIdle() {
		// Pending Invokes can still fire after death. This guard, like those in the attack
		// methods, keeps them from leaving the Dead state.
		if (_bossState == BossStateEnum.Dead) {
			return;	
		}
		
		PlayAudioClip(clipBossReset, .5f);
		_animation["Idle"].wrapMode = WrapMode.ClampForever;
		_animation["Idle"].speed = 1f;
		_animation.CrossFade("Idle");
		_startTime = Time.time;
		_bossState = BossStateEnum.Idle;
	}
	
	public void ReturnToIdle() {
		_startTime = Time.time;
		_bossState = BossStateEnum.Idle;
	}
	
	public void RightLaserAttack() {
		if (_bossState == BossStateEnum.Dead) {
			return;	
		}
		
		LaserEmittor.transform.rotation = _laserHomeRotation;
		LaserEmittor.IsActive = true;
		_isLaserActive = true;
		
		_laserTargetRotation = _laserRightRotation;
		_lastAttack = BossStateEnum.RightAttack;
		_bossState = BossStateEnum.RightAttack;
		// BossIdle at 3 s may restart the idle timer before the sweep reaches its target; the
		// sweep's length depends on the angle to turn.
		Invoke("BossIdle", 3f);
	}
	
	public void LeftLaserAttack() {
		if (_bossState == BossStateEnum.Dead) {
			return;	
		}
		
		LaserEmittor.transform.rotation = _laserHomeRotation;
		LaserEmittor.IsActive = true;
		_isLaserActive = true;
		
		
		_laserTargetRotation = _laserLeftRotation;
		_lastAttack = BossStateEnum.LeftAttack;
		_bossState = BossStateEnum.LeftAttack;
		Invoke("BossIdle", 3f);
	}
	
	public void RightHandAttack() {
		if (_bossState == BossStateEnum.Dead) {
			return;	
		}
		
		PlayAudioClip(clipBossArmRaise, .5f);
		Invoke("PlaySwingSound", .7f);
		TKUtil.Log("Right Hand Attack!");
		_animation["right smash"].wrapMode = WrapMode.ClampForever;
		_animation["right smash"].speed = 1f;
		_animation.CrossFade("right smash");
		_lastAttack = BossStateEnum.RightAttack;
		_bossState = BossStateEnum.RightAttack;
		Invoke("BossIdle", _animation["right smash"].length + 1f);
	}
	
	public void LeftHandAttack() {
		if (_bossState == BossStateEnum.Dead) {
			return;	
		}
		
		PlayAudioClip(clipBossArmRaise, .5f);
		Invoke("PlaySwingSound", .7f);
		TKUtil.Log("Left Hand Attack!");
		_animation["left smash"].wrapMode = WrapMode.ClampForever;
		_animation["left smash"].speed = 1f;
		_animation.CrossFade("left smash");
		_lastAttack = BossStateEnum.LeftAttack;
		_bossState = BossStateEnum.LeftAttack;
		Invoke("BossIdle", _animation["left smash"].length + 1f);
	}
	
	void PlaySwingSound() {
		PlayAudioClip(clipBossSwing, .5f);		
	}
	
	public void HitByCrate(TKBossArm.BodyPartEnum bodyPart) {	
		PlayAudioClip(clipCrateExplode, .6f);
		
		if (bodyPart == TKBossArm.BodyPartEnum.LeftArm) {
			_leftArmActive = false;		
		}
		
		if (bodyPart == TKBossArm.BodyPartEnum.RightArm) {
			_rightArmActive = false;		
		}
		
		if (bodyPart == TKBossArm.BodyPartEnum.Head) {
			BossDead();	
		}
		
		// The clip plays on each crate hit while both arms are gone and the head has not been hit.
		if (!_leftArmActive && !_rightArmActive && _bossState != BossStateEnum.Dead) {
			PlayProfessorAudioClip(clipDrPFinalForm, .7f);	
		}
	}
	
	public void KyleHitByArm() {
		GameObject.Find("Kyle").SendMessage("OnDeath");
	}
	
	void SetMarkers() {
		
		if (_lastAttack == BossStateEnum.LeftAttack) {
			if (_leftArmActive) {
				// This runs 1.5 s after the attack method set _lastAttack, so the trigger goes to
				// the side now attacking. Nothing is placed if that arm is already destroyed.
				DeathTrigger.position = LeftDTPosition;
			}
			
		} else {
			if (_rightArmActive) {
				DeathTrigger.position = RightDTPosition;
			}
		}
		
		Invoke("RemoveDTMarker", .7f);
	}
	
	
	public void RemoveDTMarker() {
		DeathTrigger.position = new Vector3(0, -100, 0);	
		GreenIndicator.position = new Vector3(0, -100, 0);
	}
	
	public void EndGame() {
		GameObject.Find("GameState").GetComponent<TKGameState>().OnWin();	
	}
	
	void BossDead() {
		PlayAudioClip(clipBossDie, .6f);
		TKUtil.Log("Boss Has Died!");
		_animation["dead"].wrapMode = WrapMode.ClampForever;
		_animation["dead"].speed = 1f;
		_animation.CrossFade("dead");
		
		_bossState = BossStateEnum.Dead;
		_startTime = Time.time;
		
	}

}
