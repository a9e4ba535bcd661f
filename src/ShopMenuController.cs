/*
 * Drives the character customisation shop. A part button picks a PlayerPartsType, the camera
 * glides to the matching preset position, and the matching colour and/or item pickers open with
 * preview and purchase callbacks. Update eases the camera toward its target each frame and turns a
 * horizontal pointer drag into rotation of the player model, or of the ball when Ball is selected.
 * Each purchase runs through a confirm dialog whose action checks the balance, deducts gold or
 * cash, equips the part, shows a success dialog, refreshes the currency display and logs a
 * Facebook app event. Several paths re-apply the equipped parts from Common.mainUserInfo and
 * redraw the ability graph, which drops any previewed but unbought change.
 */
using UnityEngine;
using Facebook.Unity;
using Assets.Scripts.Util;

public class ShopMenuController : MonoBehaviour
{
    public Camera partsCamera;
    public GameObject playerModel;
    public PlayerPartsController playerPartController;
    /// <summary>
    /// Indexed by the integer value of PlayerPartsType, so it needs an entry for every type that
    /// can be selected; entry 0 is the position OnClickedInit uses for the Start state.
    /// </summary>
    public Transform[] cameraPositions;
    public GameObject ballPosition;

    public PlayerPartsType selectedType;
    /// <summary>
    /// The part button that is currently highlighted. Its child named SelectedItemSubMenuGlow is
    /// switched off before another button gets the highlight.
    /// </summary>
    private GameObject selectedItemSubButton = null;
    /// <summary>
    /// The camera target. Update does nothing while it is null; OnEnable sets it through
    /// OnClickedInit.
    /// </summary>
    private Transform moveEndPosTrans = null;

    public UIGrid subMenuItemGrid;

    public GameObject closeButton;
    public GameObject selectedColorController;
    public GameObject selectedItemController;

    public ColorSelectController colorSelectController;
    public ItemSelectController itemSelectController;

    public AbilityInfoController abilityGraph;

    public float cameraMoveSpeed = 10.0f;

    /// <summary>
    /// float.MaxValue marks that no drag is in progress; any other value is the x position where
    /// the current press began.
    /// </summary>
    private float preTouchXPosition = float.MaxValue;

    /// <summary>
    /// Each time the shop opens, the graph and parts are reset to the saved user data and the view
    /// returns to the Start state.
    /// </summary>
    void OnEnable()
    {
        abilityGraph.SetLineGraph(Common.mainUserInfo.powerAbility, Common.mainUserInfo.curvedAbility, Common.mainUserInfo.accuracyAbility);

        playerPartController.AllResetPlayerParts(Common.mainUserInfo.equipItemIndexs);
        OnClickedInit();
    }

    public void OnClickedPartButton(GameObject selectedObject)
    {
        playerModel.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The clicked object's name must parse as a PlayerPartsType, and its integer value then
        // indexes cameraPositions.
        selectedType = EnumUtil<PlayerPartsType>.Parse(selectedObject.name);
        moveEndPosTrans = cameraPositions[(int)selectedType];

        if (null != selectedItemSubButton)
        {
            Transform glow = selectedItemSubButton.transform.Find("SelectedItemSubMenuGlow");
            if (null != glow)
            {
                glow.gameObject.SetActive(false);
            }
        }

        selectedItemSubButton = selectedObject;

        Transform selectedGlow = selectedItemSubButton.transform.Find("SelectedItemSubMenuGlow");
        if (null != selectedGlow)
        {
            selectedGlow.gameObject.SetActive(true);
        }

        // The close button and the item grid are hidden only for the Start type.
        closeButton.SetActive((selectedType != PlayerPartsType.Start));
        subMenuItemGrid.gameObject.SetActive((selectedType != PlayerPartsType.Start));
        SelectedSubMenu(selectedType);
    }

