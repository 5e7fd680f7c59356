/*
 * Client whose methods do nothing: invoke returns null, and isSupport and setCallbackDefault
 * return false. SDKClient derives from it outside Android player builds.
 */
using UnityEngine;

namespace SDK
{
    public class SDKClientEditor : Client
    {

        public override string invoke(string funcName, params object[] param)
        {
            return null;
        }

        public override void call(string funcName, params object[] param)
        {
        }

        public override bool isSupport(string apiName)
        {
            return false;
        }

        public override bool setCallbackDefault(string callbackFuncName,
                string callbackObjectName)
        {
            return false;
        }
    }
}
