/*
 * Static helpers for parenting and searching transforms, toggling or destroying arrays of
 * GameObjects, building a yaw rotation from two points, checking keys in LitJson data and clamping
 * angles. Each method stands alone and no state is shared between them. The class derives from
 * MonoBehaviour, which lets DestroyObjects call Destroy directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//////////////////////////////////////////////////////////////////////////////////
///
///
/// 유틸성 함수들 
///
///
//////////////////////////////////////////////////////////////////////////////////

public class ClientUtil : MonoBehaviour
{
    /// <summary>
    /// Returns without doing anything if either transform is null. Assigning parent keeps the
    /// child's world pose. With isResetPosition the child is then moved to the parent's origin with
    /// identity rotation and unit local scale.
    /// </summary>
    public static void AttachGameObject(Transform attachObjectTrans, Transform parentObjectTrans, bool isResetPosition = true)
    {
        //------------------------//
        if (parentObjectTrans == null || attachObjectTrans == null)
        {
            return;
        }


        attachObjectTrans.parent = parentObjectTrans;

        if (isResetPosition)
        {
            attachObjectTrans.localRotation = Quaternion.identity;
            attachObjectTrans.localPosition = Vector3.zero;
            attachObjectTrans.localScale = Vector3.one;
        }
        //------------------------//
    }

    /// <summary>
    /// Depth-first, pre-order search. It tests targetObject itself first, then recurses into each
    /// child in hierarchy order, and returns the first match or null. targetObject must not be
    /// null, because its name is read before any check.
    /// </summary>
    public static Transform FindChildByName(string objectName, Transform targetObject)
    {
        //------------------------//
        if (targetObject.name == objectName)
        {
            return targetObject.transform;
        }

        foreach (Transform childTransform in targetObject)
        {
            Transform findTransform = FindChildByName(objectName, childTransform);
            if (findTransform != null)
            {
                return findTransform;
            }
        }

        return null;
        //------------------------//
    }

    /// <summary>
    /// GetComponentInParent checks targetObject and then its ancestors. The value from that first
    /// call is what every path returns.
    /// </summary>
    public static T FindParentsByType<T>(Transform targetObject)
    {
        //------------------------//
        var targetObjectComponent = targetObject.GetComponentInParent<T>();

        if (targetObjectComponent == null)
        {
            if (null == targetObject.parent)
            {
                return targetObjectComponent;
            }
            FindParentsByType<T>(targetObject.parent);
        }
        else
        {
            return targetObjectComponent;
        }
        return targetObjectComponent;
        //------------------------//
    }

    /// <summary>
    /// Builds a yaw angle from the x and y differences, negated, and ignores z. For example, start
    /// (0,0,0) and end (1,1,0) give Atan2(1,1) = 45°, so the result is a rotation of -45° about the
    /// Y axis.
    /// </summary>
    public static Quaternion GetRotFromVectors(Vector3 posStart, Vector3 posEnd)
    {
        //------------------------//
        float valueY = -Mathf.Atan2((posEnd.x - posStart.x), (posEnd.y - posStart.y)) * Mathf.Rad2Deg;

        return Quaternion.Euler(0, valueY, 0);
        //------------------------//
    }

    /// <summary>
    /// Null entries are skipped, but the array itself must not be null.
    /// </summary>
    public static void SetActiveObjects(GameObject[] objects, bool isFlag)
    {
        //------------------------//
        foreach (GameObject obj in objects)
        {
            if (null != obj)
            {
                obj.SetActive(isFlag);
            }
        }
        //------------------------//
    }

    /// <summary>
    /// Unity delays Destroy until the end of the frame, so the objects still exist during the rest
    /// of this frame. Null slots are skipped.
    /// </summary>
    public static void DestroyObjects(GameObject[] objects)
    {
        //------------------------//
        for (int iCount = 0; iCount < objects.Length; iCount++)
        {
            if (null != objects[iCount])
            {
                Destroy(objects[iCount]);
            }
        }
        //------------------------//
    }

    public static float GetRandomKey()
    {
        //------------------------//
        return Random.Range(float.MinValue, float.MaxValue);
        //------------------------//
    }

    /// <summary>
    /// Returns false for null data, for JSON that is not an object (arrays and primitives), and for
    /// a missing key. Only a JSON object is viewed as an IDictionary and checked with Contains.
    /// </summary>
    public static bool JsonDataContainsKey(LitJson.JsonData data, string key)
    {
        //------------------------//
        bool isContain = false;

        if (data == null)
        {
            return isContain;
        }

        if (!data.IsObject)
        {
            return isContain;
        }

        IDictionary dataDict = data;
        if (dataDict == null)
        {
            return isContain;
        }

        if (dataDict.Contains(key))
        {
            isContain = true;
        }

        return isContain;
        //------------------------//
    }

    /// <summary>
    /// Wraps the angle by at most one turn, then clamps it. Note that the maximum comes before the
    /// minimum in the arguments. With max 80 and min -80, angle 400 becomes 40 and stays 40; angle
    /// -370 becomes -10.
    /// </summary>
    public static float ClampAngle(float angle, float maxAngle, float minAngle)
    {
        float modifyAngle = angle;

        if (modifyAngle < -360F)
        {
            modifyAngle += 360F;
        }
        else if (modifyAngle > 360F)
        {
            modifyAngle -= 360F;
        }

        return Mathf.Clamp(modifyAngle, minAngle, maxAngle);
    }
}
