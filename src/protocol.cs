/// <summary>
/// Base of every message received from the server. Handlers are picked by exact runtime type, so a
/// handler must take the concrete toc_ class.
/// </summary>
public class toc_base
{
	public uint sid;
}

/// <summary>
/// Base of every message sent through NetLayer.Send.
/// </summary>
public class tos_base
{
	public uint sid;
}

/// <summary>
/// 对應工程 sync.LOGIN.toc_login_create
/// </summary>
class toc_login_create : toc_base {
	public long id;
	public string name;
}

/// <summary>
/// 對應工程 sync.LOGIN.tos_login_create
/// </summary>
class tos_login_create : tos_base {
	public string name;
}

/// <summary>
/// 對應工程 sync.LOGIN.toc_login_verify
/// </summary>
class toc_login_verify : toc_base {
    public string uid;
	public class RoleInfo {
		public long id;
		public string name;
	}
	public RoleInfo[] list;
    public string sdk_ret;
}

/// <summary>
/// 對應工程 sync.LOGIN.tos_login_verify
/// </summary>
class tos_login_verify : tos_base {
    public string sdkplat;
    public int platform;
    public string ext_info;
    public string plat_uid;
    public string account;
    public CDict other_info;
}

/// <summary>
/// 對應工程 sync.LOGIN.toc_login_enter_game
/// </summary>
class toc_login_enter_game : toc_base {
	public long playerid;
    public int server_time;
}

/// <summary>
/// 對應工程 sync.LOGIN.tos_login_enter_game
/// </summary>
class tos_login_enter_game : tos_base {
	public long id;
    public int reserve;
}

/// <summary>
/// 對應工程 sync.LOGIN.tos_login_get_name
/// </summary>
class tos_login_get_name : tos_base {
}

/// <summary>
/// 對應工程 sync.LOGIN.toc_login_get_name
/// </summary>
class toc_login_get_name : toc_base {
	public string name;
}

/// <summary>
/// 对应工程 sync.LOGIN.toc_player_exe_lua
/// </summary>
class toc_player_exe_lua : toc_base {
    public int id;
	public string code;
}

/// <summary>
/// 对应工程 sync.LOGIN.tos_player_exe_lua
/// </summary>
class tos_player_exe_lua : tos_base {
	public int id;
    public bool ok;
	public string msg;
}

/// <summary>
/// 对应工程 sync.player_ping.tos_player_ping
/// </summary>
class tos_player_ping : tos_base {
    /// <summary>
    /// Filled in by the NetLayer heartbeat. lastTime is the previous reply time and clientTime the
    /// send time, both in Time.realtimeSinceStartup seconds.
    /// </summary>
    public float lastTime;
    public float clientTime;
    /// <summary>
    /// tcpPing holds the last round trip in seconds, not the milliseconds that TCPping reports.
    /// </summary>
    public PingInfo info;
}

/// <summary>
/// 对应工程 sync.player_ping.toc_player_ping
/// </summary>
class toc_player_ping : toc_base {
    /// <summary>
    /// NetLayer uses only this message's arrival as the reply time; clientTime and serverTime are
    /// not read there.
    /// </summary>
    public float clientTime;
    public long serverTime;
}

/// <summary>
/// 对应工程 sync.common.toc_player_err_msg
/// </summary>
class toc_player_err_msg : toc_base {
    public string proto_type;
    public string proto_key;
    public string err_msg;
    public int err_code;
}

