/*
 * Shows a grid of 39 motion icons and reports the one picked through MotionSelected as a code like
 * "#12". On a show where the static texture is null, UpdateView loads the sprites from the Common
 * atlas and fills the content cells. OnDestroy clears that texture so the next instance builds the
 * grid again. Each cell is named with the code that OnMotionClick later passes on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

class PanelChatMotion : BasePanel
{
    /// <summary>
    /// Acts as the marker that the grid has been built; while it is non-null, UpdateView does
    /// nothing.
    /// </summary>
    static Sprite _motion_texture;

    Vector3 _position;
    Vector2 _offset;
    Sprite[] _motion_sprites;

    public Transform frame_trans;
    public Transform motion_list;

    GameObject motion_class;

    /// <summary>
    /// Receives the clicked cell's name, such as "#46"; nothing is sent when no handler is set.
    /// </summary>
    public Action<string> MotionSelected;

    public PanelChatMotion()
    {
        SetPanelPrefabPath("UI/Chat/ChatMotionList");
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("UI/Chat/ChatMotionList", EResType.UI);
    }

    public override void Init()
    {
        frame_trans = m_tran.Find("frame");
        motion_class = m_tran.Find("frame/motion_list/Render").gameObject;
        motion_list = m_tran.Find("frame/motion_list/content");
    }

    public override void InitEvent()
    {
    }

    public override void OnShow()
    {
        UpdateView();
    }

    void UpdateView()
    {
        if (null == _motion_texture)
        {
            _motion_texture = ResourceManager.LoadSprite("Common", "motion");
            _motion_sprites = new Sprite[39];
            for (int i = 0; i < _motion_sprites.Length; i++)
            {
                // Index i maps to row i / 8 and column i % 8, so i = 10 gives "motion_hero_card12"
                // and cell name "#12"; the 39 icons end at row 4, column 6.
                int row = i / 8;
                int column = i % 8;
                var sprite = ResourceManager.LoadSprite("Common", "motion_hero_card" + row + column);
                _motion_sprites[i] = sprite;

                GameObject data_class;
                // Cells already in the prefab are reused first, and only the missing ones are
                // cloned; each gets the click handler once, also when the view is built again over
                // the same cells, and any extra cells are hidden below.
                if (i < motion_list.childCount)
                {
                    data_class = motion_list.GetChild(i).gameObject;
                }
                else
                {
                    data_class = UIHelper.Instantiate(motion_class);
                    data_class.transform.SetParent(motion_list);
                    data_class.transform.localScale = Vector3.one;
                }
                UGUIClickHandler.Get(data_class).onPointerClick -= OnMotionClick;
                UGUIClickHandler.Get(data_class).onPointerClick += OnMotionClick;
                ExtendFuncHelper.TrySetActive(data_class, true);
                data_class.name = "#" + row + column;
                Image emotion = data_class.transform.Find("emotion").GetComponent<Image>();
                ExtendFuncHelper.SetSprite(emotion, _motion_sprites[i]);
                emotion.SetNativeSize();
            }
            for (int i = _motion_sprites.Length; i < motion_list.childCount; i++)
            {
                ExtendFuncHelper.TrySetActive(motion_list.GetChild(i).gameObject, false);
            }
        }
    }

    void OnMotionClick(GameObject target, PointerEventData eventData)
    {
        string motion = target.name;
        if (null != MotionSelected)
        {
            MotionSelected(motion);
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
        _motion_texture = null;
    }

    public override void Update()
    {
    }

}
