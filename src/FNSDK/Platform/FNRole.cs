/*
 * Carries one game role's id, name, level and server as strings, convertible to and from JSON text
 * through implicit operators; FLog fills it for the role-creation and enter-game events.
 */
using UnityEngine;

namespace FNSDK.Platform
{
	public class FNRole : FNParam
	{
		public string roleId { get;set; }
		public string roleName { get;set; }
		public string roleLevel { get;set; }
		public string serverId { get;set; }
        public string serverName { get;set; }

        public FNRole() : base(){
		}

		public FNRole(string jsonStr) : base(jsonStr){
		}

		public static implicit operator FNRole(string source)
		{		
			FNRole object1 = new FNRole();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(FNRole source)
		{
			if (source != null)
				return source.toJson();
			return null;
		}
	}
}
