/*
 * Defines int result codes for sharing: 1 for success, -1 and -2 for failure and cancel, and 2 to
 * 5 for share-dialog events.
 */
using UnityEngine;

namespace FNSDK.Share
{
    public class ShareStateCode
    {
        /** 分享成功 */
        public const int SHARE_SUCC = 1;
        /** 分享失败 */
        public const int SHARE_FAIL = -1;
        /** 取消分享 */
        public const int SHARE_CANCEL = -2;
        /** 分享对话框 显示成功 */
        public const int SHARE_DIALOG_ON_SHOW_SUCC = 2;
        /** 分享对话框 显示失败 */
        public const int SHARE_DIALOG_ON_SHOW_FAIL = 3;
        /** 分享 - 点击取消 */
        public const int SHARE_DIALOG_ON_CANCEL_SHARE = 4;
        /** 分享对话框 - 点击分享 */
        public const int SHARE_DIALOG_ON_CLICK_SHARE_TO = 5;
    }
}
