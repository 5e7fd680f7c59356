namespace Logic
{
    /// <summary>
    /// Plain per-match counters read by the scoring code; the stealth fields hold frame numbers and
    /// counts rather than tallies.
    /// </summary>
    public class KillerScore
    {
        //票
        public int mKillNum;                //击杀人
        public int m_konckDownNum;          //击倒人,钩人
        public int m_breakMachineNum;       //摧毁修机次数
        public int m_KillNumAfterAllFireMachinne;//修理10台机器击杀的人数
        public int m_lockOnChair;           //电椅击杀次数 
        public int m_lockOnCellarChair;     //地下电椅击杀人次数
        public int destoryWoodNum;          //破坏物质，木板，木箱
        public int catchInClosetNum;        //衣柜诱捕
        public int almostDamageNum;         //几乎命中 
        public int hitSurvivorOnRocket;     //飞行中击中求生者,闪现击中求生者
        //决策分
        public int fireBottleHitSurvivorNum;//电热喷火 
        public int axeLightHitSurvivorNum;  //狂暴斧光，击中求生者
        /// <summary>
        /// Only stealth time beyond five seconds is counted here, going by the field's own note.
        /// </summary>
        public int stealthFrameCount;       //潜伏时间，超过5秒的时间
        public int stealthEndFrame;         //潜伏结束时间
        public int stealthStartFrame;       //潜伏开始时间
        public int deadEyeHitSurvivorNum;   //骨龙龙息击中求生者
    }
}
