/*
 * Relays a child collider's trigger and collision events to eventListener by message and to
 * optional delegates.
 */
using UnityEngine;

public class EventController : MonoBehaviour
{
    public GameObject eventListener;
    public System.Action<Collider> onTriggerEnterDirect;
    public System.Action<Collision> onCollisionEnterDirect;

    void OnTriggerEnter(Collider collider)
    {
        // Both messages go to every script on the listener and need no receiver; the second passes
        // this child, whose name BigTargetController parses.
        eventListener.SendMessage("OnTriggerEnterToChild", collider, SendMessageOptions.DontRequireReceiver);
        eventListener.SendMessage("OnTriggerEnterToChildHitTarget", gameObject, SendMessageOptions.DontRequireReceiver);
        if (onTriggerEnterDirect != null)
        {
            onTriggerEnterDirect(collider);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        eventListener.SendMessage("OnCollisionEnterToChild", collision, SendMessageOptions.DontRequireReceiver);
        if (onCollisionEnterDirect != null)
        {
            onCollisionEnterDirect(collision);
        }
    }
}
