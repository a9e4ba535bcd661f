/*
 * Plays a sound effect when an object on layer 19 enters this trigger or collides with it faster
 * than playVelocity.
 */
using UnityEngine;

public class ColliderHitSoundController : MonoBehaviour
{
    public float playVelocity;
    public string sfxName;
    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.layer == 19) // ball_layer
        {
            // The entering object must carry a Rigidbody, and its speed must strictly exceed
            // playVelocity.
            if (collider.gameObject.GetComponent<Rigidbody>().velocity.magnitude > playVelocity)
            {
                SoundManager.Instance.PlaySFX(sfxName, 0f, false, 1f);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer == 19)
        {
            if (collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > playVelocity)
            {
                SoundManager.Instance.PlaySFX(sfxName, 0f, false, 1f);
            }
        }
    }
}