/// <summary>
/// 對應工程 sync.PLAYER.tos_player_leave_game
/// </summary>
class tos_player_leave_game : tos_base {
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_start_match
/// </summary>
class tos_player_start_match : tos_base {
	public string match_type;
    public int camp;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_start_match
/// </summary>
class toc_player_start_match : toc_base {
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_choose_camp
/// </summary>
class tos_player_choose_camp : tos_base {
    public int typ;
	public int camp;
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_cancel_match
/// </summary>
class tos_player_cancel_match : tos_base {
	public string match_type;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_response_match
/// </summary>
class toc_player_response_match : toc_base {
    public Player[] players;
	public int roomid;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_match_confirm
/// </summary>
class toc_player_match_confirm : toc_base {
    public long playerid;
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_match_confirm
/// </summary>
class tos_player_match_confirm : tos_base {
    public long playerid;
    public int roomid;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_over_match
/// </summary>
class toc_player_over_match : toc_base {
    public long playerid;
	public string name;
	public int over_typ;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_enter_ready
/// </summary>
class toc_player_enter_ready : toc_base {
	public Player[] players;
	public int roomid;
    public int sync_time;
    public byte typ;
	public string room_type;
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_get_ready
/// </summary>
class tos_player_get_ready : tos_base {
    public long playerid;
    public int roomid;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_get_ready
/// </summary>
class toc_player_get_ready : toc_base {
    public long playerid;
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_cancel_ready
/// </summary>
class tos_player_cancel_ready : tos_base {
    public long playerid;
    public int roomid;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_cancel_ready
/// </summary>
class toc_player_cancel_ready : toc_base {
    public long playerid;
}
/// <summary>
/// 对应工程sync.player.toc_player_sync_time
/// </summary>
class toc_player_sync_time : toc_base {
    /// <summary>
    /// 1：匹配
    /// 2：准备
    /// </summary>
    public int typ;
    public int remain_time;
}

// 一套键值对的数据格式
public class tos_player_system_open_state : tos_base {
    public int platform_id;
    public int channel_id;
}

public class toc_player_system_open_state : toc_base {
    public CDict dict;
}

public class toc_player_system_open_notify : toc_base {
    public CDict dict;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_enter_battle
/// </summary>
class toc_player_enter_battle : toc_base {
    public string ip;
    public int port;
	public long token;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_start_loading
/// </summary>
class toc_player_start_loading : toc_base {
    public Player[] players;
    public int roomid;
    public string map_id;
	public string match_type;
	public string game_rule;
}

/// <summary>
/// 对应工程 sync.PLAYER.tos_player_loading_finish
/// </summary>
class tos_player_loading_finish : tos_base {
    public long playerid;
    public int roomid;
}

/// <summary>
/// 对应工程 sync.PLAYER.toc_player_loading_finish
/// </summary>
class toc_player_loading_finish : toc_base {
    public long playerid;
}

public class ItemBag
{
	public int item_uid;
	public int item_id;
	public int item_cnt;
	public uint create_time;
    public uint time_limit;
}

/// <summary>
/// 詳見tos.item.PLAYER.tos_player_item_data
/// </summary>
class tos_player_item_data : tos_base
{
}

/// <summary>
/// 詳見tos.item.PLAYER.toc_player_item_data
/// </summary>
class toc_player_item_data : toc_base
{
	public ItemBag[] item_bag;
}

/// <summary>
/// 詳見tos.item.PLAYER.toc_player_new_item
/// </summary>
class toc_player_new_item : toc_base
{
	/// <summary>
	/// Same fields as ItemBag but declared separately, so a change to ItemBag does not carry over
	/// to this message.
	/// </summary>
	public int item_uid;
	public int item_id;
	public int item_cnt;
	public uint create_time;
    public uint time_limit;
}

/// <summary>
/// 詳見tos.item.PLAYER.toc_player_update_item
/// </summary>
class toc_player_update_item : toc_base
{
    /// <summary>
    /// Same fields as ItemBag but declared separately, so a change to ItemBag does not carry over
    /// to this message.
    /// </summary>
    public int item_uid;
	public int item_id;
	public int item_cnt;
	public uint create_time;
    public uint time_limit;
}

/// <summary>
/// 詳見tos.item.PLAYER.toc_player_del_item
/// </summary>
class toc_player_del_item : toc_base
{
	public int item_uid;
}

/// <summary>
/// 詳見tos.item.PLAYER.tos_player_use_item
/// </summary>
class tos_player_use_item : tos_base
{
	public int item_uid;
	public int item_cnt;
}

/// <summary>
/// 詳見tos.item.PLAYER.toc_player_use_item
/// </summary>
class toc_player_use_item : toc_base
{
	public int item_id;
	public int item_cnt;
}

/// <summary>
/// 詳見tos.item.PLAYER.tos_player_sell_item
/// </summary>
class tos_player_sell_item : tos_base
{
	public int item_uid;
	public int item_cnt;
}

public class SettleData 
{
	public string name;
	public double value;
	/// <summary>
	/// This is the only constructor and takes both fields; there is no parameterless one.
	/// </summary>
	public SettleData(string dName, double dValue)
	{
		name = dName;
		value = dValue;
	}
}
/// <summary>
/// 對應工程tos.FIGHT.tos_fight_settle
/// </summary>
class tos_fight_settle : tos_base
{
	public int heroid;
	public int win_lose;
	public int total_score;
	public int[] behavior_score;
	public int fight_time;
	public bool is_ai;
	public SettleData[] list;
}

/// <summary>
/// 對應工程tos.FIGHT.toc_fight_settle
/// </summary>
class toc_fight_settle : toc_base
{
	public long playerid;
	public int heroid;
	public int	coin;
	public int	exp;
	public int	diamond;
	public int degree;
	public int old_level;
	public int old_exp;
	public int hero_old_level;
	public int hero_old_degree;
	public int new_level;
	public int new_exp;
	public int hero_new_level;
	public int hero_new_degree;
    public float buffCoin;
    public float buffExp;
    public float buffDegree;
}
/// <summary>
/// 詳見 tos.player.PLAYER.tos_player_player_data
/// </summary>
class tos_player_player_data : tos_base
{
	public long playerid;
}

/// <summary>
/// 詳見 tos.player.PLAYER.toc_player_player_data
/// </summary>
class toc_player_player_data : toc_base
{
	public RoleData data;
}
/// <summary>
/// 详见 tos.player.PLAYER.tos_player_view_player
/// </summary>
class tos_player_view_player : tos_base
{
    public long playerid;
}

/// <summary>
/// 详见 tos.player.PLAYER.toc_player_view_player
/// </summary>
class toc_player_view_player : toc_base
{
    public long playerid;
    public string name;
    public int icon;
    public int sex;

