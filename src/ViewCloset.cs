/// <summary>
/// Plays closet animations and sounds when the logic reports that an actor opens the closet, leaves
/// it, is caught in it or finds it occupied. Each handler needs both Body and mAnimation, which
/// ViewSceneItem looks up on load. Events that arrive earlier are stored with SaveCacheEvent and
/// passed on by CastCahceEvent after the sound emitter is created.
/// </summary>
internal class ViewCloset : ViewSceneItem
{
    public ViewCloset(ViewGame viewGame, Logic.IMapObj obj) : base(viewGame, obj)
    {
        ConfigFightMisc data = Logic.ConfigMgr.FightMisc;
        mSurvivorOpenClosetAnimationTime = data["SurvivorOpenClosetAnimationTime"].ValueDouble;
    }

    protected override void MapObjEventCallBack(Logic.LogicGame.EventType eventType, Logic.UnionParam o)
    {
        if (MapObj == null || MapObj.Removed)
        {
            return;
        }

        if (Body == null)
        {
            SaveCacheEvent(this, eventType, o);
            return;
        }

        switch (eventType)
        {
            case Logic.LogicGame.EventType.OpenCloset:
                OpenCloset((Logic.Actor) o.ToObj());
                break;
            case Logic.LogicGame.EventType.LeaveCloset:
                LeaveCloset();
                break;
            case Logic.LogicGame.EventType.ActorClosetCatch:
                CloseCatch();
                break;
            case Logic.LogicGame.EventType.ClosetOccupied:
                ClosetOccupied();
                break;
        }
    }

    private void OpenCloset(Logic.Actor actor)
    {
        if (Body != null && mAnimation != null)
        {
            UnityEngine.Animation ani = mAnimation;
            // A killer gets a different clip and sound, played at normal speed.
            if (actor.IsKiller)
            {
                ani.Play("item_openCloset1");
                SoundManager.Instance.PlayFxSound(mSoundFx, "Battle/Common/aud_openCloset1", false);
            }
            else
            {
                ani.Play("item_walkCloset");
                // The survivor clip's speed is the configured animation time divided by the
                // actor's real open time. With a configured time of 2, OpenClosetTime 4 and factor
                // 0.5, speed is 2 / 2 = 1; with factor 1 it drops to 0.5, so the clip plays at
                // half speed.
                ani["item_walkCloset"].speed = (float) (mSurvivorOpenClosetAnimationTime / (actor.Prop.OpenClosetTime * actor.Prop.OpenClosetTimeFactor));
                SoundManager.Instance.PlayFxSound(mSoundFx, "Battle/Common/aud_walkCloset", false);
            }
        }
    }

    protected override void OnSkinLoaded()
    {
        base.OnSkinLoaded();
        if (ExtraTran != null)
        {
            // Sounds play on this child object so they come from the closet's ExtraTran position;
            // without ExtraTran the field stays null.
            mSoundFx = new UnityEngine.GameObject("SoundFx");
            mSoundFx.transform.SetParent(ExtraTran, false);
            mSoundFx.transform.localPosition = UnityEngine.Vector3.zero;
        }
        CastCahceEvent(this);
    }

    private void LeaveCloset()
    {
        if (Body != null && mAnimation != null)
        {
            UnityEngine.Animation ani = mAnimation;
            ani.Play("item_outCloset");
            SoundManager.Instance.PlayFxSound(mSoundFx, "Battle/Common/aud_outCloset", false);
        }
    }

    private void CloseCatch()
    {
        if (Body != null && mAnimation != null)
        {
            UnityEngine.Animation ani = mAnimation;
            ani.Play("item_openCloset2");
        }
    }

    private void ClosetOccupied()
    {
        if (Body != null && mAnimation != null)
        {
            UnityEngine.Animation ani = mAnimation;
            ani.Play("item_openCloset3");
        }
    }

    private UnityEngine.GameObject mSoundFx;
    private double mSurvivorOpenClosetAnimationTime;
}
