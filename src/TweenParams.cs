/*
 * Carries one tip's animation settings from TipsManager to TipsTweener; time is when playback
 * began.
 */
using System;
using UnityEngine;

internal class TweenParams
{
	public float time;

	public RectTransform target;

	public float duration;

	public Vector4 param_pos = Vector4.zero;

	public Vector2 param_scale = Vector2.zero;

	public Vector2 param_rotate = Vector2.zero;

	public Vector2 param_alpha = Vector2.zero;

	public Action<TipsTweener> onComplete;
}
