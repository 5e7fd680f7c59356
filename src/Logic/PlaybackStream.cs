/*
 * Replays recorded commands from a stream: each ReadCmd call reads a frame number, a length and
 * one command, and exposes them through CurFrame and CurCmd until the next call.
 */
using System.IO;

namespace Logic
{
    class PlaybackStream
    {
        BinaryReader mBr;
        CtrlCmd mCmd;
        int mFrame;

        public CtrlCmd CurCmd { get { return mCmd; } }
        public int CurFrame { get { return mFrame; } }

        public PlaybackStream(Stream stm)
        {
            mBr = new BinaryReader(stm);
        }

        public bool ReadCmd()
        {
            if (mBr.BaseStream.Position >= mBr.BaseStream.Length)
            {
                return false;
            }
            mFrame = mBr.ReadInt32();
            // Position is read before the UInt16, so the length counts from the length field
            // itself: at offset 4 with length 20, the record must end at 24.
            var pos = (int)mBr.BaseStream.Position + mBr.ReadUInt16();
            mCmd = CtrlCmd.Load(mBr, pos);
            LogicUtil.Assert(mBr.BaseStream.Position == pos);
            return true;
        }

        public void Close()
        {
            if (mBr != null)
            {
                mBr.Close();
                mBr = null;
            }
        }
    }
}
