/*
 * Plain data holder pairing store identifiers and an image URL with a background texture.
 */
using UnityEngine;

public class MoreGamePackage {
    public string aosPackage;
    public string iosAppID;
    public string imageURL;
    public Texture2D itemBGTexture;
}
