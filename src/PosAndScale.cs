/*
 * Custom position and scale stored per tip text in TipsManager.
 */
using UnityEngine;

internal class PosAndScale
{
	public Vector4 pos;

	public Vector2 scale;
}
