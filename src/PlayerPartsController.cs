/*
 * Dresses a player model: each part's renderer shows the texture of the item worn, the body and
 * the hair take the colours of Common.skinColors and Common.hairColors.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PlayerPartsController : MonoBehaviour
{
    /// <summary>
    /// Indexed by PlayerPartsType; the Body and Hair renderers also take the colours.
    /// </summary>
    public Renderer[] partsRenderers;
    public Transform ballModel;

    public void AllResetPlayerParts(ObscuredInt[] equipItemIndexs)
    {
        for (PlayerPartsType type = PlayerPartsType.Glasses; type < PlayerPartsType.Count; ++type)
        {
            if (type == PlayerPartsType.Body)
            {
                ChangeBodyColorToIndex(equipItemIndexs[(int)type]);
            }
            else if (type == PlayerPartsType.HairColor)
            {
                ChangeHairColorToIndex(equipItemIndexs[(int)type]);
            }
            else
            {
                ChangeParts(type, equipItemIndexs[(int)type]);
            }
        }
    }

    public void ChangeParts(PlayerPartsType partsType, int itemIndex)
    {
        partsRenderers[(int)partsType].material.mainTexture = Common.ResourceLoad("Graphics/Texture/Items/" + partsType + "_" + itemIndex, FileType.psd, true) as Texture;
    }

    public void ChangeBodyColorToIndex(int colorIndex)
    {
        partsRenderers[(int)PlayerPartsType.Body].material.color = NGUIMath.HexToColor(Common.skinColors[colorIndex]);
    }

    public void ChangeHairColorToIndex(int colorIndex)
    {
        partsRenderers[(int)PlayerPartsType.Hair].material.color = NGUIMath.HexToColor(Common.hairColors[colorIndex]);
    }

    public void ResetBallRotate(int ballIndex)
    {
        ballModel.localRotation = Quaternion.identity;
        ChangeParts(PlayerPartsType.Ball, ballIndex);
    }
}