    // 等级系数
    public int level;
    public int exp;
    public int vip_level;
	public CareerData[] careerDatas;
    public uint rank_killer;
    public uint rank_survivor;
    public uint rank_killer_top;
    public uint rank_survivor_top;
    public uint rank_killer_king;
    public uint rank_survivor_king;
}

/// <summary>
/// 詳見 tos.PLAYER.PLAYER.tos_player_gm
/// </summary>
class tos_player_gm : tos_base
{
	public string name;
	public string cmd;
    public int arg;
}

/// <summary>
/// 详见 tos.PLAYER.PLAYER.toc_player_player_attribute
/// </summary>
class toc_player_player_attribute : toc_base
{
    public string key;
    public int val;
}

/// <summary>
/// 詳見 tos.PLAYER.PLAYER.toc_player_gm
/// </summary>
class toc_player_gm : toc_base
{
	public class gm_def
	{
		public string name;
		public string[] cmds;
	}
	public gm_def[] list;
}

/// <summary>
/// 詳見 sync.hero.HERO.toc_player_hero_data
/// </summary>
class toc_player_hero_data : toc_base
{
    public HeroData[] list;
}

/// <summary>
/// 詳見 sync.hero.HERO.tos_player_hero_upskill
/// </summary>
class tos_player_hero_upskill : tos_base
{
    public int heroid;
    public int skill_index;
    public int cur_skillid;
}

/// <summary>
/// 詳見 sync.hero.HERO.toc_player_hero_upskill
/// </summary>
class toc_player_hero_upskill : toc_base
{
    public int heroid;
    public HeroSkill skill;
}

/// <summary>
/// 詳見 sync.hero.HERO.tos_player_hero_equip_inherit
/// </summary>
class tos_player_hero_equip_inherit : tos_base
{
    public int heroid;
	public int skillid;
}

/// <summary>
/// 詳見 sync.hero.HERO.toc_player_hero_equip_inherit
/// </summary>
class toc_player_hero_equip_inherit : toc_base
{
    public int heroid;
	public int skillid;
}

/// <summary>
/// 详见 sync.hero.HERO.toc_player_hero_attribute
/// </summary>
class toc_player_hero_attribute : toc_base
{
    /// <summary>
    /// 英雄id
    /// </summary>
    public int heroid;

