/*
 * Describes what to share and builds those descriptions. ShareType holds the string values for the
 * shareType field, and ShareItem carries the content plus the sharer's uid, role and server.
 * ShareFactory creates an item for each type, filling only the fields that type uses. Fields a
 * factory does not set stay null, so role and server data must be set on the returned item
 * separately.
 */
using UnityEngine;

namespace FNSDK.Share
{
    /// <summary>
    /// The text values differ from some member names, for example image_with_text is sent as
    /// "imageWithText", so compare against these constants rather than hand-typed strings.
    /// </summary>
    public class ShareType
    {
        /** 带图片无文本分享 */
        public const string image = "image";

        /** 带图片带文本分享 */
        public const string image_with_text = "imageWithText";

        /** 链接描述分享 */
        public const string link = "link";

        /** 带文本分享 */
        public const string text = "text";
    }

    public class ShareItem : FNParam
    {
        /** 见ShareType */
        public string shareType { get; set; }

        public string title { get; set; }     // 分享的标题

        public string desc { get; set; }      // 分享的描述

        public string link { get; set; }      // 点击分享指向的链接

        public string imagePath { get; set; } // 分享的图片路径
        public string imageUrl{ get; set; }   // 分享的图片链接

        public string thumbPath { get; set; } // 分享的图标路径

        public string uid { get; set; }

        public string roleId { get; set; }

        public string roleName { get; set; }

        public string serverId { get; set; }

        /// <summary>
        /// The parameterless constructor still runs FNParam's parameterless constructor implicitly.
        /// </summary>
        public ShareItem()
        {

        }

        public ShareItem(string jsonStr) : base(jsonStr)
        {

        }

        public static implicit operator ShareItem(string source)
        {
            ShareItem object1 = new ShareItem();
            object1.fromJson(source);
            return object1;
        }

        public static implicit operator string(ShareItem source)
        {
            if (source != null)
                return source.toJson();
            return null;
        }
    }

    public class ShareFactory
    {
        /**
         * 创建带文本的分享
         * */
        public static ShareItem createText(string text)
        {
            // A text share puts its text in desc and leaves title, link and the image fields null.
            return new ShareItem
            {
                shareType = ShareType.text,
                desc = text
            };
        }

        /**
         * 创建链接分享
         * */
        public static ShareItem createLink(string title , string desc , string link , string thumbPath)
        {
            // thumbPath is the only image field a link share sets.
            return new ShareItem
            {
                shareType = ShareType.link ,
                title = title ,
                desc = desc ,
                link = link ,
                thumbPath = thumbPath
            };
        }

        /**
         * 创建只带图片的分享
         * */
        public static ShareItem createImage(string imagePath)
        {
            // Only imagePath is set; desc and imageUrl stay null.
            return new ShareItem
            {
                shareType = ShareType.image ,
                imagePath = imagePath ,
            };
        }

        /**
         * 创建图片带描述文本的分享
         * */
        public static ShareItem createImageWithText(string imagePath , string text)
        {
            // The text goes into desc, as for a text share, alongside imagePath.
            return new ShareItem
            {
                shareType = ShareType.image_with_text ,
                imagePath = imagePath ,
                desc = text
            };
        }
    }
}
