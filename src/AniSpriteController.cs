/*
 * After a start delay, moves the main texture of every material on this renderer by a quarter step
 * once every speed seconds, cycling through four vertical sprite frames.
 */
using UnityEngine;

public class AniSpriteController : MonoBehaviour
{
    void Awake()
    {
        // Renderer.materials returns per-object instances, so offsetting them here leaves other
        // objects that share the material unchanged.
        materials = GetComponent<MeshRenderer>().materials;
    }

    float lastAniTime = 0.0f;

    public Material[] materials;

    public float startDelay = 0.1f;

    public float speed = 0.2f;


    void Update()
    {
        if (startDelay > 0.0f) {
            startDelay -= Time.deltaTime;
            return;
        }

        if (lastAniTime + speed > Time.time)
            return;

        for (int i = 0; i < materials.Length; i++)
        {
            Vector2 offset = materials[i].GetTextureOffset("_MainTex");
            // The offset cycles 0, 0.25, 0.5, 0.75 and then back to 0.
            offset.y = (offset.y + 0.25f) % 1.0f;
            materials[i].SetTextureOffset("_MainTex", offset);
        }

        lastAniTime = Time.time;
    }
}
