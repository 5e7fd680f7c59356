/*
 * Holds device and app details as string properties and converts them to and from JSON text
 * through the inherited fromJson and toJson, so a DeviceInfo can be assigned from or to a string
 * directly.
 */
using UnityEngine;

namespace FNSDK.Platform
{
	public class DeviceInfo : FNParam
	{
		public string deviceId { get;set; }
		public string deviceName { get;set; }
		public string deviceType { get;set; }
		public string appVersion { get;set; }
		public string sdkVersion { get;set; }
		public string osVersion { get;set; }
		public string networkName { get;set; }
		public string operatorName { get;set; }
		public string packageName{ get;set; }

        public DeviceInfo() : base() {
		}

		public DeviceInfo(string jsonStr) : base(jsonStr){
		}

		public static implicit operator DeviceInfo(string source)
		{		
			DeviceInfo object1 = new DeviceInfo();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(DeviceInfo source)
		{
			// A null DeviceInfo becomes a null string instead of calling toJson on a null
			// reference.
			if (source != null)
				return source.toJson();
			return null;
		}
	}
}
