// Stands in for the logic's live-config tool, a desktop program: it answers the client's call
// (Logic.LogicDebuger.TryConnect, UDP port 43999) with the port of its TCP end, takes the client's
// connection, reads the client's tables (getcfg) and sends one back (setcfg), which the client
// reloads. `LogicConfigTool.exe [folder]`; console commands: `get` saves every table as
// <folder>/<name>.txt, `set NAME` sends <folder>/NAME.txt back, `quit`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class LogicConfigTool
{
    public const int CallPort = 43999;

    UdpClient mUdp;
    TcpListener mTcp;
    TcpClient mClient;
    BinaryReader mReader;
    BinaryWriter mWriter;
    readonly ManualResetEvent mConnected = new ManualResetEvent(false);

    public void Start()
    {
        mTcp = new TcpListener(IPAddress.Loopback, 0);
        mTcp.Start();
        mUdp = new UdpClient(new IPEndPoint(IPAddress.Any, CallPort));
        new Thread(Answer) { IsBackground = true }.Start();
        mTcp.BeginAcceptTcpClient(Accepted, null);
    }

    // Each call (the client's host and program names) is answered with the TCP port.
    void Answer()
    {
        try
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                var reader = new BinaryReader(new MemoryStream(mUdp.Receive(ref from)));
                Console.WriteLine("call from " + reader.ReadString() + " (" + reader.ReadString() + ") at " + from);
                byte[] port = BitConverter.GetBytes(((IPEndPoint)mTcp.LocalEndpoint).Port);
                mUdp.Send(port, port.Length, from);
            }
        }
        catch (ObjectDisposedException) { }
        catch (SocketException) { }
    }

    void Accepted(IAsyncResult ar)
    {
        try
        {
            mClient = mTcp.EndAcceptTcpClient(ar);
        }
        catch (ObjectDisposedException)
        {
            return;
        }
        mReader = new BinaryReader(mClient.GetStream());
        mWriter = new BinaryWriter(mClient.GetStream());
        Console.WriteLine("connected: " + mClient.Client.RemoteEndPoint);
        mConnected.Set();
    }

    public bool WaitConnected(int milliseconds) => mConnected.WaitOne(milliseconds);

    /// <summary>The client's tables, by name.</summary>
    public Dictionary<string, string> GetCfg()
    {
        mWriter.Write("getcfg");
        mWriter.Flush();
        var tables = new Dictionary<string, string>();
        for (int n = mReader.ReadInt32(); n > 0; n--)
            tables[mReader.ReadString()] = mReader.ReadString();
        return tables;
    }

    /// <summary>Replaces the client's table name with text.</summary>
    public void SetCfg(string name, string text)
    {
        mWriter.Write("setcfg");
        mWriter.Write(name);
        mWriter.Write(text);
        mWriter.Flush();
    }

    public void Stop()
    {
        mClient?.Close();
        mTcp.Stop();
        mUdp.Close();
    }

    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        string folder = args.Length > 0 ? args[0] : ".";
        var tool = new LogicConfigTool();
        tool.Start();
        Console.WriteLine("live-config tool waiting on UDP " + CallPort);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] a = line.Trim().Split(new[] { ' ' }, 2);
            if (a[0] == "")
                continue;
            if (!tool.WaitConnected(0))
            {
                Console.WriteLine("no client connected");
                continue;
            }
            if (a[0] == "get")
            {
                Directory.CreateDirectory(folder);
                foreach (var table in tool.GetCfg())
                    File.WriteAllText(Path.Combine(folder, table.Key + ".txt"), table.Value);
                Console.WriteLine("tables saved to " + Path.GetFullPath(folder));
            }
            else if (a[0] == "set" && a.Length > 1)
            {
                tool.SetCfg(a[1], File.ReadAllText(Path.Combine(folder, a[1] + ".txt")));
                Console.WriteLine("sent " + a[1]);
            }
            else
                Console.WriteLine("unknown command: " + line);
        }
        tool.Stop();
        return 0;
    }
}
