/*
 * Defines the integer result codes that SDK callbacks use for login, account switch, logout,
 * update and the exit dialog. The values overlap between classes: 1 is LOGIN_SUCC, NO_UPDATE and
 * EXIT_APP, so a code must be read against the call that produced it. Every negative value here
 * marks a failure or cancellation, though not every failure is negative, as SWITCH_FAIL is 4.
 */
using UnityEngine;

namespace FNSDK.Platform
{
    public class LoginStateCode
    {
        // login
        /** 登录成功 */
        public const int LOGIN_SUCC = 1;
        /** 登录失败（包括token校验失败、登录服务异常等） */
        public const int LOGIN_FAIL = -1;
        /** 登录时取消 */
        public const int LOGIN_CANCEL = -2;

        // switch
        /** 切换账号成功 */
        public const int SWITCH_SUCC = 3;
        /** 切换账号失败 */
        public const int SWITCH_FAIL = 4;

        // logout
        /** 退出子游戏成功 */
        public const int LOGOUT_SUCC = 5;
        /** 退出子游戏失败 */
        public const int LOGOUT_FAIL = 6;
    }

    /// <summary>
    /// Download failure and verify failure use -6 and -7, kept apart from the general UPDATE_FAIL
    /// of -1.
    /// </summary>
    public class UpdateStateCode
    {
        /** 无更新 */
        public const int NO_UPDATE = 1;
        /** 更新失败 */
        public const int UPDATE_FAIL = -1;

        /** 显示“常规更新”对话框 */
        public const int SHOW_NORMAL_UPDATE = 3;
        /** 显示“强制更新”对话框 */
        public const int SHOW_FORCE_UPDATE = 4;

        /** 开始“常规更新” */
        public const int START_NORMAL_UPDATE = 5;
        /** 开始“强制更新” */
        public const int START_FORCE_UPDATE = 6;

        /** 取消“常规更新” */
        public const int CANCEL_NORMAL_UPDATE = 7;
        /** 取消“强制更新”，不建议使用，一般不提供取消强制更新的方式 */
        public const int CANCEL_FORCE_UPDATE = 8;

        /** 更新包下载失败 */
        public const int DOWNLOAD_FAIL = -6;
        /** 更新包下载重试 */
        public const int DOWNLOAD_RETRY = 9;
        /** 更新包下载成功 */
        public const int DOWNLOAD_SUCC = 10;

        /** 更新包下载校验不成功 */
        public const int DOWNLOAD_SUCC_BUT_VERIFY_FAIL = -7;
    }

    public class ExitDialogCode
    {
        /** 用户点击了 FNSDK 的“退出”按钮 */
        public const int EXIT_APP = 1;
        /** 用户点击退出时，点击取消 */
        public const int CANCEL_EXIT = -2;
        /** 单机游戏需要显示自定义退出框 */
        public const int SHOW_CUSTOM_EXIT_DIALOG = 2;
    }
}
