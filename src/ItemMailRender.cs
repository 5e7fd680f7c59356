/*
 * Renders one mail row in a list. Each time data is set, it fills the title, the relative date and
 * a days tip from a Mail, then picks the read or unread icon and text colours. Child references
 * are cached in Awake, so OnSetData relies on Awake having run first.
 */
using System;
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMailRender : ItemRender
{
    private Color unread_Title_Color = new Color(1f, 0.94509804f, 0.26666668f);
    private Color unread_Date_Color = Color.white;
    private Color read_Title_Color = Color.white;
    private Color read_Date_Color = new Color(0.78039217f, 0.78039217f, 0.7882353f);

    private GameObject m_bubble;

    private Text m_txtTitle;
    private Text m_txtDate;
    private Text m_txtTip;
    private Image m_imgMail;
    public Toggle m_tg;

    //剩余保存时间天数
    private int MailSaveTime = ConfigMgr.GetTextCfg<ConfigMisc>()["mail_save_time"].ValueInt;
    
    public override void Awake()
    {
        Transform _tra = base.transform;

        // Children are found by fixed names, so renaming any of them in the prefab makes Find
        // return null and the lookup throws.
        m_bubble = _tra.Find("bubble").gameObject;
        m_txtTitle = _tra.Find("txtTitle").GetComponent<Text>();
        m_txtDate = _tra.Find("txtDate").GetComponent<Text>();
        m_txtTip = _tra.Find("txtTip").GetComponent<Text>();
        m_imgMail = _tra.Find("imgMail").GetComponent<Image>();
        m_tg = _tra.GetComponent<Toggle>();
    }

    protected override void OnSetData(object data)
    {
        Mail _mail = data as Mail;
        if(_mail == null) return;
        
        m_txtTitle.text = _mail.title;
        m_txtDate.text = TimeUtil.GetRelativeTimeStr(_mail.create_time);

        // Days left are the configured keep time minus whole days since creation. With a keep time
        // of 30, a 10-day-old mail shows 20 days left. A 30-day-old mail falls to the else branch
        // and shows how many days ago it was sent.
        TimeSpan _span = TimeUtil.GetPassTime(_mail.create_time);
        if(MailSaveTime - _span.Days > 0)
        {
            m_txtTip.text = string.Format("剩余{0}天", MailSaveTime - _span.Days);
        }
        else
        {
            m_txtTip.text = string.Format("{0}天前", _span.Days);
        }

        // The read look needs the mail to be both read and taken, but the bubble follows is_read
        // alone. A read but untaken mail therefore shows the unread icon and colours with no
        // bubble.
        bool isRead = _mail.is_read && _mail.is_take;
        m_imgMail.SetSprite(ResourceManager.LoadSprite("Common",isRead?"mail_read":"mail_unread"));
        m_imgMail.SetNativeSize ();
        m_txtTitle.color = isRead?read_Title_Color:unread_Title_Color;
        m_txtDate.color = isRead?read_Date_Color:unread_Date_Color;
        m_bubble.TrySetActive(!_mail.is_read);
    }
}
