/*
 * Holds the platform and channel identifiers as strings, parsed from or written to JSON text;
 * SpecialApiUtil reads fnpidraw from it to decide which platform-specific API set applies.
 */
using UnityEngine;

namespace FNSDK.Platform
{
	public class PlatformInfo : FNParam
	{
		public string fngid { get;set; }
		public string fnpid { get;set; }
		public string fnpidraw { get;set; }
		public string fnptag { get;set; }
		public string fnptagraw { get;set; }
		public string channelFN { get;set; }
		public string channelSY { get;set; }

		public PlatformInfo() : base(){
		}

		public PlatformInfo(string jsonStr) : base(jsonStr){
			
		}

		public static implicit operator PlatformInfo(string source)
		{		
			PlatformInfo object1 = new PlatformInfo();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(PlatformInfo source)
		{
			if (source != null)
				return source.toJson();
			return null;
		}
	}
}
