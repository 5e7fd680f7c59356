/*
 * Buffers a player's input (movement, rotation, held skills and recent skill clicks) and sets a
 * dirty flag when any of it changes, so each subclass's SendCmd can decide when to emit it.
 * SkillButton routes a skill id to hold or click handling by its cast config. The standalone
 * variant copies the state into one reused command, hands it to the game logic and clears the
 * buffered clicks. The networked variant writes the whole state to a packet tagged with a state
 * id; it sends on every call until the server confirms the latest id, and otherwise only when
 * dirty or after 10 seconds. It drops buffered clicks once the server confirms a state that
 * carried them.
 */
using System;
using System.Collections.Generic;


namespace Logic
{
    /// <summary>
    /// 缓冲玩家行为
    /// </summary>
    abstract class PlayerOperation
    {
        /// <summary>
        /// When this many clicks are buffered, the oldest is dropped before a new one is added.
        /// </summary>
        protected const int MAX_LASTSKILL = 5;

        public List<int> HoldingSkill { get { return mSkillPress; } }
        /// <summary>
        /// Rotation input is ignored until this time; SetRotate moves it forward by
        /// mRotateChangeDeltaTime each time the check passes.
        /// </summary>
        protected DateTime mNextRotateCanDirtyTime = DateTime.MinValue;

        protected bool mDirty;
        protected double mMoveX;
        protected double mMoveZ;
        protected double mRotateY;
        protected double mRotateX;
        protected double mRotateZ;

        protected List<int> mSkillPress = new List<int>();
        /// <summary>
        /// Running click count per skill id, so a skill id and its count together mark one
        /// particular press.
        /// </summary>
        protected Dictionary<int, int> mSkillClick = new Dictionary<int, int>();
        /// <summary>
        /// Recent clicks, oldest first, holding at most MAX_LASTSKILL entries.
        /// </summary>
        protected List<ClickInfo> mLastSkill = new List<ClickInfo>();

        /// <summary>
        /// Seconds between accepted rotation checks.
        /// </summary>
        double mRotateChangeDeltaTime = 0.1;

        protected class ClickInfo
        {
            public int skillId;
            public int clickCount;
        }

        /// <summary>
        /// Pressing a skill that is already held returns without marking dirty; a release always
        /// marks dirty, even when the skill was not held.
        /// </summary>
        protected void SkillPress(int skillId, bool open)
        {
            if (!open)
            {
                mSkillPress.Remove(skillId);
            }
            else if(!mSkillPress.Contains(skillId))
            {
                mSkillPress.Add(skillId);
            }
            else
            {
                return;
            }
            mDirty = true;
        }

        protected void SkillClick(int skillId)
        {
            int oldCount;
            // TryGetValue leaves oldCount at 0 for an unseen skill, so its first click is recorded
            // with count 1.
            mSkillClick.TryGetValue(skillId, out oldCount);
            mSkillClick[skillId] = ++oldCount;
            if (mLastSkill.Count >= MAX_LASTSKILL)
            {
                mLastSkill.RemoveAt(0);
            }
            mLastSkill.Add(new ClickInfo() { skillId = skillId, clickCount = oldCount });
            mDirty = true;
        }

        public void SetMove(double x, double z)
        {
            if (x == mMoveX && z == mMoveZ)
            {
                return;
            }
            mMoveX = x;
            mMoveZ = z;
            mDirty = true;
        }

        public void SetRotate(double y, double x, double z)
        {
            // The window restarts on any call past the deadline, even one with unchanged angles,
            // so a change arriving 0.05 s after such a call is dropped, not deferred.
            var now = DateTime.Now;
            if (now < mNextRotateCanDirtyTime)
            {
                return;
            }
            mNextRotateCanDirtyTime = now.AddSeconds(mRotateChangeDeltaTime);

            if (y == mRotateY && x == mRotateX && z == mRotateZ)
            {
                return;
            }
            mRotateY = y;
            mRotateX = x;
            mRotateZ = z;
            mDirty = true;
        }

        public void SkillButton(int id, bool down = true)
        {
            // NeedHold skills track both down and up; other skills count only the down press as a
            // click.
            var cfgSkill = ConfigMgr.GetTextCfg< ConfigSkillCast>()[id];
            if (cfgSkill.NeedHold)
            {
                SkillPress(id, down);
            }
            else
            {
                if (down)
                {
                    SkillClick(id);
                }
            }
        }

        public abstract void SendCmd();
    }

    /// <summary>
    /// 单机
    /// </summary>
    class PlayerOperationAlone : PlayerOperation
    {
        ILogicGame mLogic;
        int mPlayerCtrlId;
        /// <summary>
        /// One command object is reused for every send, with its fields overwritten each time.
        /// </summary>
        CtrlCmdPlayer mCacheCmd = new CtrlCmdPlayer(0);
        public PlayerOperationAlone(ILogicGame logic, int playerCtrlId)
        {
            mLogic = logic;
            mPlayerCtrlId = playerCtrlId;
        }

