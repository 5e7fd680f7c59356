using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Thrift.Protocol;

namespace FNSDK
{
	/// <summary>
	/// 参数实体：named values as the SDK passes them, each read back as text.
	/// </summary>
	public abstract class FNEntity
	{
		public abstract string this[string key] { get; set; }
	}

	/// <summary>
	/// FNSDK 参数：a JSON object of SDK parameters or results. Subclasses declare some keys as
	/// public properties (PlatformInfo.fnpid, OauthInfo.content, ...); those keys live in the
	/// properties, every other key in the map. A nested object reads back as its JSON text.
	/// </summary>
	public class FNParam : FNEntity
	{
		private readonly CDict mValues = new CDict();

		public FNParam()
		{
		}

		public FNParam(string jsonStr)
		{
			fromJson(jsonStr);
		}

		/// <summary>
		/// The value of key as text, or null when it is absent.
		/// </summary>
		public override string this[string key]
		{
			get
			{
				PropertyInfo prop = GetProperty(key);
				return ToText(prop != null ? prop.GetValue(this, null) : mValues.Get(key, null));
			}
			set { Set(key, value); }
		}

		void Set(string key, object value)
		{
			PropertyInfo prop = GetProperty(key);
			if (prop != null)
				prop.SetValue(this, ToPropertyValue(value, prop.PropertyType), null);
			else if (value == null)
				mValues.Remove(key);
			else
				mValues[key] = value;
		}

		public string get(string key)
		{
			return this[key];
		}

		/// <summary>
		/// The value of key as T, or defaultValue when it is absent or does not convert.
		/// </summary>
		public T get<T>(string key, T defaultValue)
		{
			PropertyInfo prop = GetProperty(key);
			object value = prop != null ? prop.GetValue(this, null) : mValues.Get(key, null);
			if (value == null)
				return defaultValue;
			if (typeof(T) == typeof(string))
				return (T)(object)ToText(value);
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public void put(string key, string value)
		{
			this[key] = value;
		}

		/// <summary>
		/// Stores a nested object under key.
		/// </summary>
		public void putObj(string key, FNParam value)
		{
			Set(key, value);
		}

		/// <summary>
		/// Replaces the contents with those of a JSON object. Empty text gives an empty param; text
		/// that is not a JSON object is logged and also gives an empty param.
		/// </summary>
		public void fromJson(string jsonStr)
		{
			mValues.Clear();
			if (string.IsNullOrEmpty(jsonStr))
				return;

			CDict dict = null;
			try
			{
				dict = CJsonHelper.Load(jsonStr) as CDict;
			}
			catch (FormatException e)
			{
				FNUtil.LogError("FNParam: " + e.Message + " " + jsonStr);
				return;
			}
			if (dict == null)
			{
				FNUtil.LogError("FNParam: not a JSON object " + jsonStr);
				return;
			}
			Load(dict);
		}

		public string toJson()
		{
			return CJsonHelper.Save(ToDict());
		}

		public override string ToString()
		{
			return toJson();
		}

		public static implicit operator FNParam(string source)
		{
			return new FNParam(source);
		}

		/// <summary>
		/// Null converts to null.
		/// </summary>
		public static implicit operator string(FNParam source)
		{
			return source == null ? null : source.toJson();
		}

		private void Load(CDict dict)
		{
			foreach (KeyValuePair<string, object> pair in dict)
			{
				PropertyInfo prop = GetProperty(pair.Key);
				if (prop != null)
					prop.SetValue(this, ToPropertyValue(pair.Value, prop.PropertyType), null);
				else
					mValues[pair.Key] = pair.Value;
			}
		}

		private CDict ToDict()
		{
			CDict dict = new CDict();
			foreach (KeyValuePair<string, object> pair in mValues)
			{
				dict[pair.Key] = ToJsonValue(pair.Value);
			}
			foreach (PropertyInfo prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (IsKeyProperty(prop))
				{
					object value = prop.GetValue(this, null);
					if (value != null)
						dict[prop.Name] = ToJsonValue(value);
				}
			}
			return dict;
		}

		/// <summary>
		/// A key that a subclass declares as a public read-write property, or null.
		/// </summary>
		private PropertyInfo GetProperty(string key)
		{
			if (key == null)
				return null;
			PropertyInfo prop = GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
			return prop != null && IsKeyProperty(prop) ? prop : null;
		}

		private static bool IsKeyProperty(PropertyInfo prop)
		{
			return prop.CanRead && prop.CanWrite && prop.GetIndexParameters().Length == 0
				&& prop.DeclaringType != typeof(FNParam) && prop.DeclaringType != typeof(FNEntity);
		}

		/// <summary>
		/// Text of a stored value: strings as they are, objects and arrays as JSON.
		/// </summary>
		private static string ToText(object value)
		{
			if (value == null)
				return null;
			if (value is string)
				return (string)value;
			if (value is bool)
				return (bool)value ? "true" : "false";
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return CJsonHelper.Save(ToJsonValue(value));
		}

		private static object ToJsonValue(object value)
		{
			FNParam param = value as FNParam;
			if (param != null)
				return param.ToDict();
			if (value is IList)
			{
				List<object> list = new List<object>();
				foreach (object item in (IList)value)
				{
					list.Add(ToJsonValue(item));
				}
				return list.ToArray();
			}
			return value;
		}

		/// <summary>
		/// Converts a JSON value (or text) to the type of a key property: text, a number, a
		/// nested FNParam or a list of them.
		/// </summary>
		private static object ToPropertyValue(object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			if (type == typeof(string))
				return ToText(value);
			if (typeof(FNParam).IsAssignableFrom(type))
			{
				FNParam param = (FNParam)Activator.CreateInstance(type);
				CDict dict = value as CDict;
				if (dict != null)
					param.Load(dict);
				else
					param.fromJson(ToText(value));
				return param;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type itemType = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				object[] items = value as object[];
				if (items == null && value is string)
					items = CJsonHelper.Load((string)value) as object[];
				if (items != null)
				{
					foreach (object item in items)
					{
						list.Add(ToPropertyValue(item, itemType));
					}
				}
				return list;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
