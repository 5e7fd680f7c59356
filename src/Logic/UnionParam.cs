/*
 * Passes one value of varying type through a single shared object. Each Ctor overload writes its
 * own field on the static instance and returns that same object, and the To* methods read the
 * fields back. Because every call reuses the one instance, a value must be read before the next
 * Ctor call. Fields set earlier keep their old values, so ToInt after Ctor("x") returns whatever
 * int was last stored.
 */
namespace Logic {
    internal class UnionParam {
        /// <summary>
        /// The only instance that any Ctor returns.
        /// </summary>
        private static readonly UnionParam _instance = new UnionParam();

        private object mObject;
        private string mStr;
        private int mInt;
        private double mDouble;
        private bool mBool;

        /// <summary>
        /// These two struct fields have no To* reader; callers read them directly.
        /// </summary>
        public BehaviourScoreStruct mBehaviourScoreStruct;
        public Actor.QuickTimeEventStruct mQuickTimeEventStruct;

        public static UnionParam Ctor(int val) {
            _instance.mInt = val;
            return _instance;
        }

        public static UnionParam Ctor(double val) {
            _instance.mDouble = val;
            return _instance;
        }

        public static UnionParam Ctor(bool val) {
            _instance.mBool = val;
            return _instance;
        }

        public static UnionParam Ctor(string val) {
            _instance.mStr = val;
            return _instance;
        }

        /// <summary>
        /// Overload resolution prefers the numeric overloads where they apply: a long argument
        /// converts implicitly to double and picks Ctor(double), not this one.
        /// </summary>
        public static UnionParam Ctor(object val) {
            _instance.mObject = val;
            return _instance;
        }

        public static UnionParam Ctor(BehaviourScoreStruct val) {
            _instance.mBehaviourScoreStruct = val;
            return _instance;
        }

        public static UnionParam Ctor(Actor.QuickTimeEventStruct val) {
            _instance.mQuickTimeEventStruct = val;
            return _instance;
        }

        public int ToInt() {
            return mInt;
        }

        public double ToDouble() {
            return mDouble;
        }

        public bool ToBool() {
            return mBool;
        }

        public string ToStr() {
            return mStr;
        }

        public object ToObj() {
            return mObject;
        }
    }
}
