/*
 * Keeps the child panels of one parent BasePanel, at most one per exact runtime type, and switches
 * among them by type through the parent's ShowView.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一个界面可以包含多个子界面
/// </summary>
public class ViewGroup
{
    private BasePanel m_parent;
    private readonly List<BasePanel> m_list;

    public BasePanel CurView { get; private set; }

    public ViewGroup(BasePanel parent)
    {
        m_parent = parent;
        m_list = new List<BasePanel>();
    }

    public bool AddView(BasePanel view)
    {
        bool find = false;
        for (int i = 0; i < m_list.Count; i++)
        {
            // Types are compared exactly, so a subclass counts as a different type. When the type
            // is already present, AddView keeps the first panel and returns false.
            if (m_list[i].GetType() == view.GetType())
            {
                find = true;
                break;
            }
        }
        if (!find)
        {
            m_list.Add(view);
        }
        return !find;
    }

    public BasePanel ShowView<T>(object[] @params = null, bool reShow = false) where T : BasePanel
    {
        BasePanel show = null;
        var type = typeof(T);
        for (int i = 0; i < m_list.Count; i++)
        {
            // Every panel not exactly of type T is hidden. When none matches, all are hidden,
            // CurView keeps its old value and null is returned.
            if (m_list[i].GetType() != type)
            {
                m_list[i].HidePanel();
            }
            else
            {
                show = m_list[i];
            }
        }
        if (show != null)
        {
            CurView = show;
            m_parent.ShowView(show, @params, reShow);
        }
        return show;
    }
}
