/*
 * Wraps a login result (a numeric code, a message and the user in content) and converts it to and
 * from JSON text.
 */
using UnityEngine;

namespace FNSDK.Platform
{
	public class OauthInfo : FNParam
	{
		public int code { get;set; }
		public string msg { get;set; }
		public FNUser content { get;set; }

        public OauthInfo() : base(){
		}

		public OauthInfo(string jsonStr) : base(jsonStr){
		}

		public static implicit operator OauthInfo(string source)
		{		
			OauthInfo object1 = new OauthInfo();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(OauthInfo source)
		{
			if (source != null)
				return source.toJson();
			return null;
		}

		/// <summary>
		/// All three must hold: code 1, a content object, and a non-empty uid; code 1 with uid ""
		/// still returns false.
		/// </summary>
		public bool isOauthSucc()
		{
			return code == 1 && content != null && content.IsAvail();
		}
	}
}
