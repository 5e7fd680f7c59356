/*
 * Frame commands that are read from and written to binary streams. Each record starts with one
 * byte holding the player control id. A nonzero id makes CtrlCmd.Load build a player command and
 * zero makes a system command, and the chosen subclass then reads its own fields up to the end
 * offset. Save writes the same leading byte followed by the subclass fields, so Save and LoadData
 * must match field by field. GM commands are built by their own Load, which takes the remaining
 * bytes as UTF-8 text.
 */
using System.IO;
using System.Text;
using static Logic.LogicNet;

namespace Logic
{
    class CtrlCmd
    {
        public int frame;                   // 操作出现的帧
        public int cmdId;                   // 操作出现的序列
        public Proto pt = Proto.None;       // 协议类型
        protected int mPlayerCtrlId;
        /// <summary>
        /// Zero marks system and GM commands, which pass 0 to the base constructor.
        /// </summary>
        public int PlayerCtrlId { get { return mPlayerCtrlId; } set { mPlayerCtrlId = value; } }
                                            // 操作来自哪个player

        public static CtrlCmd Load(BinaryReader br, int end)
        {
            CtrlCmd cmd;
            // This is the byte that Save writes first.
            byte ctrlId = br.ReadByte();
            if (ctrlId > 0)
            {
                cmd = new CtrlCmdPlayer(ctrlId);
            }
            else
            {
                cmd = new CtrlCmdSys();
            }
            cmd.LoadData(br, end);
            return cmd;
        }
        public CtrlCmd(int playerCtrlId)
        {
            frame = 0;
            cmdId = 0;
            mPlayerCtrlId = playerCtrlId;
        }
        /// <summary>
        /// The base record has no fields beyond the leading byte, which Load has already consumed.
        /// </summary>
        protected virtual void LoadData(BinaryReader br, int end) { }
        public virtual void Save(BinaryWriter bw)
        {
            bw.Write((byte)mPlayerCtrlId);
        }

    }

    class CtrlCmdGM : CtrlCmd
    {
        public string msg;
        public CtrlCmdGM() : base(0) { }

        public static CtrlCmdGM Load(BinaryReader br, int end)
        {
            return new CtrlCmdGM()
            {
                msg = Encoding.UTF8.GetString(br.ReadBytes(end - (int)br.BaseStream.Position)),
            };
        }

        public override string ToString()
        {
            return "gm:" + msg;
        }
    }

    class CtrlCmdSys : CtrlCmd
    {
        public enum CMD
        {
            None,
            InitGame,               // 初始化游戏
            StopGame,               // 结束游戏，清除
            PlayerJoin,             // 玩家加入
            PlayerLeave,            // 玩家离开
            SkillCast,              // 释放技能
        }
        public CMD cmd;
        public byte[] bytes;
        public CtrlCmdSys() : base(0) { }

        protected override void LoadData(BinaryReader br, int end)
        {
            base.LoadData(br, end);
            cmd = (CMD)br.ReadByte();
            // The payload is optional; without it bytes stays null and Save writes nothing after
            // the command byte.
            if (br.BaseStream.Position < end)
                bytes = br.ReadBytes(end - (int)br.BaseStream.Position);
        }

        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            bw.Write((byte)cmd);
            if (bytes != null)
                bw.Write(bytes);
        }

        /// <summary>
        /// Gives a fresh reader over the payload for parsing command-specific arguments; bytes must
        /// have been read or set first.
        /// </summary>
        public BinaryReader Reader()
        {
            return new BinaryReader(new MemoryStream(bytes));
        }

        public override string ToString()
        {
            return "sys:" + cmd.ToString();
        }
    }

    class CtrlCmdPlayer : CtrlCmd
    {
        public double moveX;
        public double moveZ;
        public double rotateY;
        public double rotateX;
        public double rotateZ;
        public int[] skillPress;
        public struct SkillClick
        {
            public int skillId;
            public int clickCount;
        }
        public SkillClick[] skillClick;
        public CtrlCmdPlayer(int playerCtrlId) : base(playerCtrlId) { }

        protected override void LoadData(BinaryReader br, int end)
        {
            base.LoadData(br, end);
            moveX = br.ReadSingle();
            moveZ = br.ReadSingle();
            rotateY = br.ReadSingle();
            rotateX = br.ReadSingle();
            rotateZ = br.ReadSingle();
            // Counts are single bytes, so each list holds at most 255 entries.
            int cnt = br.ReadByte();
            skillPress = new int[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                skillPress[i] = br.ReadInt32();
            }
            cnt = br.ReadByte();
            skillClick = new SkillClick[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                skillClick[i] = new SkillClick()
                {
                    skillId = br.ReadInt32(),
                    clickCount = br.ReadInt32(),
                };
            }
        }

        public override void Save(BinaryWriter bw)
        {
            base.Save(bw);
            // Values are written as floats to match LoadData, so any precision beyond float is
            // lost on a round trip.
            bw.Write((float)moveX);
            bw.Write((float)moveZ);
            bw.Write((float)rotateY);
            bw.Write((float)rotateX);
            bw.Write((float)rotateZ);
            // The length goes out as one byte, so the array must have 255 or fewer entries to be
            // read back correctly.
            bw.Write((byte)skillPress.Length);
            for (int i = 0; i < skillPress.Length; ++i)
            {
                bw.Write(skillPress[i]);
            }
            bw.Write((byte)skillClick.Length);
            for (int i = 0; i < skillClick.Length; ++i)
            {
                bw.Write(skillClick[i].skillId);
                bw.Write(skillClick[i].clickCount);
            }
        }

        public override string ToString()
        {
            return "player:" + mPlayerCtrlId;
        }
    }
}
