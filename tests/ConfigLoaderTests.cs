/*
 * Checks how ConfigMgr reads typed rows from the text tables in LogicUtil.TxtCfg, using tables
 * written out in the tests. The field initializer copies the tables and the constructor clears
 * ConfigMgr's cache; Dispose puts the copy back and clears the cache again, so later tests read
 * the original tables.
 */
using System;
using System.Collections.Generic;
using Logic;
using Xunit;

public class ConfigLoaderTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor, so the copy is taken before any test edits
    /// the tables.
    /// </summary>
    readonly Dictionary<string, string> mTables = new Dictionary<string, string>(LogicUtil.TxtCfg);

    public ConfigLoaderTests() { ConfigMgr.UnloadAllCfg(); }

    // The tables of a running client stay as they were loaded.
    public void Dispose()
    {
        LogicUtil.TxtCfg.Clear();
        foreach (var table in mTables)
            LogicUtil.TxtCfg[table.Key] = table.Value;
        ConfigMgr.UnloadAllCfg();
    }

    [Fact]
    public void TableTextLoadsThroughConfigMgrIntoTypedRows()
    {
        // The leading // line is skipped and the next row names the columns; semicolons separate
        // list items, and commas pair a property name with its value.
        LogicUtil.TxtCfg["ConfigActor"] =
            "//Id\tName\tCamp\tSkill\tProps\n" +
            "Id\tName\tCamp\tSkill\tProps\n" +
            "101\tButcher\t1\t11;12;13\tRunSpeed,6.5;AttackSpeed,2\n";
        LogicUtil.TxtCfg["ConfigSkillCast"] = "Id\tAction\tInputType\tCD\n11\tAttack\tAttack\t1.5\n";

        ConfigActorLine actor = ConfigMgr.GetTextCfg<ConfigActor>()[101];
        Assert.Equal("Butcher", actor.Name);
        Assert.Equal(new[] { 11, 12, 13 }, actor.Skill);
        Assert.Equal(2, actor.Props.Length);
        Assert.Equal("RunSpeed", actor.Props[0].PropName);
        Assert.Equal(6.5, actor.Props[0].value);
        Assert.NotNull(actor.Props[1].Func<Delegate>());
        Assert.Empty(actor.OwnBuff);

        ConfigSkillCastLine skill = ConfigMgr.GetTextCfg<ConfigSkillCast>()[11];
        Assert.Equal(InputType.Attack, skill.InputType);
        // A 1.5 s CD becomes 15 frames, at ten frames a second.
        Assert.Equal(15, skill.CDFrame);
    }

    [Fact]
    public void MissingTableFailsAndIsNotCached()
    {
        LogicUtil.TxtCfg.Remove("ConfigHalo");
        Exception e = Assert.ThrowsAny<Exception>(() => ConfigMgr.GetTextCfg<ConfigHalo>());
        Assert.Contains("ConfigHalo", e.Message);

        // The earlier failure left nothing cached, so once the table exists it loads with its
        // single row.
        LogicUtil.TxtCfg["ConfigHalo"] = "Id\n7\n";
        Assert.Equal(1, ConfigMgr.GetTextCfg<ConfigHalo>().Count);
    }
}
