using UnityEngine;

/// <summary>
/// Scale Receiver.
///
/// Receives activate/deactivate to turn lights of scales on and off.
/// </summary>
public class TKScaleReceiver : TKReceiver
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Forwards to the TKReceiver activation event, with this light as sender.
    /// </summary>
    public void ActivateLight()
    {
        this.OnActivated(this.transform);
    }

    public void DeactivateLight()
    {
        this.OnDeactivated(this.transform);
    }
}
