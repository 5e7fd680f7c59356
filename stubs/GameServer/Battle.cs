// Stands in for the battle server (the DS that LogicNet speaks to): a UDP lockstep relay on
// 127.0.0.1 at the game server's port number. It starts a fight with the system commands
// (InitGame with map, rule and seed, a PlayerJoin for every player, AIs with negative ids), takes
// each client's input states, and 10 times a second stamps the new ones as commands of the frame
// and sends them, with the frame, to every player; a client's command request (its hello, and a
// reconnect's) gets the commands it lacks. Packets are LogicNet's own: its Adler-32 and mask.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Logic;

/// <summary>A place in a fight: a role's player, or an AI (negative id) that every client runs.</summary>
public class Fighter
{
    public long PlayerId;
    public string Name;
    public int ActorId;
    public int[] Skills;
    public int HeroLevel = 1, PlayerLevel = 1, InheritId = 1, RoleIcon;
    public byte CtrlId { get; internal set; }
    /// <summary>What toc_player_enter_battle names; the ctrl id stands in bits 32 to 39.</summary>
    public long Token { get; internal set; }
    internal EndPoint Address;
    /// <summary>The newest input state received (its id and its body after the id), and the id
    /// of the last one relayed as a command.</summary>
    internal int StateId, RelayedStateId;
    internal byte[] State;
    /// <summary>When a packet of the fighter's last came (the fight's start before the first).</summary>
    internal DateTime LastHeard = DateTime.Now;
}

public class Fight
{
    public readonly string Map, Rule;
    public readonly uint Seed;
    public readonly List<Fighter> Fighters = new List<Fighter>();
    /// <summary>The commands in order, packed; command id n is Commands[n - 1].</summary>
    internal readonly List<byte[]> Commands = new List<byte[]>();
    /// <summary>The frame the clients may run to.</summary>
    public int Frame { get; internal set; }
    public bool Ended { get; internal set; }

    internal Fight(string map, string rule, uint seed)
    {
        Map = map;
        Rule = rule;
        Seed = seed;
    }
}

public class BattleRelay
{
    const int MaxUdpPack = 1472;
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
    static readonly Action<byte[], uint, int, int> MaskBuf = (Action<byte[], uint, int, int>)Delegate.CreateDelegate(
        typeof(Action<byte[], uint, int, int>), typeof(LogicNet).GetMethod("MaskBuf", Private));
    static readonly Func<byte[], int, int, uint> Adler32 = (Func<byte[], int, int, uint>)Delegate.CreateDelegate(
        typeof(Func<byte[], int, int, uint>), typeof(LogicNet).GetMethod("Adler32", Private));

    readonly Socket mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
    readonly object mSync = new object();
    readonly List<Fight> mFights = new List<Fight>();
    readonly Dictionary<string, Fight> mGmRooms = new Dictionary<string, Fight>();
    readonly Random mRandom = new Random();
    readonly Action<Fight> mEnded;
    volatile bool mStopped;

    /// <summary>ended hears of each fight that ends because none of its players is heard from any
    /// more (ServerData.FightIdleSeconds).</summary>
    public BattleRelay(int port, Action<Fight> ended)
    {
        mSocket.Bind(new IPEndPoint(IPAddress.Loopback, port));
        mEnded = ended;
    }

    public void Start()
    {
        new Thread(Receive) { IsBackground = true, Name = "BattleRelay" }.Start();
        new Thread(Tick) { IsBackground = true, Name = "BattleRelay frames" }.Start();
    }

    public void Stop()
    {
        mStopped = true;
        mSocket.Close();
    }

    public IEnumerable<Fight> Fights { get { lock (mSync) return mFights.ToList(); } }

    /// <summary>A new fight: the fighters get ctrl ids from 1 in order, and their tokens.</summary>
    public Fight Start(string map, string rule, IEnumerable<Fighter> fighters)
    {
        lock (mSync)
        {
            var fight = new Fight(map, rule, (uint)mRandom.Next());
            mFights.Add(fight);
            AddCommand(fight, Sys(CtrlCmdSys.CMD.InitGame, bw => { bw.Write(map); bw.Write(rule); bw.Write(fight.Seed); }));
            foreach (Fighter f in fighters)
                Join(fight, f);
            GameServer.Log("fight started on map " + map + " (" + rule + "): " + string.Join(", ", fight.Fighters.Select(f => f.Name + " " + f.ActorId)));
            return fight;
        }
    }

