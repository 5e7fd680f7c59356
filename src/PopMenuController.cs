/*
 * Builds and shows pop-up UI menus under one shared full-screen panel. There are three kinds:
 * cached context menus of registered player actions, one-shot drop lists and toggle tab strips.
 * Init must run first, because it fills the action registry and creates the panel that every
 * builder uses as parent. Each builder makes a transparent full-screen root that closes the menu
 * when clicked, and inside it a grid that sizes itself to fit its items. Clicks go through
 * OnItemClick, which looks up the clicked object's name in the registry and runs that action with
 * the stored role id and name.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class PopMenu
{
    public RectTransform Root;
    public RectTransform Content;
    public GridLayoutGroup ContentLayout;
    public RectTransform Bg;
    public Image BgImage;

    /// <summary>
    /// Target of the current context menu, stored by Show and passed to the registered actions in
    /// OnItemClick.
    /// </summary>
    private long m_roleId;
    private string m_name;
    private List<Toggle> m_toggles;
    /// <summary>
    /// Holds the toggles in creation order; only CreateTabs fills it, so other menu kinds return
    /// null here.
    /// </summary>
    public List<Toggle> Toggles
    {
        get
        {
            return m_toggles;
        }
    }

    /// <summary>
    /// Must run before any ShowPopMenu or Create call, since it creates both dictionaries and
    /// GlobalPanel; calling it again replaces the caches and builds a second panel. The team and
    /// room actions are bound to the Instance objects that exist when this runs.
    /// </summary>
    public static void Init()
    {
        m_menuDic = new Dictionary<string, PopMenu>();
        m_menuItemDic = new Dictionary<string, PopMenuItem>();
        AddCommon(PopMenuItem.CheckInfo, "查看信息", FriendModel.TryViewPlayer);
        AddCommon(PopMenuItem.SetLeader, "转让队长", TeamModel.Instance.SelectLeader);
        AddCommon(PopMenuItem.KickOut, "踢出", TeamModel.Instance.RemoveTeamMate);
        AddCommon(PopMenuItem.QuitTeam, "退出", TeamModel.Instance.LeaveTeam);
        AddCommon(PopMenuItem.KickRoomOut, "踢出", CustomRoomModel.Instance.RemoveRoomMate);
        AddCommon(PopMenuItem.SetRoomLeader, "转让房主", CustomRoomModel.Instance.SetRoomLeader);
        // Panel that fills the tip layer with zero offsets and is set last among its siblings, so
        // menus draw above earlier content in that layer.
        GameObject globalPanel = new GameObject("PanelPopMenu");
        globalPanel.AddComponent<CanvasRenderer>();
        globalPanel.layer = Layer.UI;
        RectTransform globalRect = globalPanel.AddComponent<RectTransform>();
        globalRect.SetParent(UIManager.GetLayer(LayerType.Tip), false);

        globalRect.localScale = new Vector3(1, 1, 1);

        globalRect.offsetMin = new Vector2(0, 0);
        globalRect.offsetMax = new Vector2(0, 0);
        globalRect.anchorMin = new Vector2(0, 0);
        globalRect.anchorMax = new Vector2(1, 1);
        globalRect.SetAsLastSibling();
        globalPanel.TrySetActive(true);

        globalPanel.AddMissingComponent<Canvas>();
        globalPanel.AddMissingComponent<SortingOrderRenderer>();
        SortingOrderRenderer.RebuildAll();
        GlobalPanel = globalRect;
    }
    /// <summary>
    /// Dictionary.Add throws if the same item name is registered twice, so each PopMenuItem
    /// constant may be used only once here.
    /// </summary>
    private static void AddCommon(string name, string label, Action<long> func)
    {
        m_menuItemDic.Add(name, new PopMenuItem { Name = name, Label = label, Func1 = func });
    }

    private static void AddCommon(string name, string label, Action<long, string> func)
    {
        m_menuItemDic.Add(name, new PopMenuItem { Name = name, Label = label, Func2 = func });
    }

    /// <summary>
    /// Root object names; Hide checks Root.name against dropList to decide whether to destroy the
    /// menu or only park it.
    /// </summary>
    private static string dropList = "dropList";
    private static string popMenu = "popMenu";
    /// <summary>
    /// Opens the menu again for the last stored target with no vertical offset.
    /// </summary>
    public void Show(Vector2 pos)
    {
        Show(m_roleId, m_name, pos, 0);
    }
    public void Show(long roleId, string name, Vector2 pos, int yOffset = 30)
    {
        m_roleId = roleId;
        m_name = name;

        // Resets the parking offset set by Hide, so that InverseTransformPoint maps pos against
        // the root's shown position.
        Root.anchoredPosition = Vector2.zero;
        // Setting the world position places Content's x at the pointer; y is replaced below.
        Content.position = pos;
        pos = Root.InverseTransformPoint(pos);

        // Opens upward only if the downward layout would end more than half the screen height from
        // the root's origin and the upward one would not. Example with a height of 720 (half is
        // 360), content height 200 and yOffset 30: pos.y = -250 gives |−420| = 420 > 360 and |−80|
        // = 80 < 360, so the bottom pivot is used at y = -280. pos.y = 100 gives 70, so the menu
        // drops down from y = 130.
        if (Mathf.Abs(pos.y + yOffset - Content.sizeDelta.y) > UIManager.m_resolution.y * 0.5f && Mathf.Abs(pos.y - yOffset + Content.sizeDelta.y) < UIManager.m_resolution.y * 0.5f)
        {
            Content.pivot = new Vector2(Content.pivot.x, 0f);
            // Flips the background vertically so its sprite matches the upward direction.
            Bg.localScale = new Vector3(Bg.localScale.x, -1, Bg.localScale.z);
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, pos.y - yOffset);
        }
        else
        {
            Content.pivot = new Vector2(Content.pivot.x, 1f);
            Bg.localScale = new Vector3(Bg.localScale.x, 1, Bg.localScale.z);
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, pos.y + yOffset);
        }
    }

    /// <summary>
    /// Mirrors only the tab background sprite, and swaps its left and right padding from 7/23 to
    /// 23/7 so the toggles follow the mirrored shape.
    /// </summary>
    public void SetBgOpposite()
    {
        if(BgImage.sprite.name == "bgBig3")
        {
            Bg.localScale = new Vector3(-Bg.localScale.x, Bg.localScale.y, Bg.localScale.z);
            ContentLayout.padding = new RectOffset(5 + 18, 7, 7, 7);
        }
        
    }

    /// <summary>
    /// Menus are cached by their item names joined with "_", so the same items in the same order
    /// reuse one menu, while another order builds a new one. Empty items give the key "" and an
    /// empty menu. The name passed to actions is empty here.
    /// </summary>
    public static void ShowPopMenu(long roleId, Vector2 pos, params string[] items)
    {
        string name = string.Join("_", items);
        if (!m_menuDic.ContainsKey(name))
        {
            PopMenu menu = new PopMenu();
            menu.CreatePopMenu(GlobalPanel, items);
            m_menuDic[name] = menu;
        }
        PopMenu popMenu = m_menuDic[name];
        popMenu.Show(roleId, "", pos);
    }

    public static void ShowPopMenu(long roleId, string name, Vector2 pos, params string[] items)
    {
        string key = string.Join("_", items);
        if (!m_menuDic.ContainsKey(key))
        {
            PopMenu menu = new PopMenu();
            menu.CreatePopMenu(GlobalPanel, items);
            m_menuDic[key] = menu;
        }
        PopMenu popMenu = m_menuDic[key];
        popMenu.Show(roleId, name, pos);
    }

    /// <summary>
    /// Drop lists are never cached; each call builds a new one that shows at once and is destroyed
    /// by Hide.
    /// </summary>
    public static PopMenu CreateDropList(int width, Action<PopMenuItem> onItemClick, Vector3 postion, Vector3 offset, params PopMenuItem[] items)
    {
        PopMenu menu = new PopMenu();
        menu.CreateDropList(GlobalPanel, width, onItemClick, postion, offset, items);
        return menu;
    }

    public static PopMenu CreateTabs(ToggleGroup group, params PopMenuItem[] items)
	{
        PopMenu menu = new PopMenu();
        menu.CreateTabs(GlobalPanel, group, items);
        return menu;
    }

    public static PopMenu CreateTabs(ToggleGroup group, List<PopMenuItem> items)
    {
        PopMenu menu = new PopMenu();
        menu.CreateTabs(GlobalPanel, group, items.ToArray());
        return menu;
    }

    /// <summary>
    /// Drop lists are destroyed because they are rebuilt on each call; cached menus and tabs are
    /// moved 1000 units up so they can be reused by the next Show.
    /// </summary>
    public void Hide()
    {
        if (Root.name == dropList) 
        {
            UnityEngine.Object.Destroy(Root.gameObject);
            return;
        }
        Root.anchoredPosition = new Vector2(0, 1000);
    }


    /// <summary>
    /// The target's name is the item name given when the object was built, which is how the click
    /// finds its registered action. Both callback kinds run if both are set. Drop list items whose
    /// names are not registered run nothing here and rely on their own extra handler.
    /// </summary>
    private void OnItemClick(GameObject target, PointerEventData eventData)
    {
        string name = target.name;
        if (m_menuItemDic.ContainsKey(name))
        {
            PopMenuItem item = m_menuItemDic[name];
            if (item.Func1 != null)
            {
                item.Func1(m_roleId);
            }

            if (item.Func2 != null)
            {
                item.Func2(m_roleId, m_name);
            }
        }
        // Every click closes the menu. For a drop list, the destroy that Hide requests is deferred
        // by Unity, so the handler added after this one still runs.
        Hide();
    }

    private void CreatePopMenu(RectTransform parent, params string[] items)
    {
        //界面根
        RectTransform rectTransform = new GameObject(popMenu).AddComponent<RectTransform>();
        // The transparent full-screen image catches clicks outside the items and closes the menu.
        UGUIClickHandler.Get(rectTransform.transform).onPointerClick += (a, o) =>
        {
            Hide();
        };
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        rectTransform.SetParent(parent, false);
        Root = rectTransform;

        //List
        RectTransform root = new GameObject("content").AddComponent<RectTransform>();
        root.anchoredPosition = Vector2.zero;
        // Top-right pivot; Show later changes only the y of the pivot.
        root.pivot = Vector2.one;
        root.gameObject.AddComponent<CanvasRenderer>();
        // Sizes the list to the grid's preferred size; with 3 items the size is 8+145+8 = 161 wide
        // and 8+3×39+2×5+8 = 143 tall.
        ContentSizeFitter fitter = root.gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        GridLayoutGroup group = root.gameObject.AddComponent<GridLayoutGroup>();
        group.padding = new RectOffset(8, 8, 8, 8);
        group.cellSize = new Vector2(145, 39);
        group.spacing = new Vector2(0, 5);
        group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        group.constraintCount = 1;
        root.SetParent(rectTransform, false);
        Content = root;
        ContentLayout = group;

        RectTransform bg = new GameObject("bg").AddComponent<RectTransform>();
        bg.anchorMin = Vector2.zero;
        bg.anchorMax = Vector2.one;
        bg.anchoredPosition = Vector2.zero;
        bg.sizeDelta = Vector2.zero;
        // Negative x scale mirrors the background sprite horizontally.
        bg.localScale = new Vector3(-1, 1, 1);
        // Keeps the background out of the grid cells so it stretches over the whole list. As the
        // first child it draws behind the items.
        bg.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        Image img = bg.gameObject.AddComponent<Image>();
        img.SetSprite(ResourceManager.LoadSprite("Common", "menu_pop_bg"));
        img.type = Image.Type.Sliced;
        bg.SetParent(root, false);
        Bg = bg;
        BgImage = img;

        for (int i = 0; i < items.Length; i++)
        {
            // Names with no registered action are skipped, so they get no button.
            if (m_menuItemDic.ContainsKey(items[i]))
            {
                PopMenuItem item = m_menuItemDic[items[i]];
                RectTransform menuItem = new GameObject(item.Name).AddComponent<RectTransform>();
                Image menuItemImage = menuItem.gameObject.AddComponent<Image>();
                menuItemImage.SetSprite(ResourceManager.LoadSprite("Common", "btnBlue1"));
                menuItemImage.type = Image.Type.Sliced;
                menuItem.gameObject.AddComponent<Button>();
                menuItem.SetParent(root, false);
                UGUIClickHandler.Get(menuItem.transform).onPointerClick += OnItemClick;
                RectTransform text = new GameObject("Text").AddComponent<RectTransform>();
                text.anchoredPosition = Vector2.zero;
                text.sizeDelta = new Vector2(100, 30);
                text.SetParent(menuItem, false);
                Text textObj = text.gameObject.AddComponent<Text>();
                textObj.text = item.Label;
                textObj.fontSize = 20;
                textObj.font = ResourceManager.LoadFont("Normal");
                textObj.color = new Color32(151, 209, 249, 255);
                textObj.horizontalOverflow = HorizontalWrapMode.Overflow;
                textObj.verticalOverflow = VerticalWrapMode.Overflow;
                textObj.alignment = TextAnchor.MiddleCenter;
            }
        }
        // Starts parked until Show places it.
        Hide();
    }


    private void CreateDropList(RectTransform parent, int width, Action<PopMenuItem> onItemClick, Vector3 postion, Vector3 offset, params PopMenuItem[] items)
    {
        //界面根
        RectTransform rectTransform = new GameObject(dropList).AddComponent<RectTransform>();
        UGUIClickHandler.Get(rectTransform.transform).onPointerClick += (a, o) =>
        {
            Hide();
        };
        rectTransform.SetParent(parent, false);
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        Root = rectTransform;

        //List
        RectTransform root = new GameObject("content").AddComponent<RectTransform>();
        root.anchoredPosition = Vector2.zero;
        root.pivot = Vector2.one;
        root.gameObject.AddComponent<CanvasRenderer>();
        ContentSizeFitter fitter = root.gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        GridLayoutGroup group = root.gameObject.AddComponent<GridLayoutGroup>();
        group.padding = new RectOffset(4, 4, 4, 4);
        // The caller's width sets the cell width; the height is 4+4+44 per item, with no spacing.
        group.cellSize = new Vector2(width, 44);
        group.spacing = new Vector2(0, 0);
        group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        group.constraintCount = 1;
        root.SetParent(rectTransform, false);
        Content = root;
        ContentLayout = group;
        // Places the list at the given world position, then shifts it by offset in the parent's
        // local units.
        Content.position = postion;
        Content.anchoredPosition3D += offset;

        RectTransform bg = new GameObject("bg").AddComponent<RectTransform>();
        bg.anchorMin = Vector2.zero;
        bg.anchorMax = Vector2.one;
        bg.anchoredPosition = Vector2.zero;
        bg.sizeDelta = Vector2.zero;
        bg.localScale = new Vector3(1, 1, 1);
        bg.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        Image img = bg.gameObject.AddComponent<Image>();
        img.SetSprite(ResourceManager.LoadSprite("Common", "bg5"));
        img.type = Image.Type.Sliced;
        bg.SetParent(root, false);
        Bg = bg;
        BgImage = img;

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            RectTransform menuItem = new GameObject(item.Name).AddComponent<RectTransform>();
            Image menuItemImage = menuItem.gameObject.AddComponent<Image>();
            menuItemImage.SetSprite(ResourceManager.LoadSprite("Common", "menu_btn2"));
            menuItemImage.type = Image.Type.Sliced;
            menuItem.gameObject.AddComponent<Button>();
            menuItem.SetParent(root, false);
            UGUIClickHandler.Get(menuItem.transform).onPointerClick += OnItemClick;
            // Added after OnItemClick, so the menu's Hide runs before the caller gets the clicked
            // item.
            UGUIClickHandler.Get(menuItem.transform).onPointerClick += (a, b) =>
            {
                if (onItemClick != null)
                {
                    onItemClick(item);
                }
            };
            RectTransform text = new GameObject("Text").AddComponent<RectTransform>();
            text.anchoredPosition = new Vector2(0, 0);
            text.sizeDelta = new Vector2(100, 30);
            text.SetParent(menuItem, false);
            Text textObj = text.gameObject.AddComponent<Text>();
            textObj.text = item.Label;
            textObj.fontSize = 20;
            textObj.font = ResourceManager.LoadFont("Normal");
            textObj.color = new Color32(177, 219, 241, 255);
            textObj.horizontalOverflow = HorizontalWrapMode.Overflow;
            textObj.verticalOverflow = VerticalWrapMode.Overflow;
            textObj.alignment = TextAnchor.MiddleCenter;
        }
    }

    private void CreateTabs(RectTransform parent, ToggleGroup group, PopMenuItem[] items)
    {
        //界面根
        RectTransform rectTransform = new GameObject("tab").AddComponent<RectTransform>();
        UGUIClickHandler.Get(rectTransform.transform).onPointerClick += (a, o) =>
        {
            Hide();
        };
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        rectTransform.SetParent(parent, false);
        Root = rectTransform;

        //List
        RectTransform root = new GameObject("content").AddComponent<RectTransform>();
        root.anchoredPosition = Vector2.zero;
        root.pivot = Vector2.one;
        root.gameObject.AddComponent<CanvasRenderer>();
        ContentSizeFitter fitter = root.gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        GridLayoutGroup layoutGroup = root.gameObject.AddComponent<GridLayoutGroup>();
        // Right padding is wider than left to fit the tab background shape; SetBgOpposite swaps
        // these values.
        layoutGroup.padding = new RectOffset(7, 23, 7, 7);
        layoutGroup.cellSize = new Vector2(145, 39);
        layoutGroup.spacing = new Vector2(0, 5);
        layoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        layoutGroup.constraintCount = 1;
        root.SetParent(rectTransform, false);
        Content = root;
        ContentLayout = layoutGroup;

        RectTransform bg = new GameObject("bg").AddComponent<RectTransform>();
        bg.anchorMin = Vector2.zero;
        bg.anchorMax = Vector2.one;
        bg.anchoredPosition = Vector2.zero;
        bg.sizeDelta = Vector2.zero;
        bg.localScale = new Vector3(-1, 1, 1);
        bg.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        Image img = bg.gameObject.AddComponent<Image>();
        img.SetSprite(ResourceManager.LoadSprite("Common", "bgBig3"));
        img.type = Image.Type.Sliced;
        bg.SetParent(root, false);
        Bg = bg;
        BgImage = img;

        // Replaced on each build, so Toggles lists only this menu's toggles.
        m_toggles = new List<Toggle>();
        for (int i = 0; i < items.Length; i++)
        {
            PopMenuItem item = items[i];
            RectTransform menuItem = new GameObject(item.Name).AddComponent<RectTransform>();
            Image menuItemImage = menuItem.gameObject.AddComponent<Image>();
            menuItemImage.SetSprite(ResourceManager.LoadSprite("Common", "toggle2_normal"));
            menuItemImage.type = Image.Type.Sliced;
            Toggle toggle = menuItem.gameObject.AddComponent<Toggle>();
            menuItem.SetParent(root, false);
            UGUIClickHandler.Get(menuItem.transform).onPointerClick += OnItemClick;

            RectTransform check = new GameObject("Checkmark").AddComponent<RectTransform>();
            check.anchorMin = Vector2.zero;
            check.anchorMax = Vector2.one;
            check.anchoredPosition = Vector2.zero;
            check.sizeDelta = Vector2.zero;
            check.SetParent(menuItem, false);
            Image img2 = check.gameObject.AddComponent<Image>();
            img2.SetSprite(ResourceManager.LoadSprite("Common", "toggle2_selected"));
            img2.type = Image.Type.Sliced;
            // The selected sprite fills the item and shows only while the toggle is on; the shared
            // group keeps one tab on at a time.
            toggle.graphic = img2;
            toggle.group = group;
            m_toggles.Add(toggle);

            RectTransform text = new GameObject("Text").AddComponent<RectTransform>();
            text.anchoredPosition = Vector2.zero;
            text.sizeDelta = new Vector2(100, 30);
            text.SetParent(menuItem, false);
            Text textObj = text.gameObject.AddComponent<Text>();
            textObj.text = item.Label;
            textObj.fontSize = 20;
            textObj.font = ResourceManager.LoadFont("Normal");
            textObj.color = new Color32(191, 191, 191, 255);
            textObj.horizontalOverflow = HorizontalWrapMode.Overflow;
            textObj.verticalOverflow = VerticalWrapMode.Overflow;
            textObj.alignment = TextAnchor.MiddleCenter;
        }
        // Starts parked, like a context menu, until Show places it.
        Hide();
    }
}
