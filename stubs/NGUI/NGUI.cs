// Stand-in for the NGUI kit: widgets keep their text, sprite, texture and colour; a button keeps
// the handlers its onClick runs; grids, scroll views, panels, anchors and tweeners keep their
// settings. Nothing is drawn: host/ reads the active widgets and taps the buttons.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public float alpha = 1f;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
    public bool isEnabled { get => enabled; set => enabled = value; }

    /// <summary>What a tap does: runs onClick, unless the button is disabled.</summary>
    public void OnClick()
    {
        if (!isEnabled || current != null) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
        return list;
    }

    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        // Stacks every child in one column, cellHeight apart downward (the third child at y = -400
        // with the default 200), ignoring cellWidth; NGUI's grid follows its arrangement and
        // column limit.
        for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(0f, -i * cellHeight, 0f);
    }

    void Update() { if (repositionNow) Reposition(); }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour
{
    public UIPanel panel => GetComponent<UIPanel>();
    /// <summary>
    /// Empty here; NGUI's scroll view moves its content back to the start.
    /// </summary>
    public void ResetPosition() { }
}

public class UIRoot : MonoBehaviour
{
    public bool fitWidth;
    public bool fitHeight = true;
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset;
}

public class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public float tweenFactor;

    public void ResetToBeginning() { tweenFactor = 0f; }
    public void PlayForward() { enabled = true; }
    /// <summary>
    /// Only the factor advances, e.g. duration 0.5 s and a 0.1 s frame add 0.2; delay is ignored,
    /// nothing is animated, and unlike NGUI the tweener stays enabled after reaching 1.
    /// </summary>
    void Update() { tweenFactor = Mathf.Clamp01(tweenFactor + Time.deltaTime / Mathf.Max(duration, 0.001f)); }
}

public class TweenAlpha : UITweener { }
public class TweenScale : UITweener { }
public class TweenPosition : UITweener { }

public class EventDelegate : ICopiedWithPrefab
{
    public class Parameter
    {
        public object value;
        public Object obj => value as Object;
        public Parameter() { }
        public Parameter(Object obj) { value = obj; }
        public Parameter(object value) { this.value = value; }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
        int count = 0;
        for (System.Type t = target.GetType(); t != null && count == 0; t = t.BaseType)
            foreach (System.Reflection.MethodInfo m in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if (m.Name == methodName) { count = m.GetParameters().Length; break; }
        parameters = new Parameter[count];
        for (int i = 0; i < count; i++) parameters[i] = new Parameter();
    }

    public void Execute()
    {
        // Hands on only the first parameter's value, or null; NGUI passes all of them.
        if (target != null) Engine.Call(target, methodName, parameters.Length > 0 ? parameters[0].value : null);
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }

    public static void Add(List<EventDelegate> list, EventDelegate del) => list.Add(del);

    object ICopiedWithPrefab.CopyFor(Dictionary<Object, Object> map)
    {
        EventDelegate d = new EventDelegate((MonoBehaviour)Engine.CopyValue(target, map), methodName);
        for (int i = 0; i < parameters.Length && i < d.parameters.Length; i++) d.parameters[i].value = Engine.CopyValue(parameters[i].value, map);
        return d;
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            if (cam.gameObject.layer == layer) return cam;
        return null;
    }
}

public static class NGUIMath
{
    public static Color HexToColor(uint val) =>
        new Color(((val >> 24) & 0xFF) / 255f, ((val >> 16) & 0xFF) / 255f, ((val >> 8) & 0xFF) / 255f, (val & 0xFF) / 255f);
}
