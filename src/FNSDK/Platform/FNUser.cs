/*
 * Holds a user's uid and name, converts to and from JSON text, and lets IsAvail decide whether a
 * result actually carries a user.
 */
using UnityEngine;

namespace FNSDK.Platform
{
    public class FNUser : FNParam
	{
		public string uid { get;set; }
		public string name { get;set; }

        /// <summary>
        /// Only uid is checked: a user with an empty name but uid "42" still counts as available.
        /// </summary>
        public bool IsAvail()
        {
            return !string.IsNullOrEmpty(uid);
        }

        public FNUser() : base(){
		}

		public FNUser(string jsonStr) : base(jsonStr){
		}

		public static implicit operator FNUser(string source)
		{		
			FNUser object1 = new FNUser();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(FNUser source)
		{
			if (source != null)
				return source.toJson();
			return null;
		}
	}
}