    /// <summary>Frames stop going out for the fight.</summary>
    public void End(Fight fight)
    {
        lock (mSync)
        {
            fight.Ended = true;
            mFights.Remove(fight);
            foreach (var room in mGmRooms.Where(kv => kv.Value == fight).ToList())
                mGmRooms.Remove(room.Key);
        }
    }

    void Join(Fight fight, Fighter f)
    {
        f.CtrlId = (byte)(fight.Fighters.Count + 1);
        f.Token = ((long)f.CtrlId << 32) | (uint)mRandom.Next(1, int.MaxValue);
        fight.Fighters.Add(f);
        AddCommand(fight, Sys(CtrlCmdSys.CMD.PlayerJoin, bw =>
        {
            bw.Write(f.CtrlId); bw.Write(f.PlayerId); bw.Write(f.Name); bw.Write(f.ActorId);
            bw.Write(f.HeroLevel); bw.Write(f.PlayerLevel); bw.Write(f.InheritId); bw.Write(f.RoleIcon);
            bw.Write((byte)f.Skills.Length);
            foreach (int s in f.Skills) bw.Write(s);
        }));
    }

    /// <summary>The skills an actor plays with by its table, for a join that names no hero.</summary>
    public static int[] ActorSkills(int actorId) => ConfigMgr.GetTextCfg<ConfigActor>()[actorId].Skill;

    static byte[] Sys(CtrlCmdSys.CMD cmd, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write((byte)0);
        bw.Write((byte)cmd);
        body(bw);
        return ms.ToArray();
    }

    static void AddCommand(Fight fight, byte[] cmd)
    {
        fight.Commands.Add(Pack(LogicNet.Proto.CtrlCmd, fight.Frame, fight.Commands.Count + 1, cmd));
    }

    /// <summary>[ushort length][uint adler32][masked: proto, frame, cmd id (not for GM), body], as
    /// LogicNet.CheckPack and RecvCmd read it.</summary>
    static byte[] Pack(LogicNet.Proto pt, int frame, int cmdId, byte[] body)
    {
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write((ushort)0);
        bw.Write(0u);
        bw.Write((byte)pt);
        if (pt != LogicNet.Proto.GMCmd)
        {
            bw.Write(frame);
            bw.Write(cmdId);
        }
        bw.Write(body);
        byte[] p = ms.ToArray();
        p[0] = (byte)p.Length;
        p[1] = (byte)(p.Length >> 8);
        uint crc = Adler32(p, 6, p.Length);
        MaskBuf(p, crc, 6, p.Length);
        BitConverter.GetBytes(crc).CopyTo(p, 2);
        return p;
    }

    static byte[] FramePack(Fight fight, Fighter f) => Pack(LogicNet.Proto.Frame, fight.Frame, fight.Commands.Count, BitConverter.GetBytes(f.StateId));

    /// <summary>Sends the packets, as many to a datagram as fit.</summary>
    void Send(EndPoint to, IEnumerable<byte[]> packets)
    {
        var datagram = new MemoryStream();
        foreach (byte[] p in packets)
        {
            if (datagram.Length + p.Length > MaxUdpPack)
            {
                SendTo(to, datagram.ToArray());
                datagram.SetLength(0);
            }
            datagram.Write(p, 0, p.Length);
        }
        if (datagram.Length > 0)
            SendTo(to, datagram.ToArray());
    }

