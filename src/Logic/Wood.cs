/*
 * Models a board that survivors put down and killers break. PutDown works only from Normal and
 * Destory only from GroundDown, and each raises its event. PutDown moves the collider to its
 * second configured shape, sets the Wood path block tag and restores blocking. Destory disables
 * the collider and removes blocking. CanOperated maps each operation name to the actor role and
 * status that allow it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Logic
{
    internal class Wood : SceneItem
    {
        public BoardStatus Status { get { return mStatus; } }
        BoardStatus mStatus;
        OperatingArea[] mSurvivorAreas;

        public bool Locked = false;
        public OperatingArea[] SurvivorAreas
        {
            // Built on first access from the areas whose areaType is empty, then cached, so later
            // changes to mAreas are not reflected.
            get
            {
                if (mSurvivorAreas == null)
                {
                    var list = new List<OperatingArea>();
                    for (int i = 0; i < mAreas.Length; i++)
                    {
                        if (mAreas[i].oaCfg.areaType == "") list.Add(mAreas[i]);
                    }
                    mSurvivorAreas = list.ToArray();
                }
                return mSurvivorAreas;
            }
        }

        public Wood(LogicGame game) : base(game)
        {
            mAreas = ConfigMgr.GetOACfg().CreateOAs(SceneItemType.Wood, this);
        }

        /// <summary>
        /// 放下木板
        /// </summary>
        public bool PutDown()
        {
            if (mStatus != BoardStatus.Normal) return false;
            mStatus = BoardStatus.GroundDown;
            // Uses entry 1 of the collider offsets and sizes, with the offset rotated by the
            // current direction and placed relative to mPos.
            mCollider.UpdateCubePos(this.mPos + mCfg.ColliderOffsets[1].RotateLocalToParent2D(mCurDir), mCfg.ColliderSizes[1], mCurDir);
            mBlockTags = PathBlockTag.Wood;
            RestorePathBlock();//放下后恢复路点阻挡
            CastEvent(LogicGame.EventType.WoodGroundDown);
            return true;
        }


        public bool Destory()
        {
            if (mStatus != BoardStatus.GroundDown) return false;
            mStatus = BoardStatus.Destoryed;
            mCollider.Enable = false;
            RemovePathBlock();
            CastEvent(LogicGame.EventType.WoodBreak);
            return true;
        }

        public override bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            //被锁定时不可操作
            if (Locked) return false;
            // Locked and the base check apply before any operation. Any operation name other than
            // the three below is refused.
            if (!base.CanOperated(actor, oa, operationType)) return false;
            if (operationType == "PutDown")
            {
                return actor.IsSurvivor && this.mStatus == BoardStatus.Normal;
            }
            else if (operationType == "Cross")
            {
                return actor.IsSurvivor && this.mStatus == BoardStatus.GroundDown;
            }
            else if (operationType == "Destory")
            {
                return actor.IsKiller && this.mStatus == BoardStatus.GroundDown;
            }
            return false;
        }
    }
}
