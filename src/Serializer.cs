/*
 * Turns a [Serializable] object, such as UserInfo, into text or bytes and back. Every instance field
 * is kept, obscured ones by their plain value, so that a saved object reads back equal.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class Serializer
{
    /// <summary>
    /// The string is LitJson text built from the object's fields by ToJson.
    /// </summary>
    public static string ObjectToStringSerialize(object obj)
    {
        return ToJson(obj).ToJson();
    }

    public static byte[] ObjectToByteArraySerialize(object obj)
    {
        return Encoding.UTF8.GetBytes(ObjectToStringSerialize(obj));
    }

    /// <summary>
    /// Fields are filled into a fresh T, so any field the JSON lacks keeps the value T's
    /// constructor and initializers give it.
    /// </summary>
    public static T Deserialize<T>(string data) where T : new()
    {
        return (T)FromJson(JsonMapper.ToObject(data), typeof(T), new T());
    }

    public static T Deserialize<T>(byte[] data) where T : new()
    {
        return Deserialize<T>(Encoding.UTF8.GetString(data));
    }

    /// <summary>
    /// Public and private instance fields, minus [NonSerialized] ones; reflection does not return
    /// private fields declared in base classes, so those are not saved.
    /// </summary>
    private static FieldInfo[] Fields(Type type)
    {
        return Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), f => !f.IsNotSerialized);
    }

    private static JsonData ToJson(object obj)
    {
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Object);
        foreach (FieldInfo field in Fields(obj.GetType()))
        {
            // Each field is stored under its own name, which FromJson matches when reading back.
            json[field.Name] = ToJsonValue(field.GetValue(obj));
        }
        return json;
    }

    private static JsonData ToJsonValue(object value)
    {
        switch (value)
        {
            case null: return null;
            // Obscured values are written as their plain value and are checked before the plain
            // types.
            case ObscuredInt v: return new JsonData((int)v);
            case ObscuredBool v: return new JsonData((bool)v);
            case ObscuredString v: return new JsonData((string)v);
            // Long and float go out as invariant-culture strings, float with the round-trip "R"
            // format, so FromJson parses the same value back on any locale; 0.1f is written as
            // "0.1".
            case ObscuredLong v: return new JsonData(((long)v).ToString(CultureInfo.InvariantCulture));
            case ObscuredFloat v: return new JsonData(((float)v).ToString("R", CultureInfo.InvariantCulture));
            // ToBinary keeps the DateTime's Kind along with its ticks, and FromBinary restores
            // both.
            case DateTime v: return new JsonData(v.ToBinary().ToString(CultureInfo.InvariantCulture));
            // Enums are stored as their int value and rebuilt with Enum.ToObject.
            case Enum v: return new JsonData(Convert.ToInt32(v));
            case int v: return new JsonData(v);
            case bool v: return new JsonData(v);
            case string v: return new JsonData(v);
            case long v: return new JsonData(v.ToString(CultureInfo.InvariantCulture));
            case float v: return new JsonData(v.ToString("R", CultureInfo.InvariantCulture));
            // Each element goes through ToJsonValue, so arrays of objects or of arrays nest.
            case Array array:
                JsonData list = new JsonData();
                list.SetJsonType(JsonType.Array);
                foreach (object item in array)
                {
                    list.Add(ToJsonValue(item));
                }
                return list;
            // Any other value is written as a nested object of its fields; the object graph must
            // not loop back on itself, since each reference is walked again.
            default: return ToJson(value);
        }
    }

    private static object FromJson(JsonData json, Type type, object current)
    {
        // A JSON null, as written for a null field, reads back as null.
        if (json == null) return null;
        if (type == typeof(ObscuredInt)) return (ObscuredInt)(int)json;
        if (type == typeof(ObscuredBool)) return (ObscuredBool)(bool)json;
        if (type == typeof(ObscuredString)) return (ObscuredString)(string)json;
        if (type == typeof(ObscuredLong)) return (ObscuredLong)long.Parse((string)json, CultureInfo.InvariantCulture);
        if (type == typeof(ObscuredFloat)) return (ObscuredFloat)float.Parse((string)json, CultureInfo.InvariantCulture);
        if (type == typeof(DateTime)) return DateTime.FromBinary(long.Parse((string)json, CultureInfo.InvariantCulture));
        if (type.IsEnum) return Enum.ToObject(type, (int)json);
        if (type == typeof(int)) return (int)json;
        if (type == typeof(bool)) return (bool)json;
        if (type == typeof(string)) return (string)json;
        if (type == typeof(long)) return long.Parse((string)json, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse((string)json, CultureInfo.InvariantCulture);
        // The array is rebuilt at the JSON length, and elements get no existing instance, so
        // object elements are created through Activator and need a parameterless constructor.
        if (type.IsArray)
        {
            Array array = Array.CreateInstance(type.GetElementType(), json.Count);
            for (int i = 0; i < json.Count; i++)
            {
                array.SetValue(FromJson(json[i], type.GetElementType(), null), i);
            }
            return array;
        }

        // current is the field's existing value, so a nested object already set by the constructor
        // is filled in place rather than replaced.
        object obj = current ?? Activator.CreateInstance(type);
        foreach (FieldInfo field in Fields(type))
        {
            // A field missing from the JSON keeps its current value instead of being reset.
            if (((IDictionary)json).Contains(field.Name))
            {
                field.SetValue(obj, FromJson(json[field.Name], field.FieldType, field.GetValue(obj)));
            }
        }
        return obj;
    }
}
