/*
 * Collects extension helpers for Unity UI, transforms, lists and dictionaries. It also defines
 * double-precision serializable vector, quaternion and color types, which the conversion helpers
 * turn into Unity float types. Each helper works only on its arguments and on Unity's current
 * scene, screen and event system, with no state shared between helpers.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = System.Object;

public static class CustomUtil
{
    public static void SetButtonImg(this Button button, Sprite sprite)
    {
        // Expects a child named exactly "Image" that carries an Image component; Transform.Find
        // returns null otherwise, and the next line then throws.
        var img = button.transform.Find("Image").GetComponent<Image>();
        img.sprite = sprite;
    }

    public static void SetGroupAlpha(this GameObject gameObject, float a)
    {
        // Requires a CanvasGroup on the same GameObject; SetGroupAlpha and DoGroupFade both look
        // it up on each call.
        var cg = gameObject.GetComponent<CanvasGroup>();
        cg.alpha = a;
    }

    public static Tweener DoGroupFade(this GameObject gameObject, float a, float duration)
    {
        var cg = gameObject.GetComponent<CanvasGroup>();
        // Returns the DOTween tweener so callers can chain or kill the fade.
        return cg.DOFade(a, duration);
    }


    /// <summary>
    /// Both Log overloads ignore the receiver and only forward the text to Debug.Log.
    /// </summary>
    public static void Log(this Object obj, String value)
    {
        Debug.Log(value);
    }
    
    public static void Log(this MonoBehaviour obj, String value)
    {
        Debug.Log(value);
    }

    #region vector3 to vector2

    public static Vector3 MyVector3ToV3(this MyVector vector3)
    {
        return new Vector3((float) vector3.x, (float) vector3.y, (float) vector3.z);
    }

    public static Quaternion MyQuaternionToQuaternion(this MyQuaternion qua)
    {
        return new Quaternion((float) qua.x, (float) qua.y, (float) qua.z, (float) qua.w);
    }

    public static List<Vector2> V3ToV2(this List<Vector3> vector3)
    {
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < vector3.Count; i++)
        {
            // The implicit Vector3 to Vector2 conversion keeps x and y and drops z.
            list.Add(vector3[i]);
        }

        return list;
    }

    public static List<Vector2> V2ToV3(this List<Vector2> vector3)
    {
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < vector3.Count; i++)
        {
            list.Add(vector3[i]);
        }

        return list;
    }

    public static List<Vector3> MyV3ToV3(this List<MyVector> vector3)
    {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0; i < vector3.Count; i++)
        {
            // Each double component is narrowed to float, so precision beyond float's is lost.
            list.Add(new Vector3((float) vector3[i].x, (float) vector3[i].y, (float) vector3[i].z));
        }

        return list;
    }

    #endregion

    #region dictionary

    public static Tvalue Find<TKey, Tvalue>(this Dictionary<TKey, Tvalue> dictionary, TKey key)
    {
        // Returns default(Tvalue), such as null or 0, when the key is missing, where the indexer
        // would throw.
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }

        return default;
    }

    public static UnityEngine.GameObject Find(this Dictionary<string, UnityEngine.GameObject> dictionary, string key)
    {
        if (dictionary.ContainsKey(key))
        {
            return dictionary[key];
        }

        // Missing keys fall back to a scene search by object name; the result is not added to the
        // dictionary.
        return GameObject.Find(key);
    }
    
    public static GameObject Find<T>(this T dictionary, string key)
    {
        // The receiver is not used; the result comes from GameObject.Find alone.
        return GameObject.Find(key);
    }

    #endregion

    #region transform position

    public static void SetPositionX(this Transform t, float newX)
    {
        t.position = new Vector3(newX, t.position.y, t.position.z);
    }

    public static void SetPositionY(this Transform t, float newY)
    {
        t.position = new Vector3(t.position.x, newY, t.position.z);
    }

    public static void SetPositionZ(this Transform t, float newZ)
    {
        t.position = new Vector3(t.position.x, t.position.y, newZ);
    }

    public static void Hide(this Transform t)
    {
        // Hides by moving the transform to z = int.MinValue (converted to float) rather than
        // deactivating it; Show sets z back to 0, not to the previous z.
        t.SetPositionZ(int.MinValue);
    }

    public static void Show(this Transform t)
    {
        t.SetPositionZ(0f);
    }

    public static void Update(this Transform t, int value)
    {
        // Only 1 shows and only 0 hides; any other value leaves the transform as it is.
        if (value == 1)
        {
            t.Show();
        }
        else if (value == 0)
        {
            t.Hide();
        }
    }

    #endregion

    #region LIST

    public static bool ContainsList<T>(this List<T> list, List<T> other)
    {
        // True when every element of other appears somewhere in list. Duplicates are not counted,
        // so [1] contains [1, 1], and an empty other always gives true.
        for (int i = 0; i < other.Count; i++)
        {
            if (!list.Contains(other[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static List<T> Clone<T>(this List<T> list)
    {
        // Shallow copy: reference-type elements are shared with the source list.
        List<T> targetList = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            targetList.Add(list[i]);
        }

        return targetList;
    }

    public static T Check<T>(this T obj) where T : class, new()
    {
        // The parameter is a copy of the reference, so callers must use the returned object; their
        // own variable stays null.
        if (obj == null)
        {
            obj = new T();
        }

        return obj;
    }

    public static List<T> RemoveLast<T>(this List<T> list)
    {
        // Mutates the list in place and returns it for chaining; on an empty list RemoveAt throws,
        // and the same holds for RemoveFirst.
        list.RemoveAt(list.Count - 1);
        return list;
    }
    public static List<T> RemoveFirst<T>(this List<T> list)
    {
        list.RemoveAt(0);
        return list;
    }

    public static T RandomValue<T>(this List<T> list)
    {
        // The int overload of Random.Range excludes the upper bound, so index lies in 0 to Count -
        // 1; the list must not be empty.
        var index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public static bool InBetween(this float value, float value1, float value2)
    {
        // The float range includes both ends, while the int overload below excludes the upper end:
        // 5f.InBetween(0, 5) is true but 5.InBetween(0, 5) is false.
        if (value1 <= value && value <= value2)
            return true;
        return false;
    }

    public static bool InBetween(this int value, int value1, int value2)
    {
        if (value1 <= value && value < value2)
            return true;
        return false;
    }

    public static bool IsPointerOverGameObject()
    {
        // Checks pointer id 0 (first touch) and -1 (left mouse), so both touch and mouse input
        // over UI count.
        return EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject(-1);
    }

    /*
     * -1 - left
     * 1  - right
     * 0  - inside
     */
    public static int IsOutScreen(this RectTransform rect, Camera camera, out float size)
    {
        // Viewport x runs from 0 at the left edge to 1 at the right; width is half the rect's
        // width as a fraction of the screen width.
        Vector2 screenPosition = camera.WorldToViewportPoint(rect.transform.position);
        size = 0;
        var width = rect.sizeDelta.x / 2 / Screen.width;

        // Example with a 1000-pixel screen and a 200-pixel rect: width is 0.1, so a centre at
        // viewport x 0.05 returns -1 with size 50 pixels of overflow, and x 0.95 returns 1 with
        // size 50.
        if (width > screenPosition.x)
        {
            size = (width - screenPosition.x) * Screen.width;
            return -1;
        }

        if (width > 1 - screenPosition.x)
        {
            size = (width - (1 - screenPosition.x)) * Screen.width;
            return 1;
        }

        return 0;
    }

    #endregion
}

/// <summary>
/// Double-precision, serializable counterparts of Unity's vector types; the conversion helpers
/// above cast each component to float.
/// </summary>
[Serializable]
public struct MyVector2
{
    public double x;
    public double y;

    public MyVector2(double x, double y)
    {
        this.x = x;
        this.y = y;
    }
}

[Serializable]
public struct MyVector
{
    public double x;
    public double y;
    public double z;

    public MyVector(double x, double y, double z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}


[Serializable]
public struct MyQuaternion
{
    public double x;
    public double y;
    public double z;
    public double w;

    public MyQuaternion(double x, double y, double z, double w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }
}

[Serializable]
public class MyColor
{
    public double r;
    public double g;
    public double b;
    public double a;

    public MyColor(double r, double g, double b, double a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    /// <summary>
    /// The parameterless constructor satisfies the new() constraint of the Check helper.
    /// </summary>
    public MyColor()
    {
    }
}
