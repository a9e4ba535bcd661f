// The engine's part of the game: runs the frames, takes the player's input (taps, the back key,
// swipes) and tells what the screen shows. Program reads the commands; tests call it directly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    public static class Game
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Registers the scenes and prefabs and loads the first scene, as the phone starts the app.</summary>
        public static void Start()
        {
            Engine.Reset();
            Scenes.Register();
            Engine.LoadScene("Intro");
            Wait(0.2f);
        }

        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Engine.Step(FrameTime);
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        static string Text(GameObject go)
        {
            UILabel label = go.GetComponentInChildren<UILabel>();
            return label == null ? string.Empty : label.text;
        }

        static List<UIButton> Buttons() => Engine.SceneObjects
            .Where(g => g.activeInHierarchy)
            .Select(g => g.GetComponent<UIButton>())
            .Where(b => b != null && b.enabled)
            .ToList();

        static string[] Images(UIButton button) => button.GetComponentsInChildren<UITexture>()
            .Where(t => t.mainTexture != null && t.mainTexture.name.Length > 0).Select(t => t.mainTexture.name).ToArray();

        /// <summary>Taps the active button of that name, path, text, or picture (NAME#N: the Nth of those, in screen order; else the last); false when there is none.</summary>
        public static bool Click(string name)
        {
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            List<UIButton> buttons = Buttons();
            Func<UIButton, bool>[] answers = { b => b.name == name || Path(b.transform).EndsWith("/" + name), b => Text(b.gameObject) == name, b => Images(b).Contains(name) };
            List<UIButton> found = answers.Select(a => buttons.Where(a).ToList()).FirstOrDefault(l => l.Count > 0) ?? new List<UIButton>();
            UIButton button = n > 0 ? found.ElementAtOrDefault(n - 1) : found.LastOrDefault();
            if (button == null) return false;
            button.OnClick();
            Wait(0.2f);
            return true;
        }

        public static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            Wait(0.2f);
        }

        /// <summary>Drags a finger through the points, one frame each (screen pixels, origin bottom left).</summary>
        public static void Swipe(IList<Vector2> points)
        {
            foreach (Vector2 p in points)
            {
                Input.SetPointer(true, p);
                Engine.Step(FrameTime);
            }
            Input.SetPointer(false, points[points.Count - 1]);
            Engine.Step(FrameTime);
            Wait(0.2f);
        }

        /// <summary>A label's text as it reads: line breaks as " / ", NGUI colour codes dropped.</summary>
        static string Clean(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\[[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]|\[-\]", "").Replace("\n", " / ");

        /// <summary>A button: its name (not a copy's), the texts on it, its pictures, and the marks shown on it (bare objects).</summary>
        static string Describe(UIButton button)
        {
            string[] texts = button.GetComponentsInChildren<UILabel>().Select(l => Clean(l.text)).Where(t => t.Length > 0).ToArray();
            string[] images = Images(button);
            string[] marks = button.GetComponentsInChildren<Transform>().Where(t => t != button.transform && t.GetComponents<Component>().Length == 1).Select(t => t.name).ToArray();
            return (button.name.EndsWith("(Clone)") && texts.Length + images.Length > 0 ? "" : button.name)
                + (texts.Length > 0 && texts[0] != button.name ? "\"" + string.Join("/", texts) + "\"" : "")
                + (images.Length > 0 ? "<" + string.Join(",", images) + ">" : "")
                + (marks.Length > 0 ? "[" + string.Join(",", marks) + "]" : "");
        }

        /// <summary>What the screen shows: dialogs, open panels, labels, sprites (name, and width when not 100), buttons, and in a match the targets.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            GameObject[] shown = Engine.SceneObjects.Where(g => g.activeInHierarchy).ToArray();
            sb.AppendLine("scene: " + Engine.CurrentScene);
            foreach (DialogController d in shown.Select(g => g.GetComponent<DialogController>()).Where(d => d != null))
                sb.AppendLine("dialog: " + Clean(d.titleLabel.text) + " | " + Clean(d.contextLabel.text));
            sb.AppendLine("open: " + string.Join(", ", shown.Where(g => g.GetComponent<UIPanel>() != null).Select(g => g.name)));
            sb.AppendLine("labels: " + string.Join(" | ", shown.Select(g => g.GetComponent<UILabel>())
                .Where(l => l != null && l.text.Length > 0 && l.GetComponentInParent<UIButton>() == null).Select(l => l.transform.parent.name + "/" + l.name + "=" + Clean(l.text))));
            sb.AppendLine("sprites: " + string.Join(" | ", shown.Select(g => g.GetComponent<UISprite>())
                .Where(p => p != null && p.spriteName.Length > 0 && p.GetComponentInParent<UIButton>() == null)
                .Select(p => p.transform.parent.name + "/" + p.name + "=" + p.spriteName + (p.width != 100 ? " " + p.width : ""))));
            sb.AppendLine("buttons: " + string.Join(" ", Buttons().Select(Describe)));
            if (InGameManager.Instance != null && StageController._instance != null && InGameManager.Instance.mainCamera.gameObject.activeInHierarchy)
            {
                Camera cam = InGameManager.Instance.mainCamera;
                Func<GameObject, Vector3, string> at = (g, p) => { Vector3 sp = cam.WorldToScreenPoint(p); return g.name + "@" + (int)sp.x + "," + (int)sp.y; };
                sb.AppendLine("targets: " + string.Join(" ", StageController._instance.targetObjects
                    .Select(t => t.GetComponent<TargetController>())
                    .Where(t => t.IsEnableTarget())
                    .Select(t => at(t.gameObject, t.targetCenter.position))
                    .Concat(shown.Select(g => g.GetComponent<GetAddEventTarget>()).Where(b => b != null && b.isTriggerEnable)
                        .Select(b => at(b.gameObject, b.transform.position)))));
            }
            return sb.ToString();
        }
    }
}
