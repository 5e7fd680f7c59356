/*
 * Holds named layer indices and their single-bit masks. The masks stay 0 until Init shifts 1 left
 * by each index; for example, Killer 12 gives 4096 and Bullet 13 gives 8192.
 */
using UnityEngine;

static class Layer
{
	public static int
		Default = 0,
		UI = 5,
		FPCamera = 8,
		Building = 9,
		SceneItem = 10,
		Survivor = 11,
		Killer = 12,
		Bullet = 13;

	public static int Mask_Default,Mask_UI,Mask_FPCamera,Mask_Building,Mask_SceneItem,Mask_Survivor,Mask_Killer,Mask_Bullet;

    public static void Init() {
        Mask_Default = 1 << Layer.Default;
		Mask_UI = 1 << Layer.UI;
		Mask_FPCamera = 1 << Layer.FPCamera;
        Mask_Building = 1 << Layer.Building;
        Mask_SceneItem = 1 << Layer.SceneItem;
        Mask_Survivor = 1 << Layer.Survivor;
        Mask_Killer = 1 << Layer.Killer;
        Mask_Bullet = 1 << Layer.Bullet;
    }
}
