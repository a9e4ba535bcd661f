// The host's shorthand for laying out scenes and prefabs in code, as the engine's scene files
// would hold them: named objects, their components and fields, and buttons wired to handlers.
using System;
using UnityEngine;

namespace Host
{
    static class Build
    {
        /// <summary>
        /// Parents with worldPositionStays false, so position is a local offset from the parent.
        /// Deactivation comes last, after the object is parented and placed.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, bool active = true, Vector3? position = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (position.HasValue) go.transform.localPosition = position.Value;
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Lets callers pass a GameObject as parent. A bare null literal would match both
        /// overloads, which is why callers write (GameObject)null.
        /// </summary>
        public static GameObject Go(string name, GameObject parent, bool active = true, Vector3? position = null) => Go(name, parent == null ? null : parent.transform, active, position);

        /// <summary>
        /// The setup action runs on the new component before it is returned, so fields and child
        /// objects built inside it are in place when the caller gets the component.
        /// </summary>
        public static T Add<T>(this GameObject go, Action<T> setup = null) where T : Component
        {
            T c = go.AddComponent<T>();
            setup?.Invoke(c);
            return c;
        }

        public static UILabel Label(GameObject parent, string name, string text = "", bool active = true) =>
            Go(name, parent, active).Add<UILabel>(l => l.text = text);

        public static UISprite Sprite(GameObject parent, string name, bool active = true) => Go(name, parent, active).Add<UISprite>();

        public static UITexture Texture(GameObject parent, string name, bool active = true) => Go(name, parent, active).Add<UITexture>();

        public static GameObject Panel(string name, GameObject parent, bool active = true)
        {
            GameObject go = Go(name, parent, active);
            go.Add<UIPanel>();
            return go;
        }

        /// <summary>A button whose tap runs target.method; a handler taking a GameObject gets the button.</summary>
        public static GameObject Button(GameObject parent, string name, MonoBehaviour target, string method, string text = null, bool active = true)
        {
            GameObject go = Go(name, parent, active);
            Wire(go, target, method);
            if (text != null) Label(go, "Label", text);
            return go;
        }

        /// <summary>
        /// Reuses a UIButton already on the object, else adds one. A handler with exactly one
        /// parameter gets the button's own GameObject as its argument. Each call appends another
        /// delegate to onClick.
        /// </summary>
        public static void Wire(GameObject go, MonoBehaviour target, string method)
        {
            UIButton button = go.GetComponent<UIButton>() ?? go.Add<UIButton>();
            EventDelegate click = new EventDelegate(target, method);
            if (click.parameters.Length == 1) click.parameters[0] = new EventDelegate.Parameter(go);
            EventDelegate.Add(button.onClick, click);
        }

        /// <summary>
        /// Each renderer gets its own new Material, so no two renderers made here share one.
        /// </summary>
        public static Renderer Mesh(GameObject go) => go.Add<MeshRenderer>(r => r.sharedMaterial = new Material());

        /// <summary>
        /// Calls make once per index, 0 to count − 1 in order; a count of zero yields an empty
        /// array.
        /// </summary>
        public static T[] Many<T>(int count, Func<int, T> make)
        {
            T[] all = new T[count];
            for (int i = 0; i < count; i++) all[i] = make(i);
            return all;
        }
    }
}