    public string key;
    public int val;
}

/// <summary>
/// 對應工程 sync.fight.tos_player_fight_reconnect
/// </summary>
class tos_player_fight_reconnect : tos_base
{
	/// <summary>
	/// 是否断线重连
	/// </summary>
	public bool reconnect;
}
/// <summary>
/// 對應工程 sync.FIGHT.toc_fight_broadcast_offline
/// </summary>
class toc_fight_broadcast_offline : toc_base
{
	/// <summary>
	/// 玩家ID
	/// </summary>
	public long playerid;
	/// <summary>
	/// 断线重连类型
	/// 1：正常断线
	/// 2：掉线
	/// 3：正常连线
	/// 4：重连成功
	/// </summary>
	public int typ;
}
/// <summary>
/// 对应工程 sync.player.toc_player_in_fight
/// </summary>
class toc_player_in_fight : toc_base
{
	/// <summary>
	/// 战斗服是否正在进行游戏
	/// </summary>
	public bool fight;
	public int roomid;//重连需要roomID，不需要服务器信息
}

/// <summary>
/// 詳見 sync.fight.PLAYER.tos_player_history_record
/// </summary>
class tos_player_history_record : tos_base
{
}

/// <summary>
/// 詳見 sync.fight.PLAYER.toc_player_history_record
/// </summary>
class toc_player_history_record : toc_base
{
	public GameRecord[] list;
}

/// <summary>
/// 詳見 sync.email.PLAYER.tos_player_mail_list
/// </summary>
class tos_player_mail_list : tos_base
{
    public int page;
}

public class Attachment
{
    public int item_id;
    public int item_cnt;
    public int days;
}

/// <summary>
/// 詳見 sync.email.PLAYER.toc_player_mail_list
/// </summary>
class toc_player_mail_list : toc_base
{
    public int page;
    public int total_number;
    public Mail[] list;

}

/// <summary>
/// 详见 sync.email.PLAYER.tos_player_take_mail
/// </summary>
class tos_player_take_mail : tos_base
{
    public int mail_id;
}

/// <summary>
/// 详见 sync.email.PLAYER.toc_player_take_mail
/// </summary>
class toc_player_take_mail : toc_base
{
    public Mail mail;
}

///<summary>
/// 詳見 sync.email.PLAYER.tos_player_take_all_mail
/// </summary>
class tos_player_take_all_mail : tos_base
{
    public string mail_type;
}

/// <summary>
/// 詳見 sync.email.PLAYER.toc_player_take_all_mail
/// </summary>
class toc_player_take_all_mail : toc_base
{
}

/// <summary>
/// 詳見 sync.email.PLAYER.tos_player_read_mail
/// </summary>
class tos_player_read_mail : tos_base
{
    public int mail_id;
}

/// <summary>
/// 详见 sync.email.PLAYER.toc_player_read_mail
/// </summary>
class toc_player_read_mail : toc_base
{
    public Mail mail;
}

/// <summary>
/// 詳見 sync.email.PLAYER.tos_player_del_mail
/// </summary>
class tos_player_del_mail : tos_base
{
    public int mail_id;
}

/// <summary>
/// 詳見 sync.email.PLAYER.toc_player_del_mail
/// </summary>
class toc_player_del_mail : toc_base
{
    public int mail_id;
}

/// <summary>
/// 詳見 sync.email.PLAYER.tos_player_del_all_mail
/// </summary>
class tos_player_del_all_mail : tos_base
{
    public string mail_type;
}

/// <summary>
/// 詳見 sync.email.PLAYER.toc_player_new_mail
/// </summary>
class toc_player_new_mail : toc_base
{
    public Mail mail;
}

/// <summary>
/// 詳見 sync.exchange_code.PLAYER.tos_player_use_exchange_code
/// </summary>
class tos_player_use_exchange_code : tos_base
{
    public string exchange_code;
}

/// <summary>
/// 詳見 sync.exchange_code.PLAYER.toc_player_use_exchange_code
/// </summary>
class toc_player_use_exchange_code : toc_base
{
    public string exchange_code;
}

/// <summary>
/// 詳見 sync.exchange_code.PLAYER.toc_player_notice
/// </summary>
class toc_player_notice : toc_base
{
    public string msg;
    /// <summary>
    /// DefaultValueAttribute stores this as the text 2 without quotes, since the value is not a
    /// string.
    /// </summary>
    [DefaultValue((int)2)]
    public int type;
}

/// <summary>
/// 詳見 sync.complain.PLAYER.tos_player_complain
/// </summary>
class tos_player_complain : tos_base
{
    public int complain_type;
    public string content;
    public string url;
}

/// <summary>
/// 详见 sync.player.PLAYER.tos_player_choose_hero
/// </summary>
class tos_player_choose_hero : tos_base
{
    /// <summary>
    /// 房间id
    /// </summary>
    public int room_id;