        public override void SendCmd()
        {
            if (!mDirty)
                return;

            mDirty = false;

            mCacheCmd.PlayerCtrlId = mPlayerCtrlId;
            mCacheCmd.moveX = mMoveX;
            mCacheCmd.moveZ = mMoveZ;
            mCacheCmd.rotateY = mRotateY;
            mCacheCmd.rotateX = mRotateX;
            mCacheCmd.rotateZ = mRotateZ;
            mCacheCmd.skillPress = mSkillPress.ToArray();
            mCacheCmd.skillClick = new CtrlCmdPlayer.SkillClick[mLastSkill.Count];
            for(int i = 0; i < mLastSkill.Count; ++i)
            {
                var item = mLastSkill[i];
                mCacheCmd.skillClick[i] = new CtrlCmdPlayer.SkillClick() { skillId = item.skillId, clickCount = item.clickCount };
            }
            // Clicks are cleared after the hand-off, so each click goes to DoCmd once; held skills
            // and movement carry over.
            mLastSkill.Clear();
            mLogic.DoCmd(mCacheCmd);
        }
    }
    class PlayerOperationNet : PlayerOperation
    {
        LogicNet mNet;
        /// <summary>
        /// Maps a sent state id to the newest click buffered when it was sent, so a server
        /// confirmation can show which clicks arrived.
        /// </summary>
        Dictionary<int, ClickInfo> mSendClickInfo = new Dictionary<int, ClickInfo>();
        int mSendStateId;
        int mServerStateId;
        DateTime mLastSendTime = DateTime.MinValue;

        public PlayerOperationNet(LogicNet net)
        {
            mNet = net;
        }

        public override void SendCmd()
        {
            var now = DateTime.Now;
            // Skips only when the server is in sync, nothing changed and fewer than 10 seconds
            // have passed since the last packet.
            if(CheckState() && !mDirty && now < mLastSendTime.AddSeconds(10))
            {
                return;
            }

            mLastSendTime = now;
            if (mDirty)
            {
                // The id grows only when the state changed, so unchanged resends repeat the same
                // id.
                ++mSendStateId;
                mDirty = false;
                if (mLastSkill.Count > 0)
                {
                    mSendClickInfo[mSendStateId] = mLastSkill[mLastSkill.Count - 1];
                }
            }

            // Packet layout: int state id, five floats for movement and rotation, a byte count and
            // int ids of the held skills, then a byte count and int pairs of skill id and click
            // count.
            var stm = mNet.BeginPack(LogicNet.Proto.CtrlCmd);
            stm.Write(mSendStateId);
            stm.Write((float)mMoveX);
            stm.Write((float)mMoveZ);
            stm.Write((float)mRotateY);
            stm.Write((float)mRotateX);
            stm.Write((float)mRotateZ);
            stm.Write((byte)mSkillPress.Count);
            for (int i = 0; i < mSkillPress.Count; ++i)
            {
                stm.Write(mSkillPress[i]);
            }
            stm.Write((byte)mLastSkill.Count);
            for (int i = 0; i < mLastSkill.Count; ++i)
            {
                var item = mLastSkill[i];
                stm.Write((int)item.skillId);
                stm.Write((int)item.clickCount);
            }
            mNet.EndPack();
        }

        /// <summary>
        /// Takes the server's confirmed state id; a negative value means nothing new arrived and
        /// counts as in sync.
        /// </summary>
        bool CheckState()
        {
            var serverId = mNet.TakeStateId();
            if (serverId < 0) return true;
            if (serverId > mServerStateId)
            {
                ClickInfo lastClickDone = null;
                // Walks every id confirmed since the last check, forgetting their entries and
                // keeping the newest click among them.
                for(int i = mServerStateId + 1;i <= serverId; ++i)
                {
                    ClickInfo clickInfo;
                    if(mSendClickInfo.TryGetValue(i, out clickInfo))
                    {
                        lastClickDone = clickInfo;
                        mSendClickInfo.Remove(i);
                    }
                }
                mServerStateId = serverId;
                if(lastClickDone != null)
                {
                    // Removes the confirmed click and all older ones, so later clicks stay and are
                    // sent again: with [a, b, c] and b confirmed, [c] is left.
                    var idx = mLastSkill.IndexOf(lastClickDone);
                    if (idx >= 0)
                    {
                        mLastSkill.RemoveRange(0, idx + 1);
                    }
                }
            }
            // True once the server has confirmed the newest state id sent.
            return serverId >= mSendStateId;
        }
    }
}
