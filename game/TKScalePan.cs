using UnityEngine;
using System.Collections;

/// <summary>
/// Scale pan script.
/// A child of the TKScale script made specifically for the Scale pans.
/// </summary>
public class TKScalePan : MonoBehaviour
{
    private float _updateDelay = 0.5f;

    private float _lastMass = -1.0f;

    private TKScale _scale;
    private float _combinedMass;
    private Hashtable _passengers;

    private float _updateTime;
    private bool _dirty = false;

    private void Start()
    {
        _scale = transform.parent.GetComponent<TKScale>();
        _combinedMass = 0;
        // Matches the empty pan, so nothing is sent until something lands.
        _lastMass = 0;
        _passengers = new Hashtable();
        _updateTime = Time.fixedTime;
    }

    /// <summary>
    /// Every 0.5 s of fixed time, sums the masses on the pan and notifies the scale only when the
    /// total has changed, so contacts in between are batched.
    /// </summary>
    private void FixedUpdate()
    {
        // once done trigger switch back to the main script and update it
        if (Time.fixedTime > _updateTime + _updateDelay)
        {
            _combinedMass = 0.0f;
            // Keys are instance IDs; a key that is not an int would throw on this cast.
            foreach (int id in _passengers.Keys)
            {
                _combinedMass += (float)_passengers[id];
            }

            if (!Mathf.Approximately(this._lastMass, this._combinedMass))
            {
                this._scale.ChangeScaleWeight(this.transform.name, this._combinedMass);
            }

            this._lastMass = this._combinedMass;
            _updateTime = Time.fixedTime;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        TeleKinesis tk = collision.gameObject.GetComponent<TeleKinesis>();
        if (tk != null)
        {
            foreach (int id in tk.Passengers.Keys)
            {
                // Indexing by ID overwrites instead of adding, so repeated contact frames never
                // count an object twice.
                _passengers[id] = tk.Passengers[id];
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        TeleKinesis tk = collision.gameObject.GetComponent<TeleKinesis>();
        if (tk != null)
        {
            // The leaving object's list is reset to just its own mass, and the pan's whole table
            // is cleared but for the player, whom only his trigger exit removes. Objects still
            // touching add themselves again on their next OnCollisionStay.
            tk.Passengers.Clear();
            tk.Passengers[tk.GetInstanceID()] = tk.rigidbody.mass;
        }

        object player = _passengers[123];
        _passengers.Clear();
        if (player != null) _passengers[123] = player;
    }

    public void PlayerEnterTrigger()
    {
        TKUtil.Log("Player Entered Sticky Platform Trigger");
        // Hashtable.Add throws if key 123 is already present.
        _passengers.Add(123, 10.0f);
    }

    public void PlayerExitTrigger()
    {
        TKUtil.Log("Player Left Sticky Platform Trigger");
        _passengers.Clear();
    }
}
