/*
 * Drives either a two-armed balance or a one-armed weighing scale. Callers report a weight per arm
 * through ChangeScaleWeight, which stores it under the arm's name and then picks one of three
 * heights, the light materials and which receiver is signalled. Update then slides the arms toward
 * those heights and plays start, loop and end sounds around the motion. The pan script passes its
 * own object name as the key, so only pans named "left arm" or "right arm" affect the result.
 * Start must run first, because it builds the weight table, finds the children and places the
 * arms.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scale mechanism similar to the humanoid scale.
/// </summary>
public class TKScale : MonoBehaviour
{
    /// <summary>
    /// DefaultScale compares the two arms with each other, while Weight ignores the left arm and
    /// steps the right arm down by multiples of WeightPerPosition.
    /// </summary>
    public enum ScaleTypeEnum
    {
        DefaultScale = 1,
        Weight = 2
    }

    public enum ScalePositionEnum
    {
        Top,
        Middle,
        Bottom
    }

    public Material OffMaterial, GreenMaterial, RedMaterial;
    public AudioClip clipStart, clipLoop, clipEnd;

    public ScaleTypeEnum ScaleType = ScaleTypeEnum.DefaultScale;
    /// <summary>
    /// Read only by the Weight type: a right-arm weight of at least this value reaches Middle, and
    /// at least twice this value reaches Bottom. Example with 1: a weight of 0.5 stays Top, 1.5
    /// goes to Middle and 2 goes to Bottom.
    /// </summary>
    public float WeightPerPosition = 1;

    /// <summary>
    /// Keyed by the arm child names and holding boxed floats. The position logic reads only the two
    /// keys seeded in Start, and the (float) unboxing there needs every stored value to be a float,
    /// which the float parameter of ChangeScaleWeight ensures.
    /// </summary>
    private Hashtable _scaleValues;

    private Transform _leftArm;
    private Transform _rightArm;
    private Transform _lightBottom;
    private Transform _lightTop;
    private Transform _lightMiddle;
    private TKScaleReceiver _lightBottomReceiver;
    private TKScaleReceiver _lightTopReceiver;
    private TKScaleReceiver _lightMiddleReceiver;
    public float ScaleMoveSpeed = 0.5f;
    /// <summary>
    /// Target local positions that Update moves the arms toward. When a target is set, x and z are
    /// copied from the arm, so only y differs.
    /// </summary>
    private Vector3 _leftArmMovePosition, _rightArmMovePosition;
    private ScalePositionEnum _scalePosition;
    /// <summary>
    /// Local y heights the arms are sent to: upYPos for the raised side, downYPos for the lowered
    /// side and midYPos for balance.
    /// </summary>
    private float upYPos = 0.61f;
    private float downYPos = -0.045f;
    private float midYPos = 0.35f;

    /// <summary>
    /// _audio plays the one-shot start and end clips, and _audioLoop repeats clipLoop while the
    /// right arm is moving. Both sources are added in Start.
    /// </summary>
    private AudioSource _audio, _audioLoop;

    private void Start()
    {
        _scaleValues = new Hashtable(2);
        _scaleValues.Add("left arm", 0.0f);
        _scaleValues.Add("right arm", 0.0f);
        // transform.Find with a plain name searches only direct children, so these five objects
        // must be immediate children with exactly these names.
        _leftArm = transform.Find("left arm");
        _rightArm = transform.Find("right arm");
        _lightBottom = transform.Find("light bottom");
        _lightMiddle = transform.Find("light middle");
        _lightTop = transform.Find("light top");

        // These lookups have no null test, so each of the three light children must carry a
        // TKScaleReceiver before the scale can start.
        _lightBottomReceiver = _lightBottom.GetComponent<TKScaleReceiver>();
        _lightMiddleReceiver = _lightMiddle.GetComponent<TKScaleReceiver>();
        _lightTopReceiver = _lightTop.GetComponent<TKScaleReceiver>();

        _audio = this.gameObject.AddComponent<AudioSource>();
        _audio.volume = 1;
        _audio.minDistance = 10;
        _audio.maxDistance = 500;

        _audioLoop = this.gameObject.AddComponent<AudioSource>();
        _audioLoop.volume = 0.7f;
        _audioLoop.minDistance = 10;
        _audioLoop.maxDistance = 500;
        _audioLoop.loop = true;
        _audioLoop.clip = clipLoop;

        // These checks only log. Start keeps going and uses the arms below.
        if (_rightArm == null)
        {
            TKUtil.LogError("\"right arm\" is a required child object of a TKScale Object.");
        }

        if (_leftArm == null && ScaleType == ScaleTypeEnum.DefaultScale)
        {
            TKUtil.LogError("\"left arm\" is a required child object of a DefaultScaleType.");
        }

        // DefaultScale starts balanced with both arms at midYPos, and the light materials stay as
        // authored until the first weight change.
        if (ScaleType == ScaleTypeEnum.DefaultScale)
        {
            _scalePosition = ScalePositionEnum.Middle;
            _lightMiddleReceiver.ActivateLight();
            _leftArm.gameObject.SetActive(true);
            this._leftArm.localPosition = new Vector3(this._leftArm.localPosition.x, this.midYPos, this._leftArm.localPosition.z);
            this._rightArm.localPosition = new Vector3(this._rightArm.localPosition.x, this.midYPos, this._rightArm.localPosition.z);

            // Only DefaultScale sets a left target, matching Update, which moves the left arm only
            // for that type.
            this._leftArmMovePosition = this._leftArm.localPosition;
        }
        else
        {
            // The Weight type starts empty at Top, with the left arm hidden and the top light
            // green.
            _scalePosition = ScalePositionEnum.Top;
            _lightTopReceiver.ActivateLight();
            if (_leftArm != null)
            {
                _leftArm.gameObject.SetActive(false);
            }
            this._rightArm.localPosition = new Vector3(this._rightArm.localPosition.x, this.upYPos, this._rightArm.localPosition.z);

            if (_lightBottom != null)
            {
                _lightBottom.renderer.material = RedMaterial;
            }

            if (_lightMiddle != null)
            {
                _lightMiddle.renderer.material = RedMaterial;
            }

            if (_lightTop != null)
            {
                _lightTop.renderer.material = GreenMaterial;
            }
        }

        // Setting the right target to the arm's current position keeps Update from moving it or
        // starting the loop sound until the first weight change.
        _rightArmMovePosition = this._rightArm.localPosition;
    }

    private void Update()
    {
        // MoveTowards advances at most ScaleMoveSpeed units per second and stops exactly on the
        // target. With 0.5, a move from midYPos 0.35 to upYPos 0.61 takes about 0.52 s.
        if (ScaleType == ScaleTypeEnum.DefaultScale)
        {
            this._leftArm.localPosition = Vector3.MoveTowards(this._leftArm.localPosition, this._leftArmMovePosition,
                                                              ScaleMoveSpeed * Time.deltaTime);
        }

        this._rightArm.localPosition = Vector3.MoveTowards(this._rightArm.localPosition, this._rightArmMovePosition,
                                                           ScaleMoveSpeed * Time.deltaTime);

        // Sound follows the right arm only. While its y is away from the target the loop is
        // started once, and on arrival the loop stops and clipEnd plays. The isPlaying checks keep
        // either action from repeating every frame.
        if (Mathf.Approximately(this._rightArm.localPosition.y, this._rightArmMovePosition.y))
        {
            if (_audioLoop.isPlaying)
            {
                _audioLoop.Stop();
                PlayAudioClip(clipEnd, 0.7f);
            }
        }
        else
        {
            if (!_audioLoop.isPlaying)
            {
                _audioLoop.Play();
            }
        }
    }

    private void PlayAudioClip(AudioClip clip, float volumeMultiplier)
    {
        if (clip != null)
        {
            _audio.PlayOneShot(clip, volumeMultiplier);
        }
    }

    /// <summary>
    /// Stores the arm's weight by name, replacing any earlier value, and recomputes the targets at
    /// once. Each call plays clipStart, even when the position does not change.
    /// </summary>
    public void ChangeScaleWeight(string scaleArm, float weight)
    {
        _scaleValues[scaleArm] = weight;
        CalculateNewPositions();
    }

    private void CalculateNewPositions()
    {
        PlayAudioClip(clipStart, 0.7f);

        if (ScaleType == ScaleTypeEnum.DefaultScale)
        {
            // The comparison is exact, so a balance needs identical weights; 2.0 against 2.0001
            // tips the scale. With left 3 and right 1, the next branch lowers the left arm, raises
            // the right arm and lights the top.
            if ((float)_scaleValues["right arm"] == (float)_scaleValues["left arm"])
            {
                this._leftArmMovePosition = new Vector3(this._leftArm.localPosition.x, this.midYPos, this._leftArm.localPosition.z);
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.midYPos, this._rightArm.localPosition.z);

                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = RedMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = GreenMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = RedMaterial;
                }

                // In every branch exactly one receiver is activated and the other two are
                // deactivated, which keeps the light signals in step with the green material.
                _scalePosition = ScalePositionEnum.Middle;
                _lightMiddleReceiver.ActivateLight();
                _lightTopReceiver.DeactivateLight();
                _lightBottomReceiver.DeactivateLight();
            }
            else if ((float)_scaleValues["right arm"] < (float)_scaleValues["left arm"])
            {
                this._leftArmMovePosition = new Vector3(this._leftArm.localPosition.x, this.downYPos, this._leftArm.localPosition.z);
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.upYPos, this._rightArm.localPosition.z);

                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = RedMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = RedMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = GreenMaterial;
                }

                _scalePosition = ScalePositionEnum.Top;
                _lightTopReceiver.ActivateLight();
                _lightMiddleReceiver.DeactivateLight();
                _lightBottomReceiver.DeactivateLight();
            }
            else
            {
                // The right arm is heavier here, so it goes down to downYPos, the left arm goes up
                // and the bottom light becomes the active one.
                this._leftArmMovePosition = new Vector3(this._leftArm.localPosition.x, this.upYPos, this._leftArm.localPosition.z);
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.downYPos, this._rightArm.localPosition.z);

                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = GreenMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = RedMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = RedMaterial;
                }

                _scalePosition = ScalePositionEnum.Bottom;
                _lightBottomReceiver.ActivateLight();
                _lightTopReceiver.DeactivateLight();
                _lightMiddleReceiver.DeactivateLight();
            }
        }

        else if (ScaleType == ScaleTypeEnum.Weight)
        {
            // Only the right arm's value counts and the left arm is never moved. The thresholds
            // are tested from the highest down, so the first match wins.
            if ((float)_scaleValues["right arm"] >= this.WeightPerPosition * 2)
            {
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.downYPos, this._rightArm.localPosition.z);
                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = GreenMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = RedMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = RedMaterial;
                }

                _scalePosition = ScalePositionEnum.Bottom;
                _lightBottomReceiver.ActivateLight();
                _lightTopReceiver.DeactivateLight();
                _lightMiddleReceiver.DeactivateLight();
            }
            else if ((float)_scaleValues["right arm"] >= this.WeightPerPosition)
            {
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.midYPos, this._rightArm.localPosition.z);
                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = RedMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = GreenMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = RedMaterial;
                }

                _scalePosition = ScalePositionEnum.Middle;
                _lightMiddleReceiver.ActivateLight();
                _lightTopReceiver.DeactivateLight();
                _lightBottomReceiver.DeactivateLight();
            }
            else
            {
                this._rightArmMovePosition = new Vector3(this._rightArm.localPosition.x, this.upYPos, this._rightArm.localPosition.z);
                if (_lightBottom != null)
                {
                    _lightBottom.renderer.material = RedMaterial;
                }

                if (_lightMiddle != null)
                {
                    _lightMiddle.renderer.material = RedMaterial;
                }

                if (_lightTop != null)
                {
                    _lightTop.renderer.material = GreenMaterial;
                }

                _scalePosition = ScalePositionEnum.Top;
                _lightTopReceiver.ActivateLight();
                _lightMiddleReceiver.DeactivateLight();
                _lightBottomReceiver.DeactivateLight();
            }
        }
    }
}
