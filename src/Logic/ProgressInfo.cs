/*
 * Value type describing a progress state: its type, ratio, stop point and boost, plus flags for
 * validity and passivity; NoneProgress marks the invalid state.
 */
using System;

namespace Logic
{
    public struct ProgressInfo
    {
        public bool Valid;
        public String Type;
        public double ProgressRatio;
        public bool Passitive;
        public double ProgressStop;
        public int Boost;

        /// <summary>
        /// Valid defaults to true here, while default(ProgressInfo) and NoneProgress are both
        /// invalid.
        /// </summary>
        public ProgressInfo(string type, double progressRatio = 0, bool passitive = false, bool valid = true, double progressStop = 0, int boost = 0)
        {
            Valid = valid;
            Type = type;
            ProgressRatio = progressRatio;
            Passitive = passitive;
            ProgressStop = progressStop;
            Boost = boost;
        }

        /// <summary>
        /// A static field that is not readonly; fields left out of the initializer (ProgressStop,
        /// Boost) are 0.
        /// </summary>
        public static ProgressInfo NoneProgress = new ProgressInfo
        {
            Valid = false,
            Type = "",
            ProgressRatio = 0,
            Passitive = false
        };

    }
}
