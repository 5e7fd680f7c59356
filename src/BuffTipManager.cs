/*
 * Shows up to two buff icons for the local player's actor, choosing the two highest-priority buffs
 * that are enabled and have an icon. UpdateDisplayBuffData rebuilds the chosen pair and compares
 * it with the previous pair by config Id, which fills an add list and a remove list.
 * ShowBuffUIItem turns those lists into pooled ItemBuffTip items. It runs from Update, or straight
 * after a buff add or remove event. A removed item fades out while it moves, and it goes back to
 * the pool one second later. ItemTip and its subclasses supply the shared animation that eases
 * each item toward a target position and alpha.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 以图标展示的BUFF效果提示UI
/// </summary>
internal class BuffTipManager
{
    /// <summary>
    /// Number of icon slots; the arrays below use it as their length, and UpdateDisplayBuffData
    /// fills slots 0 and 1 by index.
    /// </summary>
    const int DISPLAY_CNT = 2;

    Transform mTran;
    /// <summary>
    /// Template child that each pooled tip clones once, the first time the pool hands it out.
    /// </summary>
    GameObject mItemGo;

    /// <summary>
    /// Pair chosen in the latest pass; slot 0 holds the buff with the highest priority.
    /// </summary>
    Logic.IBuff[] mDisplayBuffData = new Logic.IBuff[DISPLAY_CNT];
    /// <summary>
    /// Copy of the previous pair, read only by the comparison loops in UpdateDisplayBuffData.
    /// </summary>
    Logic.IBuff[] mCacheDisplayBuffData = new Logic.IBuff[DISPLAY_CNT];
    /// <summary>
    /// buff可能重叠，但展示上不重叠，所以记录一些buff做展示
    /// </summary>
    List<Logic.IBuff> mBuffList = new List<IBuff>(); // 缓冲数据
    /// <summary>
    /// Chosen buffs that are new since the last pass; ShowBuffUIItem consumes this list and clears
    /// it.
    /// </summary>
    List<Logic.IBuff> mAddBuffList = new List<IBuff>();
    List<Logic.IBuff> mRemoveBuffList = new List<IBuff>();

    /// <summary>
    /// InitBuffTip and OnRecycle are given to the pool as its two callbacks.
    /// </summary>
    ObjectPool<ItemBuffTip> mObjPool;
    /// <summary>
    /// Tip currently in each slot; null marks a slot that ShowBuffUIItem may fill.
    /// </summary>
    ItemBuffTip[] mDisplayBuffItem = new ItemBuffTip[DISPLAY_CNT];
    /// <summary>
    /// Tips that have left their slot but are still fading; each stays here until its one-second
    /// timer releases it, so Update keeps animating it.
    /// </summary>
    List<ItemBuffTip> mRemoveBuffItemList = new List<ItemBuffTip>();

    public BuffTipManager(GameObject go)
    {
        mTran = go.transform;
        // Expects a child named "Item" to serve as the clone template.
        mItemGo = mTran.Find("Item").gameObject;
        mObjPool = new ObjectPool<ItemBuffTip>(InitBuffTip, OnRecycle);
    }

    private void InitBuffTip(ItemBuffTip tip)
    {
        // Clones the template only when the tip has no transform yet, so a tip reused from the
        // pool keeps its first GameObject.
        if (tip.Tran == null)
        {
            tip.SetGo(mItemGo);
        }
    }


    private void OnRecycle(ItemBuffTip tip)
    {
        tip.Tran.gameObject.TrySetActive(false);
    }

    /// <summary>
    /// Recomputes only the data; the UI change is applied on the next Update.
    /// </summary>
    public void LogicFrameUpdate()
    {
        UpdateDisplayBuffData();
    }

    public void Update()
    {
        for (int i = 0; i < mDisplayBuffItem.Length; i++)
        {
            if(mDisplayBuffItem[i] != null)
            {
                mDisplayBuffItem[i].Update();
            }
        }

        // Tips that have left their slot keep moving and fading while they are still active, so
        // the exit animation stays visible until the timer hides them.
        for(int i = 0, iMax = mRemoveBuffItemList.Count; i < iMax; i++)
        {
            if(mRemoveBuffItemList[i] != null && mRemoveBuffItemList[i].Tran.gameObject.activeInHierarchy)
            {
                mRemoveBuffItemList[i].Update();
            }
        }

        // Applies the pending lists; both are cleared afterwards, so a second call before the next
        // recompute changes nothing.
        ShowBuffUIItem();
    }



    private void UpdateDisplayBuffData()
    {
        ViewActor myActor = Driver.singleton.mViewGame.MyViewActor;
        // Without a local actor, nothing is recomputed and the shown icons stay as they are.
        if (myActor == null)
            return;

        mBuffList.Clear();
        mAddBuffList.Clear();
        mRemoveBuffList.Clear();

        // Keeps only enabled buffs with a non-empty icon, so a disabled buff drops out of the
        // display the same way a removed one does.
        List<IBuff> all = myActor.Actor.BuffList; // 可能有重叠buff
        for (int i = 0; i < all.Count; i++)
        {
            ConfigBuffLine cfg = all[i].Cfg;
            if(!string.IsNullOrEmpty(cfg.BuffIcon) && all[i].Enabled)
            {
                mBuffList.Add(all[i]);
            }
        }

        // Saves the pair before it is overwritten; the comparison below needs it.
        mCacheDisplayBuffData[0] = mDisplayBuffData[0];
        mCacheDisplayBuffData[1] = mDisplayBuffData[1];

        // Qsort orders by Cfg.Priority ascending, so the last two entries rank highest; priorities
        // [3,1,2] become [1,2,3], slot 0 gets the buff with 3 and slot 1 the buff with 2.
        if (mBuffList.Count > 1)
        {
            Qsort(mBuffList, 0, mBuffList.Count - 1);
            mDisplayBuffData[0] = mBuffList[mBuffList.Count - 1];
            mDisplayBuffData[1] = mBuffList[mBuffList.Count - 2];
        }
        else if(mBuffList.Count == 1)
        {
            mDisplayBuffData[0] = mBuffList[0];
            mDisplayBuffData[1] = null;
        }
        else
        {
            mDisplayBuffData[0] = null;
            mDisplayBuffData[1] = null;
        }

        // An old buff is removed when no new slot holds its config Id, and an empty old slot never
        // counts; old {A,B} and new {A,C} put B in the remove list.
        for(int i = 0; i < DISPLAY_CNT; i++)
        {
            bool needRemove = true;
            for(int j = 0; j < DISPLAY_CNT; j++)
            {
                if(mCacheDisplayBuffData[i] == null
                    || mDisplayBuffData[j] != null && mDisplayBuffData[j].Cfg.Id == mCacheDisplayBuffData[i].Cfg.Id)
                {
                    needRemove = false;
                    break;
                }
            }
            if(needRemove)
            {
                mRemoveBuffList.Add(mCacheDisplayBuffData[i]);
            }
        }

        // Mirror check: a new buff is added when no old slot has its config Id, so the same
        // example adds C and leaves A alone. Because the match is by Cfg.Id, two buff instances of
        // one config count as the same icon.
        for (int i = 0; i < DISPLAY_CNT; i++)
        {
            bool needAdd = true;
            for (int j = 0; j < DISPLAY_CNT; j++)
            {
                if (mDisplayBuffData[i] == null
                    || mCacheDisplayBuffData[j] != null && mCacheDisplayBuffData[j].Cfg.Id == mDisplayBuffData[i].Cfg.Id)
                {
                    needAdd = false;
                    break;
                }
            }
            if (needAdd)
            {
                mAddBuffList.Add(mDisplayBuffData[i]);
            }
        }
    }

    private void ShowBuffUIItem()
    {
        // Removals run first, so a slot they free can be taken by an addition in the same pass.
        if (mRemoveBuffList.Count > 0)
        {
            for(int i = 0; i < mRemoveBuffList.Count; i++)
            {
                Logic.IBuff cfg = mRemoveBuffList[i];

                // Finds the slot by matching the tip's config Id with the removed buff's config
                // Id.
                int removeIndex = 0;
                for (int j = 0; j < mDisplayBuffItem.Length; j++)
                {
                    if (mDisplayBuffItem[j] != null && mDisplayBuffItem[j].Data.Id == cfg.Cfg.Id)
                    {
                        removeIndex = j;
                        break;
                    }
                }
                ItemBuffTip tip = mDisplayBuffItem[removeIndex];
                // Fade shifts the tip's target position and lowers its target alpha. Clearing the
                // slot frees the position at once, while the tip finishes its animation from
                // mRemoveBuffItemList.
                tip.Fade();
                mDisplayBuffItem[removeIndex] = null;

                mRemoveBuffItemList.Add(tip);
                // After one second the tip is hidden, taken off the fading list and released to
                // the pool; tip is declared inside the loop, so each callback keeps its own item.
                TimerManager.SetTimeOut(1f, delegate
                {
                    tip.Hide();

                    mRemoveBuffItemList.Remove(tip);
                    mObjPool.Release(tip);
                });
                Logger.Log("add buff:" + cfg.Cfg.Id + "     index:" + removeIndex);

            }  
            mRemoveBuffList.Clear();
        }

        if (mAddBuffList.Count > 0)
        {
            for (int i = 0; i < mAddBuffList.Count; i++)
            {
                Logic.IBuff cfg = mAddBuffList[i];

                ItemBuffTip tip = mObjPool.Get();

                // Takes the first free slot, so a slot freed above is reused; each slot sits 40
                // units below the one before it, e.g. slot 1 at y = -40.
                int index = 0;
                for (int j = 0; j < mDisplayBuffItem.Length; j++)
                {
                    if(mDisplayBuffItem[j] == null)
                    {
                        index = j;
                        break;
                    }
                }
                mDisplayBuffItem[index] = tip;
                // The position is set before Show, which takes the current anchored position as
                // its target, so the new tip fades in without moving.
                tip.SetUILocation(0, -40 * index);
                tip.Show(cfg.Cfg);

                Logger.Log("add buff:" + cfg.Cfg.Id + "     index:" + index);
            }
            mAddBuffList.Clear();
        }
    }

    /// <summary>
    /// Recomputes the pair from the actor's full buff list and applies the change at once, instead
    /// of waiting for the next logic frame and Update.
    /// </summary>
    public void OnBuffAdd(Logic.IBuff buff)
    {
        UpdateDisplayBuffData();
        ShowBuffUIItem();
    }

    public void OnBuffRemove(Logic.IBuff buff)
    {
        UpdateDisplayBuffData();
        ShowBuffUIItem();
    }


    /// <summary>
    /// Sorts list[start..end] in place by Cfg.Priority ascending, moving the pivot element itself.
    /// The left scan stops at the first priority that is not below the pivot's and swaps that entry
    /// with the pivot. The right scan stops at the first priority below the pivot's and swaps it
    /// back. The loop ends when the scans meet. For [3,1,2], pivot 1 moves to index 0, then the
    /// range 1..2 turns [3,2] into [2,3].
    /// </summary>
    private void Qsort(List<Logic.IBuff> list, int start, int end)
    {
        if (list == null || start < 0 || start >= end)
        {
            return;
        }

        int mid = (start + end) / 2;
        int midPrior = list[mid].Cfg.Priority;

        int sPos = start;
        int ePos = end;

        while (sPos < ePos)
        {
            while (list[sPos].Cfg.Priority < midPrior && sPos < ePos)
            {
                sPos++;
            }

            if (sPos != ePos)
            {
                Logic.IBuff temp = list[sPos];
                list[sPos] = list[mid];
                list[mid] = temp;

                mid = sPos;
            }
            else break;

            while (list[ePos].Cfg.Priority >= midPrior && sPos < ePos)
            {
                ePos--;
            }

            if (sPos != ePos)
            {
                Logic.IBuff temp = list[mid];
                list[mid] = list[ePos];
                list[ePos] = temp;

                mid = ePos;
            }
            else break;
        }
        // The scans meet at the pivot's final index, with lower priorities to its left and equal
        // or higher ones to its right.
        mid = sPos;

        Qsort(list, start, mid - 1);
        Qsort(list, mid + 1, end);
    }
}

/// <summary>
/// Base for tip items: SetGo makes a hidden clone of a template and Show stores the data. Update
/// eases the anchored position and CanvasGroup alpha toward mTargetPos and mTargetAlpha, which
/// subclasses set.
/// </summary>
internal class ItemTip<T>
{
    protected RectTransform mTran;
    public RectTransform Tran { get { return mTran; } set { mTran = value; } }

    protected T mData;
    public T Data { get { return mData; } }

    /// <summary>
    /// Absolute end time in Time.timeSinceLevelLoad seconds, set by CalcHideTipTime.
    /// </summary>
    protected float mTipShowEndTime;
    /// <summary>
    /// Units per second for anchoredPosition; the alpha speed below is per second too.
    /// </summary>
    protected virtual float MOVE_SPEED { get { return 120f; } }
    protected virtual float ALPHA_CHANGE_SPEED { get { return 0.5f; } }

    protected CanvasGroup mCanvasGroup;

    protected Vector2 mTargetPos;
    protected float mTargetAlpha;

    public virtual void SetGo(GameObject itemGo)
    {
        // The clone goes under the template's parent at 0, 0 and starts inactive until a
        // subclass's Show activates it; UpdateAlpha tolerates a missing CanvasGroup.
        GameObject newGo = GameObject.Instantiate(itemGo);
        mTran = newGo.GetRectTransform();
        mTran.SetUILocation(itemGo.transform.parent, 0, 0);
        mCanvasGroup = mTran.GetComponent<CanvasGroup>();
        newGo.TrySetActive(false);
    }

    public virtual void Show(T data)
    {
        mData = data;
      
        
    }

    public virtual void OnNewItemCreated()
    {
    }

    /// <summary>
    /// 返回隐藏时间
    /// </summary>
    /// <param name="defaultTime"></param>
    /// <returns></returns>
    public virtual float CalcHideTipTime(float defaultTime)
    {
        // E.g. defaultTime 5 at 10 seconds after level load gives 15.
        mTipShowEndTime = Time.timeSinceLevelLoad + defaultTime;
        return mTipShowEndTime;
    }

    /// <summary>
    /// 更新位置和透明度移动
    /// </summary>
    public virtual void Update()
    {
        // Inactive tips are skipped, so a hidden tip stops moving and fading.
        if (mTran != null && mTran.gameObject.activeInHierarchy)
        {
            UpdatePos();
            UpdateAlpha();
        }
    }

    public virtual void Hide()
    {
        mTran.gameObject.TrySetActive(false);
    }

    private void UpdatePos()
    {
        Vector2 pos = mTran.anchoredPosition;
        Vector2 targetDir = mTargetPos - pos;
        // Stops within about 1.73 units of the target (squared distance 3) so the tip does not
        // jitter; each frame moves MOVE_SPEED times deltaTime, about 1.9 units at 60 fps.
        if (targetDir.sqrMagnitude > 3f)
        {
            pos += targetDir.normalized * MOVE_SPEED * Time.deltaTime;
            mTran.anchoredPosition = pos;
        }
    }

    private void UpdateAlpha()
    {
        // Steps toward the target by ALPHA_CHANGE_SPEED per second, so going from 0.5 to 1 takes
        // about one second.
        if (mCanvasGroup != null && mCanvasGroup.alpha > mTargetAlpha)
        {
            mCanvasGroup.alpha -= ALPHA_CHANGE_SPEED * Time.deltaTime;
        }
        else if(mCanvasGroup != null && mCanvasGroup.alpha < mTargetAlpha)
        {
            mCanvasGroup.alpha += ALPHA_CHANGE_SPEED * Time.deltaTime;
        }
    }

    public void SetTargetPos(Vector3 pos)
    {
        mTargetPos = pos;
    }

    public void SetTargetAlpha(float alpha)
    {
        mTargetAlpha = alpha;
    }
}

/// <summary>
/// 战斗情报
/// </summary>
internal class ItemBattleTip : ItemTip<Logic.ConfigBattleTipLine>
{
    Text mText;

    public override void SetGo(GameObject go)
    {
        base.SetGo(go);
        mText = mTran.GetComponent<Text>();
    }

    /// <summary>
    /// Fades in from half alpha toward its target at the origin.
    /// </summary>
    public override void Show(Logic.ConfigBattleTipLine cfg)
    {
        base.Show(cfg);
        mTargetPos = Vector2.zero;
        mTargetAlpha = 1;
        mCanvasGroup.alpha = 0.5f;
        mText.text = cfg.Desc;
        mTran.gameObject.TrySetActive(true);
    }

    public override void Update()
    {
        // In the last two seconds before the end time the target alpha drops to 0; with an end
        // time of 15 the fade starts at 13, and at 0.5 per second, alpha 1 reaches 0 at about the
        // end time.
        if (Time.timeSinceLevelLoad > mTipShowEndTime - 2f)
        {
            mTargetAlpha = 0;
        }
        base.Update();
    }

    /// <summary>
    /// 战斗情报优先级最低，别的时候需要可以隐藏战斗情报，在另一个时候再出现
    /// （继承创建需要的时间，实际显示时间不需要加多）
    /// </summary>
    /// <param name="defaultTime"></param>
    /// <returns></returns>
    public override float CalcHideTipTime(float defaultTime)
    {
        // Counts the config's own Time from now and ignores defaultTime.
        mTipShowEndTime = Time.timeSinceLevelLoad + (float)mData.Time;
        return mTipShowEndTime;
    }
}

/// <summary>
/// buff效果
/// </summary>
internal class ItemBuffTip : ItemTip<ConfigBuffLine>
{
    protected const float SLOT_X_OFFSET = 100f;
    protected const float ALPHA_STEP = 0.8f;

    Image mIcon;
    Text mText;
    public override void SetGo(GameObject go)
    {
        base.SetGo(go);
        mIcon = mTran.Find("Icon").GetComponent<Image>();
        mText = mTran.Find("Text").GetComponent<Text>();
    }

    public void SetUILocation(float x, float y)
    {
        mTran.SetUILocation(mTran.parent, x, y);
    }

    // 进入目标位置，设置文本    
    public override void Show(ConfigBuffLine cfg)
    {
        base.Show(cfg);
        mIcon.SetSprite(ResourceManager.LoadSprite("BuffIcon", cfg.BuffIcon));
        mText.text = cfg.BuffDescribe;
        mCanvasGroup.alpha = 0.5f;
        // The target is the current position, so the tip only fades in from 0.5 to 1.
        mTargetPos = mTran.anchoredPosition;
        mTargetAlpha = 1;
        mTran.gameObject.TrySetActive(true);
    }

    // 移动目标位置，降低alpha
    public void Fade()
    {
        // From a target alpha of 1 this gives 0.2, and the target moves 100 units to the right.
        mTargetPos.x += SLOT_X_OFFSET;
        mTargetAlpha -= ALPHA_STEP;
    }

}

/// <summary>
/// 行为积分
/// </summary>
internal class ItemCreditTip : ItemTip<Logic.BehaviourScoreStruct>
{
    protected const float SLOT_Y_OFFSET = 55f;
    protected const float ALPHA_STEP = 0.3f;

    Image mIcon;
    Text mText;
    public override void SetGo(GameObject go)
    {
        base.SetGo(go);
        mIcon = mTran.Find("Icon").GetComponent<Image>();
        mText = mTran.Find("Text").GetComponent<Text>();
    }

    public override void Show(BehaviourScoreStruct param)
    {
        base.Show(param);

        var eType = param.cfgId;
        // Icon and text come from the ConfigBehaviorScore entry indexed by cfgId; a score of zero
        // or less shows the full-value suffix instead of "+n".
        var cfg = Logic.ConfigMgr.GetTextCfg<ConfigBehaviorScore>()[(int)eType];
        mIcon.SetSprite(ResourceManager.LoadSprite("Battle", cfg.Icon));

        mText.text = cfg.Desc + (param.addScore <= 0 ? "(已满值)" : "+" + param.addScore);
        // Starts fully visible at the origin and stays there until OnNewItemCreated shifts its
        // target.
        mTran.anchoredPosition = Vector2.zero;
        mCanvasGroup.alpha = 1;

        mTargetPos = Vector2.zero;
        mTargetAlpha = 1;
        mTran.gameObject.TrySetActive(true);
    }

    /// <summary>
    /// Each call moves the target 55 units down and lowers the target alpha by 0.3. Scale follows
    /// the target y at 5% per step: after one call y = -55 gives 0.95, and after two, 0.9.
    /// </summary>
    public override void OnNewItemCreated()
    {
        mTargetPos.y -= SLOT_Y_OFFSET;
        mTargetAlpha -= ALPHA_STEP;

        float scale = 1 + (mTargetPos.y / SLOT_Y_OFFSET) * 0.05f;
        mTran.localScale = new Vector3(scale, scale);
    }


}
