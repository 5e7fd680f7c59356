/// <summary>
/// Declares the payload classes of player, room, team, mission, mall, rank, achievement and buff
/// messages. tos_ types derive from tos_base; as PlayerSystem.RequestPlayerData shows, they are
/// passed to NetLayer.Send. toc_ types derive from toc_base and are the ones whose objects
/// PlayerSystem's HandleProto overloads read. p_ types, MallRecord and buff are element records
/// nested in the arrays of those messages. Every class holds only public fields and has no methods.
/// Several requests have no fields at all, so the type alone names the request.
/// </summary>
internal class tos_player_transfer_leader : tos_base
{
  public int team_id;
  public long to_id;
}

internal class toc_player_transfer_leader : toc_base
{
  public long to_id;
}

internal class tos_player_remove_teammate : tos_base
{
  public int team_id;
  public long remove_id;
}

internal class tos_player_change_camp : tos_base
{
  public int new_camp;
}

internal class toc_player_change_camp : toc_base
{
  public int new_camp;
  public bool ret;
}

internal class tos_player_apply_enter_team : tos_base
{
  public long playerid;
  public int team_id;
  public string game_rule;
}

internal class toc_player_apply_enter_team : toc_base
{
  public TeamPlayer player;
}

internal class tos_player_reply_apply : tos_base
{
  public int camp;
  public long playerid;
  public int team_id;
  public int ret;
  public bool shield;
}

internal class toc_player_reply_apply : toc_base
{
  public long playerid;
  public int ret;
  public int camp;
  public string name;
}

public class p_mission_data_toc
{
  public int id;
  public int status;
  public int progress;
}

internal class tos_player_mission_data : tos_base
{
}

internal class toc_player_mission_data : toc_base
{
  public p_mission_data_toc[] missions;
  [DefaultValue("{}", true)]
  public int[] finished_missions;
}

internal class toc_player_modify_mission : toc_base
{
  public string type;
  public p_mission_data_toc mission;
}

internal class tos_player_get_mission_reward : tos_base
{
  public int mission_id;
}

internal class toc_player_get_mission_reward : toc_base
{
  public int mission_id;
}

internal class tos_player_weekly_mission_activity : tos_base
{
}

internal class toc_player_weekly_mission_activity : toc_base
{
  public int weekly_activity;
}

internal class tos_player_daily_mission_activity : tos_base
{
}

internal class toc_player_daily_mission_activity : toc_base
{
  public int daily_activity;
}

/// <summary>
/// Sent empty by RequestPlayerData together with the buff list request.
/// </summary>
internal class tos_player_ability_info : tos_base
{
}

internal class toc_player_ability_info : toc_base
{
  /// <summary>
  /// The complete unlocked set; the handler clears UnlockAbilityIdList and refills it from this
  /// array.
  /// </summary>
  public int[] abilitys;
}

internal class tos_player_choose_ability : tos_base
{
  public int hero_id;
  public int ability_id;
}

internal class toc_player_choose_ability : toc_base
{
  /// <summary>
  /// Must already be a key of PlayerSystem.heroData when this reply is handled.
  /// </summary>
  public int hero_id;
  public int ability_id;
}

internal class toc_player_unlock_ability : toc_base
{
  /// <summary>
  /// Only the newly unlocked ids; they are appended to the existing list.
  /// </summary>
  public int[] unlock_abilitys;
}

internal class toc_player_notice_obtain_items : toc_base
{
  public Attachment[] item_list;
}

internal class tos_player_leave_settle : tos_base
{
}

internal class tos_player_mall_buy_item : tos_base
{
  public int mall_id;
  public int cnt;
  public string money_type;
}

internal class toc_player_mall_buy_item : toc_base
{
}

internal class tos_player_choose_skin : tos_base
{
  public int hero_id;
  public int skin_id;
}

