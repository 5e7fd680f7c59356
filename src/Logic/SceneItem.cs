/*
 * A placeable scene object configured by id and spawned by Born, which needs LoadCfg first because
 * it reads mCfg. Born drops the item to ground height, builds a cube collider and path block
 * unless ColliderSize is zero, and removes hidden operating areas before moving the rest to the
 * placed position.
 */
namespace Logic
{
    class SceneItem : MapObj, ISceneItem
    {
        protected ConfigSceneItemLine mCfg;
        private string m_group;

        protected PathBlockTag mBlockTags;
        protected int[] mBlockTagPath;

        public SceneItem(LogicGame game) : base(game)
        {

        }
        //道具配置
        public ConfigSceneItemLine Cfg
        {
            get { return mCfg; }
        }

        public string Group
        {
            get { return m_group; }
        }

        public virtual void Born(PosAndRot bornPoint, string group = "0")
        {
            mPos = bornPoint.pos;
            // The born point's height is replaced with the ground height below it.
            mPos.y = mGame.Physics.GetGroundHeight(mPos);//落到地面上
            mCurDir = bornPoint.dir;
            m_group = group;
            if (mCfg.ColliderSize.IsZero)
            {
                mCollider = null;
            }
            else
            {
                mCollider = new ColliderInfo();
                mCollider.UpdateCubePos(mPos + mCfg.ColliderOffset.RotateLocalToParent2D(mCurDir), mCfg.ColliderSize, mCurDir);
                RestorePathBlock();
            }
            if (mAreas != null)
            {
                if (bornPoint.hideOaIdAry != null)
                {
                    for (int i = 0; i < bornPoint.hideOaIdAry.Length; i++)
                    {
                        int oaId = bornPoint.hideOaIdAry[i];
                        // Walking backwards keeps indices valid while deleting, and every area
                        // matching the id is removed.
                        for (int j = mAreas.Length - 1; j >= 0; j--)
                        {
                            if (oaId == mAreas[j].oaCfg.id)
                            {
                                mAreas = LogicUtil.ArrayDelete(mAreas, j);
                            }
                        }
                    }
                }
                for (int i = 0; i < mAreas.Length; i++)
                {
                    mAreas[i].UpdateOperatingPoint(mPos, mCurDir);
                }
            }
        }

        public void LoadCfg(string id)
        {
            // Reset first so a failed lookup leaves null rather than a previous config.
            mCfg = null;
            ConfigMgr.GetTextCfg<ConfigSceneItem>().TryGet(id, out mCfg);
            if (mCfg == null)
            {
                LogicUtil.LogError("【找策划】场景物品[{0}]的id不存在:{1}", this.GetType().Name, id);
            }
        }

        /// <summary>
        /// mBlockTagPath non-null means a block is registered, so a repeat call adds nothing; no
        /// tags, no collider or a disabled collider also skip it.
        /// </summary>
        protected void RestorePathBlock()
        {
            //Logic侧传{}默认值进来，应该通过默认情况进行处理
            if (mBlockTags == PathBlockTag.None || mBlockTagPath != null || mCollider == null || !mCollider.Enable)
            {
                return;
            }
            mBlockTagPath = mGame.AddPathBlock(mCollider, mBlockTags);
        }
        /// <summary>
        /// Clearing the handle lets a later RestorePathBlock register the block again.
        /// </summary>
        protected void RemovePathBlock()
        {
            if (mBlockTags == PathBlockTag.None || mBlockTagPath == null || mCollider == null)
            {
                return;
            }
            mGame.RemovePathBlock(mBlockTagPath, mBlockTags);
            mBlockTagPath = null;
        }
    }
}
