/*
 * Turns attribute metadata on behavior-node classes into C# source for the behavior tree designer.
 * Each node class carries a BehaviorNodeAttr with its owner, display name and description. Its
 * fields carry one of the typed field attributes, which give a label, a description and, for
 * numbers, range, step and unit text. BehaviorNodeExportor reads all of this by reflection over
 * the calling assembly. ExportDesignerNodes runs ExportNodes once for each base type (Condition,
 * Action, Decorator), and each pass groups the node types by owner and calls ExportNodesFields,
 * which hands every attributed field to the matching ExportNode*Field writer; each pass's text
 * goes to its own file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Logic;

namespace AI
{
    //支持的节点类型
    public enum BehaviorNodeOwner
    {
        /// <summary>
        /// ExportNodes sends every owner other than Killer and Survivor, this one and All included,
        /// to the shared designer namespace.
        /// </summary>
        None,		//未定义
        All,		//通用行为节点，即杀手和求生者都可以使用的
        Killer,		//杀手行为节点
        Survivor,	//求生者行为节点
    };
    /// <summary>
    /// Common base for node and field attributes; Name and Desc are written verbatim between double
    /// quotes in the generated designer code.
    /// </summary>
    public abstract class BehaviorAttr : System.Attribute
    {
        public string Name { get; private set; }
        public string Desc { get; private set; }
        public BehaviorAttr(string name, string desc = "")
        {
            this.Name = name;
            this.Desc = desc;
        }
    }

    //所有需导出的行为树节点的基类，派生类需设置此属性
    [AttributeUsage(AttributeTargets.Class)]
    class BehaviorNodeAttr : BehaviorAttr
    {
        /// <summary>
        /// Read once per node by ExportNodes to route the class into the Killer, Survivor or shared
        /// generated namespace.
        /// </summary>
        public BehaviorNodeOwner Owner { get; set; }
        public BehaviorNodeAttr(BehaviorNodeOwner owner, string name, string desc = "") : base(name, desc)
        {
            this.Owner = owner;
        }
    }
    //字段属性，派生类支持的字段需设置此属性
    [AttributeUsage(AttributeTargets.Field)]
    public class BoolFieldAttr : BehaviorAttr
    {
        public BoolFieldAttr(string name, string desc) : base(name, desc)
        {
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class StringFieldAttr : BehaviorAttr
    {
        public StringFieldAttr(string name, string desc) : base(name, desc)
        {
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class IntFieldAttr : BehaviorAttr
    {
        /// <summary>
        /// Min, Max and Steps are printed as integer literals into the DesignerInteger attribute;
        /// the defaults int.MinValue and int.MaxValue give the designer the full int range.
        /// </summary>
        public int Min { get; set; }
        public int Max { get; set; }
        public int Steps { get; set; }
        /// <summary>
        /// Unit suffix text passed through as the last DesignerInteger argument, e.g. "%" for the
        /// QTE success rate on OperateItem.
        /// </summary>
        public string Uints { get; set; }

        /// <summary>
        /// Positional order as used on node fields is name, desc, min, max, steps, unit, so (…, 0,
        /// 100, 1, "%") gives Min 0, Max 100, Steps 1 and Uints "%".
        /// </summary>
        public IntFieldAttr(
            string name, string desc,
            int min = int.MinValue, int max = int.MaxValue,
            int steps = 1, string uints = "")
            : base(name, desc)
        {
            this.Min   = min;
            this.Max   = max;
            this.Steps = steps;
            this.Uints = uints;
        }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class DoubleFieldAttr : BehaviorAttr
    {
        /// <summary>
        /// ExportNodeFloatField prints each of these followed by an f suffix, so a Steps of 0.01
        /// becomes a float literal in the generated code.
        /// </summary>
        public float Min { get; set; }
        public float Max { get; set; }
        public float Steps { get; set; }
        /// <summary>
        /// Number of decimals the designer shows, printed as a bare integer after the step, e.g. 2
        /// for the WalkAround radius stepped by 0.01.
        /// </summary>
        public int Precision { get; set; }
        public string Uints { get; set; }

        public DoubleFieldAttr(
            string name, string desc,
            float min = float.MinValue, float max = float.MaxValue,
            float steps = 1f, int precision = 0, string uints = "")
            : base(name, desc)
        {
            this.Min   = min;
            this.Max   = max;
            this.Steps = steps;
            this.Precision = precision;
            this.Uints = uints;
        }
    }
    //枚举内元素索引需为自动增的且从0开始
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFieldAttr : BehaviorAttr
    {
        /// <summary>
        /// Must be the name of one of the enum's members: it is emitted as EnumType.DefaultItem to
        /// initialise the generated backing field.
        /// </summary>
        public string DefaultItem { get; set; }
        /// <summary>
        /// Member names left out of the generated copy of the enum; ExportNodeEnumField looks each
        /// name up with Array.IndexOf, which requires a non-null array.
        /// </summary>
        public string[] Exclude { get; set; }

        public EnumFieldAttr(string name, string desc, string defaultItem, string[] exclude)
            : base(name, desc)
        {
            this.DefaultItem = defaultItem;
            this.Exclude = exclude;
        }
    }

    //从程序生成设计器导入模块
    public class BehaviorNodeExportor
    {
        //程序中属性声明导出到行为树设计器的节点
        public static bool ExportDesignerNodes()
        {
            // Declared outside the try so the finally block can close whichever writer is still
            // open if a later step throws.
            StreamWriter sw = null;
            try
            {
                // Paths are relative to the process working directory; each file is overwritten
                // (append false) and written as UTF-8.
                sw = new StreamWriter("../tool/BrainiacDesigner/BrainiacCustomDesigner/Nodes/ConditionNodes.cs", false, new UTF8Encoding());
                //条件节点文件
                StringBuilder strBuilder = new StringBuilder();
                ExportNodes<Condition>(strBuilder);
                sw.Write(strBuilder.ToString());
                sw.Close();
                //动作节点文件
                sw = new StreamWriter("../tool/BrainiacDesigner/BrainiacCustomDesigner/Nodes/ActionNodes.cs", false, new UTF8Encoding());
                // Clears the shared builder so the action file does not also contain the condition
                // output.
                strBuilder.Remove(0, strBuilder.Length);
                ExportNodes<Action>(strBuilder);
                sw.Write(strBuilder.ToString());
                sw.Close();
                //修饰节点文件
                sw = new StreamWriter("../tool/BrainiacDesigner/BrainiacCustomDesigner/Nodes/DecoratorNodes.cs", false, new UTF8Encoding());
                strBuilder.Remove(0, strBuilder.Length);
                ExportNodes<Decorator>(strBuilder);
                sw.Write(strBuilder.ToString());
                sw.Close();

                // true is the only value returned; failures surface as exceptions instead.
                return true;
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                // After a normal run sw is the already-closed decorator writer, and closing a
                // StreamWriter a second time does nothing.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
        //导出行为树节点到行为树设计器
        public static void ExportNodes<T>(StringBuilder builder)
        {
            // Only the three node families have designer files; for any other T nothing is written
            // to the builder.
            if (typeof(T) != typeof(Condition)
                && typeof(T) != typeof(Action)
                && typeof(T) != typeof(Decorator))
            {
                return ;
            }
            //收集所有需导出的节点
            List<Type> nodes       = new List<Type>();
            List<Type> killerNodes = new List<Type>();
            List<Type> survNodes   = new List<Type>();
            // Types come from Assembly.GetCallingAssembly(); when reached through
            // ExportDesignerNodes that is the assembly holding this code.
            foreach(Type type in Assembly.GetCallingAssembly().GetTypes())
            {
                if (type.IsClass
                    && !type.IsAbstract
                    && type.IsSubclassOf(typeof(T)))
                {
                    // Inherited attributes are not searched (false), so each concrete node class
                    // needs its own BehaviorNodeAttr to be exported.
                    object[] objAry = type.GetCustomAttributes(typeof(BehaviorNodeAttr), false);
                    if (objAry.Length == 0)
                    {
                        continue ;
                    }
                    // The attribute does not allow multiple uses, so the first entry is the only
                    // one.
                    BehaviorNodeAttr attr = objAry[0] as BehaviorNodeAttr;
                    if (attr.Owner == BehaviorNodeOwner.Killer)
                    {
                        killerNodes.Add(type);
                    }
                    else if (attr.Owner == BehaviorNodeOwner.Survivor)
                    {
                        survNodes.Add(type);
                    }
                    else
                    {
                        nodes.Add(type);
                    }
                }
            }
            //通用，杀手和求生者节点导出到不同的namespace
            builder.AppendLine("using System.Collections.Generic;");
            builder.AppendLine("using Brainiac.Design.Nodes;");
            builder.AppendLine("using Brainiac.Design.Attributes;");
            builder.AppendLine("");
            builder.AppendLine("namespace BrainiacCustomDesigner.Nodes");
            builder.AppendLine("{");
            // typeof(T).Name becomes the base class of every generated node, e.g. Condition for
            // the condition pass.
            ExportNodesFields(nodes, typeof(T).Name, builder);
            builder.AppendLine("}\n");

            builder.AppendLine("namespace BrainiacCustomDesigner.Nodes.Killer");
            builder.AppendLine("{");
            ExportNodesFields(killerNodes, typeof(T).Name, builder);
            builder.AppendLine("}\n");

            builder.AppendLine("namespace BrainiacCustomDesigner.Nodes.Survivor");
            builder.AppendLine("{");
            ExportNodesFields(survNodes, typeof(T).Name, builder);
            builder.AppendLine("}\n");
        }

        /// <summary>
        /// Emits one designer class per type; it relies on every type in nodes having a
        /// BehaviorNodeAttr, which ExportNodes has already checked.
        /// </summary>
        public static void ExportNodesFields(List<Type> nodes, string nodeType, StringBuilder builder)
        {
            for(int i = 0 ; i < nodes.Count ; ++i)
            {
                Type type = nodes[i];
                //写类名
                builder.AppendFormat("    public class {0} : {1}\n", type.Name, nodeType);
                builder.AppendLine("    {");
                //名称和描述
                object[] objAry = type.GetCustomAttributes(typeof(BehaviorNodeAttr ), false);
                {
                    BehaviorNodeAttr attr = objAry[0] as BehaviorNodeAttr;
                    // Doubled braces in the format string produce a literal empty constructor
                    // body; the designer base receives the node's Name and Desc.
                    builder.AppendFormat("        public {0}() : base(\"{1}\", \"{2}\") {{ }}\n", type.Name, attr.Name, attr.Desc);
                }
                //写属性字段
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                // The position j is passed as the designer display index, so the order follows
                // what GetFields returns, which reflection does not guarantee to be declaration
                // order.
                for(int j = 0 ; j < fields.Length ; ++j)
                {
                    FieldInfo field = fields[j];
                    // Attributes other than the five field attribute types are ignored; a field
                    // carrying several of them is emitted once per matching attribute.
                    foreach(Attribute attr in field.GetCustomAttributes(typeof(Attribute), false))
                    {
                        if (attr is BoolFieldAttr)
                        {
                            ExportNodeBoolField(field, attr as BoolFieldAttr, j, builder);
                        }
                        else if (attr is StringFieldAttr)
                        {
                            ExportNodeStringField(field, attr as StringFieldAttr, j, builder);
                        }
                        else if (attr is IntFieldAttr)
                        {
                            ExportNodeIntegerField(field, attr as IntFieldAttr, j, builder);
                        }
                        else if (attr is DoubleFieldAttr)
                        {
                            ExportNodeFloatField(field, attr as DoubleFieldAttr, j, builder);
                        }
                        else if (attr is EnumFieldAttr)
                        {
                            ExportNodeEnumField(field, attr as EnumFieldAttr, j, builder);
                        }
                    }
                }
                builder.AppendLine("    }\n");
            }
        }

        /// <summary>
        /// Each writer emits a designer attribute line and then an auto-property named after the
        /// field, typed by the designer kind rather than by the field's own type.
        /// </summary>
        public static void ExportNodeBoolField(FieldInfo field, BoolFieldAttr attr, int index, StringBuilder builder)
        {
            builder.AppendFormat("        [DesignerBoolean(\"{0}\", \"{1}\", \"\", DesignerProperty.DisplayMode.Parameter, {2}, DesignerProperty.DesignerFlags.NoFlags)]\n",
                                  attr.Name, attr.Desc, index);
            builder.AppendFormat("        public bool {0} {{ get; set; }}\n",
                                  field.Name);
        }
        public static void ExportNodeStringField(FieldInfo field, StringFieldAttr attr, int index, StringBuilder builder)
        {
            builder.AppendFormat("        [DesignerString(\"{0}\", \"{1}\", \"\", DesignerProperty.DisplayMode.Parameter, {2}, DesignerProperty.DesignerFlags.NoFlags)]\n",
                                  attr.Name, attr.Desc, index);
            builder.AppendFormat("        public string {0} {{ get; set; }}\n",
                                  field.Name);
        }
        public static void ExportNodeIntegerField(FieldInfo field, IntFieldAttr attr, int index, StringBuilder builder)
        {
            // After the flags come the field name, Min, Max, Steps and the unit text, in that
            // order.
            builder.AppendFormat("        [DesignerInteger(\"{0}\", \"{1}\", \"\", DesignerProperty.DisplayMode.Parameter, {2}, DesignerProperty.DesignerFlags.NoFlags, \"{3}\", {4}, {5}, {6}, \"{7}\")]\n",
                                  attr.Name, attr.Desc, index, field.Name, attr.Min, attr.Max, attr.Steps, attr.Uints);
            builder.AppendFormat("        public int {0} {{ get; set; }}\n",
                                  field.Name);
        }
        public static void ExportNodeFloatField(FieldInfo field, DoubleFieldAttr attr, int index, StringBuilder builder)
        {
            // Min, Max and Steps get an f suffix so they compile as float literals; Precision is
            // printed bare as an int.
            builder.AppendFormat("        [DesignerFloat(\"{0}\", \"{1}\", \"\", DesignerProperty.DisplayMode.Parameter, {2}, DesignerProperty.DesignerFlags.NoFlags, \"{3}\", {4}f, {5}f, {6}f, {7}, \"{8}\")]\n",
                                  attr.Name, attr.Desc, index, field.Name, attr.Min, attr.Max, attr.Steps, attr.Precision, attr.Uints);
            builder.AppendFormat("        public float {0} {{ get; set; }}\n",
                                  field.Name);
        }
        public static void ExportNodeEnumField(FieldInfo field, EnumFieldAttr attr, int index, StringBuilder builder)
        {
            // The generated nested enum reuses the field type's simple name, so the designer code
            // defines its own enum rather than referring to the game's type.
            string enumType = field.FieldType.Name;
            builder.AppendFormat("        [DesignerEnum(\"{0}\", \"{1}\", \"\", DesignerProperty.DisplayMode.Parameter, {2}, DesignerProperty.DesignerFlags.NoFlags, null)]\n",
                                  attr.Name, attr.Desc, index);
            builder.AppendFormat("        public {0} {1} {{ get {{ return m{1}; }} set {{ m{1} = value; }} }}\n",
                                  enumType, field.Name);
            // DefaultItem must not be listed in Exclude, since excluded members are not emitted
            // into the generated enum.
            builder.AppendFormat("        private {0} m{1} = {0}.{2};\n",
                                  enumType, field.Name, attr.DefaultItem);
            builder.AppendFormat("        public enum {0}\n", enumType);
            builder.AppendFormat("        {{\n");
            // Names are copied without their values, in the order Enum.GetNames returns them, so
            // the designer enum numbers them 0, 1, 2…; excluding a member shifts every later one
            // down, e.g. excluding B from A=0, B=1, C=2 gives designer C=1.
            string[] enumNames = Enum.GetNames(field.FieldType);
            for (int i = 0 ; i < enumNames.Length ; ++i)
            {
                if (Array.IndexOf(attr.Exclude, enumNames[i]) == -1)
                {
                    builder.AppendFormat("            {0},\n", enumNames[i]);
                }
            }
            builder.AppendFormat("        }}\n");
        }
    }
}
