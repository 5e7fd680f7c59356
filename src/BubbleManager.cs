/*
 * Keeps a static table of badge counts keyed by string and draws them as small "bubble" badges on
 * UI transforms. Callers set counts with SetBubble, which raises the "ui_bubble_change" event so
 * screens can redraw. Screens then call UpdateBubble with the keys they care about. UpdateBubble
 * sums those counts and shows, relabels or hides a child named "bubble" under the given parent. If
 * that child is missing, CreateBubbleGo builds it at the chosen corner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

class BubbleManager
{
    /// <summary>
    /// Shared by every caller. A key stays in the table once set, even after its count goes back to
    /// 0.
    /// </summary>
    static Dictionary<string, int> m_dic = new Dictionary<string, int>();

    /// <summary>
    /// true stores 1 and false stores 0, so a flag-style bubble adds 1 to any sum it is part of.
    /// </summary>
    public static void SetBubble(string key, bool one, bool isDispatchEvent = true)
    {
        SetBubble(key, one ? 1 : 0, isDispatchEvent);
    }

    /// <summary>
    /// Replaces the stored count instead of adding to it. Pass isDispatchEvent false to batch
    /// several updates and dispatch once afterwards.
    /// </summary>
    public static void SetBubble(string key, int num, bool isDispatchEvent = true)
    {
        if (!m_dic.ContainsKey(key))
        {
            m_dic.Add(key, num);
        }
        else
        {
            m_dic[key] = num;
        }

        if (isDispatchEvent)
        {
            // The event carries no key, so listeners cannot tell which bubble changed and must
            // re-check their own keys.
            GameDispatcher.Dispatch("ui_bubble_change");
        }
    }

    /// <summary>
    /// Unknown keys read as 0, so callers never need to check HasBubble before calling GetBubble.
    /// </summary>
    public static int GetBubble(string key)
    {
        if (m_dic.ContainsKey(key))
        {
            return m_dic[key];
        }

        return 0;
    }

    public static bool HasBubble(string key)
    {
        // A count of 0 or less counts as no bubble.
        return GetBubble(key) > 0;
    }

    public static void UpdateBubble(string key, Transform parent, bool showNum = false
        , bool showMark = false, bool inner = false, GridLayoutGroup.Corner corner = GridLayoutGroup.Corner.UpperRight)
    {
        UpdateBubble(new string[] { key }, parent, showNum, showMark, inner, corner);
    }

    public static void UpdateBubble(string[] keys, Transform parent, bool showNum = false
        , bool showMark = false, bool inner = false, GridLayoutGroup.Corner corner = GridLayoutGroup.Corner.UpperRight)
    {
        // Counts of all keys are added up. For example, counts 2 and 3 give 5, and a badge with
        // showNum shows "5".
        int total = 0;
        for (int i = 0; i < keys.Length; ++i)
        {
            total += GetBubble(keys[i]);
        }

        if (total > 0)
        {
            Text text;
            // Reuses an existing "bubble/Text" child so repeated calls don't stack badges.
            // Otherwise one is built on first need.
            Transform bubble = parent.Find("bubble/Text");
            if (bubble != null)
            {
                text = bubble.GetComponent<Text>();
            }
            else
            {
                text = CreateBubbleGo(parent, inner, corner);
            }

            Outline ol = null;
            ol = text.GetComponent<Outline>();
            if (ol != null)
            {
                // CreateBubbleGo adds no Outline, so this only affects bubbles that already carry
                // one.
                ol.enabled = showMark;
            }

            ExtendFuncHelper.TrySetActive(parent.Find("bubble").gameObject, true);
            if (showNum)
            {
                // Totals below 99 are shown as digits, and 99 or more show "99+". For example, 98
                // shows "98" and 99 shows "99+".
                text.text = total < 99 ? total.ToString() : "99+";
            }
            else if (showMark)
            {
                text.text = "!";
            }
            else
            {
                text.text = "";
            }
        }
        else
        {
            // When the total is 0 or less the bubble is only deactivated, not destroyed, so the
            // next positive total reuses it.
            Transform trans = parent.Find("bubble");
            if (trans)
            {
                ExtendFuncHelper.TrySetActive(trans.gameObject, false);
            }
        }
    }

    private static Text CreateBubbleGo(Transform parent, bool inner = false, GridLayoutGroup.Corner corner = GridLayoutGroup.Corner.UpperRight)
    {
        GameObject bubble = new GameObject("bubble");
        Image img = bubble.AddComponent<Image>();
        ExtendFuncHelper.SetSprite(img, ResourceManager.LoadSprite("Common", "bubble"));
        img.type = Image.Type.Sliced;
        // With the horizontal fit set to preferred size, the badge widens to fit longer text such
        // as "99+". minWidth keeps it at least 19 wide for one character.
        ContentSizeFitter fitter = bubble.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        HorizontalLayoutGroup group = bubble.AddComponent<HorizontalLayoutGroup>();
        group.padding = new RectOffset(1, 0, 0, 0);
        LayoutElement le = bubble.AddComponent<LayoutElement>();
        le.minWidth = 19;

        RectTransform rect = bubble.GetComponent<RectTransform>();
        rect.SetParent(parent, false);

        // Anchors both corners to the same point, so the badge keeps a fixed size and tracks that
        // corner of the parent. Corners other than the four listed leave the default anchors.
        if (corner == GridLayoutGroup.Corner.UpperRight)
        {
            rect.anchorMin = Vector2.one;
            rect.anchorMax = Vector2.one;
        }
        else if (corner == GridLayoutGroup.Corner.LowerRight)
        {
            rect.anchorMin = new Vector2(1, 0);
            rect.anchorMax = new Vector2(1, 0);
        }
        else if (corner == GridLayoutGroup.Corner.UpperLeft)
        {
            rect.anchorMin = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
        }
        else if (corner == GridLayoutGroup.Corner.LowerLeft)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
        }

        // With inner, the pivot equals the anchor corner, which pulls the badge inside the parent.
        // Otherwise it is centred on the corner point.
        rect.pivot = inner ? rect.anchorMin : new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = Vector2.zero;

        rect.sizeDelta = new Vector2(19, 19);

        GameObject text = new GameObject("Text");
        Text txt = text.AddComponent<Text>();
        txt.fontSize = 16;
        txt.font = ResourceManager.LoadFont("Normal");
        text.transform.SetParent(rect, false);
        txt.alignment = TextAnchor.MiddleCenter;

        // This overwrites the zero position set above, so the final offset is (-10, -10) from the
        // anchored corner.
        rect.anchoredPosition = new Vector2(-10, -10);

        return txt;
    }
}
