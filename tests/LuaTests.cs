using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

/// <summary>
/// The game's Lua layer as the client runs it: main.lua loaded by Driver's LuaHook.Init, hooks on
/// NetLayer's receive path, base.cs, coroutines and the server's Lua (exe_lua messages, fix code).
/// </summary>
public class LuaTests : IDisposable
{
    const int ExeLua = 131073, ServerValue = 131120;
    const string Base = "local b = _G['base.cs'] ";
    const string RecvHook = "_G['hook.cs'].set_hook('Net_TcpRecv') hooks.Net_TcpRecv = ";

    readonly int[] mAry;

    public LuaTests() { Client.Start(); mAry = GlobalConfig.clientValue.xxx_ary; }

    // The Lua state, its hooks and the values the scripts set are shared by every test.
    public void Dispose()
    {
        Lua("_G['hook.cs'].clear_hook() hooks = {}");
        GlobalConfig.serverValue.fix_code = "";
        GlobalConfig.clientValue.xxx_ary = mAry;
        NetLayer.ShowDetail = false;
    }

    static string Lua(string code) { string result; Assert.True(LuaHook.ExeLua(code, out result), result); return result; }

    static Action<BinaryWriter> Code(int id, string code) { return w => { w.Write(id); w.Write(code); }; }

    [Fact]
    public void MainLuaIsLoadedAtStart()
    {
        Assert.Equal("function function table", Lua("return type(call_hook) .. ' ' .. type(load_fix_code) .. ' ' .. type(_G['base.cs'])"));
    }

    // A hook switched on from Lua sees each received message before the C# handlers; returning
    // true consumes it, anything else lets it go on (here to LuaHook's exe_lua handler, which replies).
    [Fact]
    public void LuaHookConsumesReceivedMessagesBeforeTheHandlers()
    {
        Lua(RecvHook + "function(p) " + Base + "local id = b.member_get(b.get_member(b.class_type(p), 'id')[1], p) "
            + "if id == 1 then consumed = id return true end end");
        using (var wire = new Wire())
        {
            wire.Send(ExeLua, Code(1, "return 'one'"));
            wire.Send(ExeLua, Code(2, "return 'two'"));
            Assert.Equal(2, wire.Recv(ExeLua).ReadInt32());
        }
        Assert.Equal("1", Lua("return consumed"));
    }

    // Code the server sends runs through main.lua's exe_code; the reply carries its result, or
    // the error it raised.
    [Fact]
    public void ServerCodeRunsAndItsResultGoesBack()
    {
        using (var wire = new Wire())
        {
            wire.Send(ExeLua, Code(5, "return 6 * 7"));
            wire.Send(ExeLua, Code(6, "error('boom')"));
            foreach (var expected in new[] { Tuple.Create(5, true, "42"), Tuple.Create(6, false, ":1: boom") })
            {
                BinaryReader reply = wire.Recv(ExeLua);
                Assert.Equal(expected.Item1, reply.ReadInt32());
                Assert.Equal(expected.Item2, reply.ReadBoolean());
                Assert.EndsWith(expected.Item3, reply.ReadString());
            }
        }
    }

    // base.cs: static members read, a method called with a Lua number, an object's field set
    // from a Lua table; a C# exception comes back to Lua as an error with its message.
    [Fact]
    public void ScriptsReadAndCallCSharpThroughBase()
    {
        Assert.Equal(Util.BIG_NUM_ARRAY[3] + Util.BIG_NUM_ARRAY[1], Lua(Base + "local util = b.get_type('Util') "
            + "local cv = b.member_get(b.get_member(b.get_type('GlobalConfig'), 'clientValue')[1], nil, true) "
            + "b.member_set(b.get_member(b.class_type(cv), 'xxx_ary')[1], cv, {4, 5}) "
            + "return b.member_call(b.get_member(util, 'ToBigNum')[1], nil, false, 3) "
            + ".. b.member_get(b.get_member(util, 'BIG_NUM_ARRAY')[1], nil)[2]"));
        Assert.Equal(new[] { 4, 5 }, GlobalConfig.clientValue.xxx_ary);

        string error;
        Assert.False(LuaHook.ExeLua(Base + "b.member_call(b.get_member(b.get_type('Util'), 'ReadAllText')[1], nil, false, '/no/such')", out error));
        Assert.Contains("/no/such", error);
    }

