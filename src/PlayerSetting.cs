/*
 * Keeps the player's settings in PlayerPrefs under the keys in PlayerSettingConst and applies them
 * to audio, touch camera sensitivity and graphics. Each setting is saved either as the 0..1 value
 * the settings sliders produce or as a level number. Where needed, it is turned into a real value
 * by a linear map between a minimum and maximum read from the FightMisc config. The single
 * instance is created on first access, so that config must be loaded by then. SetToDefault writes
 * every setting and dispatches game_setting_change so the settings panel reloads its widgets.
 */
using UnityEngine;

public class PlayerSettingConst
{
    public const string Volumn = "Volumn";
    public const string SensitivitySurvivor = "SensitivitySurvivor";
    public const string SensitivityKiller = "SensitivityKiller";
    public const string GraphicSetting = "GraphicSetting";
    public const string FrameSetting = "FrameSetting";
    public const string Vibrate = "Vibrate";
}

/// <summary>
/// 存储和改变游戏设置
/// </summary>
internal sealed class PlayerSetting
{
    private float mRealVolumnMin;
    private float mRealVolumnMax;

    /// <summary>
    /// Sensitivity has two components, index 0 and 1 of each config array, each with its own range;
    /// both go to UpdateSensitivity together.
    /// </summary>
    private float mRealSensitivitySurvivorMin0;
    private float mRealSensitivitySurvivorMin1;
    private float mRealSensitivitySurvivorMax0;
    private float mRealSensitivitySurvivorMax1;

    private float mRealSensitivityKillerMin0;
    private float mRealSensitivityKillerMin1;
    private float mRealSensitivityKillerMax0;
    private float mRealSensitivityKillerMax1;

    private PlayerSetting()
    {
        mRealVolumnMin = (float) Logic.ConfigMgr.FightMisc["SetVolumeMin"].ValueDouble;
        mRealVolumnMax = (float) Logic.ConfigMgr.FightMisc["SetVolumeMax"].ValueDouble;

        mRealSensitivitySurvivorMin0 = (float) Logic.ConfigMgr.FightMisc["SetSensiSurMin"].ValueArray[0];
        mRealSensitivitySurvivorMin1 = (float) Logic.ConfigMgr.FightMisc["SetSensiSurMin"].ValueArray[1];
        mRealSensitivitySurvivorMax0 = (float) Logic.ConfigMgr.FightMisc["SetSensiSurMax"].ValueArray[0];
        mRealSensitivitySurvivorMax1 = (float) Logic.ConfigMgr.FightMisc["SetSensiSurMax"].ValueArray[1];

        mRealSensitivityKillerMin0 = (float) Logic.ConfigMgr.FightMisc["SetSensiKillMin"].ValueArray[0];
        mRealSensitivityKillerMin1 = (float) Logic.ConfigMgr.FightMisc["SetSensiKillMin"].ValueArray[1];
        mRealSensitivityKillerMax0 = (float) Logic.ConfigMgr.FightMisc["SetSensiKillMax"].ValueArray[0];
        mRealSensitivityKillerMax1 = (float) Logic.ConfigMgr.FightMisc["SetSensiKillMax"].ValueArray[1];
    }

    private static PlayerSetting mInstance;

