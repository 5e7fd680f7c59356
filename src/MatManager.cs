/*
 * Singleton registry of materials keyed by string. Init loads base materials and clones them: four
 * tinted x-ray variants with a semi-transparent fill and an opaque edge colour, plus one copy each
 * of two other materials. GetMaterial returns null for unknown keys. Init must run before any
 * lookup and only once, because AddMat uses Dictionary.Add, which throws on a duplicate key.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MatManager:Singleton<MatManager>,IDisposable
{
    Dictionary<string, Material> mDic = new Dictionary<string, Material>();

    public const string MAT_XRAY_RED = "XRay_Red";
	public const string MAT_XRAY_YELLOW = "XRay_Yellow";
	public const string MAT_XRAY_BLUE = "XRay_Blue";
    public const string MAT_XRAY_GREEN = "XRay_Green";
    public const string MAT_RONGJIE = "RongJie";
    public const string MAT_STEALTH = "Stealth";
    public void Init()
    {
        Material material = AddMat("mat_XRay", MAT_XRAY_RED);
        material.SetColor("_Color", new Color32(255, 13, 78, 128));
        material.SetColor("_EdgeColor", new Color32(255, 6, 176, 255));

        material = AddMat("mat_XRay", MAT_XRAY_YELLOW);
        material.SetColor("_Color", new Color32(255, 158, 13, 128));
        material.SetColor("_EdgeColor", new Color32(255, 186, 6, 255));

        material = AddMat("mat_XRay", MAT_XRAY_BLUE);
        material.SetColor("_Color", new Color32(83, 77, 255, 128));
        material.SetColor("_EdgeColor", new Color32(56, 197, 255, 255));


        material = AddMat("mat_XRay", MAT_XRAY_GREEN);
        material.SetColor("_Color", new Color32(50, 255, 45, 128));
        material.SetColor("_EdgeColor", new Color32(168, 255, 116, 255));
        AddMat("mat_RongJie", MAT_RONGJIE);

        AddMat("mat_Stealth", MAT_STEALTH);
    }

    private Material AddMat(string matName, string key)
    {
        // Instantiating gives every key its own copy, so tinting one x-ray variant does not change
        // the others that share "mat_XRay".
        Material material = MonoBehaviour.Instantiate(ResourceManager.LoadMaterial(matName));
        material.name = key;
        mDic.Add(key, material);
        return material;
    }

    public Material GetMaterial(string key)
    {
        Material material;
        // TryGetValue leaves material null for a missing key instead of throwing.
        mDic.TryGetValue(key, out material);
        return material;
    }

    public void Dispose()
    {
        // Dispose only drops the references; it does not destroy the cloned materials.
        mDic.Clear();
    }
}
