namespace Logic
{
    /// <summary>
    /// 教学流程
    /// </summary>
    public struct ProcessStruct
    {
        /// <summary>
        /// Struct defaults leave the strings null and endFrame zero until they are set.
        /// </summary>
        public string id;

        /// <summary>
        /// 结束帧
        /// </summary>
        public int endFrame;

        /// <summary>
        /// 展示名
        /// </summary>
        public string name;

        /// <summary>
        /// Killer胜利条件文本
        /// </summary>
        public string killerTips;

        /// <summary>
        /// Survivor胜利条件文本
        /// </summary>
        public string survivorTips;
    }
}
