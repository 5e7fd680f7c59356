/*
 * Defines two skill id constants and a window that shuts survivors out after frequent crossing.
 * OnCrossed records the frame of each survivor crossing. When the last checkCount crossings span
 * fewer than checkFrame frames, the window seals. Update lifts the seal once more than sealedFrame
 * frames have passed. A killer frightening near the window, sampled by Update, makes Sealed false
 * and prevents new seals.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SkillConst
{
    public static int DrinkSelf = 30011;
    public static int DrinkOther = 30012;
}

namespace Logic
{
    /// <summary>
    /// 窗户，短时间内频繁翻越后会被临时封锁
    /// </summary>
    internal class Window : SceneItem
    {
        /// <summary>
        /// 触发封锁的越窗次数
        /// </summary>
        int checkCount;

        /// <summary>
        /// 统计越窗次数的时间范围（帧）
        /// </summary>
        int checkFrame;

        /// <summary>
        /// 封锁持续时间（帧）
        /// </summary>
        int sealedFrame;

        /// <summary>
        /// 窗户是否被锁定不能越
        /// </summary>
        public bool Locked = false;

        bool mSealed;
        int mStartSealFrame;//封锁开始的帧
        bool mDoubleFright;//附近有监管者恐吓
        int mDoubleFrightCheckStartFrame;

        public bool Sealed { get { return mSealed && !mDoubleFright; } }

        List<int> mCrossedFrameList = new List<int>();

        public Window(LogicGame game) : base(game)
        {
            mBlockTags = PathBlockTag.Window;
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Window, this);
            checkCount = ConfigMgr.FightMisc["AcrossWindowCountRange"].ValueInt; //规定时间内越窗次数上限
            checkFrame = (int)(ConfigMgr.FightMisc["AcrossWindowTimeRange"].ValueDouble * LogicConst.FPS);//统计越窗次数的时间范围
            sealedFrame = (int)(ConfigMgr.FightMisc["LimitWindowTime"].ValueDouble * LogicConst.FPS);//受限制越窗时间
        }



        /// <summary>
        /// 只有幸存者才会进行检查
        /// </summary>
        public void OnCrossed(Actor actor)
        {
            //封锁状态
            if (mSealed || actor.IsKiller) return;

            // Example with checkCount 3 and checkFrame 300: crossings at frames 100, 200 and 350
            // compare 350 with 100. The gap of 250 is under 300, so the window seals and the
            // history is cleared.
            mCrossedFrameList.Add(mGame.FrameCount);
            //被监管者恐吓时不检查
            if (mDoubleFright) return;
            if (mCrossedFrameList.Count >= checkCount && mGame.FrameCount - mCrossedFrameList[mCrossedFrameList.Count - checkCount] < checkFrame)
            {
                mSealed = true;
                mStartSealFrame = mGame.FrameCount;

                mCrossedFrameList.Clear();
            }
        }

        public override void Update()
        {
            base.Update();
            // The fright test re-runs only when more than 10 frames have passed since the last
            // test, so it runs every 11 frames.
            if (mGame.FrameCount - mDoubleFrightCheckStartFrame > 10)
            {
                mDoubleFrightCheckStartFrame = mGame.FrameCount;
                mDoubleFright = mGame.IsFrightenedByKiller(mPos, 2);
            }


            if (mSealed)
            {
                // The comparison is strict: sealed at frame 1000 with sealedFrame 150, the window
                // is still sealed at 1150 and opens at 1151.
                if (mGame.FrameCount - mStartSealFrame > sealedFrame)
                {
                    mSealed = false;
                }
            }
        }

        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            // Killers are never blocked by the seal.
            if (actor.IsSurvivor && Sealed) return false;//幸存者受到限制，不能越窗
            return base.CanOperated(actor, oa, operationType, oaType);
        }
    }
}
