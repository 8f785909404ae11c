/*
 * Runs a crane claw as a four-state machine driven by two levers. The move lever starts it
 * shuttling between ReloadPosition and MoveRightPosition. The drop lever opens and recloses the
 * claws wherever the claw stands; the claw then returns to ReloadPosition and spawns a new
 * SteelCrate before going idle. The lever handlers change only the state and the sound, and Update
 * performs all motion each frame according to _clawState.
 */
using UnityEngine;

public class TKTheClaw : MonoBehaviour
{
    private enum ClawStateEnum
    {
        LoadedAndIdle = 1,
        Moving = 2,
        Reloading = 3,
        Dropping = 4
    }

    public TKLever MoveReceiver;
    public TKLever DropReceiver;
    private AudioSource _audio;
    public AudioClip clipMoveLoop;
    public AudioClip clipClawOpen;
    public Transform leftClaw, rightClaw;

    public float MoveSpeed;
    public Vector3 ReloadPosition;
    public Vector3 MoveRightPosition;

    public GameObject SteelCrate;
    public Vector3 CrateDropPosition;

    /// <summary>
    /// True except between the end of a drop and the new crate's spawn, so a drop lever pull during
    /// Reloading leaves the state unchanged.
    /// </summary>
    private bool _isLoaded;
    private ClawStateEnum _clawState;
    private bool _movingRight;
    private bool _clawOpen;

    private Quaternion _leftClosedRotation, _leftOpenRotation,
                       _rightClosedRotation, _rightOpenRotation;
    private Vector3 _targetPosition;

    private void Start()
    {
        _clawState = ClawStateEnum.LoadedAndIdle;
        _movingRight = true;
        _clawOpen = false;
        _isLoaded = true;
        
        _leftClosedRotation = leftClaw.rotation;
        _rightClosedRotation = rightClaw.rotation;

        // The open pose keeps the y and z angles of the closed pose and sets x to zero. The closed
        // poses are the world rotations found at Start.
        _leftOpenRotation = Quaternion.Euler(0, leftClaw.rotation.eulerAngles.y, leftClaw.rotation.eulerAngles.z);
        _rightOpenRotation = Quaternion.Euler(0, rightClaw.rotation.eulerAngles.y, rightClaw.rotation.eulerAngles.z);

        // The levers must be assigned before Start runs, because subscribing goes through both
        // references.
        MoveReceiver.OnActivate += this.HandleMoveReceiverOnActivate;
        MoveReceiver.OnDeactivate += this.HandleMoveReceiverOnDeactivate;
        DropReceiver.OnActivate += this.HandleDropReceiverOnActivate;
        DropReceiver.OnDeactivate += this.HandleDropReceiverOnDeactivate;

        _audio = this.gameObject.AddComponent<AudioSource>();
        _audio.volume = 0.6f;
        _audio.minDistance = 20;
        _audio.maxDistance = 500;
    }

    void HandleDropReceiverOnDeactivate(Transform sender)
    {

    }
    /// <summary>
    /// Replaces whatever clip is playing, including the move loop, with a single play of
    /// clipClawOpen, even when the claw is not loaded.
    /// </summary>
    void HandleDropReceiverOnActivate(Transform sender)
    {
        if (_audio.isPlaying)
        {
            _audio.Stop();
        }
        _audio.clip = clipClawOpen;
        _audio.loop = false;
        _audio.Play();

        TKUtil.Log("Drop Lever Activated");
        // From LoadedAndIdle or Moving this goes straight to Dropping, so any shuttle motion stops
        // where the claw is.
        if (_isLoaded)
        {
            this._clawState = ClawStateEnum.Dropping;
        }

        // The lever's ResetLever runs one second later through Unity's Invoke.
        DropReceiver.Invoke("ResetLever", 1f);
    }

    void HandleMoveReceiverOnDeactivate(Transform sender)
    {

    }
    void HandleMoveReceiverOnActivate(Transform sender)
    {
        if (_audio.isPlaying)
        {
            _audio.Stop();
        }
        _audio.clip = clipMoveLoop;
        _audio.loop = true;
        _audio.Play();

        TKUtil.Log("Move Lever Activated");
        // Only an idle, loaded claw starts moving. Later pulls restart the move sound but leave
        // the state unchanged.
        if (this._clawState == ClawStateEnum.LoadedAndIdle)
        {
            this._clawState = ClawStateEnum.Moving;
            this._movingRight = true;
        }

        MoveReceiver.Invoke("ResetLever", 1f);
    }

    private void Update()
    {
        // Moving has no end of its own: the claw shuttles until a drop pull changes the state.
        if (this._clawState == ClawStateEnum.Moving)
        {
            // Move and change directions at the end of the path.
            if (_movingRight)
            {
                this.transform.position = Vector3.MoveTowards(this.transform.position, this.MoveRightPosition, this.MoveSpeed * Time.deltaTime);
                if (TKUtil.VectorsEqual(this.transform.position, this.MoveRightPosition, 0.01f))
                {
                    this._movingRight = false;
                }
            }
            else
            {
                this.transform.position = Vector3.MoveTowards(this.transform.position, this.ReloadPosition, this.MoveSpeed * Time.deltaTime);
                if (TKUtil.VectorsEqual(this.transform.position, this.ReloadPosition, 0.01f))
                {
                    this._movingRight = true;
                }
            }
        }

        else if (this._clawState == ClawStateEnum.Dropping)
        {
            if (!this._clawOpen)
            {
                // RotateTowards turns at most 20 degrees per second and does not overshoot, so
                // opening by 60 degrees takes about 3 s. Only the left claw decides when each half
                // of the drop ends.
                leftClaw.rotation = Quaternion.RotateTowards(leftClaw.rotation, this._leftOpenRotation, 20 * Time.deltaTime);
                rightClaw.rotation = Quaternion.RotateTowards(rightClaw.rotation, this._rightOpenRotation, 20 * Time.deltaTime);

                if (leftClaw.rotation == this._leftOpenRotation)
                {
                    this._clawOpen = true;
                }
            }
            else if (this._clawOpen)
            {
                leftClaw.rotation = Quaternion.RotateTowards(leftClaw.rotation, this._leftClosedRotation, 20 * Time.deltaTime);
                rightClaw.rotation = Quaternion.RotateTowards(rightClaw.rotation, this._rightClosedRotation, 20 * Time.deltaTime);

                // Quaternion == allows for float rounding, so closing ends once the left claw is
                // back at the stored rotation.
                if (leftClaw.rotation == this._leftClosedRotation)
                {
                    this._clawOpen = false;
                    this._clawState = ClawStateEnum.Reloading;
                    this._isLoaded = false;
                }
            }
        }

        else if (this._clawState == ClawStateEnum.Reloading)
        {
            // The claw returns from wherever it dropped. On arrival the crate is created at
            // CrateDropPosition with a 270-degree z rotation, and the claw is ready for another
            // drop.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.ReloadPosition, this.MoveSpeed * Time.deltaTime);
            if (TKUtil.VectorsEqual(this.transform.position, this.ReloadPosition, 0.01f))
            {
                Instantiate(SteelCrate, CrateDropPosition, Quaternion.Euler(0, 0, 270));
                this._isLoaded = true;
                this._clawState = ClawStateEnum.LoadedAndIdle;
            }
        }
    }
}
