/*
 * Runs a UDP link that delivers frame and control commands in order. Connect opens a connected
 * datagram socket and starts RecvWorker, which receives straight into a ring buffer and moves
 * mRecvPos only past packets whose checksum passed. RecvCmd, on the consuming thread, reads from
 * mReadPos up to mRecvPos. It keeps frame and command ids in sequence, caches control commands
 * that arrive early and arms a resend request, which TrySendReqCmd later sends. Outgoing packets
 * go BeginPack, body writes, then EndPack.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace Logic
{
    class LogicNet
    {
        public enum Proto
        {
            None = 0,
            Frame = 1,
            CtrlCmd = 2,
            CmdReq = 3,
            GMCmd = 4,
        }

        /// <summary>
        /// Largest datagram read at once; NextRecvPos reserves this much room ahead of mRecvPos
        /// before each receive, so a datagram never runs past the buffer end or into unread data.
        /// </summary>
        const int MaxUdpPack = 1472;

        const double ReqCmdInterval = 0.1; //间隔100ms
        const int MaxReqCmdCount = 1000; //最大请求补发命令的数量

        const int MAX_RECV_BUFF_SIZE = 0x00010000; //64k
        const int MAX_SEND_BUFF_SIZE = 0x00002000; //8k
        private MemoryStream mSendBuff = new MemoryStream(MaxUdpPack);
        Socket mSk;
        long mToken;
        MemoryStream mRecvBuff;
        /// <summary>
        /// Ring cursors: the worker writes at mRecvPos, RecvCmd reads at mReadPos, and mWrapPos
        /// marks where written data stopped when the writer jumped back to 0.
        /// </summary>
        int mRecvPos, mReadPos, mWrapPos;
        BinaryWriter mBinWriter;
        BinaryReader mBinReader;
        Thread mWorkerThread;

        public LogicNet(int recvBuf = MAX_RECV_BUFF_SIZE)
        {
            mRecvBuff = new MemoryStream(recvBuf);
            // SetLength makes the whole capacity addressable, since the worker writes through
            // GetBuffer at arbitrary offsets and Length bounds both the wrap check and the reader.
            mRecvBuff.SetLength(recvBuf);
            mBinWriter = new BinaryWriter(mSendBuff);
            mBinReader = new BinaryReader(mRecvBuff);
        }

        bool mDelaySendReqCmd = false;
        int mRecvCmdId, mRecvFrame;
        int mServerStateId = -1;
        public int Port { get { return mPort; } }
        public string Host { get { return mHost; } }
        public int RecvFrame { get { return mRecvFrame; } }
        int mPort;
        string mHost;
        public static long Token = 0; //js使用

        /// <summary>
        /// Early control commands, kept in ascending cmdId and frame order by the insertion in
        /// RecvCmd, so the head is the next candidate.
        /// </summary>
        List<CtrlCmd> mCacheCmdList = new List<CtrlCmd>(100);
        #region 补发命令与交换帧同步命令之间的同步
        DateTime mNextCmdReq;
        public int mSimulateUdpDelayTime = 0; //模拟卡顿
        #endregion

        #region 统计
        public double SendPackRate { //发包速率(包/秒)
            get
            {
                // Recomputed at most once a second and only when read: packets sent since the last
                // computation over the elapsed seconds, e.g. 30 packets over 1.5 s give 20; the
                // first read measures from MinValue, so it gives about 0.
                if(DateTime.Now > mNextCalcSendPackRateTime)
                {
                    var deltaTime = DateTime.Now - mLastCalcSendPackRateTime;
                    mLastSendPackRate = (this.mSendPackCount - mLastSendPackCount) / deltaTime.TotalSeconds;
                    mLastSendPackCount = this.mSendPackCount;
                    mLastCalcSendPackRateTime = DateTime.Now;
                    mNextCalcSendPackRateTime = DateTime.Now.AddSeconds(1);
                }
                return mLastSendPackRate;
            }
        }
        private uint mSendPackCount = 0; //发送的总包数
        private uint mLastSendPackCount = 0; //上一次发送的总包数
        private DateTime mLastCalcSendPackRateTime = DateTime.MinValue; //上一次计算发包速率的时间
        private DateTime mNextCalcSendPackRateTime = DateTime.MinValue; //下一次重新计算的时间
        private double mLastSendPackRate = 0; //上一次的发包速率

        public int SendReqCmdCount{
            get { return mSendReqCmdCount; }
        }
        private int mSendReqCmdCount = 0; //发送的补发cmd命令


        public double RecvPackRate { //收包速率(包/秒)
            get
            {
                if (DateTime.Now > mNextCalcRecvPackRateTime)
                {
                    var deltaTime = DateTime.Now - mLastCalcRecvPackRateTime;
                    mLastRecvPackRate = (this.mRecvPackCount - mLastRecvPackCount) / deltaTime.TotalSeconds;
                    mLastRecvPackCount = this.mRecvPackCount;
                    mLastCalcRecvPackRateTime = DateTime.Now;
                    mNextCalcRecvPackRateTime = DateTime.Now.AddSeconds(1);
                }
                return mLastRecvPackRate;
            }
        }
        private uint mRecvPackCount = 0; //收到的总包数
        private uint mLastRecvPackCount = 0; //上一次收到的总包数
        private DateTime mLastCalcRecvPackRateTime = DateTime.MinValue; //上一次计算收包速率的时间
        private DateTime mNextCalcRecvPackRateTime = DateTime.MinValue; //下一次重新计算的时间
        private double mLastRecvPackRate = 0; //上一次的收包速率


        private DateTime mLastSocketRecvTime = DateTime.MinValue; //上一次收包时间
        private int mDelayCount = 0; //统计实时卡的次数
        private DateTime mLastRecvDelayTime; //上一次收包卡顿的时间
        private double mRecvDelayTotalTime = 0; //因收包卡顿间隔总和
        double mDelayThreshold = 150; //延迟阀值，如果收包间隔超过阀值则视为卡顿
        double mContinueDelayThreshold = 2; //连续卡顿阀值
        public int RecvDelayCount { get { return mDelayCount; } }
        public double RecvDelayTotalTime { get { return mRecvDelayTotalTime; } }
        public DateTime LastSocketRecvTime { get { return mLastSocketRecvTime; } }
        private DateTime mLastReveCmdTime; //上一次收命令包的时间

        #endregion 统计
        /// <summary>
        /// Resolves host (first DNS address unless it is a literal IP) and connects, and only then
        /// closes the previous link, so a failed attempt leaves the old connection running. A
        /// reconnect keeps ring cursors, received ids and the cache; a fresh connect resets them.
        /// </summary>
        public bool Connect(string host, int port, long token, bool isReconnect = false)
        {
            mHost = host;
            mPort = port;

            mLastSocketRecvTime = DateTime.Now;


            IPAddress ip;
            if (!IPAddress.TryParse(host, out ip))
            {
                try
                {
                    ip = Dns.GetHostEntry(host).AddressList[0];
                }
                catch (Exception e)
                {
                    LogicUtil.LogError("域名解析失败：{0}  error:{1}", host, e.Message);
                    return false;
                }
            }

            Socket sk = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.IP);
            sk.ReceiveBufferSize = MAX_RECV_BUFF_SIZE; //防止卡顿导致丢包
            sk.SendBufferSize = MAX_SEND_BUFF_SIZE;
            try
            {
                sk.Connect(ip, port);
            }
            catch (Exception e)
            {
                LogicUtil.LogError("建立连接失败：{0}:{1}  error:{2}", host, port, e.Message);
                sk.Close();
                return false;
            }

            Close();
            mSk = sk;
            mToken = token;

            if (!isReconnect)
            {
                mRecvPos = mReadPos = 0;
                mRecvCmdId = 0;
                mRecvFrame = 0;
                mServerStateId = -1;
                mCacheCmdList.Clear();
            }

            mWorkerThread = new Thread(RecvWorker);
            mWorkerThread.IsBackground = true;
            mWorkerThread.Priority = System.Threading.ThreadPriority.Highest;
            mWorkerThread.Start(sk);

            // Clearing the throttle lets the first request go out at once; with a token it asks
            // for up to 1000 commands after the last received id, e.g. 1..1000 on a fresh connect.
            mNextCmdReq = DateTime.MinValue;
            if (token != 0)
                SendReqCmd(mRecvCmdId + MaxReqCmdCount);

            return true;
        }

        /// <summary>
        /// mSk is cleared before the socket closes, so a worker blocked in Receive sees the change
        /// in its exception handler and exits.
        /// </summary>
        public void Close()
        {
            if (mWorkerThread != null)
            {
                mWorkerThread.Abort();
                mWorkerThread = null;
            }
            var sk = mSk;
            mSk = null;
            if (sk != null)
                sk.Close();
        }
        /// <summary>
        /// Each pass reserves room in the ring, receives one datagram into it, updates the stall
        /// statistics, validates the contained packets and publishes them by moving mRecvPos. When
        /// the ring is full it polls every 1 ms and warns at most once every 10 s.
        /// </summary>
        void RecvWorker(object obj)
        {
            var sk = obj as Socket;
            var nextInfoBufferTime = DateTime.MinValue;
            while (mSk == sk)
            {
                int bufPos = NextRecvPos();
                if (bufPos < 0)
                {
                    var now = DateTime.Now;
                    if (now > nextInfoBufferTime)
                    {
                        LogicUtil.LogWarning("udp overflow!");
                        nextInfoBufferTime = now.AddSeconds(10);
                    }
                    Thread.Sleep(1);
                    continue;
                }

                int len;
                try
                {
                    // Taken before the sleep, so a worker aborted in it leaves no delay for the next.
                    int simulateDelay = Interlocked.Exchange(ref mSimulateUdpDelayTime, 0);
                    if (simulateDelay > 0)
                        System.Threading.Thread.Sleep(simulateDelay);

                    len = sk.Receive(mRecvBuff.GetBuffer(), bufPos, MaxUdpPack, SocketFlags.None);
                    var nowTime = DateTime.Now;
                    var delay = (nowTime - mLastSocketRecvTime).TotalMilliseconds;
                    mLastSocketRecvTime = nowTime; //更新最后一收包时间
                    // A gap over 150 ms counts as a stall, adding the time since the previous
                    // stall capped at 2 s: stalls at 0 s and 0.5 s add 0.5, a third at 10 s adds
                    // 2.
                    if(delay > mDelayThreshold)
                    {
                        mDelayCount++;
                        var continueDelay = (nowTime - mLastRecvDelayTime).TotalSeconds;
                        if (continueDelay < mContinueDelayThreshold)
                        {
                            mRecvDelayTotalTime += continueDelay;
                        }
                        else{
                            mRecvDelayTotalTime += mContinueDelayThreshold;
                        }
                        mLastRecvDelayTime = nowTime;
                    }

                    mRecvPackCount++;
                }
                catch (Exception e)
                {
                    // A socket replaced or cleared by Connect or Close ends this worker; any other
                    // error is logged and the receive retried.
                    if (mSk != sk)
                        break;

                    LogicUtil.LogError("udp read error: {0}", e.Message);
                    continue;
                }

                if (len == 0)
                {
                    LogicUtil.LogDebug("udp recv close.");
                    sk.Close();
                    break;
                }

                
                var endPos = bufPos + len;
                // CheckPack moves bufPos over each valid packet and stops at the first bad one, so
                // mRecvPos only passes bytes that were unmasked and verified; bytes after a bad
                // packet are overwritten by the next receive.
                while (CheckPack(ref bufPos, endPos))
                { }

                mRecvPos = bufPos;
            }
            LogicUtil.LogInfo("udp recv exit.");
        }

        /// <summary>
        /// Returns where the next datagram may go, or -1. With a 65536-byte ring, mRecvPos 65000
        /// needs up to 66472, past the end: with mReadPos 3000 it wraps, setting mWrapPos to 65000
        /// and returning 0; with mReadPos 1000 a write at 0 could reach the reader, so -1.
        /// </summary>
        int NextRecvPos()
        {
            var endPos = mRecvPos + MaxUdpPack;
            if (mRecvPos < mReadPos && endPos >= mReadPos) //mReadPos在mRecvPos和endPos之间
                return -1;
            if (endPos <= mRecvBuff.Length)
                return mRecvPos;
            if (mReadPos > MaxUdpPack)
            {
                mWrapPos = mRecvPos; //回绕前已写数据的末尾
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// A packet is a 2-byte little-endian total length, a 4-byte checksum, then the payload
        /// masked with that checksum as seed. The payload is unmasked in place and Adler-32
        /// recomputed; on a match startPos moves past the packet. Lengths of 6 or less, or beyond
        /// the received bytes, are rejected.
        /// </summary>
        bool CheckPack(ref int startPos, int endPos)
        {
            //recvBuff: | readPos ... Pos ... startPos ... endPos ...  buff.end|
            var recvBuff = mRecvBuff.GetBuffer();
            var packSize = endPos - startPos;
            if (packSize == 0)
                return false;
            if (packSize <= 2)
            {
                LogicUtil.LogWarning("udp read pack error size: {0}", packSize);
                return false;
            }

            int t = startPos;
            var packLen = recvBuff[t++] + (recvBuff[t++] << 8);
            if (packLen <= 6 || packLen > packSize)
            {
                LogicUtil.LogWarning("udp read pack error len: {0}", packLen);
                return false;
            }

            var end = startPos + packLen;
            var crc = (uint)(recvBuff[t++] + (recvBuff[t++] << 8) + (recvBuff[t++] << 16)) + (((uint)recvBuff[t++]) << 24);
            MaskBuf(recvBuff, crc, t, end);
            var ccrc = Adler32(recvBuff, t, end);
            if (crc != ccrc)
            {
                LogicUtil.LogWarning(string.Format("udp read crc error: {0:x}!={1:x}", crc, ccrc));
                return false;
            }

            startPos = end;
            return true;
        }

        /// <summary>
        /// Leaves bytes 0-3 for the checksum, then writes the 8-byte token and the proto byte; the
        /// caller appends the body through the returned writer and must call EndPack before the
        /// next BeginPack.
        /// </summary>
        public BinaryWriter BeginPack(Proto pt)
        {
            mSendBuff.Position = 4;
            mBinWriter.Write(mToken);
            mBinWriter.Write((byte)pt);

            return mBinWriter;
        }

        /// <summary>
        /// Checksums bytes 4 up to the current position, writes the value over bytes 0-3, masks the
        /// same range with it as seed, then sends; returns whether every byte was accepted.
        /// </summary>
        public bool EndPack()
        {
            int datalen = (int)mSendBuff.Position;
            var sendBuff = mSendBuff.GetBuffer();
            var rawTick = Adler32(sendBuff, 4, datalen);
            mSendBuff.Position = 0;
            mBinWriter.Write(rawTick);
            MaskBuf(sendBuff, rawTick, 4, datalen);
            mSendPackCount++;
            return mSk.Send(sendBuff, datalen, SocketFlags.None) == datalen;
        }

        /// <summary>
        /// XORs each byte with one byte of a 32-bit state that advances as state*134775813+1 in
        /// uint arithmetic before every fourth byte counted from pos, using the low byte first.
        /// Applying it twice with the same seed restores the data, so it both masks and unmasks.
        /// </summary>
        static void MaskBuf(byte[] buf, uint msk, int pos, int end)
        {
            for (int t = pos; t < end; ++t)
            {
                var i = (t - pos) & 3;
                if (i == 0)
                {
                    msk = msk * 134775813 + 1;
                }

                buf[t] ^= (byte)(msk >> (i * 8));
            }
        }

        /// <summary>
        /// Adler-32 over buf[pos..end): a starts at 1 and sums bytes, b sums successive a, both
        /// modulo 65521, result (b &lt;&lt; 16) + a. Bytes 1, 2 give a 4, b 6, so 0x00060004; an
        /// empty range gives 1.
        /// </summary>
        static uint Adler32(byte[] buf, int pos, int end)
        {
            const uint MOD_ADLER = 65521;
            uint a = 1, b = 0;
            for (int t = pos; t < end; ++t)
            {
                a = (a + ((uint)buf[t])) % MOD_ADLER;
                b = (b + a) % MOD_ADLER;
            }

            return ((b << 16) + a);
        }

        /// <summary>
        /// Requests ids mRecvCmdId+1 through endCmd, at most once per 100 ms and at most 1000 ids:
        /// with mRecvCmdId 50 and endCmd 2000 it asks for 51..1050. Returns false when throttled.
        /// </summary>
        bool SendReqCmd(int endCmd)
        {
            var now = System.DateTime.Now;
            if (now < mNextCmdReq)
                return false;

            mNextCmdReq = now.AddSeconds(ReqCmdInterval);

            if (endCmd - mRecvCmdId > MaxReqCmdCount)
                endCmd = mRecvCmdId + MaxReqCmdCount;
            BeginPack(Proto.CmdReq);
            mBinWriter.Write(mRecvCmdId + 1);
            mBinWriter.Write(endCmd);
            mSendReqCmdCount++;//统计补发命令量
            return EndPack();
        }

        /// <summary>
        /// Arms one pending resend due 100 ms after the first call; calls while it is pending
        /// change nothing, so a burst of out-of-order packets yields one request.
        /// </summary>
        bool DelaySendReqCmd()
        {
            if (mDelaySendReqCmd)
                return false;

            mDelaySendReqCmd = true;
            mNextCmdReq = System.DateTime.Now.AddSeconds(ReqCmdInterval);

            return true;
        }

        /// <summary>
        /// Once an armed request is due, disarms it and asks for the gap before the first cached
        /// control command: mRecvCmdId 10 with cached id 15 asks for 11..14; with no cached control
        /// command, just 11.
        /// </summary>
        public bool TrySendReqCmd()
        {
            if (!mDelaySendReqCmd || System.DateTime.Now < mNextCmdReq)
                return false;

            mDelaySendReqCmd = false;

            //搜索最大可以补发的命令(区间为：[mRecvCmdId + 1, unExecCmdIdMax])
            int unExecCmdIdMax = mRecvCmdId + 1;
            foreach (var item in mCacheCmdList)
            {
                if (item.pt != Proto.CtrlCmd)
                    continue;

                unExecCmdIdMax = item.cmdId - 1;
                break;
            }
            if (unExecCmdIdMax - mRecvCmdId > MaxReqCmdCount)
                unExecCmdIdMax = mRecvCmdId + MaxReqCmdCount;

            BeginPack(Proto.CmdReq);
            mBinWriter.Write(mRecvCmdId + 1);
            mBinWriter.Write(unExecCmdIdMax);
            mSendReqCmdCount++;//统计补发命令量
            if (LogicUtil.IsShowLog)
            {
                string desc = string.Format("[{2}:{3:000}]==============请求补发cmdId from:{0},to:{1}"
                    , mRecvCmdId + 1, unExecCmdIdMax, DateTime.Now.Second, DateTime.Now.Millisecond);
                LogicUtil.LogDebug(desc);
            }

            return EndPack();
        }

        /// <summary>
        /// Returns the next command to execute, or null. The cache is served first, then packets
        /// are parsed from the ring. A Frame packet must carry the current command id and a control
        /// command the next one: with mRecvCmdId 7, Frame 7 and control 8 are accepted, control 9
        /// is cached and triggers a resend, ids below 7 or frames below mRecvFrame are skipped. GM
        /// commands bypass these checks.
        /// </summary>
        public CtrlCmd RecvCmd()
        {
            while (mCacheCmdList.Count > 0)
            {
                var item = mCacheCmdList[0];
                // Cached entries now behind the last executed frame or id, and a control command
                // with the id just executed, are stale and are dropped.
                if (item.frame >= mRecvFrame && (item.cmdId > mRecvCmdId || item.pt != Proto.CtrlCmd))
                    break;
                if (LogicUtil.IsShowLog)
                    PrintCmdInfo("缓存过期删除",item.pt,item.frame,item.cmdId,-1);
                mCacheCmdList.RemoveAt(0);
            }
            // The head is served when it is the next control command or carries the current id,
            // advancing mRecvFrame and mRecvCmdId as a live packet would.
            if (mCacheCmdList.Count > 0)
            {
                var item = mCacheCmdList[0];
                if (item.frame >= mRecvFrame &&
                    (item.cmdId == mRecvCmdId || (item.cmdId == mRecvCmdId + 1 && item.pt == Proto.CtrlCmd)))
                {
                    if (LogicUtil.IsShowLog)
                        PrintCmdInfo("缓存命中",item.pt,item.frame,item.cmdId,-1);
                    mCacheCmdList.RemoveAt(0);
                    mRecvFrame = item.frame;
                    mRecvCmdId = item.cmdId;
                    return item;
                }
            }

            // mRecvPos only moves after validation, so each packet read here has passed CheckPack.
            while (mReadPos != mRecvPos)
            {
                //防溢出
                if (mReadPos + MaxUdpPack > mRecvBuff.Length) 
                {
                    // Once the writer has wrapped to 0, nothing was written past mWrapPos, so
                    // reading moves to 0 there; otherwise packets are read normally.
                    if (mRecvPos < mReadPos && mReadPos >= mWrapPos)
                        mReadPos = 0;
                }

                // After the length come the 4 verified checksum bytes (skipped), the proto byte
                // and, except for GM packets, frame and cmdId.
                mRecvBuff.Position = mReadPos;
                var len = mBinReader.ReadInt16();
                int posNext = mReadPos + len;
                if(len < 6)
                {
                    LogicUtil.LogError("len:" + len + " mReadPos:" + mReadPos);
                }
                LogicUtil.Assert(len >= 6);

                mBinReader.ReadInt32();
                Proto pt = (Proto)mBinReader.ReadByte();
                bool save = false;
                int frame = 0, cmdId = 0;
                if (pt != Proto.GMCmd)
                {
                    frame = mBinReader.ReadInt32();
                    cmdId = mBinReader.ReadInt32();

                    if (cmdId < mRecvCmdId || frame < mRecvFrame || (cmdId == mRecvCmdId && pt == Proto.CtrlCmd))
                    {
                        if (LogicUtil.IsShowLog)
                            PrintCmdInfo("丢弃",pt,frame,cmdId,len);
                        mReadPos = posNext;
                        continue;
                    }
                    else if (cmdId > mRecvCmdId + 1 || (cmdId == mRecvCmdId + 1 && pt != Proto.CtrlCmd)) //保证等于mRecvCmdId+1且类型是CtrlCmd的命令马上被执行
                    {
                        if(pt != Proto.Frame) //交换帧命令不需要补发命令
                        {
                            DelaySendReqCmd();
                            // Only control commands end up cached, since Frame packets skip this
                            // branch and saving also needs a loaded command.
                            save = true;
                            if (LogicUtil.IsShowLog)
                                PrintCmdInfo("缓存",pt,frame,cmdId,len);
                        }
                    }
                    else  //正常期望情况
                    {
                        mRecvFrame = frame;
                        mRecvCmdId = cmdId;
                        if (LogicUtil.IsShowUdpLog)
                        {
                            var nowTime = System.DateTime.Now;
                            var deltaTime = (nowTime - mLastReveCmdTime).TotalMilliseconds;
                            mLastReveCmdTime = nowTime;
                            PrintCmdInfo("deltaTime:" + deltaTime, pt, frame, cmdId, len);
                        }
                    }
                }

                CtrlCmd ctrlCmd = null;
                switch (pt)
                {
                    case Proto.Frame:
                        mServerStateId = mBinReader.ReadInt32();
                        break;
                    case Proto.CtrlCmd:
                        ctrlCmd = CtrlCmd.Load(mBinReader, mReadPos + len);
                        break;
                    case Proto.GMCmd:
                        ctrlCmd = CtrlCmdGM.Load(mBinReader, mReadPos + len);
                        break;
                    default:
                        LogicUtil.LogError("error proto: {0}", pt);
                        break;
                }
                LogicUtil.Assert(mRecvBuff.Position == mReadPos + len);
                mReadPos = posNext;

                if (save && ctrlCmd != null)
                {
                    ctrlCmd.frame = frame;
                    ctrlCmd.cmdId = cmdId;
                    ctrlCmd.pt = pt;
                    // Inserts before the first entry with cmdId and frame both not smaller; a
                    // duplicate id lands before its twin, and the purge at the top of RecvCmd
                    // drops the copy once that id has executed.
                    int idxToInsert = -1;
                    for (int i = 0; i < mCacheCmdList.Count; i++)
                    {
                        if (cmdId <= mCacheCmdList[i].cmdId && frame <= mCacheCmdList[i].frame)
                        {
                            idxToInsert = i;
                            break;
                        }
                    }
                    if (idxToInsert >= 0)
                        mCacheCmdList.Insert(idxToInsert, ctrlCmd);
                    else
                        mCacheCmdList.Add(ctrlCmd);
                }
                else if (ctrlCmd != null)
                {
                    return ctrlCmd;
                }
            }

            return null;
        }

        private static void PrintCmdInfo(string desc,Proto pt,int frame,int cmdId,int len)
        {
            var now = System.DateTime.Now;
            string str = string.Format("[{4}:{5:000}]{6}[{0}]frame:{1},cmdId:{2},len:{3}",
                pt, frame, cmdId, len,now.Second,now.Millisecond,desc);
            LogicUtil.LogDebug(str);
        }

        /// <summary>
        /// Each state id is handed out once; later calls return -1 until another Frame packet
        /// arrives.
        /// </summary>
        public int TakeStateId()
        {
            int stateId = mServerStateId;
            mServerStateId = -1;
            return stateId;
        }
    }
}
