/*
 * Process-wide caches of loaded configs and behavior trees, keyed by file name and filled on first
 * request under a lock. Typed getters derive the key from the type name or add a suffix to a map
 * name, then share one GetCfg path that loads, runs OnLoaded and stores the instance; the Unload
 * methods drop entries so the next request loads again.
 */
using System.Collections.Generic;

namespace Logic
{
    class ConfigMgr
    {
        private static Dictionary<string, IConfig> msAllCfg = new Dictionary<string, IConfig>();
        private static Dictionary<string, AI.BehaviorNode> mAllBehaviorTree = new Dictionary<string, AI.BehaviorNode>();

        /// <summary>
        /// Locked cache: one check under the lock so each
        /// file is loaded once. A type mismatch on an existing entry returns null through the 'as'
        /// cast.
        /// </summary>
        static TCfg GetCfg<TCfg>(string fileName) where TCfg : IConfig,new()
        {
            IConfig cfg = null;
            lock (msAllCfg)
            {
                if (msAllCfg.TryGetValue(fileName, out cfg))
                {
                    return cfg as TCfg;
                }
                cfg = new TCfg();
                // Load and OnLoaded run while the lock is held, so loads are serialised; the lock
                // is re-entrant, so a config that requests another file on the same thread does
                // not block itself.
                cfg.Load(fileName);
                cfg.OnLoaded();
                // Added only after both steps succeed, so a throwing load leaves no entry and the
                // next call retries.
                msAllCfg.Add(fileName, cfg);
            }

            return cfg as TCfg;
        }

        public static TCfg GetTextCfg<TCfg>() where TCfg : IConfig, new()
        {
            string fileName = LogicUtil.TypeName<TCfg>();
            return GetCfg<TCfg>(fileName);
        }

        public static ConfigMap GetMapCfg(string mapName)
        {
            return GetCfg<ConfigMap>(mapName + "_config");
        }

        public static ConfigTiledMap GetTiledMapCfg(string mapName)
        {
            return GetCfg<ConfigTiledMap>(mapName + "_tiledMap");
        }

        public static ConfigOperatingArea GetOACfg()
        {
            return GetCfg<ConfigOperatingArea>("OperatingArea");
        }

        private static ConfigFightMisc mFightMisc;
        public static ConfigFightMisc FightMisc
        {
            get
            {
                // Checked without a lock, yet GetCfg still returns one cached instance;
                // UnloadAllCfg does not reset this field, so it keeps the first instance.
                if (mFightMisc == null)
                {
                    mFightMisc = ConfigMgr.GetTextCfg<ConfigFightMisc>();
                }
                return mFightMisc;
            }
        }

        public static AI.BehaviorNode GetBehaviorTree(string fileName)
        {
            AI.BehaviorNode node = null;
            lock (mAllBehaviorTree)
            {
                if (mAllBehaviorTree.TryGetValue(fileName, out node))
                {
                    return node;
                }
                node = AI.BehaviorTree.Load(fileName);
                // As with configs, a failed BehaviorTree.Load stores nothing.
                mAllBehaviorTree.Add(fileName, node);
            }
            
            return node;
        }

        public static void UnloadCfg(string fileName)
        {
            lock (msAllCfg)
            {
                // Removing an unknown name does nothing; instances already handed out are not
                // touched.
                msAllCfg.Remove(fileName);
            }
        }

        public static void UnloadAllCfg()
        {
            // Each cache is cleared under its own lock, the same lock used to fill it.
            lock (msAllCfg)
            {
                msAllCfg.Clear();
            }
            lock (mAllBehaviorTree)
            {
                mAllBehaviorTree.Clear();
            }
        }
    }
}
