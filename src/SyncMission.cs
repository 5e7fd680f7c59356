public class SyncMission
{
    public enum MISSION_STATE
    {
        /// <summary>
        /// CANNTDO is -1 so the other states keep their numeric values from 0 to 3.
        /// </summary>
        CANNTDO = -1,                   // 待定
        ACCEPT = 0,                     // 接受,可以做
        DOING = 1,                      // 完成中
        DONE = 2,                       // 完成，可领取
        GOTREWARD = 3,                  // 已领取
    }

    public int m_iMissionId;        // 任务编号
    public int m_configCount;       // 配置次数
    public int m_doneCount;         // 完成次数
    public MISSION_STATE m_status;  // 任务状态
}
