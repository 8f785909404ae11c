/*
 * Combines several TKReceiver inputs into one edge-triggered output. Start records every input as
 * inactive and subscribes to its activate and deactivate events. Each event then updates that
 * input's entry in a status table, and RecalculateLogic applies OR or AND across the table. The
 * router calls its own OnActivated or OnDeactivated only when the combined result flips, which
 * _isActive tracks.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("TK/Logic Router")]
public class TKLogicRouter : TKReceiver
{
    public enum LogicOperator
    {
        OR,
        AND,
    }

    public TKReceiver[] receivers;
    public LogicOperator logicOperator;

    /// <summary>
    /// Keyed by instance ID. The handlers write under the sender Transform's ID, so an event from a
    /// sender whose ID was not seeded in Start adds a new entry, and that entry then counts in the
    /// AND and OR checks.
    /// </summary>
    private Hashtable _receiverStatus;
    private bool _isActive;
    
    // Use this for initialization
    void Start()
    {
        _isActive = false;
        this._receiverStatus = new Hashtable(receivers.Length);
        for (int i = 0; i < receivers.Length; i++)
        {
            _receiverStatus[receivers[i].transform.GetInstanceID()] = false;
            receivers[i].OnActivate += HandleOnActivate;
            receivers[i].OnDeactivate += HandleOnDeactivate;
        }
    }

    void HandleOnActivate(Transform sender)
    {
        _receiverStatus[sender.GetInstanceID()] = true;
        RecalculateLogic();
    }

    void HandleOnDeactivate(Transform sender)
    {
        _receiverStatus[sender.GetInstanceID()] = false;
        RecalculateLogic();
    }

    /// <summary>
    /// Example with AND over three inputs: after two activations the table still holds one false,
    /// so nothing fires. The third activation makes ContainsValue(false) fail, so _isActive turns
    /// true and OnActivated runs once. A repeated activation after that changes nothing.
    /// </summary>
    void RecalculateLogic()
    {
        if (logicOperator == LogicOperator.AND)
        {
            if (_receiverStatus.ContainsValue(false))
            {
                // has been true, but now not true anymore
                if (_isActive)
                {
                    _isActive = false;
                    OnDeactivated(transform);
                }
            }
            else
            {
                // is all true, call it
                if (!_isActive)
                {
                    _isActive = true;
                    OnActivated(transform);
                }
            }
        }
        else if (logicOperator == LogicOperator.OR)
        {
            if (!_receiverStatus.ContainsValue(true))
            {
                // has been true, but now not true anymore
                if (_isActive)
                {
                    _isActive = false;
                    OnDeactivated(transform);
                }
            }
            else
            {
                // is some true, call it
                if (!_isActive)
                {
                    _isActive = true;
                    OnActivated(transform);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