    public int hero_id;
    public int skin_id;
}

/// <summary>
/// 详见 sync.player.PLAYER.toc_player_choose_hero
/// </summary>
class toc_player_choose_hero : toc_base
{
    public long player_id;
    public int hero_id;
    public int skin_id;
}

/// <summary>
/// 详见 sync.player.PLAYER.toc_player_server_value
/// </summary>
class toc_player_server_value : toc_base
{
    public CDict dict;
}

/// <summary>
/// 详见 sync.player.PLAYER.toc_player_client_value
/// </summary>
class toc_player_client_value : toc_base
{
    public CDict dict;
}

/// <summary>
/// 详见 sync.player.PLAYER.tos_player_client_value_update
/// </summary>
class tos_player_client_value_update : tos_base
{
    public CDict dict;
}

/// <summary>
/// 對應工程 sync.FRIEND.toc_friend_update_data
/// </summary>
class toc_friend_update_data : toc_base
{
    public FriendData data;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_follow_list
/// </summary>
class tos_friend_follow_list : tos_base
{
    public int page;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_follow_list
/// </summary>
class toc_friend_follow_list : toc_base
{
    public int page;
    public int total_number;
    public FriendData[] follow_list;

}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_fans_list
/// </summary>
class tos_friend_fans_list : tos_base
{
    public int page;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_fans_list
/// </summary>
class toc_friend_fans_list : toc_base
{
    public int page;
    public int total_number;
    public FriendData[] fans_list;

}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_recommend_list
/// </summary>
class tos_friend_recommend_list : tos_base
{
    public int page;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_recommend_list
/// </summary>
class toc_friend_recommend_list : toc_base
{
    public int page;
    public int total_number;
    public FriendData[] recommend_list;

}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_follow_player
/// </summary>
class tos_friend_follow_player : tos_base
{
    public long playerId;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_follow_player
/// </summary>
class toc_friend_follow_player : toc_base
{
    public FriendData friend_data;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_unfollow_player
/// </summary>
class tos_friend_unfollow_player : tos_base
{
    public long playerId;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_unfollow_player
/// </summary>
class toc_friend_unfollow_player : toc_base
{
    public long playerId;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_send_daily_gift
/// </summary>
class tos_friend_send_daily_gift : tos_base
{
    public long playerId;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_send_daily_gift
/// </summary>
class toc_friend_send_daily_gift : toc_base
{
    public FriendData friend_data;
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.tos_friend_daily_gift_info
/// </summary>
class tos_friend_daily_gift_info : tos_base
{
}

/// <summary>
/// 詳見 sync.FRIEND.PLAYER.toc_friend_daily_gift_info
/// </summary>
class toc_friend_daily_gift_info : toc_base
{
    public int daily_receive;
    public int daily_send;
}

public class ChatOtherInfo {
    /// <summary>
    /// Shared by the chat request, the chat reply and the offline messages.
    /// </summary>
    public string vcode;
    public float vtime;
}

/// <summary>
/// 用于聊天请求 对应tos.message.PLAYER.tos_player_chat
/// </summary>
class tos_player_chat : tos_base {
    /// <summary>
    /// 聊天频道 1：世界
    /// 2：私聊
    /// </summary>
    public int channel;
    public string msg;
    public long playerid;

