/*
 * Holds per-actor behavior-tree state: the owning actor, one context object per long key, a
 * string-keyed blackboard of UnionParam values, and the node currently running.
 */
using Logic;
using System.Collections.Generic;

namespace AI
{
    internal class WorkingData
    {
        private Logic.Actor mOwner;
        private Dictionary<long, BehaviorContext> mContexts;
        private Dictionary<string, Logic.UnionParam> mBlackboard;
        public BehaviorNode Current;

        public Logic.Actor Owner { get { return mOwner; } }

        public WorkingData(Logic.Actor owner)
        {
            mOwner = owner;
            mContexts = new Dictionary<long, BehaviorContext>();
            mBlackboard = new Dictionary<string, UnionParam>();
        }

        /// <summary>
        /// The first request for a key creates a new T and stores it, and later calls return that
        /// same instance. The cast throws if the key was first stored with a different context
        /// type.
        /// </summary>
        public T GetContext<T>(long uniqueKey) where T : BehaviorContext, new()
        {
            T context;
            if (!mContexts.ContainsKey(uniqueKey))
            {
                context = new T();
                mContexts.Add(uniqueKey, context);
            }
            else
            {
                context = (T)mContexts[uniqueKey];
            }
            return context;
        }

        public UnionParam GetBlackboardValue(string key)
        {
            if (!mBlackboard.ContainsKey(key))
            {
                return null;
            }
            return mBlackboard[key];
        }

        public void SetBlackboardValue(string key, UnionParam value)
        {
            mBlackboard[key] = value;
        }
    }
}
