// Stands in for the game server's mailbox: each role's mail (a new role gets the welcome mail of
// ServerData), read, take (the attachment is granted once), take all, delete and delete all, and a
// new mail pushed to the role.
using System.Linq;

public partial class Role
{
    /// <summary>The last mail id handed out to this role.</summary>
    public int LastMailId;
}

public partial class Game
{
    /// <summary>Puts a mail in the role's mailbox, stamped now and unread, and pushes it
    /// (<c>toc_player_new_mail</c>) to the role's client.</summary>
    internal void SendMail(Role r, Mail mail)
    {
        mail.mail_id = ++r.LastMailId;
        mail.create_time = Now;
        mail.attachment = mail.attachment ?? new Attachment[0];
        r.Mails.Add(mail);
        Push(r, new toc_player_new_mail { mail = mail });
    }

    Mail FindMail(Session s, Role r, int mailId, string key)
    {
        Mail mail = r.Mails.FirstOrDefault(m => m.mail_id == mailId);
        if (mail == null)
            Error(s, "player", key, "邮件不存在", 1);
        return mail;
    }

    /// <summary>The mails of the client's tab: "Friend" (gifts, as MailManager tells them) or "System".</summary>
    static bool OfType(Mail m, string mailType) => MailManager.isFriendMail(m) == (mailType == "Friend");

    void ReadMail(Session s, Role r, int mailId)
    {
        Mail mail = FindMail(s, r, mailId, "read_mail");
        if (mail == null)
            return;
        mail.is_read = true;
        s.Send(new toc_player_read_mail { mail = mail });
    }

    void TakeMail(Session s, Role r, int mailId)
    {
        Mail mail = FindMail(s, r, mailId, "take_mail");
        if (mail == null)
            return;
        if (mail.is_take)
        {
            Error(s, "player", "take_mail", "附件已领取", 2);
            return;
        }
        if (!Grant(r, mail.attachment))
        {
            Error(s, "player", "take_mail", "附件无法领取", 3);
            return;
        }
        mail.is_read = mail.is_take = true;
        CountGift(r, mail);
        s.Send(new toc_player_take_mail { mail = mail });
    }

    /// <summary>Takes every untaken mail of the tab; what they hold comes in one pop-up.</summary>
    void TakeAllMail(Session s, Role r, string mailType)
    {
        var mails = r.Mails.Where(m => OfType(m, mailType) && !m.is_take).ToList();
        var items = mails.SelectMany(m => m.attachment).ToList();
        if (items.Count > 0 && !Grant(r, items))
        {
            Error(s, "player", "take_all_mail", "附件无法领取", 3);
            return;
        }
        foreach (Mail m in mails)
        {
            m.is_read = m.is_take = true;
            CountGift(r, m);
        }
        s.Send(new toc_player_take_all_mail());
    }

    /// <summary>A mail goes once its attachment is taken (PanelMail offers delete only then).</summary>
    void DeleteMail(Session s, Role r, int mailId)
    {
        Mail mail = FindMail(s, r, mailId, "del_mail");
        if (mail == null)
            return;
        if (!mail.is_take)
        {
            Error(s, "player", "del_mail", "请先领取附件", 4);
            return;
        }
        r.Mails.Remove(mail);
        s.Send(new toc_player_del_mail { mail_id = mailId });
    }

    /// <summary>Deletes the tab's read mails whose attachment is taken; the client asks for the list
    /// again.</summary>
    void DeleteAllMail(Role r, string mailType) => r.Mails.RemoveAll(m => OfType(m, mailType) && m.is_read && m.is_take);
}
