/*
 * Announces this process over UDP to a debug listener. If the listener answers with a port, a
 * background thread opens a TCP session that serves reads and writes of the text config.
 * TryConnect sends the host name and the app-domain name to port 43999, waits up to one second for
 * a four-byte reply, and hands the replying address with that port to DebugWorker. The worker
 * reads command strings in a loop: "getcfg" dumps LogicUtil.TxtCfg, and "setcfg" replaces one
 * entry and triggers a reload. An unknown command or a stream error closes the connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Logic
{
    class LogicDebuger
    {
        public static bool TryConnect(string addr = null)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.EnableBroadcast = true;

            IPAddress ipadr;
            // TryParse fails on null or malformed text, so the default null argument falls back to
            // the broadcast address.
            if (!IPAddress.TryParse(addr, out ipadr))
                ipadr = IPAddress.Broadcast;

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // BinaryWriter length-prefixes each string, so the listener can read the two
                // fields back in order.
                bw.Write(Dns.GetHostName());
                bw.Write(AppDomain.CurrentDomain.FriendlyName);
                bw.Flush();
                // GetBuffer returns the whole backing array, which can be longer than the data;
                // passing ms.Length sends only the bytes that were written.
                socket.SendTo(ms.GetBuffer(), (int)ms.Length, SocketFlags.None, new IPEndPoint(ipadr, 43999));
            }

            // The Poll timeout is in microseconds, so 1,000,000 waits one second for a reply
            // before giving up.
            if (!socket.Poll(1000000, SelectMode.SelectRead))
                return false;

            EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
            byte[] buf = new byte[10];
            // Only a reply of exactly four bytes (one int) counts; any other datagram size ends
            // the attempt with false.
            if (socket.ReceiveFrom(buf, ref ep) != sizeof(int))
                return false;

            LogicUtil.LogInfo("连接调试：{0}", ep);

            // The TCP target keeps the replying host's address but replaces its UDP source port
            // with the port carried in the reply.
            int port = BitConverter.ToInt32(buf, 0);
            ((IPEndPoint)ep).Port = port;
            // TryConnect returns true as soon as the thread starts, before the TCP connect has
            // been tried.
            new Thread(DebugWorker).Start(ep);
            return true;
        }

        static void DebugWorker(object obj)
        {
            TcpClient tcpClient = new TcpClient();
            tcpClient.Connect(obj as IPEndPoint);

            using (BinaryReader br = new BinaryReader(tcpClient.GetStream()))
            using (BinaryWriter bw = new BinaryWriter(tcpClient.GetStream()))
            {
                try
                {
                while (tcpClient.Connected)
                {
                    // Blocks with no timeout; a socket that is readable but has zero bytes
                    // available means the peer closed, so the loop ends.
                    tcpClient.Client.Poll(-1, SelectMode.SelectRead);
                    if (tcpClient.Available <= 0)
                    {
                        tcpClient.Close();
                        break;
                    }

                    string op = br.ReadString();

                    switch (op)
                    {
                        case "getcfg":
                            SendCfg(bw);
                            break;
                        case "setcfg":
                            RecvCfg(br);
                            break;
                        default:
                            // The throw lands in the catch below, which closes the client, so one
                            // bad command ends the session.
                            throw new Exception("unknown cmd: " + op);
                    }
                }
                }
                catch (Exception)
                {
                    tcpClient.Close();
                }
            }

            LogicUtil.LogInfo("调试断开：{0}", obj);
        }

        static void SendCfg(BinaryWriter bw)
        {
            // The count is written first so the reader knows how many key/value string pairs
            // follow.
            bw.Write(LogicUtil.TxtCfg.Count);
            foreach (var item in LogicUtil.TxtCfg)
            {
                bw.Write(item.Key);
                bw.Write(item.Value);
            }
        }

        static void RecvCfg(BinaryReader br)
        {
            string name = br.ReadString();
            string cfgxt = br.ReadString();
            LogicUtil.TxtCfg[name] = cfgxt;
            // Runs after the new text is stored, so the unload and the Actor reload that follow
            // see the replaced entry.
            ConfigMgr.UnloadCfg(name);
            LogicUtil.OnReloadCfg();
        }
    }
}