    void Update()
    {
        if (null == moveEndPosTrans)
        {
            return;
        }

        // Each frame moves the camera by the fraction deltaTime*cameraMoveSpeed of the remaining
        // distance, for example 0.016*10 = 0.16 at 60 fps. Motion therefore eases out with no
        // fixed end time. Lerp clamps a t above 1, which makes the camera snap to the target.
        partsCamera.transform.position = Vector3.Lerp(partsCamera.transform.position, moveEndPosTrans.position, Time.deltaTime * cameraMoveSpeed);
        partsCamera.transform.rotation = Quaternion.Lerp(partsCamera.transform.rotation, moveEndPosTrans.rotation, Time.deltaTime * cameraMoveSpeed);

        if (Input.GetMouseButtonDown(0))
        {
            preTouchXPosition = Input.mousePosition.x;
        }

        if (Input.GetMouseButtonUp(0))
        {
            preTouchXPosition = float.MaxValue;
        }

        // The drag is measured from the press point, not from the last frame, so turning speed
        // grows with the distance moved: a 100-pixel offset turns -100*deltaTime degrees about the
        // up axis every frame. With Ball selected, the drag spins the ball object instead of the
        // player.
        if (preTouchXPosition != float.MaxValue)
        {
            float moveXPosition = Input.mousePosition.x - preTouchXPosition;
            if (selectedType != PlayerPartsType.Ball)
                playerModel.transform.Rotate(Vector3.up, moveXPosition * Time.deltaTime * -1);
            else
            {
                ballPosition.transform.Rotate(Vector3.up, moveXPosition * Time.deltaTime * -1);
            }
        }
    }

    /// <summary>
    /// Returns to the Start view. Re-applying the equipped parts undoes any preview made in the
    /// pickers.
    /// </summary>
    public void OnClickedInit()
    {
        closeButton.SetActive(false);
        subMenuItemGrid.gameObject.SetActive(false);

        moveEndPosTrans = cameraPositions[0];
        selectedType = PlayerPartsType.Start;

        // The reference to the old button is kept; clearing its glow again on the next part click
        // has no further effect.
        if (null != selectedItemSubButton)
        {
            Transform glow = selectedItemSubButton.transform.Find("SelectedItemSubMenuGlow");
            if (null != glow)
            {
                glow.gameObject.SetActive(false);
            }
        }

        playerPartController.AllResetPlayerParts(Common.mainUserInfo.equipItemIndexs);

        playerModel.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The equipped ball's index is passed so the ball's rotation is reset together with the
        // model's.
        playerPartController.ResetBallRotate((int)Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball]);

