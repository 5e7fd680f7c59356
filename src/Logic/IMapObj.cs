namespace Logic
{
    /// <summary>
    /// An object on the map as the views read it (MapObj implements it).
    /// </summary>
    interface IMapObj
    {
        LogicGame Game { get; }
        V3 Pos { get; }
        V3 CurDir { get; }
        bool Removed { get; }
        LogicGame.MapObjEventCallBack CallBack { get; set; }

        bool IsActor { get; }
        IActor Actor { get; }
        bool IsSceneItem { get; }
        ISceneItem SceneItem { get; }
        bool IsBullet { get; }
        IBullet Bullet { get; }
        bool IsDropItem { get; }
    }
}
