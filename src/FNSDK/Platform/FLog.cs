/*
 * Reports player lifecycle events (login, server choice, role creation, entering the game, level
 * up) to the native SDK. Each method packs its arguments into an FNParam or FNRole and passes it,
 * with a fixed method name, to FNSDKApi<FNSDKClient>.invoke. No callback is given, so callers get
 * no result back.
 */
using UnityEngine;

namespace FNSDK.Platform
{
    public class FLog
    {
        /**
         * 玩家登陆成功后调用
         * */
        public static void LogLoginFinish(string uid)
        {
            FNParam param = new FNParam();
            param.put("uid", uid);

            FNSDKApi<FNSDKClient>.invoke("logLoginFinish", param);
        }

        /**
         * 玩家选服
         * */
        public static void LogSelectServer(string roleLevel , string userName , string serverId)
        {
            FNParam param = new FNParam();
            param.put("roleLevel", roleLevel);
            // The user name travels under the key "name", not "userName".
            param.put("name", userName);
            param.put("serverId", serverId);

            FNSDKApi<FNSDKClient>.invoke("logSelectServer", param);
        }

        /**
         * 玩家创建角色后调用
         * */
        public static void LogCreateRole(string roleId , string roleName , string serverId, string serverName)
        {
            FNRole param = new FNRole();
            param.serverId = serverId;
            param.serverName = serverName;
            param.roleId = roleId;
            param.roleName = roleName;
            // A newly created role is always reported at level "0"; the caller cannot pass a level
            // here.
            param.roleLevel = "0";

            FNSDKApi<FNSDKClient>.invoke("logCreateRole", param);
        }

        /**
         * 玩家进入角色后调用
         * */
        public static void LogEnterGame(string roleId , string roleName , string roleLevel , string serverId, string serverName)
        {
            FNRole param = new FNRole();
            param.serverId = serverId;
            param.serverName = serverName;
            param.roleId = roleId;
            param.roleName = roleName;
            param.roleLevel = roleLevel;

            FNSDKApi<FNSDKClient>.invoke("logEnterGame", param);
        }

        /**
         * 玩家升级后调用
         * */
        public static void LogRoleLevel(string roleLevel , string serverId)
        {
            // Only the level and server id are sent; the role id is not part of this event.
            FNParam param = new FNParam();
            param.put("roleLevel", roleLevel);
            param.put("serverId", serverId);

            FNSDKApi<FNSDKClient>.invoke("logRoleLevel", param);
        }
    }
}
