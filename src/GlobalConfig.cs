/*
 * Holds global feature switches, server-pushed values and per-player client values, filled by
 * reflection from CDict payloads. Init must run first, because every handler and SaveClientValues
 * dereference the three objects it creates. Each handler matches payload keys to public field
 * names and ignores keys with no matching field. Client values are converted to each field's
 * declared type by _convert_value, while server values are assigned as received. SaveClientValues
 * works the other way: it reads named fields back into a CDict and sends them in one update
 * message.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using FNSDK;

public class GlobalConfig
{
	public class ServerValue
	{
		public string fix_code = "";
	}

	public class ClientValue
	{
		public string mainChapterName;
		public int[] xxx_ary = new int[]{1,2,3};
		public CDict finishedChapter = new CDict();
	}

	public class TSwitch
	{
		public bool btn_acc = true;
		public bool btn_contactus = true;
		public bool voice = true;
		public bool voice_translate = true;	
		public bool ActivityButton = true;
		public bool Sales = true;
	}

	public static TSwitch tSwitch;
	public static ServerValue serverValue;
	public static ClientValue clientValue;

	public static CDict[] serverlist = new CDict[]{};
	public static CDict addressMapping = new CDict();
	public static string[] recentServerIdList = new string[]{};

	public static string defalutMsg = "";
	public static int[] defalutId = new int[]{};

    public static void Init()
	{
		tSwitch = new TSwitch();

		serverValue = new ServerValue();
		clientValue = new ClientValue();
	}
	
	/*////////////////////////////////////////////////////////////////////////////////
		setter
	////////////////////////////////////////////////////////////////////////////////*/

	private static void HandleProto(toc_player_system_open_state proto)
	{
		if (proto.dict == null)
		{
			return;
		}
		System.Type type = tSwitch.GetType();
		FieldInfo fi;
		// Each key that names a TSwitch field is set to true only when its integer value is 1. For
		// example {"voice":0} turns voice off, and any number other than 1 also gives false.
		foreach (string k in proto.dict.Keys)
		{
			fi = type.GetField(k);
			if (fi != null)
			{
				fi.SetValue(tSwitch, proto.dict.Int(k) == 1);
			}
		}
	}
	
	private static void HandleProto(toc_player_system_open_notify proto)
	{
		if (proto.dict == null)
		{
			return;
		}
		
		// The switches are nested twice, first under the platform key fnpidraw and then under the
		// channel key channelSY. A missing level leaves every switch unchanged.
		CDict dict = proto.dict.Dict(SdkManager.Instance.PlatformInfo.fnpidraw);
		
		if (dict == null)
		{
			return;
		}
		
		dict = dict.Dict(SdkManager.Instance.PlatformInfo.channelSY);

		if (dict == null)
		{
			return;
		}
		
		System.Type type = tSwitch.GetType();
		FieldInfo fi;
		foreach (string k in dict.Keys)
		{
			fi = type.GetField(k);
			if (fi != null)
			{
				fi.SetValue(tSwitch, dict.Int(k) == 1);
			}
		}
    }
	
	private static void HandleProto(toc_player_server_value proto)
	{
        System.Type type = serverValue.GetType();
		// The old fix_code is kept so that LoadFixCode runs only when the payload changes it.
		string fix_code = serverValue.fix_code;
		FieldInfo fi;
		foreach (string k in proto.dict.Keys)
		{
			fi = type.GetField(k);
			if (fi != null)
			{
				fi.SetValue(serverValue, proto.dict[k]);
			}
		}
		if (serverValue.fix_code != fix_code)
		{
			LuaHook.LoadFixCode();
		}
	}

	/// <summary>
	/// Converts a raw payload value to the given type. Arrays are built element by element through
	/// recursion, so object[]{"1","2"} for int[] becomes {1,2} via int.Parse, and a null array
	/// value gives an empty array. Any type with a static Parse(string) is parsed from
	/// value.ToString(). Anything else is returned unchanged.
	/// </summary>
	private static System.Object _convert_value(System.Object value, System.Type type)
	{		
		if (type.IsArray)
		{
			object[] objs = value as object[];
			int len = objs == null ? 0 : objs.Length;
			System.Type eltype = type.GetElementType();
			Array ary = Array.CreateInstance(eltype, len);
			for (int i = 0; i < len; ++i)
			{
				ary.SetValue(_convert_value(objs[i], eltype), i);
			}
			return ary;
		}	
		else if (type.IsSubclassOf(typeof(System.Collections.IDictionary)))
		{
			CDict dict = value as CDict;
			IDictionary obj = type.GetConstructor(Type.EmptyTypes).Invoke(null) as IDictionary;
			System.Type keyType = typeof(string);
			System.Type valueType = typeof(object);
			
			if (type.IsGenericType)
			{
				System.Type[] genericParamsTypes = type.GetGenericArguments();
				if (genericParamsTypes.Length == 2)
				{
					keyType = genericParamsTypes[0];
					valueType = genericParamsTypes[1];
				}
			}
			
			foreach (var kv in dict)
			{
				obj.Add(_convert_value(kv.Key, keyType), _convert_value(kv.Value, valueType));
			}
			
			return obj;
		}
		else
		{
			MethodInfo mi;
			if ((mi = type.GetMethod("Parse", new System.Type[]{typeof(string)})) != null)
			{
				return mi.Invoke(null, new object[]{value.ToString()});
			}
			else
			{
				return value;
			}
		}
	}
	
	private static void HandleProto(toc_player_client_value proto)
	{
        // Starting from a fresh object means fields absent from the payload fall back to their
        // defaults; for example, xxx_ary returns to {1,2,3}.
        clientValue = new ClientValue();
        
        System.Type type = clientValue.GetType();
		FieldInfo fi;
		foreach (string k in proto.dict.Keys)
		{
			fi = type.GetField(k);
			if (fi != null)
			{
				fi.SetValue(clientValue, _convert_value(proto.dict[k], fi.FieldType));
			}
		}
	}
	
	public static void SaveClientValue(string key)
	{
		SaveClientValues(new string[]{key});
	}
	
	public static void SaveClientValues(string[] keys)
	{
        CDict dict = new CDict();
        
        System.Type type = clientValue.GetType();
		FieldInfo fi;
		foreach (string key in keys)
		{
			fi = type.GetField(key);
			if (fi != null)
			{
				// Values are sent as stored, without conversion. Names with no matching field are
				// skipped, so if none match, an empty dict is sent.
				dict[key] = fi.GetValue(clientValue);
			}
		}
		
		NetLayer.Send(new tos_player_client_value_update{dict = dict});
	}
};