internal class toc_player_choose_skin : toc_base
{
  /// <summary>
  /// A reply for a hero not in PlayerSystem.heroData is ignored.
  /// </summary>
  public int hero_id;
  public int skin_id;
}

/// <summary>
/// Element of the mall record reply; that array is kept as-is in PlayerSystem.mallRecord.
/// </summary>
public class MallRecord
{
  public int mall_id;
  public int buy_cnt;
}

internal class toc_player_mall_record : toc_base
{
  public MallRecord[] list;
}

internal class tos_player_mall_send : tos_base
{
  public long friend_id;
  public int mall_id;
  public int cnt;
}

internal class toc_player_mall_send : toc_base
{
}

internal class tos_ranklist_get_list : tos_base
{
  public string name;
  public uint page;
}

public class p_ranklist_data
{
  public uint rank;
  public int val;
  public long id;
  public string name;
  public int icon;
  public uint rank_killer_king;
  public uint rank_survivor_king;
}

internal class toc_ranklist_get_list : toc_base
{
  public string name;
  public uint page;
  public uint total;
  public p_ranklist_data[] list;
}

internal class tos_ranklist_get_player_rank : tos_base
{
  public string name;
}

internal class toc_ranklist_get_player_rank : toc_base
{
  public string name;
  public uint rank;
  public int val;
}

internal class tos_rank_season : tos_base
{
}

internal class toc_rank_season : toc_base
{
  public int last_score_killer;
  public int last_score_survivor;
  public uint cur_season;
  public uint cur_score_killer;
  public uint cur_score_survivor;
}

public class p_result_data
{
  public string name;
  public double value;
}

internal class toc_rank_result : toc_base
{
  public uint score_old;
  public int score_add;
  public p_result_data[] list;
  public uint fight_id;
}

internal class tos_rank_upgrade_data_query : tos_base
{
  public byte camp;
}

internal class toc_rank_upgrade_data_query : toc_base
{
  public byte camp;
  public uint id;
  public uint[] result;
}

internal class toc_rank_upgrade_state : toc_base
{
  public uint id;
  public byte state;
}

internal class tos_rank_last_result : tos_base
{
}

internal class toc_rank_last_result : toc_base
{
  /// <summary>
  /// Uses the toc_rank_result message type as the element of this array.
  /// </summary>
  public toc_rank_result[] list;
}

internal class tos_rank_read_last_result : tos_base
{
  public uint fight_id;
}

internal class toc_rank_upgrade_result : toc_base
{
  public uint fight_id;
  public p_result_data[] list;
  public uint[] record;
  public uint ranklevel_id;
}

internal class tos_player_check_fight : tos_base
{
}

internal class toc_player_check_fight : toc_base
{
  public bool fight_over;
}

internal class tos_player_log_event : tos_base
{
  public int event_id;
}

internal class tos_fight_frame_rate : tos_base
{
  public int frame_rate;
}

internal class toc_player_kickout : toc_base
{
  public string msg;
}

public class p_player_event
{
  public int id;
  public bool open;
  public int progress;
  public int total;
  public int reward;
}

internal class toc_player_event_list : toc_base
{
  public p_player_event[] list;
}

internal class tos_player_take_event_reward : tos_base
{
  public int event_id;
}

internal class toc_player_take_event_reward : toc_base
{
  public int event_id;
}

internal class tos_player_achievement_data : tos_base
{
}

internal class toc_player_achievement_data : toc_base
{
  public uint point_killer;
  public uint point_survivor;
  public uint point_general;
}

internal class toc_player_achievement_point : toc_base
{
  public byte group_id;
  public uint point;
}

internal class tos_player_achievement_point_reward : tos_base
{
  public uint id;
}

internal class toc_player_achievement_point_reward : toc_base
{
  public uint id;
}

public class p_achievement_point_status
{
  public uint id;
  public byte status;
}

internal class tos_player_achievement_point_status : tos_base
{
  public byte group_id;
}

