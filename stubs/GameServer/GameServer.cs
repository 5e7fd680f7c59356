// Stands in for the game server: listens on 127.0.0.1, opens a session per NetConnect hello (its
// token answers a reconnect, which resumes the packet counts and resends what the client has not
// received) and hands each request to Game under one lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameServer
{
    /// <summary>The port that the shipped serverlist.txt names.</summary>
    public const int DefaultPort = 9000;

    public readonly Game Game;
    /// <summary>The battle server, on UDP at the same port number.</summary>
    public BattleRelay Relay { get; private set; }
    public int Port { get; private set; }
    internal readonly object Sync = new object();
    readonly Dictionary<long, Session> mSessions = new Dictionary<long, Session>();
    readonly TcpListener mListener;
    readonly Random mRandom = new Random();

    public GameServer(int port = DefaultPort)
    {
        mListener = new TcpListener(IPAddress.Loopback, port);
        Game = new Game(this);
    }

    public static void Main(string[] args)
    {
        var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : DefaultPort);
        // The client's tables, which tell the rewards' kinds and prices and the actors' skills, as the
        // client ships them.
        foreach (string file in Directory.GetFiles(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Config.assetbundle"), "*.txt"))
            Logic.LogicUtil.TxtCfg[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
        server.Start();
        Console.WriteLine("game server stand-in listening on 127.0.0.1:" + server.Port);
        // The operator's console: a command a line on stdin, when stdin is a pipe or a file (a
        // background job that reads the terminal is stopped by it).
        for (string line; Console.IsInputRedirected && (line = Console.ReadLine()) != null;)
            lock (server.Sync)
                try { if (!server.Game.Command(line)) server.Game.Operate(line); } catch (FormatException) { Log("not a number in: " + line); }
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        mListener.Start();
        Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
        Relay = new BattleRelay(Port, Game.FightEnded);
        Relay.Start();
        new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
    }

    public void Stop()
    {
        mListener.Stop();
        Relay.Stop();
        lock (Sync)
        {
            foreach (Session s in mSessions.Values)
                s.Socket?.Close();
            mSessions.Clear();
        }
    }

    /// <summary>Closes every connection as a network failure would; the sessions stay for a reconnect.</summary>
    public void DropConnections()
    {
        lock (Sync)
            foreach (Session s in mSessions.Values)
                s.Socket?.Close();
    }

    internal IEnumerable<Session> Sessions => mSessions.Values;

    /// <summary>Ends a session: the client reads what was sent, then the connection closes and its
    /// token no longer reconnects.</summary>
    internal void End(Session s)
    {
        mSessions.Remove(s.Token);
        try { s.Socket?.Shutdown(SocketShutdown.Send); } catch (SocketException) { } catch (ObjectDisposedException) { }
    }

    internal static void Log(string text) => Console.WriteLine("[server] " + text);

    void Accept()
    {
        try
        {
            while (true)
            {
                Socket socket = mListener.AcceptSocket();
                socket.NoDelay = true;
                new Thread(() => Serve(socket)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        // Stopped before the thread first waited.
        catch (InvalidOperationException) { }
    }

    void Serve(Socket socket)
    {
        Session session = null;
        try
        {
            var br = new BinaryReader(new NetworkStream(socket));
            ushort len = br.ReadUInt16();
            if (len == 2)
            {
                lock (Sync)
                {
                    long token;
                    do token = (long)(mRandom.NextDouble() * long.MaxValue); while (token == 0 || mSessions.ContainsKey(token));
                    session = mSessions[token] = new Session(token) { Socket = socket };
                    socket.Send(new byte[] { 10, 0 }.Concat(BitConverter.GetBytes(token)).ToArray());
                }
            }
            else if (len == 18)
            {
                long token = br.ReadInt64();
                br.ReadUInt32();
                uint clientRecvId = br.ReadUInt32();
                lock (Sync)
                {
                    if (!mSessions.TryGetValue(token, out session))
                    {
                        // An empty answer: NetConnect.Reconnect reads it as ReconnectRefuse.
                        socket.Send(new byte[] { 2, 0 });
                        return;
                    }
                    session.Socket?.Close();
                    session.Resume(socket, clientRecvId);
                    Log("reconnected " + session);
                }
            }
            else
                return;

            while (true)
            {
                len = br.ReadUInt16();
                byte[] packet = br.ReadBytes(len - 2);
                if (packet.Length < len - 2)
                    return;
                lock (Sync)
                {
                    if (session.Socket != socket)
                        return;
                    byte[] body = Wire.Unframe(packet, ++session.RecvId);
                    if (body == null)
                    {
                        Log("checksum failed, closing " + session);
                        return;
                    }
                    Game.Handle(session, Wire.ReadTos(body));
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e)
        {
            Log("closing " + session + ": " + e);
        }
        finally
        {
            lock (Sync)
            {
                if (session != null && session.Socket == socket)
                {
                    session.Socket = null;
                    Game.Dropped(session);
                }
            }
            socket.Close();
        }
    }
}

/// <summary>One client's connection state, kept across reconnects by its token.</summary>
public class Session
{
    const int KeptPackets = 4096;

    public readonly long Token;
    internal Socket Socket;
    /// <summary>Packets received from the client, the id of the last one.</summary>
    internal uint RecvId;
    uint mSendId;
    /// <summary>Sent packets, framed, from id mSendId - Count + 1; resent after a reconnect.</summary>
    readonly Queue<byte[]> mSent = new Queue<byte[]>();
    public Account Account;
    public Role Role;

    internal Session(long token)
    {
        Token = token;
    }

    public void Send(toc_base msg)
    {
        byte[] frame = Wire.Frame(Wire.WriteToc(msg), ++mSendId);
        mSent.Enqueue(frame);
        if (mSent.Count > KeptPackets)
            mSent.Dequeue();
        Transmit(frame);
    }

    /// <summary>A reconnect: the answer names the last packet received, then the packets the client
    /// missed follow with their ids.</summary>
    internal void Resume(Socket socket, uint clientRecvId)
    {
        Socket = socket;
        Transmit(new byte[] { 6, 0 }.Concat(BitConverter.GetBytes(RecvId)).ToArray());
        uint id = mSendId - (uint)mSent.Count;
        foreach (byte[] frame in mSent)
            if (++id > clientRecvId)
                Transmit(frame);
    }

    void Transmit(byte[] data)
    {
        try { Socket?.Send(data); }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    public override string ToString() => Account == null ? "session " + Token : Account.Name + (Role != null ? "/" + Role.Data.name : "");
}