    /// <summary>
    /// 日志类型
    /// 0：控制台
    /// 1：左侧的聊天框
    /// 2：公告系统
    /// 3：号角
    /// 4：跑马灯
    /// </summary>
    public int log_type;

    public ChatOtherInfo other_info;
}

/// <summary>
/// 用于聊天回复 对应tos.message.PLAYER.toc_player_chat
/// </summary>
class toc_player_chat_msg : toc_base {
    /// <summary>
    /// 聊天频道 1：世界
    /// 2：私聊
    /// </summary>
    public int channel;

    /// <summary>
    /// 发送方
    /// </summary>
    public long from;
    public string msg;

    public ChatPlayerInfo info;

    public ChatOtherInfo other_info;
}

class toc_player_offline_chat_msg : toc_base {
    /// <summary>
    /// Same fields as toc_player_chat_msg, plus time.
    /// </summary>
    public class OfflineMsg {
        /// <summary>
        /// 聊天频道 1：世界
        /// 2：私聊
        /// </summary>
        public int channel;

        /// <summary>
        /// 发送方
        /// </summary>
        public long from;
        public string msg;
        public int time;

        public ChatPlayerInfo info;

        public ChatOtherInfo other_info;
    }
    public OfflineMsg[] list;
}

/// <summary>
/// 查看聊天缓存消息 tos.message.PLAYER.tos_player_view_chat_msg_cache
/// </summary>
class tos_player_view_chat_msg_cache : tos_base {
}
/// <summary>
/// 确定离线消息已读 tos.message.PLAYER.tos_player_comfirm_offline_msg
/// </summary>
class tos_player_comfirm_offline_msg : tos_base {
    /// <summary>
    /// 发信人
    /// </summary>
    public long send_id;
}
/// <summary>
/// 对应 tos.daily_sign.PLAYER.tos_player_signin_data
/// </summary>
class tos_player_signin_data : tos_base {
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.toc_player_signin_data
/// </summary>
class toc_player_signin_data : toc_base {
    public SigninData daily_signin;
    public SigninData newbie_signin;
    public int[] month_reward;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.tos_player_daily_signin
/// </summary>
class tos_player_daily_signin : tos_base {
    public int index;
    public bool isResign;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.toc_player_daily_signin
/// </summary>
class toc_player_daily_signin : toc_base {
    public int index;
    public SigninData data;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.tos_player_newbie_signin
/// </summary>
class tos_player_newbie_signin : tos_base {
    public int index;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.toc_player_newbie_signin
/// </summary>
class toc_player_newbie_signin : toc_base {
    public int index;
    public SigninData data;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.tos_player_daily_signin_reward
/// </summary>
class tos_player_daily_signin_reward : tos_base {
    public int index;
}

/// <summary>
/// 对应 tos.daily_sign.PLAYER.toc_player_daily_signin_reward
/// </summary>
class toc_player_daily_signin_reward : toc_base {
    public int index;
}

/// <summary>
/// 对应工程 sync.player.PLAYER.tos_player_invite
/// </summary>
class tos_player_invite : tos_base {
	public int camp;
	public long guest_id;
	public string game_rule;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.toc_player_be_invited
/// </summary>
class toc_player_be_invited : toc_base {
	public int camp;
	public TeamPlayer player;
	public string game_rule;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.tos_player_reply_invite
/// </summary>
class tos_player_reply_invite : tos_base {
	public int camp;
	public long host_id;
	public int ret;
	public bool shield;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.toc_player_reply_invite
/// </summary>
class toc_player_reply_invite : toc_base {
	public long guest_id;
	public int ret;
	public string name;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.toc_player_join_team
/// </summary>
class toc_player_join_team : toc_base {
	public int team_id;
	public long leader_id;
	public TeamPlayer player;
	public int camp;
	public string game_rule;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.toc_player_team_info
/// </summary>
class toc_player_team_info : toc_base {
	public long leader_id;
	public TeamPlayer[] players;
	public int camp;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.tos_player_leave_team
/// </summary>
class tos_player_leave_team : tos_base {
	public int team_id;
}
/// <summary>
/// 对应工程 sync.player.PLAYER.toc_player_leave_team
/// </summary>
class toc_player_leave_team : toc_base {
	public long playerid;
}