        preTouchXPosition = float.MaxValue;
    }

    /// <summary>
    /// Body gets only the colour picker. Hair gets both the hair-colour picker (under the HairColor
    /// type) and the item list. Every other type gets only the item list. Each picker receives the
    /// currently equipped index, a preview callback on playerPartController and a buy callback.
    /// </summary>
    private void SelectedSubMenu(PlayerPartsType selectedSubMenu)
    {
        switch (selectedSubMenu)
        {
            case PlayerPartsType.Body:
                selectedColorController.SetActive(true);
                selectedItemController.SetActive(false);

                colorSelectController.InitializeColor(Common.skinColorChangeCost, Common.isSkinColorChangeCoin, PlayerPartsType.Body, Common.skinColors, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.Body), playerPartController.ChangeBodyColorToIndex, OnBuyColorButton);
                break;

            case PlayerPartsType.Hair:
                selectedColorController.SetActive(true);
                selectedItemController.SetActive(true);
                colorSelectController.InitializeColor(Common.hairColorChangeCost, Common.isHairColorChangeCoin, PlayerPartsType.HairColor, Common.hairColors, Common.mainUserInfo.GetEquipPartsIndex(PlayerPartsType.HairColor), playerPartController.ChangeHairColorToIndex, OnBuyColorButton);
                itemSelectController.Initialize(selectedSubMenu, GameDataBase.GetInstance().GetItemDatasByPartstype(selectedSubMenu), (int)Common.mainUserInfo.equipItemIndexs[(int)selectedSubMenu], OnBuyPartsButton, playerPartController.ChangeParts);
                break;

            default:
                selectedColorController.SetActive(false);
                selectedItemController.SetActive(true);
                itemSelectController.Initialize(selectedSubMenu, GameDataBase.GetInstance().GetItemDatasByPartstype(selectedSubMenu),
                                                (int)Common.mainUserInfo.equipItemIndexs[(int)selectedSubMenu], OnBuyPartsButton, playerPartController.ChangeParts);
                break;
        }

        subMenuItemGrid.gameObject.SetActive(selectedSubMenu != PlayerPartsType.Start);
        subMenuItemGrid.Reposition();

        // The item picker gets a back reference to this controller each time a sub menu opens.
        itemSelectController.shotMenuRoot = this;

        // Resets the model and the ability graph to the saved values, so previews from the
        // previous part are discarded when switching parts.
        playerPartController.AllResetPlayerParts(Common.mainUserInfo.equipItemIndexs);

        abilityGraph.SetLineGraph(Common.mainUserInfo.powerAbility, Common.mainUserInfo.curvedAbility, Common.mainUserInfo.accuracyAbility);
        playerModel.transform.rotation = Quaternion.Euler(0, 180, 0);
        playerPartController.ResetBallRotate((int)Common.mainUserInfo.equipItemIndexs[(int)PlayerPartsType.Ball]);
    }

    void _onGotoBuyDiaCoin()
    {
        MainLobbyManager._instance.OnClickedChargeShop();
    }

    void OnBuyColorButton(int colorIndex, PlayerPartsType partsType)
    {
        System.Action buyClickAction = delegate ()
        {
            string buyTextMessage = string.Empty;
            if (partsType == PlayerPartsType.Body)
            {
                // The cost is checked against the currency chosen by isSkinColorChangeCoin: coins
                // when true, cash when false. For example, a cost of 100 with 80 coins shows the
                // not-enough dialog and charges nothing; that dialog's confirm action opens the
                // charge shop.
                if ((Common.isSkinColorChangeCoin && Common.skinColorChangeCost > Common.mainUserInfo.GetUserCoin()) || (!Common.isSkinColorChangeCoin && Common.skinColorChangeCost > Common.mainUserInfo.GetUserCash()))
                {
                    DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), Common.isSkinColorChangeCoin == false ? StringDatabase.GetString("UI_NotEnoughCashDesc") : StringDatabase.GetString("UI_NotEnoughGoldDesc"), DialogController.DialogType.CONFIRM_CANCEL, _onGotoBuyDiaCoin);
                    return;
                }

                // The charge is made by passing the negated cost.
                if (Common.isSkinColorChangeCoin == true)
                    Common.mainUserInfo.SetUserGold(-Common.skinColorChangeCost, "Change SkinColor, coin");
                else
                    Common.mainUserInfo.SetUserCash(-Common.skinColorChangeCost, "Change skinColor, cash");

                buyTextMessage = "[00ff00] Skin Color [-]";
                if (Common.isSkinColorChangeCoin == true)
                    FacebookManager.Instance.LogAppEventBuyItem("BuyPartsGold", partsType.ToString(), partsType.ToString(), Common.skinColorChangeCost);
                else
                    FacebookManager.Instance.LogAppEventBuyItem("BuyPartsCash", partsType.ToString(), partsType.ToString(), Common.skinColorChangeCost);
            }
            else if (partsType == PlayerPartsType.HairColor)
            {
                if ((Common.isHairColorChangeCoin && Common.hairColorChangeCost > Common.mainUserInfo.GetUserCoin()) || (!Common.isHairColorChangeCoin && Common.hairColorChangeCost > Common.mainUserInfo.GetUserCash()))
                {
                    DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), Common.isHairColorChangeCoin == false ? StringDatabase.GetString("UI_NotEnoughCashDesc") : StringDatabase.GetString("UI_NotEnoughGoldDesc"), DialogController.DialogType.CONFIRM_CANCEL, _onGotoBuyDiaCoin);
                    return;
                }

                if (Common.isHairColorChangeCoin == true)
                    Common.mainUserInfo.SetUserGold(-Common.hairColorChangeCost, "Change HairColor, coin");
                else
                    Common.mainUserInfo.SetUserCash(-Common.hairColorChangeCost, "Change HairColor, cash");

                buyTextMessage = "[00ff00] Hair Color [-]";

                if (Common.isHairColorChangeCoin == true)
                    FacebookManager.Instance.LogAppEventBuyItem("BuyPartsGold", partsType.ToString(), partsType.ToString(), Common.hairColorChangeCost);
                else
                    FacebookManager.Instance.LogAppEventBuyItem("BuyPartsCash", partsType.ToString(), partsType.ToString(), Common.hairColorChangeCost);
            }

            // The colour is equipped only after payment, and the success dialog, currency refresh
            // and picker Reset follow it.
            Common.mainUserInfo.EquipPartsToPlayer(partsType, colorIndex);

            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), string.Format("{0}\n\n{1}", buyTextMessage, StringDatabase.GetString("UI_BuyDialogSuccess")), DialogController.DialogType.CONFIRM);
            MainLobbyManager._instance.UpdateGoldCashMenu();
            colorSelectController.Reset();
        };

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_BuyItemDesc"), DialogController.DialogType.CONFIRM_CANCEL, buyClickAction);
    }

    /// <summary>
    /// itemIndex indexes the list GameDataBase returns for partsType, the same list the item picker
    /// receives in SelectedSubMenu. The confirm dialog runs the purchase closure only when
    /// accepted.
    /// </summary>
    void OnBuyPartsButton(int itemIndex, PlayerPartsType partsType)
    {
        System.Action buyClickAction = delegate ()
        {
            string buyTextMessage = string.Empty;
            ItemData itemData = GameDataBase.GetInstance().GetItemDatasByPartstype(partsType)[itemIndex];
            // Fails if a nonzero dia price exceeds cash or a nonzero gold price exceeds coins. For
            // example, dia 0 and gold 500 with 300 coins fails with the gold message, because the
            // message is chosen by whether dia is nonzero.
            if (((int)itemData.dia != 0 && (int)itemData.dia > Common.mainUserInfo.GetUserCash()) || ((int)itemData.gold != 0 && (int)itemData.gold > Common.mainUserInfo.GetUserCoin()))
            {
                DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), (int)itemData.dia != 0 ? StringDatabase.GetString("UI_NotEnoughCashDesc") : StringDatabase.GetString("UI_NotEnoughGoldDesc"), DialogController.DialogType.CONFIRM_CANCEL, _onGotoBuyDiaCoin);
                return;
            }

            // When dia is nonzero only cash is charged, even if gold is also set.
            if ((int)itemData.dia != 0)
            {
                Common.mainUserInfo.SetUserCash(-(int)itemData.dia, "Buy Parts, cash");
            }
            else
            {
                Common.mainUserInfo.SetUserGold(-(int)itemData.gold, "Buy Parts, gold");
            }

            // Ownership is recorded before equipping, and the model is updated directly rather
            // than through AllResetPlayerParts.
            Common.mainUserInfo.BuyParts(partsType, itemIndex);
            Common.mainUserInfo.EquipPartsToPlayer(partsType, itemIndex);
            playerPartController.ChangeParts(partsType, itemIndex);

            buyTextMessage = "[00ff00]" + partsType.ToString() + "[-]";

            DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), string.Format("{0}\n\n{1}", buyTextMessage, StringDatabase.GetString("UI_BuyDialogSuccess")), DialogController.DialogType.CONFIRM);
            MainLobbyManager._instance.UpdateGoldCashMenu();
            itemSelectController.Reset();

            if ((int)itemData.dia != 0)
            {
                FacebookManager.Instance.LogAppEventBuyItem("BuyPartsCash", partsType.ToString(), partsType.ToString(), (int)itemData.dia);
            }
            else
            {
                FacebookManager.Instance.LogAppEventBuyItem("BuyPartsGold", partsType.ToString(), partsType.ToString(), (int)itemData.gold);
            }
        };

        DialogController.CreateDialog(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_BuyItemDesc"), DialogController.DialogType.CONFIRM_CANCEL, buyClickAction);
    }

    /// <summary>
    /// Refreshes the graph and the model from the saved user data. The graph is null-checked here,
    /// unlike on the other paths.
    /// </summary>
    public void BuyPackageReset()
    {
        if (abilityGraph != null)
        {
            abilityGraph.SetLineGraph(Common.mainUserInfo.powerAbility, Common.mainUserInfo.curvedAbility, Common.mainUserInfo.accuracyAbility);
        }
        playerPartController.AllResetPlayerParts(Common.mainUserInfo.equipItemIndexs);
    }
}
