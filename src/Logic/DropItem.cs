/*
 * Dropped items on the map that fall, may bounce, and are picked up by a nearby actor. Born places
 * the item and registers it with the game. Each Update then steps the vertical motion and looks
 * for an eligible actor within the pickup radius. If one is found, that actor clicks the
 * configured skill and the item is removed; otherwise the item is removed once its lifetime has
 * run out. Vertical motion keeps a theoretical height that may dip below the ground while the
 * shown height is clamped to it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Logic
{
    /// <summary>
    /// 掉落物品
    /// </summary>
    class DropItem : MapObj, IDropItem
    {
        /// <summary>
        /// Stays 0 unless the config gives a positive LiftTime, and 0 means the item never expires.
        /// </summary>
        private double mLiftEndTime;        // < 0 : 不消失  >0 : 自动发展时间
        private Actor mOwner;
        private ConfigDropItemLine mCfg;
        public ConfigDropItemLine Cfg { get { return mCfg; } }

        #region  高度变更
        private double mTargetY;            // 目标高度
        private double mGravity;
        private double mYSpeed;
        private V3 mTheoreticalPos;         // 高度变换逐步移动的式子
        #endregion

        public Actor Owner { get { return mOwner; } }
        public DropItem(LogicGame game, string cfgId) : base(game)
        {
            mCfg = null;
            ConfigMgr.GetTextCfg<ConfigDropItem>().TryGet(cfgId, out mCfg);
            if (mCfg == null)
            {
                LogicUtil.LogError("【找策划】掉落物品[{0}]的id不存在:{1}", GetType().Name, cfgId);
            }
            // Per-update acceleration: a config Gravity of 5 adds -0.5 to the vertical speed every
            // update.
            mGravity = mCfg.Gravity / -10.0;
        }

        public void Born(Actor owner, V3 pos)
        {
            mOwner = owner;
            mPos = pos;
            mYSpeed = 0;
            mTargetY = 0;
            // With positive gravity the item starts at the given height and falls toward the
            // ground; otherwise it is placed on the ground at once.
            if (mCfg.Gravity > 0)
            {
                mTargetY = mGame.Physics.GetGroundHeight(mPos);
            }
            else
            {
                mPos.y = mGame.Physics.GetGroundHeight(mPos);
            }
            mTheoreticalPos = mPos;
            if (mCfg.LiftTime > 0)
            {
                mLiftEndTime = mGame.GameTime + mCfg.LiftTime;
            }
            mGame.AddObject(this);
        }

        public override void Update()
        {
            base.Update();
            if (Removed)
            {
                return;
            }
            // 下落OR弹跳
            if (mTheoreticalPos.y != mTargetY)
            {
                // Moves while above the target or still rising; below the target and falling, only
                // gravity keeps accumulating.
                if (mTheoreticalPos.y > mTargetY || mYSpeed >= 0)
                {
                    mTheoreticalPos.y += mYSpeed;
                    mPos.y = mTheoreticalPos.y;
                    // The shown height never goes below the target even when the theoretical
                    // height does.
                    if (mPos.y < mTargetY)
                        mPos.y = mTargetY;
                    if (mTheoreticalPos.y <= mTargetY && mYSpeed <= 0)
                    {
                        // 弹起速度
                        double bounceSpeed = -mYSpeed * mCfg.Bounce;
                        if (mCfg.Bounce > 0)
                        {
                            // Gravity is subtracted here because it is added again below: speed
                            // -2, Bounce 0.5 and gravity -0.5 give 1.5 here and 1.0 after that
                            // step.
                            mYSpeed = bounceSpeed - mGravity;
                            mPos.y = mTargetY;
                        }
                        else
                        {
                            // Without bounce the item snaps to the target and stops, so the motion
                            // branch is skipped from the next update on.
                            mTheoreticalPos.y = mTargetY;
                            mPos.y = mTargetY;
                            mYSpeed = 0;
                        }
                    }
                }
                mYSpeed += mGravity;
            }
            Actor target = null;
            List<Actor> actors = mGame.Actors;
            for (int i = 0; i < actors.Count; ++i)
            {
                Actor actor = actors[i];
                // pos4 takes pos3's height, so only the horizontal gap counts; comparing squares
                // means a radius of 1.5 accepts squared distances up to 2.25.
                V3 pos3 = (V3)new V2(actor.Pos);
                V3 pos4 = (V3)new V2(Pos);
                pos4.y = pos3.y;
                if (actor.Ignore)
                    continue;
                // The first eligible actor in list order wins.
                if (pos3.DistanceSquare(pos4) <= mCfg.PickUpRadius * mCfg.PickUpRadius)
                {
                    if (mCfg.PickUpTarget == DropItemPickUpTarget.Self)
                    {
                        if (actor != mOwner)
                            continue;
                        target = actor;
                        break;
                    }
                    if (mCfg.PickUpTarget == DropItemPickUpTarget.Killer)
                    {
                        if (!actor.IsKiller)
                            continue;
                        target = actor;
                        break;
                    }
                    if (mCfg.PickUpTarget == DropItemPickUpTarget.Survivor)
                    {
                        if (!actor.IsSurvivor)
                            continue;
                        target = actor;
                        break;
                    }
                    if (mCfg.PickUpTarget == DropItemPickUpTarget.All)
                    {
                        target = actor;
                        break;
                    }
                }
            }
            if (target != null)             // 拾取物品成功
            {
                PickUp(target);
                // A picked-up item skips the expiry check for this update.
                return;
            }
            if (mLiftEndTime > 0 && mGame.GameTime > mLiftEndTime)
            {
                RemoveDropItem();
            }
        }

        private void PickUp(Actor target)
        {
            // The pickup effect is the configured skill clicked once by the actor who picks it up.
            target.SkillClick(mCfg.CastSkill, 1, false);

            RemoveDropItem();
        }

        private void RemoveDropItem()
        {
            if (!Removed)
                mGame.RemoveObject(this);
        }
    }
}
