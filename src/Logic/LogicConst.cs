namespace Logic
{
    static class LogicConst
    {
        /// <summary>
        /// Logic frames per second, as a double so that divisions by it keep their fraction.
        /// </summary>
        public const double FPS = LogicUtil.LOGIC_FPS;
    }
}
