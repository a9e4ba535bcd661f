/*
 * Replays the tweens of a widget, and optionally of its children, from their start.
 */
using UnityEngine;

public class UIHelper
{
    public static void ResetForwardTweener(GameObject target, bool includeChildren = false)
    {
        UITweener[] tweeners = includeChildren ? target.GetComponentsInChildren<UITweener>(true) : target.GetComponents<UITweener>();
        foreach (UITweener tweener in tweeners)
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }
}
