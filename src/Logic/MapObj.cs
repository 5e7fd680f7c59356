/*
 * Base for objects placed on a logic map: each takes a fresh id from the game and keeps a position
 * and a horizontal facing. Its type checks for actor, scene item, bullet and drop item test which
 * interfaces the object implements. Removal and events go through the owning game. The
 * notification helpers write the target config id and exclusion list into the game's shared notify
 * parameters, then cast the event.
 */
using System.Collections.Generic;

namespace Logic
{

    internal class MapObj : IMapObj
    {
        protected readonly LogicGame mGame;
        public LogicGame Game { get { return mGame; } }
        protected V3 mPos = V3.Zero;
        public V3 Pos { get { return mPos; } }
        protected V3 mCurDir = V3.Forward;
        public V3 CurDir { get { return mCurDir; } }

        protected int mId;
        public int Id { get { return mId; } }
        protected bool mRemoved;
        public bool Removed { get { return mRemoved; } }
        public LogicGame.MapObjEventCallBack CallBack { get; set; }
        public object Tag { get; set; }

        protected OperatingArea[] mAreas;
        protected ColliderInfo mCollider;

        public bool IsActor { get { return this is IActor; } }
        public IActor Actor { get { return this as IActor; } }
        public bool IsSceneItem { get { return this is ISceneItem; } }
        public ISceneItem SceneItem { get { return this as ISceneItem; } }
        public bool IsBullet { get { return this is IBullet; } }
        public IBullet Bullet { get { return this as IBullet; } }
        public bool IsDropItem { get { return this is IDropItem; } }
        public IDropItem DropItem { get { return this as IDropItem; } }

        public OperatingArea[] Areas { get { return mAreas; } }

        public ColliderInfo Collider { get { return mCollider; } }

        public MapObj(LogicGame game)
        {
            mId = game.NextID;
            mGame = game;
        }

        public virtual void SetPos(V3 pos)
        {
            mPos = pos;
        }

        /// <summary>
        /// The y argument is discarded, so the facing stays in the horizontal plane; e.g. (3, 5, 4)
        /// becomes (3, 0, 4), which normalizes to (0.6, 0, 0.8).
        /// </summary>
        protected void SetCurDir(double x, double y, double z)
        {
            mCurDir.x = x;
            mCurDir.y = 0;
            mCurDir.z = z;
            mCurDir.Normalize();
        }

        protected void SetCurDir(V3 vec)
        {
            SetCurDir(vec.x, vec.y, vec.z);
        }

        public virtual void Update()
        {

        }

        internal void CastEvent(LogicGame.EventType typ, UnionParam other = null)
        {
            mGame.CastEvent(typ, this, other);
        }
        /// <summary>
        /// Removal is requested through the game, while the removed flag is set only when OnRemoved
        /// is called.
        /// </summary>
        public void Remove()
        {
            mGame.RemoveObject(this);
        }
        public virtual void OnRemoved()
        {
            mRemoved = true;
        }

        /// <summary>
        /// True only when oa is the very same instance as one of this object's areas and that
        /// area's type equals oaType. The casts to object force a reference comparison, and actor
        /// and operationType are not consulted here.
        /// </summary>
        public virtual bool CanOperated(Actor actor, OperatingArea oa, string operationType, string oaType = "")
        {
            for (int i = 0; i < mAreas.Length; i++)
            {
                if ((object)oa == (object)mAreas[i] && mAreas[i].oaCfg.areaType == oaType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first area whose type matches, or null when there are no areas or none
        /// match.
        /// </summary>
        public OperatingArea GetOAByType(string areaType)
        {
            if (mAreas == null)
            {
                return null;
            }
            for (int i = 0; i < mAreas.Length; i++)
            {
                if (mAreas[i].oaCfg.areaType == areaType)
                {
                    return mAreas[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 通知所有幸存者
        /// </summary>
        /// <param name="excludeList">不接收此次通知的幸存者列表</param>
        public void CastEventToNotifyToSurvivors(int cfgId, List<IActor> excludeList = null)
        {
            CastEventToNotifyMgr(LogicGame.EventType.EventNotifySurvivor, cfgId, excludeList);
        }

        /// <summary>
        /// 通知监管者
        /// </summary>
        public void CastEventToNotifyToKiller(int cfgId)
        {
            CastEventToNotifyMgr(LogicGame.EventType.EventNotifyKiller, cfgId);
        }

        /// <summary>
        /// 通知指定幸存者
        /// </summary>
        public void CastEventToNotifyToSpecifiedSurvivor(int cfgId)
        {
            CastEventToNotifyMgr(LogicGame.EventType.EventNotifySpecifiedSurvivor, cfgId);
        }

        // 通知管理
        private void CastEventToNotifyMgr(LogicGame.EventType eventType, int cfgId, List<IActor> excludeList = null)
        {
            // Both fields are written on the game-wide notify parameters before the event is cast,
            // so they must be set first; each call overwrites the values left by the previous one.
            mGame.mNotifyParam.NotifyCfgId = cfgId;
            mGame.mNotifyParam.ExcludeList = excludeList;
            CastEvent(eventType);
        }
    }
}