internal class toc_player_achievement_point_status : toc_base
{
  public byte group_id;
  public p_achievement_point_status[] list;
}

internal class toc_player_achievement_point_status_changed : toc_base
{
  public byte group_id;
  public p_achievement_point_status[] list;
}

internal class tos_player_set_icon : tos_base
{
  public int icon;
}

internal class toc_player_set_icon : toc_base
{
  /// <summary>
  /// Copied to roleData.icon only while roleData is not null.
  /// </summary>
  public int icon;
}

internal class tos_player_rename : tos_base
{
  public string name;
}

internal class toc_player_rename : toc_base
{
  /// <summary>
  /// name is applied to roleData only when success is true.
  /// </summary>
  public bool success;
  public string name;
}

/// <summary>
/// buff_id selects a ConfigBuffItem row. That row's Type decides which of the two counters below
/// marks the buff active.
/// </summary>
public class buff
{
  public int buff_id;
  /// <summary>
  /// Compared with TimeUtil.GetNowTimeStamp; the buff is active while this is greater. It is cast
  /// to uint for the remaining-time text.
  /// </summary>
  public int time_limit;
  /// <summary>
  /// Used by Type 1 rows; the buff is active while this is above 0.
  /// </summary>
  public int left_num;
}

/// <summary>
/// Sent empty by RequestPlayerData.
/// </summary>
internal class tos_player_buff_list : tos_base
{
}

internal class toc_player_buff_list : toc_base
{
  /// <summary>
  /// Replaces PlayerSystem.buffData wholesale, which is then sorted by buff_id.
  /// </summary>
  public buff[] list;
}

internal class tos_player_get_recommand_camp : tos_base
{
  public string match_type;
}

internal class toc_player_get_recommand_camp : toc_base
{
  public int camp;
}

internal class toc_player_hero_auto_convert : toc_base
{
  public Attachment[] item_list;
  public int item_id;
}

internal class tos_player_create_room : tos_base
{
  public string gamerule;
  public string map_id;
}

internal class toc_player_create_room : toc_base
{
  public int room_id;
}

internal class toc_player_room_join_player : toc_base
{
  public int room_id;
  public long leader_id;
  public RoomPlayer player;
  public string gamerule;
  public string map_id;
}

internal class toc_player_room_info : toc_base
{
  public long leader_id;
  public RoomPlayer[] players;
  public string gamerule;
  public string map_id;
}

internal class tos_player_room_invite : tos_base
{
  public long guest_id;
  public int room_id;
}

internal class toc_player_room_be_invited : toc_base
{
  public RoomPlayer player;
}

internal class tos_player_room_reply_invite : tos_base
{
  public long host_id;
  public int ret;
  public bool shield;
}

internal class toc_player_room_reply_invite : toc_base
{
  public long guest_id;
  public int ret;
  public string name;
}

internal class tos_player_remove_room_player : tos_base
{
  public int room_id;
  public long playerid;
  public int camp;
}

internal class toc_player_transfer_room_leader : toc_base
{
  public long to_id;
}

internal class toc_player_dismiss_room : toc_base
{
  public int room_id;
}

internal class tos_player_room_add_ai : tos_base
{
  public int camp;
  public int room_id;
}

internal class tos_player_room_all_ai : tos_base
{
  public int room_id;
}

internal class tos_player_room_choose_gamerule : tos_base
{
  public int room_id;
  public string gamerule;
  public string map_id;
}

internal class tos_player_room_change_camp : tos_base
{
  public int camp;
  public int pos;
}

internal class toc_player_room_change_camp : toc_base
{
  public long playerid;
  public int camp;
  public int pos;
}

internal class tos_player_room_change_map : tos_base
{
  public string map_id;
}

internal class toc_player_room_change_map : toc_base
{
  public string map_id;
}

internal class tos_player_leave_room : tos_base
{
  public int room_id;
}

internal class toc_player_leave_room : toc_base
{
  public long playerid;
}
