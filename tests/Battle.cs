using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Logic;

/// <summary>
/// Loads Assets/StreamingAssets as the Driver does (Config.assetbundle files into TxtCfg, the map
/// bundles into BinCfg, then LogicUtil.Init) and drives LogicGame as ViewGame.Dbg_StartGame,
/// Dbg_AddPlayer and Update do.
/// </summary>
class Battle
{
    public static readonly string Assets = FindAssets();
    public readonly LogicGame Game = (LogicGame)LogicGame.CreateGame();
    public readonly List<string> Log = new List<string>();

    static string FindAssets()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets/StreamingAssets")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return Path.Combine(dir, "Assets/StreamingAssets");
    }

    public static void Load(Func<string, string, string> edit = null)
    {
        foreach (string f in Directory.GetFiles(Path.Combine(Assets, "Config.assetbundle")))
        {
            string key = Path.GetFileNameWithoutExtension(f);
            LogicUtil.TxtCfg[key] = edit == null ? File.ReadAllText(f) : edit(key, File.ReadAllText(f));
        }
        foreach (string f in Directory.GetFiles(Path.Combine(Assets, "Scenes"), "*.assetbundle", SearchOption.AllDirectories))
            LogicUtil.BinCfg[Path.GetFileNameWithoutExtension(f)] = File.ReadAllBytes(f);
        ConfigMgr.UnloadAllCfg();
        // A fresh process starts with no FightMisc; ConfigMgr keeps it apart from the cache.
        typeof(ConfigMgr).GetField("mFightMisc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        LogicUtil.Init();
    }

    /// <summary>Recording on, InitGame, SetMyCtrlId(1), then one PlayerJoin per actor id; ctrl ids
    /// from 1 and negative player ids, so every actor gets its AI tree unless human is set; a human
    /// is ready at once (ViewActor casts RemoveBornFixBuffSkillId once its actor is shown).</summary>
    public Battle(string rule, uint seed, int[] actors, bool human = false, string map = "1001")
    {
        Game.CallBack = (g, type, obj, p) => Log.Add(type + " " + Describe(obj));
        Game.SetRecord(new MemoryStream());
        Sys(CtrlCmdSys.CMD.InitGame, bw => { bw.Write(map); bw.Write(rule); bw.Write(seed); });
        Game.SetMyCtrlId(1);
        for (int i = 0; i < actors.Length; i++)
        {
            int ctrlId = i + 1, actorId = actors[i];
            long playerId = human ? ctrlId : -ctrlId;
            Sys(CtrlCmdSys.CMD.PlayerJoin, bw =>
            {
                bw.Write((byte)ctrlId); bw.Write(playerId); bw.Write("P" + ctrlId); bw.Write(actorId);
                bw.Write(1); bw.Write(1); bw.Write(1); bw.Write(0);
                int[] skills = ConfigMgr.GetTextCfg<ConfigActor>()[actorId].Skill;
                bw.Write((byte)skills.Length);
                foreach (int s in skills) bw.Write(s);
            });
            if (human) Click(ctrlId, ConfigMgr.FightMisc["RemoveBornFixBuffSkillId"].ValueInt);
        }
        Game.Update();
    }

    void Sys(CtrlCmdSys.CMD cmd, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        body(new BinaryWriter(ms));
        Game.DoCmd(new CtrlCmdSys { cmd = cmd, bytes = ms.ToArray() });
    }

    static string Describe(IMapObj obj)
    {
        var actor = obj as Actor;
        return actor != null ? actor.Player.PlayerName : obj == null ? "" : obj.GetType().Name;
    }

    /// <summary>Runs logic frames while the game runs, up to the given count or until done;
    /// after each frame the players' input goes in, as ViewGame.LogicFrameUpdate sends it.</summary>
    public Battle Run(int frames, Func<bool> done = null)
    {
        for (int i = 0; i < frames && Game.IsRunning && (done == null || !done()); i++)
        {
            Game.Update();
            foreach (var op in mInput.Values) op.SendCmd();
        }
        return this;
    }

    readonly Dictionary<int, PlayerOperationAlone> mInput = new Dictionary<int, PlayerOperationAlone>();
    public PlayerOperationAlone Input(int ctrlId)
    {
        if (!mInput.ContainsKey(ctrlId)) mInput[ctrlId] = new PlayerOperationAlone(Game, ctrlId);
        return mInput[ctrlId];
    }

    public Battle Click(int ctrlId, int skill) { Input(ctrlId).SkillButton(skill); Input(ctrlId).SendCmd(); return this; }

    /// <summary>Holds a skill button down for one frame.</summary>
    public Battle Press(int ctrlId, int skill)
    {
        Input(ctrlId).SkillButton(skill, true);
        Input(ctrlId).SendCmd();
        Input(ctrlId).SkillButton(skill, false);
        return this;
    }

    /// <summary>Moves an actor to an operating point; a frame passes before it can use it, as an
    /// actor finds its operating areas once a frame.</summary>
    public Battle Place(Actor actor, OperatingArea oa) { actor.SetPos(oa.operatingPoint.pos); return Run(1); }

    public Survivor Survivor(int i) { return Game.Survivors[i]; }
    public Killer Killer { get { return Game.Killers[0]; } }
    public int Count(string ev) { return Log.FindAll(l => l == ev || l.StartsWith(ev + " ")).Count; }
}
