/*
 * Integer codes 1 to 14 for events noticed by the killer or a survivor. Each value is distinct, so
 * code that branches on these ids can tell any two events apart.
 */
namespace Logic
{
    internal class EventNotifyId
    {
        /// <summary>
        /// Only codes 1 and 11 carry the SURVIVOR_ prefix; every other code here starts with
        /// KILLER_.
        /// </summary>
        public const int SURVIVOR_FOUND_EXIT_GATE_OPEN = 1;
        public const int KILLER_FOUND_FIREWORK_QTE_FAIL = 2;
        public const int KILLER_FOUND_FIREWORK_FIX = 3;
        public const int KILLER_FOUND_EXIT_GATE_OPEN = 4;
        public const int KILLER_FOUND_LAUNCHER_SURVIVOR_SAVE = 5;
        public const int KILLER_FOUND_LAUNCHER_SURVIVOR_DEAD = 6;
        public const int KILLER_FOUND_LAUNCHER_BROKEN = 7;
        public const int KILLER_FOUND_SURVIVOR_RUN_CROSS_WIN = 8;
        public const int KILLER_FOUND_SURVIVOR_RUN_CROSS_WOOD = 9;
        public const int KILLER_FOUND_SURVIVOR_ENTER_CLOSET = 10;
        public const int SURVIVOR_FOUND_FIREWORK_FIX = 11;
        public const int KILLER_FOUND_CURE_QTE_FAIL = 12;
        public const int KILLER_FOUND_LAUNCHER_QTE_FAIL = 13;
        public const int KILLER_FOUND_PUT_DOWN_WOOD = 14;
    }
}
