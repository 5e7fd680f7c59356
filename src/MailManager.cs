/*
 * Keeps the client's mail list in step with the server and splits it into friend-gift mail and
 * system mail for the UI. Request methods only send messages. Each matching server reply updates
 * the full list, then re-splits and re-sorts it, refreshes the unread bubbles and dispatches
 * ui_mail_data_update. The full list is rebuilt page by page from page 1, and it is only split
 * once the last page has arrived.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class MailManager
{
    //所有邮件
    private static List<Mail> mMailList = new List<Mail>();

    /// <summary>
    /// Both category lists are rebuilt from the full list on every DivideMail, so anything changed
    /// in them directly is lost on the next update.
    /// </summary>
    public static List<Mail> mFriendMailList = new List<Mail>();
    public static List<Mail> mSystemMailList = new List<Mail>();
    //邮件每页数据
    private static int MailPageSize = ConfigMgr.GetTextCfg<ConfigMisc>()["mail_page_size"].ValueInt;

    public const int MallGift = 5004;
    public const int DailyGift = 5012;

    /// <summary>
    /// Each mail goes to exactly one list. Each list is then sorted newest first by create_time,
    /// and the bubble counts are refreshed.
    /// </summary>
    private static void DivideMail()
    {
        mFriendMailList.Clear();
        mSystemMailList.Clear();

        for (int i = 0; i < mMailList.Count; i++)
        {
            if (isFriendMail(mMailList[i]))
            {
                mFriendMailList.Add(mMailList[i]);
            }
            else
            {
                mSystemMailList.Add(mMailList[i]);
            }
        }

        mFriendMailList.Sort((a, b) => b.create_time - a.create_time);
        mSystemMailList.Sort((a, b) => b.create_time - a.create_time);

        SetBubble();
    }

    private static void SetBubble()
    {
        int systemUnreadCount = GetMailUnread(mSystemMailList);
        int friendUnreadCount = GetMailUnread(mFriendMailList);

        BubbleManager.SetBubble("SystemMail", systemUnreadCount, false);
        BubbleManager.SetBubble("FriendMail", friendUnreadCount, false);

        // The top-level mail bubble is on when either category has at least one mail with is_read
        // false.
        BubbleManager.SetBubble("Mail", systemUnreadCount > 0 || friendUnreadCount > 0, true);
    }

    private static int GetMailUnread(List<Mail> temp)
    {
        int unreadCount = 0;
        for (int i = 0; i < temp.Count; i++)
        {
            if (!temp[i].is_read)
            {
                unreadCount++;
            }
        }
        return unreadCount;
    }

    /// <summary>
    /// Friend mail is any mail whose reason is the daily gift code or the mall gift code; every
    /// other reason counts as system mail.
    /// </summary>
    public static bool isFriendMail(Mail _mail)
    {
        return isDailyGift(_mail) || isMallGift(_mail);
    }

    public static bool isDailyGift(Mail _mail)
    {
        return _mail.reason == DailyGift;
    }

    public static bool isMallGift(Mail _mail)
    {
        return _mail.reason == MallGift;
    }

    public static void RequestMailData()
    {
        tos_player_mail_list request = new tos_player_mail_list();
        request.page = 1;
        NetLayer.Send(request);
    }

    public static void ReadMail(int mailId)
    {
        tos_player_read_mail request = new tos_player_read_mail();
        request.mail_id = mailId;
        NetLayer.Send(request);
    }

    /// <summary>
    /// A daily gift is only taken while FriendModel allows it; otherwise a tip is shown and nothing
    /// is sent. After a take is sent, daily gift info is requested again so the limit stays
    /// current.
    /// </summary>
    public static void ReceiveMail(Mail _mail)
    {
        if (isDailyGift(_mail))
        {
            if (!FriendModel.CanReceiveDailyGift())
            {
                TipsManager.Instance.showTips("每天最多可以领取5位好友赠送的金币，请明天再来吧~");
                return;
            }
            //邮件领取消息
            tos_player_take_mail request = new tos_player_take_mail();
            request.mail_id = _mail.mail_id;
            NetLayer.Send(request);

            FriendModel.RequestDailyGiftInfo();
        }
        else
            NetLayer.Send(new tos_player_take_mail { mail_id = _mail.mail_id });
    }

    public static void ReceiveAllMail(string mailType)
    {
        NetLayer.Send(new tos_player_take_all_mail { mail_type = mailType });
        // The list is requested again from page 1 right after sending, which clears the full list
        // and fetches it anew.
        RequestMailData();

        FriendModel.RequestDailyGiftInfo();
    }

    //删除单封邮件
    public static void DelelteMail(int mailId)
    {
        tos_player_del_mail request = new tos_player_del_mail();
        request.mail_id = mailId;
        NetLayer.Send(request);
    }

    public static void DeleteAllMail(string mailType)
    {
        NetLayer.Send(new tos_player_del_all_mail { mail_type = mailType });
        RequestMailData();
    }

    private static void HandleProto(toc_player_mail_list proto)
    {

        // Page 1 clears the list, so every new request restarts accumulation instead of appending
        // duplicates.
        if (proto.page == 1)
        {
            mMailList.Clear();
        }

        mMailList.AddRange(proto.list);

        // With a page size of 20 and 45 mails in total, pages 1 and 2 each ask for the next page,
        // since 20 and 40 are below 45. Page 3 gives 60, so the list is split and the UI is
        // notified.
        if (MailPageSize * proto.page >= proto.total_number)
        {
            DivideMail();
            GameDispatcher.Dispatch("ui_mail_data_update");
        }
        else
        {
            NetLayer.Send(new tos_player_mail_list { page = proto.page + 1 });
        }
    }
    /// <summary>
    /// The server's copy replaces the local mail with the same id. If no id matches, the list is
    /// unchanged but is still re-split and the UI notified.
    /// </summary>
    private static void HandleProto(toc_player_read_mail proto)
    {
        for (int i = 0; i < mMailList.Count; i++)
        {
            Mail mail = mMailList[i];
            if (mail.mail_id == proto.mail.mail_id)
            {
                mMailList[i] = proto.mail;
                break;
            }
        }
        DivideMail();
        GameDispatcher.Dispatch("ui_mail_data_update");
    }

    private static void HandleProto(toc_player_take_mail proto)
    {
        for (int i = 0; i < mMailList.Count; i++)
        {
            Mail mail = mMailList[i];
            if (mail.mail_id == proto.mail.mail_id)
            {
                mMailList[i] = proto.mail;
                break;
            }
        }
        DivideMail();
        GameDispatcher.Dispatch("ui_mail_data_update");
    }

    private static void HandleProto(toc_player_del_mail proto)
    {
        for (int i = 0; i < mMailList.Count; i++)
        {
            Mail mail = mMailList[i];
            if (mail.mail_id == proto.mail_id)
            {
                // Only the first mail with that id is removed.
                mMailList.RemoveAt(i);
                break;
            }
        }

        DivideMail();
        GameDispatcher.Dispatch("ui_mail_data_update");
    }

    private static void HandleProto(toc_player_new_mail proto)
    {
        // The new mail is appended unsorted; the sort in DivideMail places it by create_time.
        mMailList.Add(proto.mail);

        DivideMail();
        GameDispatcher.Dispatch("ui_mail_data_update");
    }
}
