using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Logs and reports: the engine's log lines reach the Lua auto-test's log by its mask, an
/// exception in a frame is logged by the engine and the frame goes on, and Driver.SendLogServer
/// goes to the SDK's tlog.
/// </summary>
public class LogTests : ServerTests
{
    class Failing : MonoBehaviour
    {
        void Update() { throw new InvalidOperationException("frame fails"); }
    }

    static string Lua(string code) { string result; Assert.True(LuaHook.ExeLua(code, out result), result); return result; }

    [Fact]
    public void FrameExceptionsAndServerLogsReachTheLogs()
    {
        // Errors (0), logs (3) and exceptions (4).
        Lua("logs = {} function autotest_log(c, s, t) table.insert(logs, t .. ' ' .. c) end _G['autotest.cs'].set_log_mask(1 + 8 + 16)");
        try
        {
            var go = new GameObject("Failing");
            go.AddComponent<Failing>();
            Client.Frames(1);
            UnityEngine.Object.Destroy(go);
            Driver.SendLogServer(1104, "server list {0}", "failed");
            Client.Frames(1);
        }
        finally
        {
            Lua("_G['autotest.cs'].set_log_mask(0)");
        }
        string[] logs = Lua("return table.concat(logs, '\\n')").Split('\n');
        Assert.Contains("4 InvalidOperationException: frame fails", logs);
        Assert.Contains(logs, l => l.StartsWith("3 【sdk】SDK调用 tlog ") && l.Contains("\"code\":\"1104\"") && l.Contains("\"value\":\"server list failed\""));
        Assert.Contains(logs, l => l.StartsWith("0 ") && l.Contains("无 tlog 功能"));
        Assert.True(UIManager.IsOpen<PanelHall>());
    }
}
