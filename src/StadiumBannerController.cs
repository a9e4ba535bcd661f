/*
 * The advertising boards around the pitch: they change their picture now and then, and show the
 * goal picture for a while when the player scores.
 */
using UnityEngine;

public class StadiumBannerController : MonoBehaviour
{
    public Renderer[] banners;
    public string[] bannerTextureNames;
    public string goalTextureName = "Banner_Goal";
    public float changeTime = 5f;

    private int bannerIndex;

    void OnEnable()
    {
        InvokeRepeating("OnChangeBanner", changeTime, changeTime);
    }

    public void OnChangeBanner()
    {
        bannerIndex = (bannerIndex + 1) % bannerTextureNames.Length;
        SetBanner(bannerTextureNames[bannerIndex]);
    }

    public void OnGoalBanner()
    {
        SetBanner(goalTextureName);
        CancelInvoke("OnChangeBanner");
        InvokeRepeating("OnChangeBanner", changeTime, changeTime);
    }

    private void SetBanner(string textureName)
    {
        Texture texture = Common.ResourceLoad("Graphics/Texture/Banner/" + textureName, FileType.psd, true) as Texture;
        foreach (Renderer banner in banners)
        {
            banner.material.mainTexture = texture;
        }
    }
}
