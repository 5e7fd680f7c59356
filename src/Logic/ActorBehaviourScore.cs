/*
 * Holds a running total and four fixed-size int arrays, two of 10 entries and two of 58, with no
 * logic.
 */
namespace Logic
{
    public class ActorBehaviourScore
    {
        public int mBehaviorTotalScore = 0;
        public int[] mBehaviorTypeScoreMax = new int[10];
        public int[] mBehaviorTypeScore = new int[10];
        public int[] mBehaviorScoreSum = new int[58];
        public int[] mBehaviorScoreFrame = new int[58];

    }
}
