/*
 * Drives one pipe's flow visuals. While IsFlowing is true, FixedUpdate spawns a particle object at
 * each open TKPipeEnd that has none; when flow stops, it stops those objects and schedules them
 * for destruction. The chosen effect depends on Substance and IsOnFire, so GasCaughtFire and
 * PutOutFire restart each open end to swap effects. IsFlowing is set here by an optional
 * FlowReceiver's events, and also by TKPipeEnd, which copies Substance and IsOnFire between joined
 * pipes and opens or closes ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class TKPipe : MonoBehaviour
{
    public enum SubstanceType
    {
        Water = 1,
        Gas = 2,
        None = 3,
    }

    public SubstanceType Substance = SubstanceType.Gas;
    public bool IsFlowing;
    /// <summary>
    /// When false, FixedUpdate clears IsOnFire on every step in which the pipe is not flowing.
    /// </summary>
    public bool AutomaticallyOnFire = true;
    public bool IsStatic;
    public TKReceiver FlowReceiver;

    public TKPipeEnd[] PipeEnds;
    public Transform CrackOrSprinklerLocation;
    public Vector3 CrackOrSprinklerRotation;

    public bool IsOnFire = false;

    public Transform WaterParticles;
    public Transform GasParticles;
    public Transform FireParticles;
    public Transform ExplosionParticles;
    public AudioClip clipPipeConnect;
    public AudioClip clipPipeDisconnect;

    private Transform _particleInstance;
    private Transform _crackParticleInstance;
    private Transform _explosionInstance;
    private List<TKPipe> _connectedPipes;

    private AudioSource _audio;

    private bool _isParticleActive;
    private bool _isEndNodeConnected;
    
    public bool IsEndNodeConnected
    {
        get
        {
            return this._isEndNodeConnected;
        }
        set
        {
            this._isEndNodeConnected = value;
        }
    }
    
    // Use this for initialization
    void Start()
    {
        if (FlowReceiver != null)
        {
            FlowReceiver.OnActivate += HandleOnActivate;
            FlowReceiver.OnDeactivate += HandleOnDeactivate;
        }

        // The audio source is created here, so PlayAudioClip must not be called before Start has
        // run.
        _audio = gameObject.AddComponent<AudioSource>();
        _audio.minDistance = 100f;
        _audio.maxDistance = 500f;
        _audio.volume = 1f;
    }

    void OnDestroy()
    {
        if (FlowReceiver != null)
        {
            FlowReceiver.OnActivate -= HandleOnActivate;
            FlowReceiver.OnDeactivate -= HandleOnDeactivate;
        }
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if ( IsFlowing == true)
        {
            foreach (TKPipeEnd End in PipeEnds)
            {
                // Ends already marked as showing particles are skipped, so an open end is not
                // given a second instance while its flag is set. Closed ends are handled by
                // CloseEnd and OpenEnd instead.
                if (End.IsParticleActive == false && End.IsOpen == true)
                {
                    StartParticleSystem(End);
                }
            }
        }
        else
        {
            foreach (TKPipeEnd End in PipeEnds)
            {
                if (End.IsParticleActive == true && End.IsOpen == true)
                {
                    StopParticleSystem(End);
                }
            }
        }

        if (IsFlowing == false && AutomaticallyOnFire == false)
        {
            IsOnFire = false;
        }
    }

    void PlayAudioClip(AudioClip clip, float volumeMultiplier)
    {
        if (clip != null)
        {
            _audio.PlayOneShot(clip, volumeMultiplier);
            
        }
    }

    public void StartParticleSystem(TKPipeEnd PipeEnd)
    {

        // The method re-checks flow, openness and the active flag itself, because OpenEnd and the
        // fire methods call it directly. When any check fails, it only logs the three values.
        if (IsFlowing == true && PipeEnd.IsOpen == true && PipeEnd.IsParticleActive == false)
        {
            Vector3 particlePosition;
            Quaternion pRotation = Quaternion.Euler(PipeEnd.ParticleDirection);
            // The end is marked active before any instance is made. With Substance None, or with
            // gas on fire and no FireParticles assigned, the end stays active with no particle
            // object, and FixedUpdate does not try again until StopParticleSystem clears the flag.
            PipeEnd.IsParticleActive = true;
            if (PipeEnd.IsCrackOrSprinkler == false)
            {
                // Open pipe mouths take x and y from the end but z from the pipe's rigidbody, so
                // the pipe needs a Rigidbody for this path. Crack or sprinkler ends use their own
                // position unchanged.
                particlePosition = new Vector3(PipeEnd.transform.position.x, PipeEnd.transform.position.y, rigidbody.position.z);
            }
            else
            {
                particlePosition = PipeEnd.transform.position;
            }

            if (Substance == SubstanceType.Gas)
            {
                if (IsOnFire)
                {
                    if (FireParticles != null)
                    {
                        PipeEnd.ParticleInstance = Instantiate(FireParticles, particlePosition, pRotation) as Transform;
                        PipeEnd.ParticleInstance.gameObject.GetComponent<ParticleSystem>().Play();
                    }
                 
                }
                else
                {
                    PipeEnd.ParticleInstance = Instantiate(GasParticles, particlePosition, pRotation) as Transform;
                    PipeEnd.ParticleInstance.gameObject.GetComponent<ParticleSystem>().Play();
                }
            }

            if (Substance == SubstanceType.Water)
            {
                PipeEnd.ParticleInstance = Instantiate(WaterParticles, particlePosition, pRotation) as Transform;
                PipeEnd.ParticleInstance.gameObject.GetComponent<ParticleSystem>().Play();
            }

            if (PipeEnd.ParticleInstance != null)
            {
                // Each spawned effect prefab must carry a TKElemental component, which is given
                // this pipe's transform as its Controller.
                PipeEnd.ParticleInstance.gameObject.GetComponent<TKElemental>().Controller = this.transform;
            }
        }
        else
        {
            TKUtil.Log("ParticleSystem Not Activated: " + IsFlowing + ", " + PipeEnd.IsOpen + ", " + PipeEnd.IsParticleActive);
        }
    }

    public void StopParticleSystem(TKPipeEnd pipeEnd)
    {
        if (pipeEnd.ParticleInstance != null)
        {
            pipeEnd.ParticleInstance.gameObject.GetComponent<ParticleSystem>().Stop();
            // Destruction is delayed, so particles already emitted remain until then. Effects that
            // carry TKFire are removed after 0.5 seconds instead of 2.5.
            float destroyTime = 2.5f;

            if (pipeEnd.ParticleInstance.gameObject.GetComponent<TKFire>() != null)
            {
                destroyTime = 0.5f;
            }
            Destroy(pipeEnd.ParticleInstance.gameObject, destroyTime);
            pipeEnd.ParticleInstance = null;
        }
        // The flag is cleared even when no instance existed, which lets an end marked active
        // without particles be started again.
        pipeEnd.IsParticleActive = false;
    }

    public void GasCaughtFire()
    {
        if (IsOnFire == false)
        {
            TKUtil.Log("->Enter GasCaughtFire()");

            IsOnFire = true;

            // Stopping and then starting each open end makes StartParticleSystem pick the fire
            // prefab, now that IsOnFire is true. A water pipe simply respawns water. If the pipe
            // is not flowing, the restart only logs and the end stays without particles.
            foreach (TKPipeEnd PipeEnd in PipeEnds)
            {
                if (PipeEnd.IsOpen == true)
                {
                    StopParticleSystem(PipeEnd);

                    StartParticleSystem(PipeEnd);
                }
            }
        }
    }

    public void PutOutFire()
    {
        if (IsOnFire == true)
        {
            TKUtil.Log("Putting out Pipe Fire: " + transform.name);

            IsOnFire = false;
            // Runs the same restart as GasCaughtFire, so gas ends go back to the plain gas prefab.
            foreach (TKPipeEnd PipeEnd in PipeEnds)
            {
                if (PipeEnd.IsOpen == true)
                {
                    StopParticleSystem(PipeEnd);

                    StartParticleSystem(PipeEnd);
                }
            }
        }
    }

    public void DropPipe()
    {

    }
    
    void HandleOnActivate(Transform obj)
    {
        // Only the flag changes here; FixedUpdate starts or stops the particles on its next step.
        IsFlowing = true;
    }

    void HandleOnDeactivate(Transform obj)
    {
        IsFlowing = false;
    }

}
