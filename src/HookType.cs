/// <summary>
/// Points where a Lua hook may take over (LuaHook.CheckHook). Lua switches one on by name with
/// hook.set_hook; the value indexes LuaHook's table of switches.
/// </summary>
public enum HookType
{
    Net_TcpRecv,
    Net_TcpSend,
    Guide_Start,
    Guide_DoNext,
    UI_Goto_Before,
    UI_Goto_After,
}
