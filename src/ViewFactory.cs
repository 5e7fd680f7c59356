/// <summary>
/// Picks the view class for each logic map object through one shared, eagerly created instance.
/// Concrete logic types are tested first, then the IsBullet, IsDropItem, IsActor and IsSceneItem
/// flags. Anything left over gets a plain ViewObject.
/// </summary>
internal class ViewFactory
{
    public static ViewFactory Instance
    {
        get { return m_instance; }
    }

    private static readonly ViewFactory m_instance = new ViewFactory();

    private ViewFactory()
    {
    }

    public ViewObject CreateViewObject(ViewGame viewGame, Logic.IMapObj mapObj)
    {
        // Order matters here. FireBottle and Rocket are tested before the IsBullet flag, and the
        // gate, closet and hole types before IsSceneItem. So if such an object also carries one of
        // those flags, it still gets its own view rather than the generic one.
        if (mapObj is Logic.Launcher)
        {
            return new ViewLauncher(viewGame, mapObj);
        }
        else if (mapObj is Logic.FireworksMachine)
        {
            return new ViewFireworksMachine(viewGame, mapObj);
        }
        else if (mapObj is Logic.Wood)
        {
            return new ViewWood(viewGame, mapObj);
        }
        else if (mapObj is Logic.Window)
        {
            return new ViewWindow(viewGame, mapObj);
        }
        else if (mapObj is Logic.ExitGate)
        {
            return new ViewExitGate(viewGame, mapObj);
        }
        else if (mapObj is Logic.Closet)
        {
            return new ViewCloset(viewGame, mapObj);
        }
        else if (mapObj is Logic.FireBottle)
        {
            return new ViewFireBottle(viewGame, mapObj);
        }
        else if (mapObj is Logic.Rocket)
        {
            return new ViewRocket(viewGame, mapObj);
        }
        else if (mapObj is Logic.ExitHole)
        {
            return new ViewExitHole(viewGame, mapObj);
        }
        else if (mapObj.IsBullet)
        {
            return new ViewBullet(viewGame, mapObj);
        }
        else if (mapObj.IsDropItem)
        {
            return new ViewDropItem(viewGame, mapObj);
        }
        else if (mapObj.IsActor)
        {
            return new ViewActor(viewGame, mapObj);
        }
        else if (mapObj.IsSceneItem)
        {
            return new ViewSceneItem(viewGame, mapObj);
        }

        return new ViewObject(viewGame, mapObj);
    }
}
