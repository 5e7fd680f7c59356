/// <summary>
/// Plays named UI sounds for a button's pointer and submit events by passing the configured name to
/// the static PlayUISoundAction callback, but only when a Button on the same object is active and
/// interactable and the name is non-empty. EptData stores an int or a float's bit pattern XOR-ed
/// with one random mask shared by every instance. EptFloat, EptInt, EptBool and EptVector3 wrap
/// EptData with implicit conversions, so masked values are read and written like plain ones.
/// DataHelper adds extension methods that read typed values from string-keyed object dictionaries
/// with defaults, convert arrays element by element, and merge dictionaries.
/// </summary>
public class ButtonSound : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.ISubmitHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IEventSystemHandler {
    /// <summary>
    /// Filled in Awake; if the object has no Button it stays null and CanPlay rejects every sound.
    /// </summary>
    protected UnityEngine.UI.Button m_Button;
    [UnityEngine.SerializeField]
    protected string m_PointerDownSound = string.Empty;
    [UnityEngine.SerializeField]
    protected string m_PointerUpSound = string.Empty;
    [UnityEngine.SerializeField]
    protected string m_PointerClickSound = string.Empty;
    [UnityEngine.SerializeField]
    protected string m_SubmitSound = string.Empty;
    /// <summary>
    /// The hover sound has no public property, unlike the other four, so it can only be set through
    /// the serialized field.
    /// </summary>
    [UnityEngine.SerializeField]
    protected string m_PointerHoverSound = string.Empty;
    /// <summary>
    /// One callback is shared by every ButtonSound; while it is null, Play drops each sound.
    /// </summary>
    public static System.Action<string> PlayUISoundAction;
    public string PointerDownSound {
        get { return m_PointerDownSound; }
        set { m_PointerDownSound = value; }
    }
    public string PointerUpSound {
        get { return m_PointerUpSound; }
        set { m_PointerUpSound = value; }
    }
    public string PointerClickSound {
        get { return m_PointerClickSound; }
        set { m_PointerClickSound = value; }
    }
    public string SubmitSound {
        get { return m_SubmitSound; }
        set { m_SubmitSound = value; }
    }
    private void Awake() {
        m_Button = GetComponent<UnityEngine.UI.Button>();
    }
    /// <summary>
    /// Any one of these conditions failing suppresses the sound, so disabled or non-interactable
    /// buttons stay silent.
    /// </summary>
    private bool CanPlay(string sound) {
        return m_Button != null && m_Button.IsActive() && m_Button.IsInteractable() && !string.IsNullOrEmpty(sound);
    }
    private static void Play(string sound) {
        if (PlayUISoundAction != null) {
            PlayUISoundAction(sound);
        }
    }
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        // Right and middle button events are ignored; OnSubmit and OnPointerEnter have no such
        // check and react to any source.
        if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) {
            return;
        }
        if (!CanPlay(m_PointerClickSound)) {
            return;
        }
        Play(m_PointerClickSound);
    }
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
        if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) {
            return;
        }
        if (!CanPlay(m_PointerDownSound)) {
            return;
        }
        Play(m_PointerDownSound);
    }
    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) {
        if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) {
            return;
        }
        if (!CanPlay(m_PointerUpSound)) {
            return;
        }
        Play(m_PointerUpSound);
    }
    public void OnSubmit(UnityEngine.EventSystems.BaseEventData eventData) {
        if (!CanPlay(m_SubmitSound)) {
            return;
        }
        Play(m_SubmitSound);
    }
    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
        if (!CanPlay(m_PointerHoverSound)) {
            return;
        }
        Play(m_PointerHoverSound);
    }
}
/// <summary>
/// A default EptData has mInit false, so GetInt returns 0 and Data returns the bare mask, the same
/// word Set(0) would store.
/// </summary>
internal struct EptData {
    private uint mData;
    private bool mInit;
    /// <summary>
    /// Built once for the type, so every instance in the process is masked with the same value.
    /// </summary>
    private static uint msMask = RandUInt();
    private static EptData.UnionFloatInt msUnion = new EptData.UnionFloatInt();
    private static uint RandUInt() {
        // Range with int arguments excludes the upper bound, giving 0 to 65535 for each half; high
        // 0x0001 and low 0x0002 combine to 0x00010002.
        uint high = (uint)UnityEngine.Random.Range(0, 65536);
        uint low = (uint)UnityEngine.Random.Range(0, 65536);
        return high << 16 | low;
    }
    public void Set(int val) {
        // With mask 0x00010002, Set(5) stores 0x00010007, and GetInt XORs again to get back 5.
        mData = (uint)val ^ msMask;
        mInit = true;
    }
    public void Set(float val) {
        // The union reinterprets the float's bits as an int without numeric conversion, so 1.0f is
        // masked as 0x3F800000 and GetFloat restores it exactly.
        msUnion._float = val;
        Set(msUnion._int);
    }
    public int GetInt() {
        if (!mInit) {
            return 0;
        }
        return (int)(mData ^ msMask);
    }
    public float GetFloat() {
        msUnion._int = GetInt();
        return msUnion._float;
    }
    public uint Data() {
        if (!mInit) {
            return msMask;
        }
        return mData;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    private struct UnionFloatInt {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public int _int;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public float _float;
    }
}
public struct EptFloat : IEpt {
    private EptData mData;
    internal float val {
        get { return mData.GetFloat(); }
        set { mData.Set(value); }
    }
    public EptFloat(float value) {
        // A struct constructor must assign every field before the val setter may be called on
        // this.
        mData = default(EptData);
        val = value;
    }
    public static implicit operator float(EptFloat s) {
        return s.val;
    }
    public static implicit operator EptFloat(float v) {
        return new EptFloat(v);
    }
    public override string ToString() {
        return val.ToString();
    }
    public uint GetData() {
        return mData.Data();
    }
}
public struct EptInt : IEpt {
    private EptData mData;
    internal int val {
        get { return mData.GetInt(); }
        set { mData.Set(value); }
    }
    public EptInt(int value) {
        mData = default(EptData);
        val = value;
    }
    public static implicit operator int(EptInt s) {
        return s.val;
    }
    public static implicit operator EptInt(int v) {
        return new EptInt(v);
    }
    /// <summary>
    /// Changes the by-value copy and returns it; for x++ or ++x the compiler assigns the result
    /// back to the variable.
    /// </summary>
    public static EptInt operator ++(EptInt v) {
        v.val += 1;
        return v;
    }
    public static EptInt operator --(EptInt v) {
        v.val -= 1;
        return v;
    }
    public override string ToString() {
        return val.ToString();
    }
    public uint GetData() {
        return mData.Data();
    }
}
public struct EptBool : IEpt {
    private EptData mData;
    internal bool val {
        get { return mData.GetInt() != 0; }
        // True is stored as a random value from 1 to int.MaxValue - 1, so the masked word differs
        // between writes; the getter treats any non-zero as true.
        set { mData.Set(value ? UnityEngine.Random.Range(1, int.MaxValue) : 0); }
    }
    public EptBool(bool value) {
        mData = default(EptData);
        val = value;
    }
    public static implicit operator bool(EptBool s) {
        return s.val;
    }
    public static implicit operator EptBool(bool v) {
        return new EptBool(v);
    }
    public uint GetData() {
        return mData.Data();
    }
}
public struct EptVector3 : IEpt {
    /// <summary>
    /// Each component is masked separately with the shared mask.
    /// </summary>
    private EptData vx;
    private EptData vy;
    private EptData vz;
    internal UnityEngine.Vector3 val {
        get { return new UnityEngine.Vector3(vx.GetFloat(), vy.GetFloat(), vz.GetFloat()); }
        set {
            vx.Set(value.x);
            vy.Set(value.y);
            vz.Set(value.z);
        }
    }
    public EptVector3(UnityEngine.Vector3 value) {
        vx = default(EptData);
        vy = default(EptData);
        vz = default(EptData);
        val = value;
    }
    public static implicit operator UnityEngine.Vector3(EptVector3 ept) {
        return ept.val;
    }
    public static implicit operator EptVector3(UnityEngine.Vector3 v) {
        return new EptVector3(v);
    }
    public override string ToString() {
        return ExtendFuncHelper.ToStrFloat(val);
    }
    public float x { get { return vx.GetFloat(); } }
    public float y { get { return vy.GetFloat(); } }
    public float z { get { return vz.GetFloat(); } }
    public uint GetData() {
        // All three words share the mask, and it cancels in pairs, so the result is x bits ^ y
        // bits ^ z bits ^ mask.
        return vx.Data() ^ vy.Data() ^ vz.Data();
    }
}
internal static class DataHelper {
    /// <summary>
    /// A key that is present returns its stored value even if that is null; def is used only when
    /// the key is absent.
    /// </summary>
    public static object Get(this System.Collections.Generic.Dictionary<string, object> dict, string key, object def) {
        object value;
        if (dict.TryGetValue(key, out value)) {
            return value;
        }
        return def;
    }
    public static string Str(this System.Collections.Generic.Dictionary<string, object> dict, string key, string def = "") {
        // A stored null gives null rather than def.
        object value = Get(dict, key, def);
        if (value == null) {
            return null;
        }
        return value.ToString();
    }
    public static int Int(this System.Collections.Generic.Dictionary<string, object> dict, string key, int def = 0) {
        // Convert.ToInt32 parses numeric strings, rounds a double to the nearest even integer (2.5
        // gives 2), returns 0 for a stored null and throws on non-numeric text.
        return System.Convert.ToInt32(Get(dict, key, def));
    }
    public static long Long(this System.Collections.Generic.Dictionary<string, object> dict, string key, long def = 0L) {
        return System.Convert.ToInt64(Get(dict, key, def));
    }
    /// <summary>
    /// No conversion is done: a stored string "true" or number 1 gives def.
    /// </summary>
    public static bool Bool(this System.Collections.Generic.Dictionary<string, object> dict, string key, bool def = false) {
        object value = Get(dict, key, def);
        if (!(value is bool)) {
            return def;
        }
        return (bool)value;
    }
    public static System.Collections.Generic.Dictionary<string, object> Dict(this System.Collections.Generic.Dictionary<string, object> dict, string key) {
        // Null when the key is missing or the value is not this exact dictionary type.
        return Get(dict, key, null) as System.Collections.Generic.Dictionary<string, object>;
    }
    public static T[] Ary<T>(this System.Collections.Generic.Dictionary<string, object> dict, string key) {
        // Only real arrays are accepted; a List stored under the key also yields null.
        System.Array source = Get(dict, key, null) as System.Array;
        if (source == null) {
            return null;
        }
        System.Func<object, object> convert;
        System.Type type = typeof(T);
        if (type == typeof(int)) {
            convert = o => System.Convert.ToInt32(o);
        } else if (type == typeof(long)) {
            convert = o => System.Convert.ToInt64(o);
        } else if (type == typeof(bool)) {
            // Any element that is not a bool becomes false.
            convert = o => o is bool ? o : false;
        } else if (type == typeof(string)) {
            convert = o => o.ToString();
        } else {
            // Elements not of type T become null; for DictAry this means non-dictionary entries
            // appear as null slots.
            convert = o => o is T ? o : null;
        }
        T[] result = new T[source.Length];
        for (int i = 0; i < result.Length; i++) {
            // Each converter boxes a value of exactly T, so the cast unboxes or casts without a
            // second conversion.
            result[i] = (T)convert(source.GetValue(i));
        }
        return result;
    }
    public static System.Collections.Generic.Dictionary<string, object>[] DictAry(this System.Collections.Generic.Dictionary<string, object> dict, string key) {
        return Ary<System.Collections.Generic.Dictionary<string, object>>(dict, key);
    }
    public static void Merge<T>(this System.Collections.Generic.Dictionary<string, object> dict, System.Collections.Generic.Dictionary<string, T> from) {
        // Existing keys are overwritten, so values from the source win.
        foreach (string key in from.Keys) {
            dict[key] = from[key];
        }
    }
    public static System.Collections.Generic.List<T> ToList<T>(this System.Collections.Generic.IEnumerable<T> em) {
        // The sequence is copied eagerly, so later changes to the source are not reflected in the
        // list.
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
        foreach (T item in em) {
            list.Add(item);
        }
        return list;
    }
}
