/*
 * Shows a level number of up to three digits as separate digit images under a given parent.
 * AddLvlUIWidget returns null if the parent is null or already has a child named LvlUIWidget.
 * Otherwise the constructor asks ResourceManager to load the widget prefab. In the load callback
 * it places the prefab, caches the three digit Images and shows the player's current role level.
 * Show can be called again with any level, but does nothing until that callback has set
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class LvlUIWidget
{
    public GameObject GameObject { get; private set; }

    /// <summary>
    /// Digit images for units, tens and hundreds, found by child name in the loaded prefab.
    /// </summary>
    private Image mImgLvlNum0;
    private Image mImgLvlNum10;
    private Image mImgLvlNum100;

    public static LvlUIWidget AddLvlUIWidget(Transform tran)
    {
        if (tran == null)
        {
            return null;
        }
        // An existing child with this name makes the method return null rather than add a second
        // widget.
        Transform target = tran.Find("LvlUIWidget");
        if (target != null)
        {
            return null;
        }
        return new LvlUIWidget(tran);
    }

    public LvlUIWidget(Transform parentRect)
    {
        ResourceManager.LoadUI("UI/Role/LvlUIWidget",
                go => {
                    GameObject = go;
                    RectTransform rect = go.GetRectTransform();
                    ExtendFuncHelper.SetUILocation(rect, parentRect, 0, 0);
                    mImgLvlNum100 = rect.Find("lvl_100").GetComponent<Image>();
                    mImgLvlNum10 = rect.Find("lvl_10").GetComponent<Image>();
                    mImgLvlNum0 = rect.Find("lvl_0").GetComponent<Image>();
                    Show(PlayerSystem.roleData.level);
                },
                false
            );

    }

    public void Show(int lvl)
    {
        if (null != GameObject)
        {
            // Digits come from integer division and remainder and are shown as sprites named by
            // the digit in the Common atlas. For 137 the hundreds image gets 1, then 137 % 100 =
            // 37 gives tens 3, and 7 fills the units.
            if (lvl >= 100)
            {
                mImgLvlNum100.SetSprite(ResourceManager.LoadSprite("Common", (lvl / 100).ToString()));
                lvl = lvl % 100;

                mImgLvlNum10.SetSprite(ResourceManager.LoadSprite("Common", (lvl / 10).ToString()));
                lvl = lvl % 10;

                mImgLvlNum0.SetSprite(ResourceManager.LoadSprite("Common", (lvl % 10).ToString()));

                mImgLvlNum100.gameObject.TrySetActive(true);
                mImgLvlNum10.gameObject.TrySetActive(true);
                mImgLvlNum0.gameObject.TrySetActive(true);
            }
            else if (lvl >= 10)
            {
                // Two-digit levels hide the hundreds image; for 42 the tens image shows 4 and the
                // units image shows 2.
                mImgLvlNum10.SetSprite(ResourceManager.LoadSprite("Common", (lvl / 10).ToString()));
                lvl = lvl % 10;
                mImgLvlNum0.SetSprite(ResourceManager.LoadSprite("Common", (lvl % 10).ToString()));

                mImgLvlNum100.gameObject.TrySetActive(false);
                mImgLvlNum10.gameObject.TrySetActive(true);
                mImgLvlNum0.gameObject.TrySetActive(true);
            }
            else
            {
                mImgLvlNum0.SetSprite(ResourceManager.LoadSprite("Common", lvl.ToString()));

                mImgLvlNum100.gameObject.TrySetActive(false);
                mImgLvlNum10.gameObject.TrySetActive(false);
                mImgLvlNum0.gameObject.TrySetActive(true);
            }
        }
    }

    
}
