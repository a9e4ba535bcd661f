// The scenes and prefabs of the game, laid out in code as the engine's scene files would hold
// them: the objects and child names the scripts look up, their fields wired, and each button's
// tap wired to the handler its script offers.
using UnityEngine;
using static Host.Build;

namespace Host
{
    static partial class Scenes
    {
        /// <summary>
        /// Each name is bound to a builder delegate that runs when the scene or prefab is asked
        /// for; the prefab paths are the strings the scripts load by, as the more-games panel below
        /// does.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Intro", Intro);
            Engine.RegisterScene("MainLobby", Lobby);
            Engine.RegisterScene("InGame", InGame);
            Engine.RegisterPrefab("Prefabs/UI/Dialog", Dialog);
            Engine.RegisterPrefab("Prefabs/UI/StageGroup", StageGroup);
            Engine.RegisterPrefab("Prefabs/UI/StageButton", StageButton);
            Engine.RegisterPrefab("Prefabs/UI/ItemListIcon", ItemListIcon);
            Engine.RegisterPrefab("Prefabs/UI/LanguageTypeSelectButton", LanguageTypeSelectButton);
            Engine.RegisterPrefab("Prefabs/UI/MoreGameContainer", MoreGameContainer);
            Engine.RegisterPrefab("Prefabs/UI/MoreGameItemContainer", MoreGameItemContainer);
            Engine.RegisterPrefab("Prefabs/UI/ScorePopup", ScorePopup);
            // Stage and broken-piece prefabs are added by RegisterStages in the other half of this
            // partial class.
            RegisterStages();
        }

        static GameObject UIRoot()
        {
            GameObject root = Go("UI Root (3D)");
            root.Add<UIRoot>();
            return root;
        }

        static GameObject Loading(GameObject parent)
        {
            GameObject loading = Go("Loading", parent, false);
            loading.Add<LoadingTopPanel>();
            loading.Add<TweenAlpha>();
            Label(loading, "LoadingLabel", "Loading...");
            return loading;
        }

        static void Intro()
        {
            // The loading panel is built before the consent so it can be handed to Gdpr, and the
            // consent is built before IntroManager, whose callback stores it.
            GameObject root = UIRoot();
            GameObject loading = Loading(root);
            GDPRController gdpr = Gdpr(root, loading);
            // IntroManager.Start calls gdprController.Initialize, so this field has to be set on
            // every Intro build.
            Go("IntroManager").Add<IntroManager>(m => m.gdprController = gdpr);
        }

        /// <summary>The GDPR consent: the intro's and the settings' panels, and the quit question.</summary>
        static GDPRController Gdpr(GameObject parent, GameObject loading)
        {
            GameObject go = Go("GDPR", parent);
            GDPRController gdpr = go.Add<GDPRController>();
            gdpr.loadingUI = loading;
            gdpr.debugLabel = Label(go, "DebugLabel");

            // Builds one consent panel; it runs twice below, so the intro's and the settings'
            // panels get the same text and the same three handlers, named by string exactly as
            // GDPRController spells them.
            System.Func<string, GameObject> consent = name =>
            {
                GameObject panel = Panel(name, go);
                Label(panel, "Title", "Your privacy");
                Label(panel, "Desc", "This game and its ad partners use data about your device to show ads. Do you agree?");
                Button(panel, "Agree", gdpr, "OnAgrre", "Agree");
                Button(panel, "Disagree", gdpr, "OnDisagree", "Disagree");
                Button(panel, "LearnMore", gdpr, "OnClickLearnMoreButton", "Learn more");
                return panel;
            };
            gdpr.introGDPRCheckObject = consent("GDPRConsent");
            // Each panel then gets its own X: the intro's goes to OnDisagree, like the Disagree
            // button, and the settings' goes to OnCloseSettingGDPRCheckObject.
            gdpr.introCloseButton = Button(gdpr.introGDPRCheckObject, "CloseConsent", gdpr, "OnDisagree", "X");
            gdpr.settingGDPRCheckObject = consent("GDPRSetting");
            gdpr.settingCloseButton = Button(gdpr.settingGDPRCheckObject, "CloseGDPR", gdpr, "OnCloseSettingGDPRCheckObject", "X");

            // The quit question is a third panel with its own pair of handlers, one for quitting
            // and one for going back.
            gdpr.settingGDPRAppCloseObject = Panel("GDPRAppClose", go);
            Label(gdpr.settingGDPRAppCloseObject, "Desc", "Without your consent the game cannot run. Quit now?");
            Button(gdpr.settingGDPRAppCloseObject, "QuitApp", gdpr, "OnClickAppQuit", "Quit");
            Button(gdpr.settingGDPRAppCloseObject, "CloseQuit", gdpr, "OnClickCloseAppQuit", "Back");
            return gdpr;
        }

