/// <summary>
/// Keeps a player's achievement point totals and per-reward claim states for three groups, where
/// group or type 1 fills the killer fields, 2 the survivor fields and 3 the common fields. The
/// static HandleProto overloads copy server messages into the one instance held in singleton, so
/// the constructor must run before any message arrives. The status messages replace a group's whole
/// array and then dispatch "ui_achievement_point_statuses" so listeners can re-read it through
/// HasGetReward or AchievementPointStatus. AchievementDone records finished ids and queues the
/// achievement panel.
/// </summary>
public class AchievementDataMananger
{
    public int achievementPointKiller;
    public int achievementPointSurvivor;
    public int achievementPointCommon;
    public static AchievementDataMananger singleton;

    // Claim states of a point reward, as AchievementPointStatus returns them; 0 is not claimed.
    public static class STATE_TYPE
    {
        public const int ACHIEVEMENT_GOT = 1;
    }
    public p_achievement_point_status[] killerAchievementPointStatuses;
    public p_achievement_point_status[] survivorAchievementPointStatuses;
    public p_achievement_point_status[] commonAchievementPointStatuses;
    public System.Collections.Generic.List<int> doneList;
	
    public AchievementDataMananger()
    {
        // A second construction only logs an error; singleton still moves to the new instance, so
        // later handlers and lookups use the newest one.
        if (singleton != null)
        {
            Logger.Error("PlayerMissionData is a singleton");
        }
        singleton = this;
        Init();
    }
	
    void Init()
    {
        doneList = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// Sets all three totals at once, unlike the per-group message below.
    /// </summary>
    static void HandleProto(toc_player_achievement_data data)
    {
        singleton.achievementPointKiller = (int)data.point_killer;
        singleton.achievementPointSurvivor = (int)data.point_survivor;
        singleton.achievementPointCommon = (int)data.point_general;
    }

    static void HandleProto(toc_player_achievement_point data)
    {
        // A group_id other than 1, 2 or 3 changes nothing.
        if (data.group_id == 1)
        {
            singleton.achievementPointKiller = (int)data.point;
        }
        else if (data.group_id == 2)
        {
            singleton.achievementPointSurvivor = (int)data.point;
        }
        else if (data.group_id == 3)
        {
            singleton.achievementPointCommon = (int)data.point;
        }
    }

    static void HandleProto(toc_player_achievement_point_status data)
    {
        if (data.group_id == 1)
        {
            // The message's array is stored as is and replaces any earlier list for that group.
            singleton.killerAchievementPointStatuses = data.list;
        }
        else if (data.group_id == 2)
        {
            singleton.survivorAchievementPointStatuses = data.list;
        }
        else if (data.group_id == 3)
        {
            singleton.commonAchievementPointStatuses = data.list;
        }

        GameDispatcher.Dispatch("ui_achievement_point_statuses");
    }

    static void HandleProto(toc_player_achievement_point_status_changed data)
    {
        if (data.group_id == 1)
        {
            singleton.killerAchievementPointStatuses = data.list;
        }
        else if (data.group_id == 2)
        {
            singleton.survivorAchievementPointStatuses = data.list;
        }
        else if (data.group_id == 3)
        {
            singleton.commonAchievementPointStatuses = data.list;
        }

        GameDispatcher.Dispatch("ui_achievement_point_statuses");
    }

    public static bool HasGetReward(int type, int id)
    {
        p_achievement_point_status[] list;
        // Any type other than 1 or 2 reads the common list, while the handlers ignore unknown
        // groups.
        if (type == 1)
        {
            list = singleton.killerAchievementPointStatuses;
        }
        else if (type == 2)
        {
            list = singleton.survivorAchievementPointStatuses;
        }
        else
        {
            list = singleton.commonAchievementPointStatuses;
        }

        // A group with no status message yet has a null list, so the answer is false.
        for (int i = 0; list != null && i < list.Length; i++)
        {
            if (list[i].id == id)
            {
                // True only for status 2; for example, an entry with id 5 and status 1 gives
                // false.
                return list[i].status == 2;
            }
        }
        return false;
    }

    public static int AchievementPointStatus(int type, int id)
    {
        p_achievement_point_status[] list;
        if (type == 1)
        {
            list = singleton.killerAchievementPointStatuses;
        }
        else if (type == 2)
        {
            list = singleton.survivorAchievementPointStatuses;
        }
        else
        {
            list = singleton.commonAchievementPointStatuses;
        }

        for (int i = 0; list != null && i < list.Length; i++)
        {
            if (list[i].id == id)
            {
                // The first entry with a matching id decides the result.
                return list[i].status;
            }
        }
        // Both an unknown id and a null list give 0.
        return 0;
    }

    public void AchievementDone(int id)
    {
        // Ids are appended with no duplicate check.
        doneList.Add(id);
        UISystem.Enqueue(EnumPanelType.Achievement, null);
    }
}
