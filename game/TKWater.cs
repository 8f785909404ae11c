/*
 * Makes a water volume put out nearby burning things. When a collider on the Moveable or Flammable
 * layer enters, or periodically while it stays, a ray is cast from the water's position toward it.
 * The ray picks the nearest object on those layers within 8 units, and a burning TeleKinesis
 * object or a TKPipe that it hits is put out.
 */
using UnityEngine;

/// <summary>
/// Water Elemental
/// </summary>
public class TKWater : TKElemental 
{
    private float _lastRayCast;
    private float _rayCastInterval = 0.5f;
    private float _lastCastTime;

    protected override void Start()
    {
        base.Start();
    }

    private void OnTriggerEnter(Collider other)
    {
        this.CheckElementalCollision(other);
    }

    private void OnTriggerStay(Collider other)
    {
        // While an object stays in the water, the check repeats only once per _rayCastInterval,
        // in the step where FixedUpdate has just advanced the timestamp.
        if (Time.time == _lastRayCast)
        {
            this.CheckElementalCollision(other);
        }
    }

    private void CheckElementalCollision(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Moveable") ||
            other.gameObject.layer == LayerMask.NameToLayer("Flammable"))
        {
            RaycastHit rayCheck;
            Vector3 rayOrigin = this.transform.position;
            Vector3 rayDirection = (other.transform.position - rayOrigin).normalized;
            // just for testing
            Debug.DrawRay(rayOrigin, rayDirection, Color.yellow, 30);

            // The ray reports the nearest object on either layer, which may differ from the
            // collider that started the check. Adding the two shifted bits builds the layer mask.
            if (Physics.Raycast(rayOrigin, rayDirection, out rayCheck, 8f,
                                (1 << LayerMask.NameToLayer("Moveable")) + (1 << LayerMask.NameToLayer("Flammable"))))
            {
                // check moveable objects
                if (rayCheck.transform.gameObject.layer == LayerMask.NameToLayer("Moveable"))
                {
                    TeleKinesis tk = rayCheck.transform.gameObject.GetComponent<TeleKinesis>();
                    if (tk != null && tk.IsOnFire)
                    {
                        tk.HitWater();
                    }
                }

                // check flammable objects
                TKPipe pipe = rayCheck.transform.gameObject.GetComponent<TKPipe>();
                // The pipe test runs for a hit on either layer.
                if (pipe != null)
                {
                    pipe.PutOutFire();
                }
            }
        }
    }

    /// <summary>
    /// The interval is measured in Time.time and must be strictly exceeded. With 0.02 s steps, the
    /// stamps fall near 0, 0.52 and 1.04.
    /// </summary>
    private void FixedUpdate()
    {
        if (Time.time > _lastRayCast + _rayCastInterval)
        {
            _lastRayCast = Time.time;
        }
    }
}
