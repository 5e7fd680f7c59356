/*
 * Shows a star image, loading the sprite from the Icon atlas by the bound data cast to a string.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemStarRender : ItemRender
{
    private Image m_image;

    public override void Awake()
    {
        m_image = transform.GetComponent<Image>();
    }

    protected override void OnSetData(object data)
    {
        ExtendFuncHelper.SetSprite(m_image, ResourceManager.LoadSprite("Icon", (string)data));
        m_image.SetNativeSize();
    }
}
