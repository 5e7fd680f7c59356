/*
 * Combines whole finished downloads with the current WWW request's fractional progress into one
 * overall progress value clamped to 0–1.
 */
using UnityEngine;
using System;

public class DownloadAssetsInfo {
    public WWW www;
    public int loadedCount;
    public int maxCount;

    public float Progress {
        get {
            float progress = (float)loadedCount / (float)maxCount;
            if (www != null) {
                progress += (1f / maxCount) * www.progress;
            }
            return Mathf.Clamp01(progress);
        }
    }
}
