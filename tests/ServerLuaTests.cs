using System;
using Xunit;

/// <summary>
/// Lua from the game server stand-in: the operator's fix code arrives with server_value as a role
/// enters, and the operator's console Lua runs on the client online and its answer comes back.
/// </summary>
public class ServerLuaTests : ServerTests, IDisposable
{
    public new void Dispose()
    {
        ServerData.FixCode = "";
        LuaHook.ExeLua("_G['hook.cs'].clear_hook() hooks = {}", out _);
        base.Dispose();
    }

    static string Lua(string code) { string result; Assert.True(LuaHook.ExeLua(code, out result), result); return result; }

    // The fix code takes over the guide's start: the new role's first chapter does not run, so it
    // is never saved as finished.
    [Fact]
    public void FixCodeFromTheServerChangesWhatTheClientDoes()
    {
        ServerData.FixCode = "_G['hook.cs'].set_hook('Guide_Start') hooks.Guide_Start = function(name) skipped = name return true end";
        Role role = CreateRoleAndEnter("u_fix", "Fixed");
        Client.Frames(30);
        Assert.Equal("chapter1-1", Lua("return skipped"));
        lock (mServer.Sync)
            Assert.False(role.ClientValue.ContainsKey("finishedChapter"));
    }

    // The console's Lua sets a UI_Goto hook on the client and answers; the hook then takes a goto
    // that the client does not know.
    [Fact]
    public void ConsoleLuaRunsOnTheClientAndAnswers()
    {
        Role role = CreateRoleAndEnter("u_lua", "Luaist");
        lock (mServer.Sync)
            mServer.Game.Command("lua _G['hook.cs'].set_hook('UI_Goto_After') hooks.UI_Goto_After = function(args) went = args[2] return true end return 'hooked'");
        Assert.True(Until(() => { lock (mServer.Sync) return role.LuaAnswers.Count == 1; }));
        Assert.Equal("1 ok hooked", role.LuaAnswers[0]);
        Assert.True(UIManager.GotoPanel("nowhere#far"));
        Assert.Equal("far", Lua("return went"));
    }
}
