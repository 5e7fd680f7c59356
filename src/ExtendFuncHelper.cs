using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers, most of them extension methods: GameObject and UI shortcuts, vector maths,
/// dictionary look-up, the view attached to a logic object, and reflection access used by the
/// GM tools.
/// </summary>
public static class ExtendFuncHelper
{
    #region GameObject and UI

    /// <summary>
    /// Sets the active state only when it changes, so OnEnable/OnDisable do not run again for an
    /// object already in that state. A missing object is ignored.
    /// </summary>
    public static void TrySetActive(this GameObject go, bool active)
    {
        if (go != null && go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    /// <summary>
    /// Puts the sprite on the image. With ETC atlases the sprite's alpha lives in a separate
    /// texture, so the image also gets the atlas's alpha material, made with shaderName
    /// ("UI/SpriteETC" when empty). A missing image is ignored.
    /// </summary>
    public static void SetSprite(this Image image, Sprite sprite, string shaderName = "")
    {
        if (image == null)
        {
            return;
        }
        image.sprite = sprite;

        if (sprite != null && UIHelper.IsEnableEtcAtlas())
        {
            // Atlas textures are named "<atlas>_<index>".
            string[] atlasPathArray = image.mainTexture.name.Split('_');
            if (atlasPathArray.Length >= 2)
            {
                image.material = ResourceManager.LoadAtlasAlphaMaterial(atlasPathArray[0], atlasPathArray[1], string.IsNullOrEmpty(shaderName) ? "UI/SpriteETC" : shaderName);
            }
        }
    }

    public static RectTransform GetRectTransform(this GameObject go)
    {
        return go.GetComponent<RectTransform>();
    }

    /// <summary>
    /// The object's component of type T, added first when it has none.
    /// </summary>
    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Sets the layer of the object and of everything under it.
    /// </summary>
    public static void SetLayer(this Transform tran, int layer)
    {
        tran.gameObject.layer = layer;
        for (int i = 0; i < tran.childCount; i++)
        {
            SetLayer(tran.GetChild(i), layer);
        }
    }

    /// <summary>
    /// Moves the object under parent (keeping its local values) and places it at (x, y, z)
    /// there.
    /// </summary>
    public static void SetLocation(this Transform tran, Transform parent, float x, float y, float z)
    {
        tran.SetParent(parent, false);
        tran.localPosition = new Vector3(x, y, z);
    }

    /// <summary>
    /// Moves a UI element under parent (keeping its local values) and anchors it at (x, y) there,
    /// flat on the parent's plane.
    /// </summary>
    public static void SetUILocation(this RectTransform rectTran, Transform parent, float x = 0f, float y = 0f)
    {
        rectTran.SetParent(parent, false);
        rectTran.anchoredPosition3D = new Vector3(x, y, 0f);
    }

    #endregion

    #region Maths and text

    /// <summary>
    /// Unsigned angle in degrees (0 to 180) between two vectors on the x-y plane; z is ignored.
    /// </summary>
    public static float Angle2(Vector3 from, Vector3 to)
    {
        return Vector3.Angle(new Vector3(from.x, from.y, 0f), new Vector3(to.x, to.y, 0f));
    }

    /// <summary>
    /// Squared length on the ground (x-z) plane; height is ignored.
    /// </summary>
    public static float SqrMagnitude2D(Vector3 v)
    {
        return v.x * v.x + v.z * v.z;
    }

    /// <summary>
    /// The engine vector as the battle logic's double-precision vector.
    /// </summary>
    public static Logic.V3 ToV3(this Vector3 v)
    {
        return new Logic.V3(v.x, v.y, v.z);
    }

    /// <summary>
    /// The vector with its components at full float precision, e.g. "(0.125, 1, -2.5)".
    /// </summary>
    public static string ToStrFloat(Vector3 v)
    {
        return string.Format("({0}, {1}, {2})", v.x.ToString("R"), v.y.ToString("R"), v.z.ToString("R"));
    }

    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// The value under key, or defaultValue when the dictionary is missing or lacks the key.
    /// </summary>
    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue defaultValue = default(TValue))
    {
        TValue value;
        if (dic != null && key != null && dic.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    #endregion

    #region View of a logic object

    /// <summary>
    /// The view that shows a logic map object (actor, scene item, bullet, ...), or null when it
    /// has none. The view is kept on the object (MapObj.Tag) by SetView.
    /// </summary>
    internal static ViewObject GetView(this object mapObj)
    {
        Logic.MapObj obj = mapObj as Logic.MapObj;
        return obj != null ? obj.Tag as ViewObject : null;
    }

    /// <summary>
    /// The view of a logic map object as T; null when it has none or it is no T.
    /// </summary>
    public static T GetView<T>(this object mapObj) where T : class
    {
        Logic.MapObj obj = mapObj as Logic.MapObj;
        return obj != null ? obj.Tag as T : null;
    }

    /// <summary>
    /// Attaches the view to a logic map object.
    /// </summary>
    internal static void SetView(object mapObj, ViewObject view)
    {
        ((Logic.MapObj)mapObj).Tag = view;
    }

    #endregion

    #region Reflection

    const BindingFlags REF_FLAGS = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Reads a field or property by name, private ones and those of base classes included.
    /// </summary>
    public static object Ref_GetValue(this object obj, string name)
    {
        MemberInfo member = FindMember(obj.GetType(), name);
        FieldInfo field = member as FieldInfo;
        if (field != null)
        {
            return field.GetValue(obj);
        }
        return ((PropertyInfo)member).GetValue(obj, null);
    }

    public static T Ref_GetValue<T>(this object obj, string name)
    {
        return (T)Ref_GetValue(obj, name);
    }

    /// <summary>
    /// Writes a field or property by name, private ones and those of base classes included. A
    /// number of another type is converted to the member's type (an int into a double field).
    /// </summary>
    public static void Ref_SetValue(this object obj, string name, object value)
    {
        MemberInfo member = FindMember(obj.GetType(), name);
        FieldInfo field = member as FieldInfo;
        Type memberType = field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        if (value != null && !memberType.IsInstanceOfType(value) && value is IConvertible)
        {
            value = Convert.ChangeType(value, memberType);
        }
        if (field != null)
        {
            field.SetValue(obj, value);
        }
        else
        {
            ((PropertyInfo)member).SetValue(obj, value, null);
        }
    }

    /// <summary>
    /// Calls a method by name, private ones and those of base classes included, choosing the one
    /// whose parameters fit the arguments. Returns what the method returns.
    /// </summary>
    public static object Ref_CallMethod(this object obj, string name, params object[] args)
    {
        if (args == null)
        {
            args = new object[] { null };
        }
        for (Type type = obj.GetType(); type != null; type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(REF_FLAGS))
            {
                if (method.Name == name && ArgsFit(method.GetParameters(), args))
                {
                    return method.Invoke(obj, args);
                }
            }
        }
        throw new MissingMethodException(obj.GetType().FullName, name);
    }

    static MemberInfo FindMember(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, REF_FLAGS);
            if (field != null)
            {
                return field;
            }
            PropertyInfo property = t.GetProperty(name, REF_FLAGS);
            if (property != null)
            {
                return property;
            }
        }
        throw new MissingMemberException(type.FullName, name);
    }

    static bool ArgsFit(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length)
        {
            return false;
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            Type paramType = parameters[i].ParameterType;
            if (args[i] == null ? paramType.IsValueType : !paramType.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }

    #endregion
}
