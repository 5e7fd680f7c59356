/*
 * Loads tab-separated tables, held as strings in LogicUtil.TxtCfg, into arrays of row objects by
 * reflection. ConfigText.Load first turns the header row into one field descriptor per column. It
 * then builds a TLine from each data row, splitting array cells recursively. ConfigTextKey also
 * fills a dictionary from a chosen key field to each row as rows are read, so Load must run before
 * any lookup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Logic;

namespace Logic
{
    /// <summary>
    /// 用于各种配置表读取的类定义
    /// 
    /// 所有要读取的配置表结构体都需符合以下规则：
    /// 1. 字段一律使用公开的非静态字段，属性读写不对使用权限及数据格式作出要求。
    /// 2. 支持所有C#KEYWORDS，但是值类型只支持bool,int,float,double,string,public enum，以及上述类型的数组（一维）
    ///     a) 如果配置项是数组类型，需要变量名后增加“[]”关键字
    ///     
    /// 隐式规则：
    /// 1. [RESERVED]为系统保留字段
    /// 2. [#]开头的字段是注释行，可以添加显示注释使用
    /// </summary>
    /// 
    #region 通用接口
    //所有配置接口类型的基类
    abstract class IConfig
    {
        protected string mFileName;
        public string FileName
        {
            get { return mFileName; }
        } 

        public virtual void Load(string fileName)
        {
            mFileName = fileName;
        }

        /// <summary>
        /// Load does not call this, so whoever loads a table must call it afterwards for derived
        /// indexes, such as ConfigBehaviorScore's, to exist.
        /// </summary>
        public virtual void OnLoaded()
        {
        }
    }

    //文本格式的配置文件生成
    class ConfigText<TLine> : IConfig where TLine : new()
    {
        /// <summary>
        /// Rows in file order. This stays null until Load runs, so Count throws before then.
        /// </summary>
        protected TLine[] mDataAry;

        public TLine[] All
        {
            get { return mDataAry; }
        }

        public int Count
        {
            get { return mDataAry.Length; }
        }

        public override void Load(string fileName)
        {
            base.Load(fileName);

            string txt;
            if (!LogicUtil.TxtCfg.TryGetValue(fileName, out txt))          //配置表统一改为解析内嵌的csv字符串
            {
                throw new Exception("无法读取配置文件：" + fileName);
            }          
            StringReader reader = new StringReader(txt);
            string line;
            int rowNum = 0;
            _FieldInfo[] readFields = null;
            List<TLine> dataList = new List<TLine>();
            while ((line = reader.ReadLine()) != null)
            {
                ++rowNum;
                // Trim also strips tabs, so the first cell of a row must not be blank or every
                // later cell shifts one column left.
                line = line.Trim();
                // Only lines starting with "//" are skipped. A blank line is not skipped, and
                // after the header it becomes a row whose fields all keep their defaults.
                if (line.StartsWith("//"))
                    continue;
                string[] datas = line.Split('\t');
                // The first line that is not a comment is the header naming one field per column;
                // every later line is a data row.
                if (readFields == null)
                {
                    readFields = ReadFieldInfo(datas);
                }
                else
                {
                    dataList.Add(ReadRow(rowNum, readFields, datas));
                }
            }
            mDataAry = dataList.ToArray();
        }

        /// <summary>
        /// Reads only up to the shorter of the header and the row. It skips columns that have no
        /// matching field and blank cells, leaving those fields at their declared values. Fields
        /// whose header ended in "[]" gather one element per column and are assigned once at the
        /// end.
        /// </summary>
        protected virtual TLine ReadRow(int rowNum, _FieldInfo[] fields, string[] datas)
        {
            var line = new TLine();
            var arryMap = new Dictionary<FieldInfo, ArrayList>();
            int fCnt = Math.Min(datas.Length, fields.Length);
            for (int i = 0; i < fCnt; ++i)
            {
                _FieldInfo field = fields[i];

                if (field == null)
                    continue;
                string data = datas[i].Trim();
                if (data == "")
                {
                    continue;
                }

                object val;
                try
                {
                    val = ReadField(field, data, 0);
                }
                catch(Exception e)
                {
                    // Reports the file, row, column name, cell text and target type. It prefers
                    // the inner exception, which is what a Parse called through reflection wraps.
                    throw new Exception(string.Format("配置文件<{0}> [{1}]行[{2}]列，“{3}”无法转换为类型“{4}”\r\n{5}", mFileName, rowNum, field.name, data, field.field.FieldType.Name,
                            e.InnerException ?? e));
                }

                if (field.dynary)
                {
                    ArrayList arrayList;
                    if (!arryMap.TryGetValue(field.field, out arrayList))
                    {
                        arryMap.Add(field.field, arrayList = new ArrayList());
                    }
                    arrayList.Add(val);                   
                }
                else
                {                         
                    field.field.SetValue(line, val);
                }
            }
            //生成动态数组字段
            foreach (KeyValuePair<FieldInfo, ArrayList> pair in arryMap)
            {
                // Converts each gathered ArrayList to a typed array. For example, two columns
                // named X[] holding 3 and 7 give {3, 7}; a blank cell adds nothing, so later
                // elements move up.
                pair.Key.SetValue(line, pair.Value.ToArray(pair.Key.FieldType.GetElementType()));
            }

            return line;
        }

        /// <summary>
        /// Separators by nesting depth: ';' for the outermost level, then '#', then ','. This
        /// limits arrays to three split levels.
        /// </summary>
        static private readonly char[] SPLIT_ARRAY = new char[] { ';', '#', ',' };

        /// <summary>
        /// Splits on the separator for arrayLevel and recurses until field.array levels are used,
        /// then parses the leaf text. For example, an int[][] field holding "1#2;3#4" splits on ';'
        /// and then on '#', giving {{1,2},{3,4}}.
        /// </summary>
        private object ReadField(_FieldInfo field, string data, int arrayLevel)
        {                           
            if (arrayLevel >= field.array)
            {
                return field.parse(null, new object[] { data });
            }

            string[] datas = data.Split(SPLIT_ARRAY[arrayLevel]);
            Type eleType = field.field.FieldType;
            // A "[]" field's type has an extra outer level filled by separate columns, so one more
            // element step is taken for it.
            for (int j = arrayLevel + (field.dynary ? 2 : 1); j > 0; --j)
                eleType = eleType.GetElementType();

            var val2sArray = Array.CreateInstance(eleType, datas.Length);
            for (int j = 0; j < datas.Length; ++j)
            {
                val2sArray.SetValue(ReadField(field, datas[j], arrayLevel + 1), j);
            }

            return val2sArray;
        }   

        private object _ReadString(object a, object[] args)
        {
            return args[0] as string;
        }


        #region FIELD INFO
        protected class _FieldInfo
        {
            public string name;
            public bool dynary; //是否动态数组字段
            public int array;           //静态数组的维数
            public FieldInfo field;
            public delegate object ParseFunc(object obj, object[] parameters); 
            public ParseFunc parse;
        }

        /// <summary>
        /// Turns header names into descriptors. A column that names no field of TLine leaves a null
        /// entry, which ReadRow skips.
        /// </summary>
        private _FieldInfo[] ReadFieldInfo(string[] names)
        {
            _FieldInfo[] fields = new _FieldInfo[names.Length];
            for (int i = 0; i < names.Length; ++i )
            {                
                var field = new _FieldInfo();
                field.name = names[i];

                if (field.name.EndsWith("[]"))
                {
                    field.name = field.name.Substring(0, field.name.Length - 2);
                    field.dynary = true;
                    // Starts at -1 so the outermost array level, which separate columns fill, is
                    // not counted as a split level.
                    field.array = -1;
                }
                field.field = typeof(TLine).GetField(field.name);
                if (field.field == null)
                    continue;

                Type type = field.field.FieldType;
                while (type.IsArray)
                {
                    if (field.array >= SPLIT_ARRAY.Length)
                        throw new Exception(string.Format("配置项字段[{0}.{1}] 过多的数组层次！", typeof(TLine).Name, field.field.Name));

                    type = type.GetElementType();
                    ++field.array;
                }
                if (field.array < 0)
                    throw new Exception(string.Format("配置项字段[{0}.{1}] 不是数组，无法使用[]！", typeof(TLine).Name, field.field.Name));
                

                //如果是字符串直接赋值                
                if (type == typeof (string))
                {
                    field.parse = _ReadString;
                }
                else if (type.IsEnum)
                {
                    // type is declared inside the loop, so each lambda captures its own field's
                    // enum type. Enum.Parse accepts member names or numbers and throws on any
                    // other text.
                    field.parse = (obj, parameters) => Enum.Parse(type, parameters[0] as string);
                }
                else
                {
                    // Any other type needs a public Parse(string). It is invoked with no instance,
                    // so it must be static.
                    MethodInfo parseMethod = type.GetMethod("Parse", new Type[] { typeof(string) });
                    if (parseMethod == null)
                    {
                        throw new Exception(string.Format("配置项字段[{0}.{1}] 不支持的数据类型：{2}", typeof(TLine).Name, field.field.Name, type));
                    }                    
                    field.parse = parseMethod.Invoke;                           
                }

                fields[i] = field;
            }
            return fields;
        }
        #endregion
    }

    //文本格式的配置文件生成，可以根据模板快速生成类似的行
    class ConfigTextKey<TLine, TKey> : ConfigText<TLine> where TLine : new()
    {
        /// <summary>
        /// Maps each key to its row and is filled while rows are read; Load creates a new one each
        /// time.
        /// </summary>
        protected Dictionary<TKey, TLine> mDataDic;

        protected delegate object GetValueFunc(object obj);
        protected GetValueFunc mGetKey;        

        /// <summary>
        /// Resolves the key field once and requires its type to equal TKey. An enum field is also
        /// accepted when TKey is int, which relies on a boxed enum unboxing as int.
        /// </summary>
        protected ConfigTextKey(string key)
        {
            FieldInfo keyField = typeof(TLine).GetField(key);
            if (keyField == null)
            {
                throw new Exception(string.Format("配置项[{0}]不含Key字段[{1}]", typeof(TLine).Name, key));
            }
            if (keyField.FieldType != typeof(TKey))
            {
                if (keyField.FieldType.IsEnum && typeof(TKey) == typeof(int))
                {
                    //兼容下枚举转Int
                }
                else
                {
                    throw new Exception(string.Format("配置项字段[{0}.{1}]与Key类型不符", typeof(TLine).Name, key));
                }
            }

            mGetKey = keyField.GetValue;           
        }

        public override void Load(string fileName)
        {
            // Must be created before base.Load, because base.Load calls the overridden ReadRow,
            // which adds to this dictionary.
            mDataDic = new Dictionary<TKey, TLine>();
            base.Load(fileName);
        }

        protected override TLine ReadRow(int rowNum, _FieldInfo[] fields, string[] datas)
        {
            TLine line = base.ReadRow(rowNum, fields, datas);
            // A blank key cell leaves the field's default; for string keys that is null, and
            // ContainsKey throws on null.
            TKey key = (TKey)mGetKey(line);
            // A duplicate key aborts the whole load and reports the row number; it never
            // overwrites the earlier row.
            if (mDataDic.ContainsKey(key))
            {
                throw new Exception(string.Format("配置文件<{0}> [{1}]行，Key值重复“{2}”", mFileName, rowNum, key));
            }
            mDataDic.Add(key, line);
            return line;
        }

        public TLine this[TKey key]
        {
            // Throws for a missing key; use TryGet or Has when the key may be absent.
            get { return mDataDic[key]; }
        }

        public bool Has(TKey key)
        {
            return mDataDic.ContainsKey(key);
        }

        public bool TryGet(TKey key, out TLine line)
        {
            return mDataDic.TryGetValue(key, out line);
        }
    }
    #endregion
}

#region AudioClip.txt
class ConfigAudioClipLine
{
    public string ClipName;
    public int MinDistance;
    public int MaxDistance;
    public float MinDistanceVolume;
    public float MaxDistanceVolume;
    public float VolumeScale;
}

class ConfigAudioClip : ConfigTextKey<ConfigAudioClipLine, string>
{
    public ConfigAudioClip()
        : base("ClipName")
    {
    }
}
#endregion
