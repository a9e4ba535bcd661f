/*
 * Makes a target zone blink for blickTime seconds when it is hit, by switching its material's
 * emission colour, and puts the colour back on reset.
 */
using UnityEngine;

public class BlickEmissionController : MonoBehaviour
{
    public Color blickColor = Color.white;
    public float blickTime = 1f;

    private Material material;
    private Color originalColor;
    private float remainTime;

    public void SetMaterial(Material material)
    {
        this.material = material;
        originalColor = material.GetColor("_EmissionColor");
    }

    public void BlickStart()
    {
        remainTime = blickTime;
    }

    public void ResetBlick()
    {
        remainTime = 0f;
        material.SetColor("_EmissionColor", originalColor);
    }

    void Update()
    {
        if (remainTime <= 0f)
        {
            return;
        }

        remainTime -= Time.deltaTime;
        material.SetColor("_EmissionColor", ((int)(remainTime * 10f)) % 2 == 0 ? blickColor : originalColor);
        if (remainTime <= 0f)
        {
            ResetBlick();
        }
    }
}
