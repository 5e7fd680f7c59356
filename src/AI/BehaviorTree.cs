/*
 * Runs and loads behavior trees. BehaviorTree.Update ticks one tree for its Actor, using a
 * WorkingData that holds the currently running node and every node's context. Load builds a tree
 * from a JSON text config: it creates nodes through NodeFactory, links children to parents and
 * returns the single node left without a parent. NodeFactory maps class names to concrete
 * BehaviorNode types once, in its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Logic;
using Thrift.Protocol;

namespace AI
{
    class BehaviorTree
    {
        private BehaviorNode mRoot = null;
        private WorkingData  mWorkingData = null;

        public BehaviorTree(Actor owner, BehaviorNode root)
        {
            this.mRoot = root;
            mWorkingData = new WorkingData(owner);
        }
        public void Update()
        {
            // With no current node the root is evaluated, which for an Action sets Current;
            // otherwise the running node is resumed without re-evaluating the root.
            bool entry = (mWorkingData.Current == null);
            if (entry && !this.mRoot.Evalute(this.mWorkingData))
            {
                return;
            }

            BehaviorNode node = mWorkingData.Current;
            LogicUtil.Assert(node != null);
            while (node != null)
            {
                // A node still in Init gets Initialize before Update; a node left Running by an
                // earlier tick goes straight to Update.
                BehaviorStatus status = node.GetContext(this.mWorkingData).Status;
                if (status == BehaviorStatus.Init)
                {
                    node.Initialize(this.mWorkingData);
                }
                status = node.Update(this.mWorkingData);
                // The returned status is written back so the next tick knows whether the node is
                // mid-run.
                node.GetContext(this.mWorkingData).Status = status;

                if (status == BehaviorStatus.Running)
                {
                    // Running ends the tick; the node stays Current and resumes on the next
                    // Update.
                    break;
                }
                node.Terminate(this.mWorkingData, status);
                // Terminate may change Current, so the loop goes on with whatever node it leaves
                // and stops when Current is null.
                node = this.mWorkingData.Current;
            }
        }
        //加载行为树
        public static BehaviorNode Load(string fileName)
        {
            string txt;
            if (!LogicUtil.TxtCfg.TryGetValue(fileName, out txt))
            {
                throw new Exception("无法读取配置文件：" + fileName);
            }
            object[] objAry = CJsonHelper.Load(txt) as object[];
#region 读取节点
            NodeFactory factory = new NodeFactory();
            Dictionary<int, BehaviorNode> map = new Dictionary<int, BehaviorNode>();

            for (int i = 0; i < objAry.Length; ++i)
            {
                CDict dict = objAry[i] as CDict;
                if (dict == null)
                {
                    throw new Exception("无法识别节点信息：" + fileName + " " + i);
                }
                // SubType takes precedence and Type is the fallback; the chosen string must equal
                // a node class name known to NodeFactory.
                string type = dict.Str("SubType", "");
                if (type == "")
                {
                    type = dict.Str("Type", "");
                }
                BehaviorNode node = factory.CreatNode<BehaviorNode>(type, dict);
                if (node == null)
                {
                    throw new Exception("不支持的节点类型：" + fileName + " " + i + " " + type);
                }
                // Nodes are keyed by ID, 0 when absent; a repeated ID makes Dictionary.Add throw.
                map.Add(dict.Int("ID", 0), node);
            }
#endregion
#region 链接
            for (int i = 0; i < objAry.Length; ++i)
            {
                CDict dict = objAry[i] as CDict;
                BehaviorNode node = map[dict.Int("ID", 0)];

                if (node is Parent)
                {
                    // Child IDs must name nodes in this same file, or the map lookup throws
                    // KeyNotFoundException.
                    int[] childIDs = dict.Ary<int>("Children");
                    for (int j = 0; j < childIDs.Length; ++j)
                    {
                        (node as Parent).AddChild(map[childIDs[j]]);
                    }
                }
            }
#endregion
#region 查找根节点
            BehaviorNode root = null;
            foreach (KeyValuePair<int, BehaviorNode> v in map)
            {
                // Exactly one node may be left without a parent: a second one fails this assert
                // with its ID, and having none fails the assert below.
                if (v.Value.Parent == null)
                {
                    LogicUtil.Assert(root == null, v.Key.ToString());
                    root = v.Value;
                }
            }
            LogicUtil.Assert(root != null);
#endregion
            return root;
        }
    }

    //行为树内所有节点的键，便于黑板构建时查找
    class BlackboardConst
    {
        //杀手曾发现过求生者的帧
        public const string LastInKillerSightFrame = "LastInKillerSightFrame";
        //搜索烟火机
        public const string SearchForFireworksMachine = "SearchForFireworksMachine";
    }

    class NodeFactory
    {
        static private Dictionary<string, Type> mNodeTypes = null;

        static NodeFactory()
        {
            mNodeTypes = new Dictionary<string, Type>();
            // Classes are keyed by simple Name, so two node classes with the same name in
            // different namespaces make Add throw.
            foreach(var v in Assembly.GetCallingAssembly().GetTypes())
            {
                if (v.IsClass && !v.IsAbstract && v.IsSubclassOf(typeof(BehaviorNode)))
                {
                    mNodeTypes.Add(v.Name, v);
                }
            }
        }

        public T CreatNode<T>(string name, CDict dict)  where T : BehaviorNode
        {
            if (!mNodeTypes.ContainsKey(name))
            {
                // An unknown name returns null, which Load turns into an exception naming the node
                // type.
                return null;
            }
            // The type needs a public parameterless constructor for Activator.CreateInstance.
            T node = Activator.CreateInstance(mNodeTypes[name]) as T;
            node.InitByCDict(dict);
            return node;
        }
    }
}
