/*
 * A base class with an empty, overridable event callback, and a subclass whose override is also
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

using Logic;

class BaseViewGameModeAction
{
    /// <summary>
    /// The default ignores every event, so subclasses override only the callbacks they need.
    /// </summary>
    public virtual void MapObjEventCallBack(LogicGame.EventType typ, UnionParam o)
    {
    }
}


class ViewGameModeHide : BaseViewGameModeAction
{
    public override void MapObjEventCallBack(LogicGame.EventType typ, UnionParam o)
    {
    }
}
