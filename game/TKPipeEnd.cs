/*
 * Handles one end of a pipe and how it joins an end of another pipe through trigger overlaps. Two
 * compatible ends can join when the other pipe is flowing, either in OnTriggerEnter or in
 * OnTriggerStay for an overlap marked dirty. The join snaps this pipe onto the other, locks it in
 * place, copies the other pipe's flow, fire and substance, and closes both ends so no particles
 * show at the joint. ConnectFlow and DisconnectFlow forward flow along _backSideConnectedPipeEnd
 * links, and Update keeps this pipe's IsFlowing in step with the joined pipe. OnTriggerExit undoes
 * the join and reopens both ends.
 */
using System;
using UnityEngine;

public class TKPipeEnd : MonoBehaviour
{
    /// <summary>
    /// These are direction bits. Start maps only single-bit values to an accepted type, so a
    /// combined value leaves AcceptsPipeType at zero, and no end with a nonzero PipeType can
    /// connect with it in either direction.
    /// </summary>
    [Flags]
    public enum PipeTypeEnum
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
    }

    public PipeTypeEnum PipeType;
    public Vector3 ParticleDirection = Vector3.zero;
    public bool IsCrackOrSprinkler;

    private TKPipe _parentPipe;
    public bool _isOpen;
    /// <summary>
    /// True when this end is the one through which its pipe receives flow from a joined pipe.
    /// Update switches the pipe off if this is set while nothing is joined.
    /// </summary>
    public bool _isFlowingIn;
    private bool _isParticleActive;
    private PipeTypeEnum _pipeTypeAccepts;
    public TKPipeEnd _connectedPipeEnd;
    /// <summary>
    /// Another pipe's end, flowing in, that overlapped this one. ConnectFlow and DisconnectFlow are
    /// passed on to it, so a chain of these links carries flow across several pipes.
    /// </summary>
    public TKPipeEnd _backSideConnectedPipeEnd;
    private float _startTime;
    private bool _isPreRunConnection;
    /// <summary>
    /// Set when an overlapping pipe end could not be joined on entry. While it stays set,
    /// OnTriggerStay retries the join on every physics step of the overlap.
    /// </summary>
    private bool _dirtyPipeConnected;
    private Transform _particleInstance;

   

    public TKPipe ParentPipe
    {
        get
        {
            return this._parentPipe;
        }
    }

    public bool IsOpen
    {
        get
        {
            return this._isOpen;
        }
        set
        {
            _isOpen = value;
        }
    }

    public bool IsFlowingIn
    {
        get
        {
            return _isFlowingIn;
        }
        set
        {
            _isFlowingIn = value;
        }
    }

    public bool IsParticleActive
    {
        get
        {
            return this._isParticleActive;
        }
        set
        {
            _isParticleActive = value;
        }
    }

    public Transform ParticleInstance
    {
        get
        {
            return this._particleInstance;
        }

        set
        {   
            _particleInstance = value;
        }
    }

    public TKPipeEnd ConnectedPipeEnd
    {
        get
        {
            return this._connectedPipeEnd;
        }
        set
        {
            _connectedPipeEnd = value;
        }
    }

    public TKPipeEnd.PipeTypeEnum AcceptsPipeType
    {
        get
        {
            return this._pipeTypeAccepts;
        }
    }

    // Use this for initialization
    void Start()
    {
        this._startTime = Time.time;
        
        // Expects this end to be a direct child of an object with TKPipe; otherwise ParentPipe
        // stays null.
        _parentPipe = transform.parent.GetComponent<TKPipe>();
        _isOpen = true;
        _isFlowingIn = false;
        _isParticleActive = false;
        _dirtyPipeConnected = false;

        /******** Set pipe types from what connections they accept ********/

        if (PipeType == PipeTypeEnum.Down)
        {
            _pipeTypeAccepts = PipeTypeEnum.Up;
        }

        if (PipeType == PipeTypeEnum.Up)
        {
            _pipeTypeAccepts = PipeTypeEnum.Down;
        }

        if (PipeType == PipeTypeEnum.Left)
        {
            _pipeTypeAccepts = PipeTypeEnum.Right;
        }

        if (PipeType == PipeTypeEnum.Right)
        {
            _pipeTypeAccepts = PipeTypeEnum.Left;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // First case: the pipe this end is joined to has stopped, so flow through the joint stops
        // here too.
        if (_connectedPipeEnd != null &&
            _connectedPipeEnd.ParentPipe.IsFlowing == false &&
            ParentPipe.IsFlowing == true)
        {
            TKUtil.Log("Turning Flow Off Of " + transform.name);

            ParentPipe.IsFlowing = false;
        }
        else if (_connectedPipeEnd == null && _isFlowingIn == true)
        {
            // Second case: this end still claims to receive flow but nothing is joined, so the
            // pipe is switched off.
            TKUtil.Log("Turning Flow Off Of " + transform.name);
            ParentPipe.IsFlowing = false;
        }
        else if (_connectedPipeEnd != null &&
            _connectedPipeEnd.ParentPipe.IsFlowing == true &&
            ParentPipe.IsFlowing == false)
        {
            // Third case: the joined pipe is flowing again while this one is not, so flow resumes
            // here and is forwarded down the backside chain.
            ConnectFlow();
        }
    }

    public void CloseEnd()
    {
        _isOpen = false;
        // Particles are always stopped on close. OpenEnd's restart, by contrast, only shows
        // particles if the pipe is flowing.
        _parentPipe.StopParticleSystem(this);
    }

    public void OpenEnd()
    {
        _isOpen = true;
        _parentPipe.StartParticleSystem(this);
    }

    public void DisconnectFlow()
    {
        // Recurses end by end along the backside links and switches off each pipe it reaches.
        _isFlowingIn = false;
        ParentPipe.IsFlowing = false;
        TKUtil.Log("Flow Disconnected from: " + ParentPipe.transform.name);
        if (_backSideConnectedPipeEnd != null)
        {
            _backSideConnectedPipeEnd.DisconnectFlow();
        }
    }

    public void ConnectFlow()
    {
        _isFlowingIn = true;
        ParentPipe.IsFlowing = true;
        if (_backSideConnectedPipeEnd != null)
        {
            _backSideConnectedPipeEnd.ConnectFlow();
        }
    }

    void OnTriggerEnter(Collider otherEnd)
    {
        if (IsCrackOrSprinkler == true)
        {
            return;
        }

        // Trigger colliders that are not pipe ends leave otherPipeEnd null, and none of the
        // branches below act on them.
        TKPipeEnd otherPipeEnd = otherEnd.gameObject.GetComponent<TKPipeEnd>();

        if (otherPipeEnd != null && otherPipeEnd.IsFlowingIn == true)
        {
            // An end that is flowing in becomes the backside link only if this pipe is not flowing
            // and no link exists yet.
            if (_backSideConnectedPipeEnd == null && otherPipeEnd.ParentPipe.IsFlowing == false)
            {
                // The other end's accepted type must contain this end's type. A Left end (2)
                // against a Right end, which accepts Left (2), gives 2 & 2 == 2 and passes; an Up
                // end (4) against the same Right end gives 2 & 4 == 0 and fails.
                if ((otherPipeEnd.AcceptsPipeType & this.PipeType) == this.PipeType)
                {
                    _backSideConnectedPipeEnd = otherPipeEnd;
                    TKUtil.Log("Backend Pipe of " + ParentPipe.transform.name + " Connected to " + _backSideConnectedPipeEnd.ParentPipe.transform.name);
                }
            }
        }
        else if (otherPipeEnd != null)
        {
            // Any other pipe end that is not flowing in marks the overlap dirty, so OnTriggerStay
            // keeps re-examining it.
            _dirtyPipeConnected = true;
        }

        // A pipe that already flows never snaps onto another; only the non-flowing pipe moves to
        // join a flowing one.
        if (ParentPipe.IsFlowing == true)
        {
            return;
        }

        if (otherPipeEnd != null && otherPipeEnd.ParentPipe.IsFlowing == true && otherPipeEnd.IsOpen == true)
        {
            TKUtil.Log("TRACEIN->TKPipeEnd->OnTriggerEnter()");

            TKPipe otherPipe = otherPipeEnd.ParentPipe;

            //if the ends are the right types
            if ((otherPipeEnd.AcceptsPipeType & this.PipeType) == this.PipeType)
            {
                // This is the offset between the two collider centres. Adding it to the rigidbody
                // position moves the whole pipe so that this end's centre lands on the other's.
                Vector3 move = otherPipeEnd.collider.bounds.center - collider.bounds.center;

                if (_parentPipe.IsStatic == false)
                {
                    _parentPipe.rigidbody.position = _parentPipe.rigidbody.position + move;
                    TeleKinesis tk = _parentPipe.transform.GetComponent<TeleKinesis>();
                    if (tk != null)
                    {
                        // Pipes held by TeleKinesis are locked through it. Other pipes are
                        // untagged and made kinematic without gravity, so physics no longer moves
                        // them.
                        tk.positionLocked(true);
                    }
                    else {
                        _parentPipe.tag = "Untagged";
                        _parentPipe.rigidbody.useGravity = false;
                        _parentPipe.rigidbody.isKinematic = true;
                    }
                }

                ConnectedPipeEnd = otherPipeEnd;

                // The joining pipe takes over the other pipe's flow, fire and substance, so a pipe
                // joined to a burning gas pipe burns as well.
                _parentPipe.IsFlowing = otherPipe.IsFlowing;
                _parentPipe.IsOnFire = otherPipe.IsOnFire;
                _parentPipe.Substance = otherPipe.Substance;
                _isFlowingIn = true;

                // Closing both ends removes the particles at the joint. Open ends elsewhere on
                // this pipe start theirs on the next FixedUpdate, because IsFlowing is now set.
                CloseEnd();
                otherPipeEnd.CloseEnd();

                if (_backSideConnectedPipeEnd != null)
                {
                    // Flow is pushed on to any end already linked behind this one.
                    _backSideConnectedPipeEnd.ConnectFlow();
                }

                TKUtil.Log("Pipes Connected ( " + ParentPipe.transform.name + " + " + ConnectedPipeEnd.ParentPipe.transform.name + " --- Trigger Enter");
            }
        }
        else if (otherPipeEnd != null 
            && otherPipeEnd.ParentPipe.IsFlowing == false 
            && otherPipeEnd.IsOpen == true 
            && _parentPipe.IsFlowing == false 
            && (otherPipeEnd.AcceptsPipeType & this.PipeType) == this.PipeType)
        {
            _dirtyPipeConnected = true;

        }

    }

    void OnTriggerStay(Collider otherEnd)
    {
        if (IsCrackOrSprinkler == true)
        {
            return;
        }

        if (_dirtyPipeConnected == true)
        {
            TKPipeEnd otherPipeEnd = otherEnd.gameObject.GetComponent<TKPipeEnd>();

            if (otherPipeEnd != null && otherPipeEnd.IsFlowingIn == true)
            {
                if (_backSideConnectedPipeEnd == null)
                {
                    if ((otherPipeEnd.AcceptsPipeType & this.PipeType) == this.PipeType)
                    {
                        _backSideConnectedPipeEnd = otherPipeEnd;
                        TKUtil.Log("Backend Pipe of " + ParentPipe.transform.name + " Connected to " + _backSideConnectedPipeEnd.ParentPipe.transform.name);
                    }
                }
                // This return means that, while the overlap is dirty, an end that is flowing in is
                // only linked here and never joined.
                return;
            }
            else if (ParentPipe.IsFlowing == true)
            {
                return;
            }

            if (otherPipeEnd != null && otherPipeEnd.ParentPipe.IsFlowing == true && otherPipeEnd.IsOpen == true)
            {
                TKPipe otherPipe = otherPipeEnd.ParentPipe;
                   
                //if the ends are the right types
                if ((otherPipeEnd.AcceptsPipeType & this.PipeType) == this.PipeType)
                {
                    // Clearing the flag first ends the retries once the join goes ahead.
                    _dirtyPipeConnected = false;
                    Vector3 move = otherPipeEnd.collider.bounds.center - collider.bounds.center;

                    if (_parentPipe.IsStatic == false)
                    {
                        _parentPipe.rigidbody.position = _parentPipe.rigidbody.position + move;
                        TeleKinesis tk = _parentPipe.transform.GetComponent<TeleKinesis>();
                        if (tk != null)
                        {
                            tk.positionLocked(true);
                        }
                        else {
                            _parentPipe.tag = "Untagged";
                            _parentPipe.rigidbody.useGravity = false;
                            _parentPipe.rigidbody.isKinematic = true;
                        }
                    }

                    ConnectedPipeEnd = otherPipeEnd;

                    _parentPipe.IsFlowing = otherPipe.IsFlowing;
                    _parentPipe.IsOnFire = otherPipe.IsOnFire;
                    _parentPipe.Substance = otherPipe.Substance;

                    TKUtil.Log("Pipes Connected ( " + ParentPipe.transform.name + " + " + ConnectedPipeEnd.ParentPipe.transform.name + " --- Trigger Stay");

                    if (otherPipeEnd.IsFlowingIn == true)
                    {
                        _isFlowingIn = false;
                    }
                    else
                    {
                        _isFlowingIn = true;
                    }

                    // Unlike the entry path, this join does not call ConnectFlow on the backside
                    // link.
                    CloseEnd();
                    otherPipeEnd.CloseEnd();
                }
            }
        }
    }

    void OnTriggerExit(Collider otherEnd)
    {
        if (IsCrackOrSprinkler == true)
        {
            return;
        }

        TKPipeEnd otherPipeEnd = otherEnd.gameObject.GetComponent<TKPipeEnd>();

        // Losing the backside link switches off flow along the whole chain behind this end before
        // the link is dropped.
        if (otherPipeEnd != null && _backSideConnectedPipeEnd != null && otherPipeEnd.GetInstanceID() == _backSideConnectedPipeEnd.GetInstanceID())
        {
            _backSideConnectedPipeEnd.DisconnectFlow();
            _backSideConnectedPipeEnd = null;
        }

        if (otherPipeEnd != null && _connectedPipeEnd != null && otherPipeEnd.GetInstanceID() == _connectedPipeEnd.GetInstanceID())
        {
            TKUtil.Log("Pipe Disconnected!");
            TKPipe otherPipe = otherPipeEnd.ParentPipe;
            _dirtyPipeConnected = false;
            TKUtil.Log("Pipes Disconnected ( " + ParentPipe.transform.name + " + " + otherPipeEnd.ParentPipe.transform.name + " --- Trigger Exit");
            ConnectedPipeEnd = null;
            // Only a pipe that was receiving flow through this end is switched off.
            if (_isFlowingIn == true)
            {
                _parentPipe.IsFlowing = false;
            }

            TeleKinesis tk = _parentPipe.transform.GetComponent<TeleKinesis>();
            // Only pipes held by TeleKinesis are unlocked. A pipe made kinematic by the fallback
            // on join stays kinematic and untagged.
            if (_parentPipe.IsStatic == false && tk != null)
            {
                tk.positionUnlocked();
            }

            _isFlowingIn = false;

            // Reopening both ends restarts particles at whichever of the two pipes is still
            // flowing.
            OpenEnd();
            otherPipeEnd.OpenEnd();

            if (_backSideConnectedPipeEnd != null)
            {
                // The loss of flow is then passed down the chain behind this end.
                _backSideConnectedPipeEnd.DisconnectFlow();
            }
        }
    }
}