    void SendTo(EndPoint to, byte[] datagram)
    {
        try { mSocket.SendTo(datagram, to); }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    Fighter Find(long token, out Fight fight)
    {
        foreach (Fight f in mFights)
            foreach (Fighter p in f.Fighters)
                if (p.Token == token)
                {
                    fight = f;
                    return p;
                }
        fight = null;
        return null;
    }

    /// <summary>A client's packet: [uint adler32][masked: long token, byte proto, body].</summary>
    void Receive()
    {
        var buf = new byte[MaxUdpPack];
        while (!mStopped)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            int len;
            try { len = mSocket.ReceiveFrom(buf, ref from); }
            catch (SocketException) { continue; }
            catch (ObjectDisposedException) { return; }
            if (len < 13)
                continue;
            uint crc = BitConverter.ToUInt32(buf, 0);
            MaskBuf(buf, crc, 4, len);
            if (Adler32(buf, 4, len) != crc)
            {
                GameServer.Log("udp checksum failed from " + from);
                continue;
            }
            long token = BitConverter.ToInt64(buf, 4);
            var pt = (LogicNet.Proto)buf[12];
            lock (mSync)
            {
                if (pt == LogicNet.Proto.GMCmd)
                {
                    string answer = Gm(Encoding.UTF8.GetString(buf, 13, len - 13));
                    Send(from, new[] { Pack(LogicNet.Proto.GMCmd, 0, 0, Encoding.UTF8.GetBytes(answer)) });
                    continue;
                }
                Fight fight;
                Fighter f = Find(token, out fight);
                if (f == null)
                {
                    GameServer.Log("udp from unknown token " + token);
                    continue;
                }
                f.Address = from;
                f.LastHeard = DateTime.Now;
                if (pt == LogicNet.Proto.CmdReq && len >= 21)
                {
                    int first = Math.Max(1, BitConverter.ToInt32(buf, 13)), last = Math.Min(fight.Commands.Count, BitConverter.ToInt32(buf, 17));
                    Send(from, fight.Commands.Skip(first - 1).Take(Math.Max(0, last - first + 1)).Concat(new[] { FramePack(fight, f) }));
                }
                else if (pt == LogicNet.Proto.CtrlCmd && len >= 17)
                {
                    int stateId = BitConverter.ToInt32(buf, 13);
                    if (stateId > f.StateId)
                    {
                        f.StateId = stateId;
                        f.State = new byte[len - 17];
                        Array.Copy(buf, 17, f.State, 0, f.State.Length);
                    }
                }
            }
        }
    }

    /// <summary>The GM's net test game, "fight:room,actor,name,map": the first player of a room
    /// starts its fight on the map, each one joins it; the answer is "fight:token,ctrlId".</summary>
    string Gm(string cmd)
    {
        string[] args = cmd.StartsWith("fight:") ? cmd.Substring(6).Split(',') : new string[0];
        int actorId;
        if (args.Length != 4 || !int.TryParse(args[1], out actorId) || !ConfigMgr.GetTextCfg<ConfigActor>().Has(actorId))
            return "error: " + cmd;
        Fight fight;
        if (!mGmRooms.TryGetValue(args[0], out fight))
        {
            fight = mGmRooms[args[0]] = Start(args[3], ServerData.GmFightRule, new Fighter[0]);
        }
        var f = new Fighter { Name = args[2], ActorId = actorId, Skills = ActorSkills(actorId) };
        Join(fight, f);
        f.PlayerId = f.CtrlId;
        return "fight:" + f.Token + "," + f.CtrlId;
    }

    /// <summary>Every 100 ms: each new input state becomes a command of the frame, then the frame
    /// moves on and goes out, with the new commands, to every player heard from.</summary>
    void Tick()
    {
        var clock = Stopwatch.StartNew();
        long next = 0;
        while (!mStopped)
        {
            next += 1000 / LogicUtil.LOGIC_FPS;
            long wait = next - clock.ElapsedMilliseconds;
            if (wait > 0)
                Thread.Sleep((int)wait);
            List<Fight> ended;
            lock (mSync)
            {
                ended = mFights.Where(fight => fight.Fighters.Where(f => f.PlayerId > 0).All(f => (DateTime.Now - f.LastHeard).TotalSeconds > ServerData.FightIdleSeconds)).ToList();
                foreach (Fight fight in ended)
                {
                    GameServer.Log("fight ended on map " + fight.Map + ": no player left");
                    End(fight);
                }
                foreach (Fight fight in mFights)
                {
                    int sent = fight.Commands.Count;
                    foreach (Fighter f in fight.Fighters)
                    {
                        if (f.StateId == f.RelayedStateId)
                            continue;
                        f.RelayedStateId = f.StateId;
                        AddCommand(fight, new[] { f.CtrlId }.Concat(f.State).ToArray());
                    }
                    fight.Frame++;
                    foreach (Fighter f in fight.Fighters)
                        if (f.Address != null)
                            Send(f.Address, fight.Commands.Skip(sent).Concat(new[] { FramePack(fight, f) }));
                }
            }
            foreach (Fight fight in ended)
                mEnded(fight);
        }
    }
}
