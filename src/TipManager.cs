/*
 * Shows a short stack of tips in a fixed number of slots, with the newest in slot 0 and older ones
 * pushed down. All slot objects are made up front and reused. AddItem only queues data, and Update
 * shows at most one queued tip per frame, then hides every slot once the newest tip's hide time
 * has passed.
 */
using UnityEngine;
using System.Collections.Generic;

class TipManager<T1, T2> where T2 : ItemTip<T1>, new()
{
    private float mExistTime;
    private int mSlotCnt;

    private GameObject mItemGo;
    private T2[] mBattleTipSlot;
    private Queue<T2> mCacheBattleTipSlot;
    private float mHideTipTime;
    private Queue<T1> mTipQueue;

    public TipManager(GameObject go, int slotCnt, float existTime)
    {
        mExistTime = existTime;
        mSlotCnt = slotCnt;

        mBattleTipSlot = new T2[slotCnt];
        mCacheBattleTipSlot = new Queue<T2>(4);

        RectTransform rectTransform = ExtendFuncHelper.GetRectTransform(go);
        mItemGo = rectTransform.Find("Item").gameObject;

        // The pool holds exactly slotCnt objects, enough to fill every slot once, and all are
        // bound to the same template item.
        for (int i = 0; i < slotCnt; ++i)
        {
            T2 obj = new T2();
            obj.SetGo(mItemGo);
            mCacheBattleTipSlot.Enqueue(obj);
        }

        ExtendFuncHelper.TrySetActive(mItemGo, false);

        mTipQueue = new Queue<T1>(4);
    }

    public void AddItem(T1 id)
    {
        mTipQueue.Enqueue(id);
    }

    public void Update()
    {
        if (mTipQueue.Count != 0)
        {
            T1 id = mTipQueue.Dequeue();
            AddNewCreditTip(id);
        }

        if (mHideTipTime < Time.timeSinceLevelLoad)
        {
            for (int i = 0; i < mSlotCnt; ++i)
            {
                if (mBattleTipSlot[i] != null)
                    mBattleTipSlot[i].Hide();
            }

            return;
        }
        for (int i = 0; i < mSlotCnt; ++i)
        {
            if (mBattleTipSlot[i] != null)
                mBattleTipSlot[i].Update();
        }
    }

    private void AddNewCreditTip(T1 data)
    {
        // Once all slots are full, the object in the last slot is reused for the new tip. For
        // example, [A,B,C] plus D gives [D,A,B], with C's object showing D.
        T2 textHurt = mBattleTipSlot[mSlotCnt - 1];

        if (textHurt == null)
        {
            textHurt = mCacheBattleTipSlot.Dequeue();
        }

        for (int i = mSlotCnt - 1; i > 0; --i)
        {
            mBattleTipSlot[i] = mBattleTipSlot[i - 1];
            if (mBattleTipSlot[i] != null)
                mBattleTipSlot[i].OnNewItemCreated();
        }

        textHurt.Show(data);

        // Only the newest tip's time is kept, so each new tip extends how long the whole stack
        // stays visible.
        mHideTipTime = textHurt.CalcHideTipTime(mExistTime);

        mBattleTipSlot[0] = textHurt;
    }


}
