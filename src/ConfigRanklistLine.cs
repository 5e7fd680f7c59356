using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 排行榜信息表
///=====
///Name;	Max;	Realtime;	PageSize;	RefreshType;	RefreshTime;	Special;	DispName;	DataName;	ShortInfo;	LongInfo;	RankFliter1;	RankFliter2;	RankFliter3;	ChangeRankList
///string;	int;	int;	int;	string;	int[];	int;	string;	string;	string;	string;	string;	string;	string;	int
///配置表名称;	最大条数;	实时;	页大小;	刷新周期;	刷新时间;	立即刷新;	服务器名;	数据名称;	短名称;	长名称;	筛选条件1;	筛选条件2;	筛选条件3;	切换排行榜
public class ConfigRanklistLine
{
    public string Name;
    public int Max;
    public int Realtime;
    public int PageSize;
    public string RefreshType;
    public int[] RefreshTime;
    public int Special;
    public string DispName;
    public string DataName;
    public string ShortInfo;
    public string LongInfo;
    public string RankFliter1;
    public string RankFliter2;
    public string RankFliter3;
    public int ChangeRankList;
}
