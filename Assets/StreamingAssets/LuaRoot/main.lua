-- The game's Lua side, run once at start by LuaHook.Init (UniLua reads it from
-- <streamingAssetsPath>/LuaRoot). Before it runs, the C# libraries are globals under their own
-- names: "hook.cs" (LuaHook), "base.cs" (LuaBase) and "autotest.cs" (LuaAutoTest).
local base = _G["base.cs"]

-- base.cs finds types in the assemblies it was given; the game's classes are in this one.
base.add_assembly("Assembly-CSharp")

-- Handlers of the C# events, by HookType name ("Net_TcpRecv", "UI_Goto_Before", ...). The C#
-- side asks only for the events switched on with _G["hook.cs"].set_hook(name); a handler that
-- returns true consumes the event.
hooks = {}

function call_hook(name, ...)
    local handler = hooks[name]
    if handler == nil then
        return false
    end
    return handler(...)
end

-- Coroutines run on the Driver, by id: put one in coroutines[id] and call
-- _G["hook.cs"].start_coroutine(id). Each value it yields is yielded to the engine (nil waits a
-- frame); it ends when it returns.
coroutines = {}

function call_coroutine(id)
    local co = coroutines[id]
    if co == nil then
        return false
    end
    local ok, value = coroutine.resume(co)
    if coroutine.status(co) == "dead" then
        coroutines[id] = nil
    end
    if not ok then
        error(value)
    end
    if coroutines[id] == nil then
        return false
    end
    return true, value
end

-- Code sent by the server (toc_player_exe_lua); the result goes back as a string.
function exe_code(code)
    local chunk = assert(load(code, "exe_code"))
    local result = chunk()
    if result ~= nil then
        return tostring(result)
    end
end

-- The server's fix code (GlobalConfig.serverValue.fix_code), run at start and whenever the
-- server sends a new one.
function load_fix_code()
    local field = base.get_member(base.get_type("GlobalConfig"), "serverValue")[1]
    local serverValue = base.member_get(field, nil, true)
    if serverValue == nil then
        return
    end
    local code = base.member_get(base.get_member(base.class_type(serverValue), "fix_code")[1], serverValue)
    if code ~= nil and code ~= "" then
        assert(load(code, "fix_code"))()
    end
end