    public static PlayerSetting Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new PlayerSetting();
            }

            return mInstance;
        }
    }

    public void SaveSetting(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public float ReadSetting(string key)
    {
        // -1 marks a missing key; reading any missing setting resets all settings to defaults,
        // overwriting the others, before returning the freshly written value.
        var setting = PlayerPrefs.GetFloat(key, -1);
        if (setting == -1)
        {
            SetToDefault();
            return PlayerPrefs.GetFloat(key);
        }

        return setting;
    }

    public void SetToDefault()
    {
        // Defaults from config are stored as given, in the same scale the Change methods take.
        var vol = (float) Logic.ConfigMgr.FightMisc["SetVolumeDefault"].ValueDouble;
        ChangeVolumn(vol);

        var sensitivitySur = (float) Logic.ConfigMgr.FightMisc["SetSensiSurDefault"].ValueDouble;
        ChangeCameraMovementSurvivor(sensitivitySur);

        var sensitivityKill = (float) Logic.ConfigMgr.FightMisc["SetSensiKillDefault"].ValueDouble;
        ChangeCameraMovementKiller(sensitivityKill);

        var vibrate = (float) Logic.ConfigMgr.FightMisc["VibrateDefault"].ValueDouble;
        ChangeVibrate(vibrate);

        // The frame setting also uses GraphicSetting.Level.Mid as its default level.
        ChangeGraphicSetting((int) GraphicSetting.Level.Mid);
        ChangeFrameSetting((int) GraphicSetting.Level.Mid);

        GameDispatcher.Dispatch("game_setting_change");
    }

    public void ChangeVolumn(float val)
    {
        SaveSetting(PlayerSettingConst.Volumn, val);
        // Example: min 0.2, max 1.0 and slider value 0.5 give 0.2 + 0.5 × 0.8 = 0.6, applied to
        // music, sound and fight sound alike.
        var realValue = mRealVolumnMin + val * (mRealVolumnMax - mRealVolumnMin);
        Logger.Log("音量为" + realValue);
        AudioManager.MusicVolume = realValue;
        AudioManager.SoundVolume = realValue;
        AudioManager.FightSoundVolume = realValue;
        SoundManager.MusicVolume = realValue;
    }

    public void ChangeCameraMovementSurvivor(float val)
    {
        SaveSetting(PlayerSettingConst.SensitivitySurvivor, val);
        // Outside a game, or before the local actor exists, the value is only saved; it is applied
        // only when the local actor is a survivor.
        if (Driver.singleton.mViewGame == null || Driver.singleton.mViewGame.MyViewActor == null)
        {
            return;
        }

        var viewActor = Driver.singleton.mViewGame.MyViewActor;
        if (viewActor != null && viewActor.IsSurvivor)
        {
            var realValue0 = mRealSensitivitySurvivorMin0 + val * (mRealSensitivitySurvivorMax0 - mRealSensitivitySurvivorMin0);
            var realValue1 = mRealSensitivitySurvivorMin1 + val * (mRealSensitivitySurvivorMax1 - mRealSensitivitySurvivorMin1);
            Driver.singleton.mViewGame.Input.TouchInput.UpdateSensitivity(realValue0, realValue1);
        }
    }

    public void ChangeCameraMovementKiller(float val)
    {
        SaveSetting(PlayerSettingConst.SensitivityKiller, val);
        if (Driver.singleton.mViewGame == null || Driver.singleton.mViewGame.MyViewActor == null)
        {
            return;
        }

        var viewActor = Driver.singleton.mViewGame.MyViewActor;
        if (viewActor != null && viewActor.IsKiller)
        {
            // Same mapping as the survivor method, but with the killer ranges and only for a
            // killer actor.
            var realValue0 = mRealSensitivityKillerMin0 + val * (mRealSensitivityKillerMax0 - mRealSensitivityKillerMin0);
            var realValue1 = mRealSensitivityKillerMin1 + val * (mRealSensitivityKillerMax1 - mRealSensitivityKillerMin1);
            Driver.singleton.mViewGame.Input.TouchInput.UpdateSensitivity(realValue0, realValue1);
        }
    }

    public void ChangeVibrate(float val)
    {
        SaveSetting(PlayerSettingConst.Vibrate, val);
    }

    public void ChangeGraphicSetting(int level)
    {
        // The graphics level is applied at once and then saved; the frame setting below is only
        // saved.
        GraphicSetting.SetLevel(level, true);
        SaveSetting(PlayerSettingConst.GraphicSetting, level);
    }

    public void ChangeFrameSetting(int level)
    {
        SaveSetting(PlayerSettingConst.FrameSetting, level);
    }
}
