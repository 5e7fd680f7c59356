using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// The game's Lua layer as the client runs it: main.lua loaded by Driver's LuaHook.Init, hooks on
/// NetLayer's receive path, base.cs, coroutines and the server's Lua (exe_lua messages, fix code).
/// </summary>
public class LuaTests : IDisposable
{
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

    static toc_player_exe_lua Code(int id, string code) { return new toc_player_exe_lua { id = id, code = code }; }

    static toc_player_server_value FixCode(string code) { return new toc_player_server_value { dict = CDict.Single("fix_code", code) }; }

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
        using (var wire = new ServerEnd())
        {
            wire.Send(Code(1, "return 'one'"));
            wire.Send(Code(2, "return 'two'"));
            Assert.Equal(2, wire.Recv<tos_player_exe_lua>().id);
        }
        Assert.Equal("1", Lua("return consumed"));
    }

    // Code the server sends runs through main.lua's exe_code; the reply carries its result, or
    // the error it raised.
    [Fact]
    public void ServerCodeRunsAndItsResultGoesBack()
    {
        using (var wire = new ServerEnd())
        {
            wire.Send(Code(5, "return 6 * 7"));
            wire.Send(Code(6, "error('boom')"));
            foreach (var expected in new[] { Tuple.Create(5, true, "42"), Tuple.Create(6, false, ":1: boom") })
            {
                var reply = wire.Recv<tos_player_exe_lua>();
                Assert.Equal(expected.Item1, reply.id);
                Assert.Equal(expected.Item2, reply.ok);
                Assert.EndsWith(expected.Item3, reply.msg);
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
        using (var wire = new ServerEnd())
        {
            wire.Send(FixCode(Base + "b.member_set(b.get_member(b.get_type('NetLayer'), 'ShowDetail')[1], nil, true)"));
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
        using (var wire = new ServerEnd())
        {
            wire.Send(FixCode("error('fix fails')"));
            wire.Send(Code(3, "return 3"));
            Console.SetError(log);
            try { Assert.Equal(3, wire.Recv<tos_player_exe_lua>().id); } finally { Console.SetError(stderr); }
        }
        Assert.Matches(@"call_hook\(Net_TcpRecv\) error\[LUA_ERRRUN\] : .*:1: hook fails", log.ToString());
        Assert.Matches(@"LoadFixCode error\[LUA_ERRRUN\] : .*:1: fix fails", log.ToString());
        Assert.Matches(@"call_coroutine\(9\) error\[LUA_ERRRUN\] : .*coroutine fails", log.ToString());
    }

    /// <summary>The server's end of a NetLayer connection, through the game server stand-in's wire code.</summary>
    sealed class ServerEnd : IDisposable
    {
        Socket mSk;
        BinaryReader mIn;
        uint mSent, mRecv;

        public ServerEnd()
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

        public void Send(toc_base msg) { mSk.Send(Wire.Frame(Wire.WriteToc(msg), ++mSent)); }

        /// <summary>The client's next message, sent within its next frames.</summary>
        public T Recv<T>() where T : tos_base
        {
            Assert.True(Client.RunUntil(() => mSk.Available > 0));
            int length = mIn.ReadUInt16();
            return Assert.IsType<T>(Wire.ReadTos(Wire.Unframe(mIn.ReadBytes(length - 2), ++mRecv)));
        }

        public void Dispose() { NetLayer.Close(); mSk.Close(); }
    }
}
