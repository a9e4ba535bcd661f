// The MainLobby scene and the prefabs its menus load.
using System;
using UnityEngine;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// The eight shop part types. They fix which model parts get a renderer and which part
        /// buttons the shop shows, in this order.
        /// </summary>
        static readonly PlayerPartsType[] shopParts = { PlayerPartsType.Glasses, PlayerPartsType.Body, PlayerPartsType.Hair, PlayerPartsType.Top, PlayerPartsType.Bottom, PlayerPartsType.Socks, PlayerPartsType.Shoes, PlayerPartsType.Ball };

        /// <summary>
        /// loadingUI is built before Settings because Settings passes it on to the GDPR popup.
        /// </summary>
        static void Lobby()
        {
            GameObject root = UIRoot();
            MainLobbyManager lobby = Go("MainLobbyManager").Add<MainLobbyManager>();
            lobby.uiRoot = root.GetComponent<UIRoot>();
            lobby.topLeftAnchor = Go("TopLeftAnchor", root).Add<UIAnchor>();
            lobby.topRightAnchor = Go("TopRightAnchor", root).Add<UIAnchor>();
            lobby.admobButtomAnchor = Go("AdmobBottomAnchor", root).Add<UIAnchor>();

            // The intro logo and its two subtitle variants are bare objects with no components
            // besides their transforms.
            lobby.introUIGroup = Go("IntroGroup", root);
            GameObject logo = Go("Logo", lobby.introUIGroup);
            Go("SubTitle_AOS", logo);
            Go("SubTitle_IOS", logo);

            // The lobby panel starts active, while every menu panel built into it below starts
            // inactive.
            GameObject group = Panel("Lobby", root);
            lobby.lobbyUIGroup = group;
            Go("CenterAnchor", group);

            GameObject top = Go("TopBar", group);
            lobby.goldLabel = Label(top, "Gold");
            lobby.cashLabel = Label(top, "Cash");
            // These top-bar buttons get no text, so they are tapped by object name, not by label.
            Button(top, "Charge", lobby, "OnClickedChargeShop");
            Button(top, "Setting", lobby, "OnClickSetting");
            Button(top, "Leaderboard", lobby, "OnShowLeaderboard");
            Button(top, "Achievement", lobby, "OnShowAchievement");
            Button(top, "MoreGame", lobby, "OnClickMoreGame");
            lobby.freeCoinButton = Button(top, "FreeCoin", lobby, "ShowRewardedVideoAd");
            // FreeCoin has no text of its own, so this TitleLabel is the label Game.Click reads
            // when the button is tapped by its text.
            Label(lobby.freeCoinButton, "TitleLabel");
            lobby.miniGameButton = Button(top, "MiniGame", lobby, "OnStartMinigame");
            lobby.rewardVideoRemainTimeLabel = Label(top, "RewardVideoRemainTime");

            GameObject bottom = Go("BottomMenu", group);
            // The four bottom buttons share OnClickedMainButton. Wire passes the tapped button's
            // object to a one-parameter handler.
            foreach (string menu in new[] { "HOME", "STAGE", "MULTI", "SHOP" }) Button(bottom, menu, lobby, "OnClickedMainButton");
            lobby.multiUnlock = Go("MultiLock", bottom);
            Label(lobby.multiUnlock, "UnLockStageLabel");
            lobby.shopUnlock = Go("ShopLock", bottom);
            Label(lobby.shopUnlock, "UnLockStageLabel");

            // The menus are in the same order as the HOME, STAGE, MULTI and SHOP buttons.
            lobby.mainMenuGroups = new[] { HomeMenu(group, lobby), CareerMenu(group), MultiMenu(group), ShopMenu(group) };

            lobby.crossPromotionBannerPanel = Panel("CrossPromotionBanner", group).GetComponent<UIPanel>();
            // The banner's UITexture sits on the button itself; Game.Images collects textures from
            // the button and its children and names the button by its picture once a named texture
            // is set.
            lobby.crossPromotionBannerTexture = Button(lobby.crossPromotionBannerPanel.gameObject, "CrossPromotion", lobby, "OnClickCrossPromotionBanner").Add<UITexture>();
            Button(lobby.crossPromotionBannerPanel.gameObject, "CloseCrossPromotion", lobby, "OnClickCrossPromotionBannerClose", "X");

            // The popups below are all children of the lobby group.
            lobby.packageShopContainer = PackageShop(group);
            lobby.chargeShopPopup = ChargeShop(group);
            lobby.loadingUI = Loading(root);
            lobby.settingContainer = Settings(group, lobby.loadingUI);
            // The fades keep only their GameObjects; their TweenAlpha components are left at
            // defaults.
            lobby.fadeIN = Go("FadeIn", root).Add<TweenAlpha>().gameObject;
            lobby.fadeOUT = Go("FadeOut", root).Add<TweenAlpha>().gameObject;
        }

        /// <summary>
        /// Each stat has a front line sprite, a back line sprite and a value label, except that the
        /// back lines have no labels.
        /// </summary>
        static AbilityInfoController AbilityGraph(GameObject parent)
        {
            GameObject go = Go("AbilityGraph", parent);
            return go.Add<AbilityInfoController>(a =>
            {
                a.powerLine = Sprite(go, "PowerLine");
                a.spinLine = Sprite(go, "SpinLine");
                a.accuracyLine = Sprite(go, "AccuracyLine");
                a.backPowerLine = Sprite(go, "BackPowerLine");
                a.backSpinLine = Sprite(go, "BackSpinLine");
                a.backAccuracyLine = Sprite(go, "BackAccuracyLine");
                a.powerLabel = Label(go, "Power");
                a.spinLabel = Label(go, "Spin");
                a.accuracyLabel = Label(go, "Accuracy");
            });
        }

        /// <summary>A player model that PlayerPartsController dresses, one renderer a part.</summary>
        static PlayerPartsController PlayerModel(GameObject parent)
        {
            GameObject model = Go("PlayerModel", parent);
            PlayerPartsController parts = model.Add<PlayerPartsController>();
            parts.partsRenderers = new Renderer[(int)PlayerPartsType.Count];
            foreach (PlayerPartsType type in shopParts) parts.partsRenderers[(int)type] = Mesh(Go(type.ToString(), model));
            // Finds the child created for PlayerPartsType.Ball, whose enum name is "Ball"; without
            // that type in shopParts this yields null.
            parts.ballModel = model.transform.Find("Ball");
            return parts;
        }

        static GameObject HomeMenu(GameObject group, MainLobbyManager lobby)
        {
            GameObject home = Panel("HomeMenu", group, false);
            // The home menu keeps its own ability graph, separate from the shop's.
            home.Add<HomeMenuController>().abilityGraph = AbilityGraph(home);
            GameObject info = Go("PlayerInfo", home);
            // The home player info builds its own player model, so the home and shop models are
            // dressed separately.
            lobby.homePlayerInfoController = info.Add<HomePlayerInfoController>(h =>
            {
                h.nameLabel = Label(info, "Name");
                h.winLabel = Label(info, "Win");
                h.loseLabel = Label(info, "Lose");
                h.currentStageLabel = Label(info, "CurrentStage");
                h.flagTexture = Texture(info, "Flag");
                h.playerPartController = PlayerModel(info);
                // Play is wired to the player info controller, not to the lobby manager.
                Button(info, "Play", h, "OnPlayButton", "PLAY");
            });

            GameObject daily = Go("DailyReward", home);
            daily.Add<DailyMissionController>(d =>
            {
                d.remainTimmer = Label(daily, "RemainTime");
                // One Day object per daily slot, named from 1 (Day1, Day2, ...). Each holds a
                // GetButton, so a bare "GetButton" tap hits the last active one and "GetButton#2"
                // the second.
                d.dailyButtonContainers = Many(DailyMissionController.totalDailyCount, i =>
                {
                    GameObject day = Go("Day" + (i + 1), daily);
                    Label(day, "DayLabel", "DAY " + (i + 1));
                    // The coin sprite is made a child of the gold label's object, not of the day.
                    Sprite(Label(day, "GoldLabel").gameObject, "CoinSprite");
                    Button(day, "GetButton", d, "OnRecvItem", "GET");
                    // Cleard is a bare marker, shown in Game.Screen's bracketed marks for a button
                    // only when under one.
                    Go("Cleard", day);
                    return day;
                });
            });
            return home;
        }

        static GameObject CareerMenu(GameObject group)
        {
            GameObject stage = Panel("StageMenu", group, false);
            CareerMenuController career = stage.Add<CareerMenuController>();
            // The stage list has its own UIPanel and scroll view, separate from the StageMenu
            // panel around it.
            GameObject list = Go("StageList", stage);
            list.Add<UIPanel>();
            career.scrollView = list.Add<UIScrollView>();
            career.firstFlowGuide = Label(stage, "FirstFlowGuide", "Tap stage 1 and play!").gameObject;

            // The popup starts inactive. Its stars are named ClearStar0 to ClearStar2, zero-based
            // unlike the one-based Star1Reward labels.
            GameObject popup = Panel("SelectedStage", stage, false);
            career.selectedStagePopup = popup.Add<SelectedStageController>(s =>
            {
                s.clearStars = Many(3, i => Go("ClearStar" + i, popup));
                s.groupName = Label(popup, "GroupName");
                s.stageIndexLabel = Label(popup, "StageIndex");
                GameObject info = Go("StageInfo", popup);
                s.stageInfoGrid = info.Add<UIGrid>();
                s.clearScore = Go("ClearScore", info);
                Label(s.clearScore, "Label");
                s.limitBall = Go("LimitBall", info);
                Label(s.limitBall, "Label");
                s.limitTime = Go("LimitTime", info);
                Label(s.limitTime, "Label");
                // The zero-based star fields map onto one-based names: star0_label is Star1Reward,
                // star2_label is Star3Reward.
                s.star0_label = Label(popup, "Star1Reward");
                s.star1_label = Label(popup, "Star2Reward");
                s.star2_label = Label(popup, "Star3Reward");
                s.firstFlowGuide = Label(popup, "PlayGuide", "Tap PLAY!").gameObject;
                Button(popup, "Play", s, "OnPlayButton", "PLAY");
                Button(popup, "CloseStage", s, "OnCloseButton", "X");
            });
            return stage;
        }

        /// <summary>
        /// Built with no parent, as a prefab the stage list copies. The lock object and its labels
        /// start hidden, while Current starts shown.
        /// </summary>
        static GameObject StageGroup()
        {
            GameObject go = Go("StageGroup");
            go.Add<StageGroupController>(g =>
            {
                g.groupName = Label(go, "GroupName");
                g.flagTexture = Texture(go, "Flag");
                g.stageButtonGrid = Go("Stages", go).Add<UIGrid>();
                g.lockObject = Go("Lock", go, false);
                g.preGroupName = Label(g.lockObject, "PreGroupName");
                g.clearMaxCountLabel = Label(g.lockObject, "ClearStarCount");
                g.currentObject = Go("Current", go);
                Label(g.currentObject, "CurrentStarCount");
            });
            return go;
        }

        /// <summary>
        /// Wire is called directly because there is no text label. The button target is this
        /// object's own StageButtonController, added first so it exists to wire to.
        /// </summary>
        static GameObject StageButton()
        {
            GameObject go = Go("StageButton");
            StageButtonController button = go.Add<StageButtonController>();
            button.stageLabel = Label(go, "StageLabel");
            button.stageBG = Sprite(go, "BG");
            // Stars are Star0 to Star2 and start hidden, like the current-stage background.
            button.stars = Many(3, i => Go("Star" + i, go, false));
            button.currentBG = Go("Current", go, false);
            Wire(go, button, "OnClickedButton");
            return go;
        }

        static GameObject MultiMenu(GameObject group)
        {
            GameObject multi = Panel("MultiMenu", group, false);
            MultiMenuController menu = multi.Add<MultiMenuController>();
            // Five match buttons named "0" to "4" share OnStartMatch, so each is told apart by its
            // name or by the object passed to the handler.
            menu.multiButtons = Many(5, i =>
            {
                GameObject b = Button(multi, i.ToString(), menu, "OnStartMatch");
                Label(b, "PrizeLabel");
                Label(b, "EntryFeeLabel");
                Label(b, "RentalFeeLabel");
                Label(Go("UnLock", b), "UnLockStageLabel");
                return b;
            });
            // Unlike the menus, the match-wait panel starts active inside the still-inactive
            // MultiMenu.
            GameObject wait = Panel("MatchWait", multi);
            menu.matchWaitPanel = wait;
            menu.playerNameLabels = new[] { Label(wait, "P1_Name"), Label(wait, "P2_Name") };
            menu.playerFlags = new[] { Texture(wait, "P1_Flag"), Texture(wait, "P2_Flag") };
            menu.playerIcons = new[] { Texture(wait, "P1_Icon"), Texture(wait, "P2_Icon") };
            menu.waittingGroup = Label(wait, "Waiting", "Looking for a rival...").gameObject;
            menu.cancelObject = Button(wait, "CancelMatch", menu, "OnCancelMatch", "CANCEL");
            return multi;
        }

        static GameObject ShopMenu(GameObject group)
        {
            GameObject shop = Panel("ShopMenu", group, false);
            ShopMenuController menu = shop.Add<ShopMenuController>();
            menu.partsCamera = Go("PartsCamera", shop).Add<Camera>();
            menu.playerPartController = PlayerModel(shop);
            menu.playerModel = menu.playerPartController.gameObject;
            // Relies on PlayerModel having found the Ball child; if it did not, ballModel is null
            // and reading its gameObject throws.
            menu.ballPosition = menu.playerPartController.ballModel.gameObject;
            // One camera position per part type, each 0.1 further forward: index 0 sits at z −3,
            // index 3 at z −2.7.
            menu.cameraPositions = Many((int)PlayerPartsType.Count, i => Go("CameraPosition" + i, shop, true, new Vector3(0, 1f, -3f + i * 0.1f)).transform);
            GameObject parts = Go("Parts", shop);
            // Each part button is named after its type and gets an inactive
            // SelectedItemSubMenuGlow child; all share OnClickedPartButton.
            foreach (PlayerPartsType type in shopParts) Go("SelectedItemSubMenuGlow", Button(parts, type.ToString(), menu, "OnClickedPartButton"), false);
            menu.closeButton = Button(shop, "CloseParts", menu, "OnClickedInit", "X");
            menu.abilityGraph = AbilityGraph(shop);

            GameObject sub = Go("SubMenu", shop);
            menu.subMenuItemGrid = sub.Add<UIGrid>();

            GameObject colors = Go("ColorSelect", sub);
            menu.selectedColorController = colors;
            menu.colorSelectController = colors.Add<ColorSelectController>(c =>
            {
                // The change button is stored as an object; its CountLabel carries Dia and Coin
                // children as bare markers.
                c.changeButton = Button(colors, "ChangeColor", c, "OnSelectedConfirm", "CHANGE");
                GameObject count = Label(c.changeButton, "CountLabel").gameObject;
                Go("Dia", count);
                Go("Coin", count);
                GameObject grid = Go("Colors", colors);
                // One colour button per entry in Common.skinColors, named by index from "0", each
                // with hidden Selected and Equiped markers.
                c.colorButtons = Many(Common.skinColors.Length, i =>
                {
                    GameObject b = Button(grid, i.ToString(), c, "OnSelectedColor");
                    Sprite(b, "Background");
                    Go("Selected", b, false);
                    Go("Equiped", b, false);
                    return b;
                });
            });

            GameObject items = Go("ItemSelect", sub);
            menu.selectedItemController = items;
            menu.itemSelectController = items.Add<ItemSelectController>(s =>
            {
                // The item selector gets a reference back to the shop menu as shotMenuRoot.
                s.shotMenuRoot = menu;
                GameObject list = Go("ItemList", items);
                list.Add<UIPanel>();
                s.itemListScrollView = list.Add<UIScrollView>();
                s.itemListGrid = Go("Grid", list).Add<UIGrid>();
                s.buyButton = Button(items, "Buy", s, "OnClickedBuy", "BUY");
                // "BUY" becomes the button's first label, so the button is tapped by that text;
                // PackageLabel and CountLabel follow it.
                Label(s.buyButton, "PackageLabel", "PACKAGE");
                GameObject count = Label(s.buyButton, "CountLabel").gameObject;
                Go("Dia", count);
                Go("Coin", count);
            });
            return shop;
        }

        /// <summary>
        /// The icon gets a UIButton but no Wire, so nothing is added to its onClick here; its state
        /// markers all start hidden.
        /// </summary>
        static GameObject ItemListIcon()
        {
            GameObject go = Go("ItemListIcon");
            go.Add<UIButton>();
            Sprite(go, "ItemSprite");
            Go("Haved", go, false);
            Go("Equiped", go, false);
            Go("Selected", go, false);
            Label(go, "AbilityLabel");
            return go;
        }

        static PackageShopContainer PackageShop(GameObject group)
        {
            GameObject go = Panel("PackageShop", group, false);
            PackageShopContainer shop = go.Add<PackageShopContainer>();
            GameObject item = Go("Package", go);
            shop.packageItemContainer = item.Add<PackageItemContainer>(p =>
            {
                p.mainTexture = Texture(item, "Image");
                p.packageTitleLabel = Label(item, "Title");
                p.packageDescLabel = Label(item, "Desc");
                p.priceInAppLabel = Label(item, "Price");
                Button(item, "BuyPackage", p, "OnClickBuyItem", "BUY");
            });
            shop.purchaseInfoObj = Button(go, "PackagePurchaseInfo", shop, "OnClickPurchaseInfoButton", "Purchase info");
            shop.todayNoShow = Button(go, "TodayNoShow", shop, "OnTodayNoShow", "Don't show today");
            // The checkmark is a hidden child of the TodayNoShow button, so it shows as one of
            // that button's marks once turned on.
            shop.todayNoShowCheck = Go("Checked", shop.todayNoShow, false);
            Button(go, "ClosePackage", shop, "OnClose", "X");
            return shop;
        }

        static GameObject ChargeShop(GameObject group)
        {
            GameObject go = Panel("ChargeShop", group, false);
            ChageDiaCoinController charge = go.Add<ChageDiaCoinController>();
            // Each offer button gets title, count and price labels but no text, so offers are
            // tapped by name, Dia0 to Dia2 and Gold0 to Gold2.
            Func<GameObject, string, string, GameObject> offer = (grid, name, method) =>
            {
                GameObject b = Button(grid, name, charge, method);
                Label(b, "TitleLabel");
                Label(b, "CountLabel");
                Label(b, "PriceLabel");
                return b;
            };
            GameObject dia = Go("DiaOffers", go), gold = Go("GoldOffers", go);
            charge.diaButtons = Many(3, i => offer(dia, "Dia" + i, "OnClickedChargeDia"));
            charge.coinButtons = Many(3, i => offer(gold, "Gold" + i, "OnClickedChargeGold"));
            charge.purchaseInfoObj = Button(go, "ChargePurchaseInfo", charge, "OnClickPurchaseInfoButton", "Purchase info");
            Button(go, "CloseCharge", charge, "ClosePopup", "X");
            return go;
        }

        static SettingContainer Settings(GameObject group, GameObject loading)
        {
            GameObject go = Panel("Setting", group, false);
            SettingContainer setting = go.Add<SettingContainer>();
            setting.clientVersionLabel = Label(go, "Version");
            setting.languageTypeDescLabel = Label(go, "LanguageType");
            setting.lastSaveTimeLabel = Label(go, "LastSaveTime");
            setting.debugStageClearStepLabel = Label(go, "DebugStage");
            setting.languageTypeButton = Button(go, "Language", setting, "OnLanguageTypeSelect", "Language").GetComponent<UIButton>();
            // An empty text still makes a Label child, because Button only skips the label when
            // text is null; Game.Screen drops its empty text.
            setting.googleLoginButton = Button(go, "GoogleLogin", setting, "OnGoogleLoginOut", "").GetComponent<UIButton>();
            setting.supportButton = Button(go, "Support", setting, "OnSupportPopUp", "Support reward").GetComponent<UIButton>();
            // The dummy support button has no text and shares OnSupportPopUp with Support.
            setting.aosSupportDummyButton = Button(go, "SupportDummy", setting, "OnSupportPopUp").GetComponent<UIButton>();
            // UserUUID gets a UIButton without Wire, so no click delegate is added to it here.
            setting.userUUIDButton = Go("UserUUID", go).Add<UIButton>();
            Label(setting.userUUIDButton.gameObject, "UserUUIDLabel");
            setting.noAdRestoreButton = Button(go, "NoAdRestore", setting, "OnNoAdRestoreButton", "Restore no-ad").GetComponent<UIButton>();
            setting.gdprCheckButton = Button(go, "GDPRButton", setting, "OnClickGDPRButton", "GDPR");
            Button(go, "CloudSave", setting, "OnGameCloudSave", "Cloud save");
            Button(go, "CloudLoad", setting, "OnGameCloudLoad", "Cloud load");
            Button(go, "Developer", setting, "OnMoveVelrovo", "More from us");
            Button(go, "Help", setting, "OnZenDeskURLOpen", "Help");
            Button(go, "SettingMoreGame", setting, "OnMoreGame", "More games");
            Button(go, "CloseSetting", setting, "OnClickCloseSetting", "X");
            // Three on/off toggles named BGM, SFX and Vibrate by their key. Each is wired to its
            // own SettingOnOffButton, which is added as the Wire argument before Wire adds the
            // UIButton.
            foreach (PrefsKeys key in new[] { PrefsKeys.SettingBGM, PrefsKeys.SettingSFX, PrefsKeys.Vibrate })
            {
                GameObject b = Go(key == PrefsKeys.SettingBGM ? "BGM" : key == PrefsKeys.SettingSFX ? "SFX" : "Vibrate", go);
                Sprite(b, "BG");
                Label(b, "Label");
                Wire(b, b.Add<SettingOnOffButton>(s => s.settingOnOffType = key), "OnSettingOnOffButton");
            }
            GameObject links = Go("Links", go);
            setting.bottomButtuns = links.Add<UIGrid>();
            Button(links, "FaceBookButton", setting, "OnMoveVelrovoFanButton", "Fan page");
            Button(links, "YoutubeButton", setting, "OnMoveVelrovoYoutube", "Videos");
            setting.debugButtonGroup = Go("DebugButtons", go);

            setting.languageTypeSelect = Panel("LanguageSelect", go, false);
            GameObject list = Go("LanguageList", setting.languageTypeSelect);
            list.Add<UIPanel>();
            setting.languageTypeScrollView = list.Add<UIScrollView>();
            setting.languageTypeGrid = Go("Languages", list).Add<UIGrid>();
            // Resources.Load yields null when nothing is at that path, and the as cast yields null
            // for anything that is not a GameObject.
            setting.languageTypeSelectButtonPrefab = Resources.Load("Prefabs/UI/LanguageTypeSelectButton") as GameObject;
            Button(setting.languageTypeSelect, "CloseLanguage", setting, "OnCloseLanguageTypeSelect", "X");

            // The loading UI built in Lobby is passed through here to the GDPR popup.
            setting.gdprController = Gdpr(go, loading);
            return setting;
        }
    }
}
