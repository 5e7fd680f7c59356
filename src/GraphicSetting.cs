using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The graphics level picked in the settings panel (saved by PlayerSetting under
/// PlayerSettingConst.GraphicSetting) and what it switches in battle: Low hides the grass, shows
/// effects in their "_low" form and stops the fireworks machines' particles; High draws scene
/// objects at any distance, the lower levels only within the distances of FightMisc
/// "DistanceVisibleGroup".
/// </summary>
public static class GraphicSetting
{
    public enum Level
    {
        Low,
        Mid,
        High,
    }

    static bool msLoaded;
    static Level msLevel;

    /// <summary>
    /// Grass objects seen so far, kept so that hidden ones can be shown again.
    /// </summary>
    static readonly List<GameObject> msGrass = new List<GameObject>();

    /// <summary>
    /// The current level; before any SetLevel it is the saved one (Mid when none is saved).
    /// </summary>
    public static Level CurLevel
    {
        get
        {
            if (!msLoaded)
            {
                msLoaded = true;
                msLevel = (Level)Mathf.Clamp((int)PlayerPrefs.GetFloat(PlayerSettingConst.GraphicSetting, (int)Level.Mid), (int)Level.Low, (int)Level.High);
            }
            return msLevel;
        }
    }

    /// <summary>
    /// Changes the level; with apply, what is on screen is switched at once.
    /// </summary>
    public static void SetLevel(int level, bool apply)
    {
        msLoaded = true;
        msLevel = (Level)Mathf.Clamp(level, (int)Level.Low, (int)Level.High);
        if (apply)
        {
            ApplyGrass();
            ApplyDistanceVisibleGroup();
        }
    }

    /// <summary>
    /// Shows the scene's grass ("Grass" objects under a "Scene" object of the map) unless the
    /// level is Low.
    /// </summary>
    public static void ApplyGrass()
    {
        msGrass.RemoveAll(go => go == null);
        foreach (Transform tran in Object.FindObjectsOfType<Transform>())
        {
            if (tran.name == "Grass" && tran.parent != null && tran.parent.name == "Scene" && !msGrass.Contains(tran.gameObject))
            {
                msGrass.Add(tran.gameObject);
            }
        }
        bool show = CurLevel != Level.Low;
        for (int i = 0; i < msGrass.Count; i++)
        {
            msGrass[i].TrySetActive(show);
        }
    }

    /// <summary>
    /// Sets the view distances of the running battle: unlimited at High, the configured ones
    /// below it.
    /// </summary>
    public static void ApplyDistanceVisibleGroup()
    {
        if (Driver.singleton == null || Driver.singleton.mViewGame == null)
        {
            return;
        }
        double[] configured = Logic.ConfigMgr.FightMisc["DistanceVisibleGroup"].ValueArray;
        double[] groups = new double[configured.Length];
        for (int i = 0; i < groups.Length; i++)
        {
            groups[i] = CurLevel == Level.High ? double.PositiveInfinity : configured[i];
        }
        Driver.singleton.mViewGame.mDistanceVisibleGroup = groups;
    }

    /// <summary>
    /// Stops the particle effects on a fireworks machine at Low level, runs them otherwise.
    /// </summary>
    public static void ApplyFireworkMachineEffect(Transform body)
    {
        if (body == null)
        {
            return;
        }
        bool enable = CurLevel != Level.Low;
        foreach (ParticleSystem particle in body.GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.EmissionModule emission = particle.emission;
            emission.enabled = enable;
        }
    }
}
