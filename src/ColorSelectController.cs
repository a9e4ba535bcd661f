/*
 * Lets the player pick a color for one character part from a row of swatch buttons and shows what
 * the change would cost. InitializeColor stores the cost, the currency and two callbacks, tints
 * the buttons and selects the starting color. OnSelectedColor moves the selection marker and
 * reports each pick, and OnSelectedConfirm hands the final pick to the apply callback.
 */
using UnityEngine;

public class ColorSelectController : MonoBehaviour
{
    public GameObject changeButton;
    public GameObject[] colorButtons;

    private PlayerPartsType partsType;
    private GameObject selectedButton;
    private int changeCost;
    private bool isUseCoin;
    private System.Action<int> _onSelectedColorFunc;
    private System.Action<int, PlayerPartsType> _onApplyColorFunc;

    public void InitializeColor(int changeCost, bool isUseCoin, PlayerPartsType partsType, uint[] colors, int skinColorIndex, System.Action<int> onSelectedColorFunc, System.Action<int, PlayerPartsType> onApplyColorFunc)
    {
        this.changeCost = changeCost;
        this.isUseCoin = isUseCoin;
        this.partsType = partsType;
        this._onSelectedColorFunc = onSelectedColorFunc;
        this._onApplyColorFunc = onApplyColorFunc;

        for (int i = 0; i < colorButtons.Length; i++)
        {
            // colors[i] tints button i, so colors needs at least as many entries as colorButtons.
            colorButtons[i].transform.Find("Background").GetComponent<UISprite>().color = NGUIMath.HexToColor(colors[i]);
            colorButtons[i].transform.Find("Selected").gameObject.SetActive(false);

            // Selecting here also fires the selected-color callback once with skinColorIndex.
            if (skinColorIndex == i)
            {
                OnSelectedColor(colorButtons[i]);
            }
        }
    }

    /// <summary>
    /// Reselects the last button and fires the selected-color callback again; it needs a prior
    /// selection.
    /// </summary>
    public void Reset()
    {
        OnSelectedColor(selectedButton);
    }

    public void OnSelectedColor(GameObject selectedButton)
    {
        // Each button's name is its index in colorButtons.
        int index = int.Parse(selectedButton.name);

        if (null != this.selectedButton)
        {
            this.selectedButton.transform.Find("Selected").gameObject.SetActive(false);
        }
        this.selectedButton = selectedButton;
        this.selectedButton.transform.Find("Selected").gameObject.SetActive(true);

        _onSelectedColorFunc(index);

        changeButton.transform.Find("CountLabel").gameObject.GetComponent<UILabel>().text = changeCost.ToString("#,##0");
        // When isUseCoin is set, the coin icon shows; otherwise the dia icon shows.
        changeButton.transform.Find("CountLabel/Dia").gameObject.SetActive(!isUseCoin);
        changeButton.transform.Find("CountLabel/Coin").gameObject.SetActive(isUseCoin);

        // The change button hides when the pick is already the equipped index for this part.
        changeButton.SetActive(!(Common.mainUserInfo.GetEquipPartsIndex(partsType) == index));

        for (int i = 0; i < colorButtons.Length; i++)
        {
            colorButtons[i].transform.Find("Equiped").gameObject.SetActive(false);
        }
        // The equipped index doubles as an index into colorButtons.
        colorButtons[Common.mainUserInfo.GetEquipPartsIndex(partsType)].transform.Find("Equiped").gameObject.SetActive(true);
    }

    public void OnSelectedConfirm()
    {
        _onApplyColorFunc(int.Parse(selectedButton.name), partsType);
    }
}
