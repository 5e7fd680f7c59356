// Payloads carried inside the messages of protocol.cs and toc_player.cs; fields in the order
// that NetConnect's generated Read_ code reads them.
public class CareerData
{
	public string game_mode;
	public int game_season;
	public int killer_count;
	public int survivor_count;
	public int Target;
	public int Explore;
	public int Cooperation;
	public int Brave;
	public int Cruel;
	public int Break;
	public int Hunt;
	public int Kill;
}

public class ChatPlayerInfo
{
	public string name;
	public int icon;
	public int level;
	/// <summary>
	/// NetChatData.CreateRecord casts rank to int for ChatRecord.m_rankScore and marks the sender
	/// as top 100 when rank_king is above 0.
	/// </summary>
	public uint rank;
	public uint rank_king;
}

public class FriendData
{
	public long playerId;
	public string name;
	public int level;
	public int icon;
	/// <summary>
	/// logout_time is an int, like Mail.create_time and SigninData's start and end times.
	/// </summary>
	public int logout_time;
	public int handle;
	public bool fight;
	public bool isFriend;
	public bool isSend;
	public int team_id;
	/// <summary>
	/// These ranks are uint, as in ChatPlayerInfo, while RoleData carries its king ranks as int;
	/// code moving a rank between the two needs a cast.
	/// </summary>
	public uint rank_killer;
	public uint rank_survivor;
	public uint rank_killer_king;
	public uint rank_survivor_king;
}

public class GameRecord
{
	public PlayerRecord[] game_record;
}

public class HeroData
{
	public int heroid;
	public int camp;
	public int level;
	public int exp;
	public int inherit_skill;
	public int ability_id;
	public int skin_id;
	/// <summary>
	/// Each hero carries its skills as an array of HeroSkill entries.
	/// </summary>
	public HeroSkill[] skill_list;
}

public class HeroSkill
{
	public int index;
	public int skillid;
	public int cur_level;
	public int status;
	public int total_level;
	public int unlock_lvl;
}

public class Mail
{
	public int mail_id;
	public long from_id;
	public string from_name;
	public string title;
	public string content;
	public Attachment[] attachment;
	public int create_time;
	public int reason;
	public bool is_read;
	public bool is_take;
}

public class Player
{
	public long playerid;
	public int camp;
	public int hero_id;
	public string name;
	public int level;
	/// <summary>
	/// status is a bool here but an int in PlayerRecord, so the two are not interchangeable.
	/// </summary>
	public bool status;
	public int skin_id;
	public int icon;
}

public class PlayerRecord
{
	public long playerid;
	public int heroid;
	public int win_lose;
	public int status;
	public int score;
	public int skillid;
	public int itemid;
	public int time;
}

public class RoleData
{
	public string name;
	public int icon;
	public int sex;
	public int level;
	public int vip_level;
	public int exp;
	public int coin;
	public int diamond;
	public int vounch;
	public int skill_point;
	public int grade_survivor;
	public int grade_killer;
	public int grade_survivor_top;
	public int grade_killer_top;
	public int rank_survivor_king;
	public int rank_killer_king;
}

public class RoomPlayer
{
	public long playerid;
	public string name;
	public int icon;
	public int level;
	public int camp;
	public int pos;
}

public class SigninData
{
	public int[] days;
	public int curDay;
	public bool canSignin;
	public int startTime;
	public int endTime;
}

public class TeamPlayer
{
	public long playerid;
	public string name;
	public int icon;
	public int level;
}

// Sent with each heartbeat (tos_player_ping), in the order NetConnect's Write_ code writes it.
public class PingInfo
{
	/// <summary>
	/// All six values are float, so ping times and frame rate are sent with their fractions.
	/// </summary>
	public float fps;
	public float delay;
	public float tcpPing;
	public float udpPing;
	public float serverPing;
	public float outPing;
}
