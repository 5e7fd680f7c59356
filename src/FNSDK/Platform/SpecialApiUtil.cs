/*
 * Caches the platform's raw id for platform checks and translates SDK result codes for the
 * platform-specific APIs.
 */
using System;
using UnityEngine;

namespace FNSDK.Platform
{
	public class SpecialApiUtil
	{
		private static string _fnpidraw;

		public static bool IsFNPidRaw(string fnpid)
		{
			// The cache is filled only while it is empty, so if the platform info gives a null or
			// empty fnpidraw, each call queries the SDK again.
			if (string.IsNullOrEmpty(_fnpidraw)) 
			{
                PlatformInfo ret = (PlatformInfo)(FNSDKApi<FNSDKClient>.invoke("getPlatformInfo"));
				_fnpidraw = ret.fnpidraw;
			}
				
			return string.Equals (_fnpidraw, fnpid);
		}

		/// <summary>
		/// Maps 1 to 0, -2 to 2 and -1 to 1; any other code, such as 4, is returned unchanged.
		/// </summary>
		public static int GetRawSpecialCode(int code) 
        {
            int resultCode = code;

            switch (code)
            {
                case 1:
                    resultCode = 0;
                    break;
                case -2:
                    resultCode = 2;
                    break;
                case -1:
                    resultCode = 1;
                    break;
            }

            return resultCode;
		}
	}
}
