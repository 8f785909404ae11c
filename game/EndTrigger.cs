/*
 * Detects the player entering or staying in this trigger volume and, when the linked receiver is
 * active or no unlock is required, tells the player controller it has won and starts a completion
 * timer. The receiver's activate and deactivate events switch the unlock flag on and off, so
 * releasing the receiver locks the trigger again. Once five seconds have passed since the first
 * qualifying contact, Update sends OnWin to the object named GameState on every frame.
 */
using System;
using UnityEngine;

[AddComponentMenu("TK/End Trigger")]
public class EndTrigger : MonoBehaviour
{
    TKThirdPersonController player;
    public Transform gameState;
    public Transform unlockButton;
    public bool requireUnlock = false;
    TKReceiver _button;
    bool _isUnlocked;
    bool _hasEntered;
    /// <summary>
    /// Zero means the timer has not started; the first qualifying trigger contact stores Time.time
    /// here, and later contacts leave it unchanged.
    /// </summary>
    float _completeTime;

    void Start()
    {
        _completeTime = 0;
    }

    void Awake()
    {
        if (unlockButton == null && requireUnlock)
            TKUtil.LogError("No button assigned to door.  Door Will not unlock!");
        else if (unlockButton != null)
        {
            _button = unlockButton.GetComponent<TKReceiver>();
            _button.OnActivate += HandleButtonOnPressurePlateDown;
            _button.OnDeactivate += HandleButtonOnPressurePlateUp;
        }

        // The player is found by the scene object name Kyle, so renaming that object breaks this
        // lookup.
        player = GameObject.Find("Kyle").GetComponent<TKThirdPersonController>();
        if (!player)
            TKUtil.LogError("End Trigger Requires a Player Object");
    }

    void HandleButtonOnPressurePlateDown(Transform sender)
    {
        _isUnlocked = true;
    }

    void HandleButtonOnPressurePlateUp(Transform sender)
    {
        _isUnlocked = false;
    }

    void Update() {
        // Example: a first contact at time 12 stores 12, and from time 17 onward each frame sends
        // OnWin.
        if( !Mathf.Approximately(_completeTime,0) && Time.time > _completeTime + 5 )  {
            GameObject.Find( "GameState" ).SendMessage( "OnWin" );
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == player.gameObject && gameState != null)
        {
            if (_isUnlocked || !requireUnlock)
            {
                _hasEntered = true;
                if( Mathf.Approximately(_completeTime,0) )
                    _completeTime = Time.time;
                player.OnWin();
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject == player.gameObject && gameState != null)
        {
            if (_isUnlocked || !requireUnlock)
            {
                if( Mathf.Approximately(_completeTime,0) )
                    _completeTime = Time.time;
                _hasEntered = true;
                player.OnWin();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject == player.gameObject && gameState != null)
        {
            if (_isUnlocked || !requireUnlock)
            {
                _hasEntered = false;
            }
        }
    }

}