        static GameObject Dialog()
        {
            // The cast gives the null parent a type; with no parent, the panel is the prefab's
            // root object.
            GameObject go = Panel("Dialog", (GameObject)null);
            DialogController dialog = go.Add<DialogController>();
            dialog.titleLabel = Label(go, "Title");
            dialog.contextLabel = Label(go, "Context");
            dialog.confirmButton = Button(go, "Confirm", dialog, "OnClickedConfirm", "OK");
            dialog.cancelButton = Button(go, "Cancel", dialog, "OnClickedCancel", "Cancel");
            dialog.moreGameButton = Button(go, "DialogMoreGame", dialog, "OnClickMoreGame", "More games");
            return go;
        }

        static GameObject ScorePopup()
        {
            GameObject go = Go("ScorePopup");
            // The score popup's labels and effect are set in the Add callback, with socreLabel
            // named as the field stands.
            go.Add<ScorePopupController>(p =>
            {
                p.socreLabel = Label(go, "Score");
                p.titleLabel = Label(go, "Title");
                p.effect = Go("Effect", go);
            });
            return go;
        }

        static GameObject LanguageTypeSelectButton()
        {
            GameObject go = Go("LanguageTypeSelectButton");
            LanguageTypeSelectButton button = go.Add<LanguageTypeSelectButton>();
            Sprite(go, "BG");
            button.language = Label(go, "Language");
            // The tap is wired on the button object itself, with no child button, so a tap
            // anywhere on it reaches OnChangelanguage.
            Wire(go, button, "OnChangelanguage");
            return go;
        }

        static GameObject MoreGameContainer()
        {
            GameObject go = Panel("MoreGames", (GameObject)null);
            MoreGameContainer container = go.Add<MoreGameContainer>();
            // The item prefab is loaded when this builder runs, not when Register runs, so its
            // registration after this one in Register still comes in time.
            container.moreGameItemContainerPrefab = Resources.Load("Prefabs/UI/MoreGameItemContainer") as GameObject;
            container.mainBGTexture = Texture(go, "MainBG");
            // Button gives back the button object, which then takes a UITexture for the
            // container's close and more textures.
            container.closeBGTexture = Button(go, "CloseMoreGames", container, "OnClose").Add<UITexture>();
            container.moreBGTexture = Button(go, "MoreMoreGames", container, "OnClickMore").Add<UITexture>();
            container.startBGTexture = Texture(go, "StartBG");
            container.itemGrid = Go("Games", go).Add<UIGrid>();
            return go;
        }

        static GameObject MoreGameItemContainer()
        {
            GameObject go = Go("MoreGame");
            MoreGameItemContainer item = go.Add<MoreGameItemContainer>();
            item.backBGTexture = Texture(go, "BackBG");
            item.ItemBGTexture = Texture(go, "Icon");
            // The Installed object gets only a texture and no handler; the tap for the whole item
            // is wired to OnClickItem just below.
            item.gotItButton = Go("Installed", go);
            item.GotItTexture = item.gotItButton.Add<UITexture>();
            Wire(go, item, "OnClickItem");
            return go;
        }
    }
}
