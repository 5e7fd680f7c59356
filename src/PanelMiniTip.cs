/*
 * Shows a small floating tip beside a screen position. OnShow reads a MiniTipsData and a Vector2
 * position from the panel parameters. OnUpdateView then picks the skill layout or the default
 * layout, which sizes the content box and fills or hides its texts and property list. A short
 * timer callback afterwards moves the box next to the position. Until that callback runs, the box
 * is parked far to the side.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelMiniTip : BasePanel
{
    private const int OFFSET = 50;

    GameObject m_content;

    Text m_text;

    Text m_name;

    Text m_mini_title;

    Text m_mini_desc;

    DataGrid m_propList;

    public PanelMiniTip()
    {
        SetPanelPrefabPath("UI/Common/PanelMiniTip");

        AddPreLoadRes("UI/Common/PanelMiniTip", EResType.UI);
        AddPreLoadRes("Atlas/Main", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
    }

    public override void Init()
    {
        m_content = m_tran.Find("Content").gameObject;
        m_text = m_tran.Find("Content/TextDec").GetComponent<Text>();
        m_name = m_tran.Find("Content/TextName").GetComponent<Text>();
        // The grid is added at runtime with click events and first-row auto-selection turned off.
        m_propList = m_tran.Find("Content/prop_list").gameObject.AddComponent<DataGrid>();
        m_propList.useClickEvent = false;
        m_propList.autoSelectFirst = false;
        m_mini_title = m_tran.Find("Content/mini_title_txt").GetComponent<Text>();
        m_mini_desc = m_tran.Find("Content/mini_desc_txt").GetComponent<Text>();
    }

    public override void InitEvent()
    {

    }

    public override void OnShow()
    {
        var contentRectTran = m_content.GetRectTransform();
        // Parks the content box off to the right. If the data turns out to be null, the method
        // returns early and the box stays parked, so nothing visible appears.
        contentRectTran.anchoredPosition = new Vector2(9999,0);
        if( HasParams(1))
        {
            var data = m_params[0] as MiniTipsData;
            var pos = (Vector2) m_params[1];
            if(data == null)
            {
                return;
            }

            OnUpdateView(contentRectTran, data, pos);

            // Positioning reads the sizeDelta that OnUpdateView has just set, so the layout step
            // must run before this callback.
            TimerManager.SetTimeOut(0.01f, ()=>{
                // 转换矩阵 坐标
                var sizeTran = contentRectTran.sizeDelta;
                var vec3 = this.transform.InverseTransformPoint(new Vector3(pos.x, pos.y));
                //默认向右对齐
                var px = vec3.x + OFFSET;
                var py = vec3.y;
                // Example: with a local point of (200, 100) and a 242 by 340 box, x > 0 gives px =
                // 200 - 50 - 242 = -92, so the box opens to the left of the point. On the left
                // half, px stays at x + 50 and the box opens to the right.
                if(vec3.x > 0 )
                {
                    px = vec3.x - OFFSET - sizeTran.x;
                }
                py = vec3.y + sizeTran.y;

                // py starts at y plus the box height. If that passes half the resolution height
                // (e.g. 100 + 340 = 440 against a half height of 360), py falls back to y.
                if(vec3.y + sizeTran.y > UIManager.m_resolution.y/2)
                {
                    py = vec3.y;
                }

                contentRectTran.anchoredPosition = new Vector2(px, py);
            });
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {

    }

    protected void OnUpdateView(RectTransform trans, MiniTipsData data, Vector2 pos)
    {
        var type = data.type;
        // Only SKILL uses the skill layout; every other type goes to the default layout.
        if( type == EMiniTipsType.SKILL)
        {
            OnUpdateWithSkill(trans, data, pos);
        }
        else
        {
            OnUpdateWithDefault(trans, data, pos);
        }
    }

    protected void OnUpdateWithSkill(RectTransform trans, MiniTipsData data, Vector2 pos)
    {
        // Skill layout: a 340 by 340 box, a left-aligned orange name, the mini title and
        // description shown, and the property list hidden.
        trans.sizeDelta = new Vector2(340, 340);
        m_name.alignment = TextAnchor.MiddleLeft;
        m_name.color = new Color(0.91764706f, 0.4862745f, 0.19215687f, 1);
        m_mini_title.gameObject.TrySetActive(true);
        m_mini_desc.gameObject.TrySetActive(true);
        m_propList.gameObject.TrySetActive(false);
    }

    protected void OnUpdateWithDefault(RectTransform trans, MiniTipsData data, Vector2 pos)
    {
        // Starts at 242 wide; the width is set again further down depending on whether there are
        // properties.
        trans.sizeDelta = new Vector2(242, 340);
        m_name.alignment = TextAnchor.MiddleCenter;
        m_name.color = Color.white;
        m_mini_title.gameObject.TrySetActive(false);
        m_mini_desc.gameObject.TrySetActive(false);
        m_propList.gameObject.TrySetActive(false);

        // 描述
        if( string.IsNullOrEmpty(data.dec) )
        {
            m_text.text = string.Empty;
            m_text.gameObject.TrySetActive(false);
        }
        else
        {
            m_text.text = data.dec;
            m_text.gameObject.TrySetActive(true);
        }
        //标题
        m_name.text = data.name;
        // 属性列表
        var contentRectTran = m_content.GetRectTransform();
        if( data.props != null)
        {
            // With properties, the box is widened by 4 to 246 and the grid is filled from
            // data.props. Null props keep it at 242 with the grid hidden.
            contentRectTran.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,242+4);
            m_propList.gameObject.TrySetActive(true);
            m_propList.Data = data.props;
        }
        else
        {
            contentRectTran.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,242);
            m_propList.gameObject.TrySetActive(false);
        }
    }
}