    // The server's fix code (server_value's fix_code) is run by main.lua's load_fix_code as it arrives.
    [Fact]
    public void FixCodeFromTheServerRuns()
    {
        using (var wire = new Wire())
        {
            wire.Send(ServerValue, w => w.Write("{\"fix_code\": \"" + Base
                + "b.member_set(b.get_member(b.get_type('NetLayer'), 'ShowDetail')[1], nil, true)\"}"));
            Assert.True(Client.RunUntil(() => NetLayer.ShowDetail));
        }
    }

    // Lua coroutines run on the Driver: each yield waits for the next frame.
    [Fact]
    public void LuaCoroutinesRunOnTheDriver()
    {
        Assert.Equal("1", Lua("coroutines[7] = coroutine.create(function() step = 1 coroutine.yield() step = 2 end) "
            + "_G['hook.cs'].start_coroutine(7) return step"));
        Client.Frames(1);
        Assert.Equal("2nil", Lua("return step .. tostring(coroutines[7])"));
    }

    // Errors in Lua are logged, never thrown into the frame: a failing hook lets the message go on
    // to the handlers; failing fix code and coroutines stop.
    [Fact]
    public void LuaErrorsAreLogged()
    {
        Lua(RecvHook + "function() error('hook fails') end "
            + "coroutines[9] = coroutine.create(function() coroutine.yield() error('coroutine fails') end) _G['hook.cs'].start_coroutine(9)");
        TextWriter stderr = Console.Error;
        var log = new StringWriter();
        using (var wire = new Wire())
        {
            wire.Send(ServerValue, w => w.Write("{\"fix_code\": \"error('fix fails')\"}"));
            wire.Send(ExeLua, Code(3, "return 3"));
            Console.SetError(log);
            try { Assert.Equal(3, wire.Recv(ExeLua).ReadInt32()); } finally { Console.SetError(stderr); }
        }
        Assert.Matches(@"call_hook\(Net_TcpRecv\) error\[LUA_ERRRUN\] : .*:1: hook fails", log.ToString());
        Assert.Matches(@"LoadFixCode error\[LUA_ERRRUN\] : .*:1: fix fails", log.ToString());
        Assert.Matches(@"call_coroutine\(9\) error\[LUA_ERRRUN\] : .*coroutine fails", log.ToString());
    }

    /// <summary>The server's end of a NetLayer connection, in NetConnect's framing and mask.</summary>
    sealed class Wire : IDisposable
    {
        static readonly MethodInfo Mask = typeof(NetConnect).GetMethod("MaskBuf", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly MethodInfo Adler = typeof(NetConnect).GetMethod("Adler32", BindingFlags.NonPublic | BindingFlags.Static);
        Socket mSk;
        BinaryReader mIn;
        uint mSent, mRecv;

        public Wire()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var accept = new Thread(() => {
                mSk = listener.AcceptSocket();
                mSk.ReceiveTimeout = 3000;
                mIn = new BinaryReader(new NetworkStream(mSk));
                mIn.ReadUInt16();  // the client's hello; the answer is a session token
                mSk.Send(new byte[] { 10, 0, 1, 0, 0, 0, 0, 0, 0, 0 });
            });
            accept.Start();
            Assert.True(NetLayer.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            accept.Join();
            listener.Stop();
        }

        public void Send(int type, Action<BinaryWriter> fields)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[6]); w.Write(type); fields(w); w.Write(0u);  // length, Adler-32, type, fields, sid
            byte[] b = ms.ToArray();
            var crc = (uint)Adler.Invoke(null, new object[] { b, 6, b.Length });
            Mask.Invoke(null, new object[] { b, crc + ++mSent, 6, b.Length });
            BitConverter.GetBytes((ushort)b.Length).CopyTo(b, 0);
            BitConverter.GetBytes(crc).CopyTo(b, 2);
            mSk.Send(b);
        }

        /// <summary>The client's next message, sent within its next frames; read past its type.</summary>
        public BinaryReader Recv(int type)
        {
            Assert.True(Client.RunUntil(() => mSk.Available > 0));
            int length = mIn.ReadUInt16();
            uint crc = mIn.ReadUInt32();
            byte[] b = mIn.ReadBytes(length - 6);
            Mask.Invoke(null, new object[] { b, crc + ++mRecv, 0, b.Length });
            var reader = new BinaryReader(new MemoryStream(b));
            Assert.Equal(type, reader.ReadInt32());
            return reader;
        }

        public void Dispose() { NetLayer.Close(); mSk.Close(); }
    }
}
