using UnityEngine;

/// <summary>
/// Trigger Singaler
/// Add to a game object with a trigger and it will signal the parent object with 
///     messages called TriggerEnter and TriggerExit where the attached message is the collider.
///     (i.e. TriggerEnter(Collider collider1))
/// </summary>
public class TKSendTriggerToParent : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        // Needs a parent: on a root object transform.parent is null and this throws. SendMessage
        // logs an error when the parent has no TriggerEnter method.
        this.transform.parent.SendMessage("TriggerEnter", other);
    }

    private void OnTriggerExit(Collider other)
    {
        this.transform.parent.SendMessage("TriggerExit", other);
    }
}
