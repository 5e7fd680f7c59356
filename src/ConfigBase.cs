/*
 * Loads a tab-separated text table into an array of TConfigLine objects, matching header names to
 * public fields by reflection and converting each cell with ParseValue or ParseArray. When
 * m_keyName is set, Load also indexes the rows in one of three dictionaries, chosen by the key
 * field's type, and GetLine searches that dictionary. Export runs the converters in reverse
 * through AntiParseValue and AntiParseArray to produce text that Load accepts. Clone and
 * Load(ConfigBase) copy a table through that text round trip, while ReBuildDic indexes m_dataArr
 * without a Load.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// 导出类型限定：
/// 仅支持以下类型（及它们的数组形式）：
/// 
/// int
/// float
/// string
/// bool
/// enum
/// UnityEngine.Vector2
/// UnityEngine.Vector3
/// UnityEngine.Vector3[]
/// </summary>
public class ConfigBase<TConfigLine> : ScriptableObject, IConfig where TConfigLine : class
{
	#region 类型定义（顺便避免多字符串对比）
	/// <summary>
	/// Field types are compared against these cached Type objects by reference; enum fields are
	/// recognised by their BaseType being System.Enum rather than by equality.
	/// </summary>
	private static readonly System.Type TYPE_INT = typeof(int);
	private static readonly System.Type TYPE_BOOL = typeof(bool);
	private static readonly System.Type TYPE_FLOAT = typeof(float);
	private static readonly System.Type TYPE_STRING = typeof(string);
	private static readonly System.Type TYPE_VECTOR2 = typeof(Vector2);
	private static readonly System.Type TYPE_VECTOR3 = typeof(Vector3);
	private static readonly System.Type TYPE_VECTOR3_ARRAY = typeof(Vector3[]);
	private static readonly System.Type TYPE_ITEM = typeof(ItemInfo);
	private static readonly System.Type TYPE_ENUM = typeof(Enum);
	#endregion

	#region const
	/// <summary>
	/// Shared zero-length input, so an empty array cell yields a zero-length array instead of one
	/// empty element.
	/// </summary>
	private static readonly string[] ZERO_STRINGS_ARRAY = new string[0];

	private const char SPLIT_FIELD = '\t';		// 分割字段的字符
	private const char SPLIT_ARRAY = ';';		// 分割数组类型的字段内一维数组的字符
	private const char SPLIT_ARRAY_2 = ',';		// 分割数组类型的字段内二维数组的字符
	private const char SPLIT_SUB_ARRAY = '#';	// 数组有子数组时用的分割符，如 Vector3 数组

	// 用于异常报告
	public const int ERROR_CODE_SUCCESS = 0;
	/// <summary>
	/// Return codes of the parse and anti-parse helpers; Load and Export turn both failure codes
	/// into exceptions naming the row and column.
	/// </summary>
	public const int ERROR_CODE_PARSE_FAILED = 1;
	public const int ERROR_CODE_NOT_SUPPORT_TYPE = 2;
	#endregion

	//--------------------------------------------------
	public TConfigLine[] m_dataArr;                                    // 配置数据列表
	/// <summary>
	/// Kept so Export writes the same columns in the same order, including columns that matched no
	/// field, which come out as empty cells.
	/// </summary>
	public string[] m_fieldNames;                                    // 列的名称
	public string[] m_fieldComments;                                    // 列的备注
	/// <summary>
	/// Name of the field whose column indexes the rows; when empty, no dictionary is built for
	/// GetLine to search.
	/// </summary>
	public string m_keyName;
	/// <summary>
	/// Holds keys of any type other than int or string, and is the only dictionary ReBuildDic
	/// fills.
	/// </summary>
	private Dictionary<object, TConfigLine> m_dataDic;                        // 重新组织的数据字典（主键范围）

	/// <summary>
	/// InitDic creates one of the three dictionaries per call, and GetLine infers the key type from
	/// which dictionary is non-null.
	/// </summary>
	private Dictionary<int, TConfigLine> m_dataDic_int_key;
	private Dictionary<string, TConfigLine> m_dataDic_string_key;

	// 在某些时间会出现表头只有一行，有的有两行（加注释），用这个变量做个宏判断
	int m_dataStartLine = 2;


	protected ConfigBase(string keyName = "")
	{
		m_keyName = keyName;
	}
	/// <summary>
	/// Rebuilds the table from text: a header line, an optional comment line, then one data row per
	/// line. m_fieldNames and m_fieldComments are replaced before any rows are read, but m_dataArr
	/// only after every row has parsed, so a failing row throws and the previous rows stay in
	/// m_dataArr.
	/// </summary>
	public void Load(string content)
	{
		if (string.IsNullOrEmpty(content))
		{
			throw new Exception(GetErrorMsg("配置加载内容为空"));
		}

		List<string> lines = Util.StrToLines(content);
		int totalLine = lines.Count;

		// 判断大表头是否只有一行
		bool tableHeadTowLine = false;
		if (lines.Count > 1)
		{
			// A second line starting with //, a tab or a line break is treated as a comment row.
			// With a header ID Name, a second line //id name makes data start at index 2; if the
			// second line is already a row such as 1 Sword, data starts at 1.
			tableHeadTowLine = lines[1].StartsWith("//")
			|| lines[1].StartsWith("\t")
			|| lines[1].StartsWith("\r")
			|| lines[1].StartsWith("\n");
		}

		m_dataStartLine = tableHeadTowLine ? 2 : 1;

		// 初始化数据列表
		TConfigLine[] dataArr = new TConfigLine[totalLine - m_dataStartLine];

		// 这里缓存一份字段信息免得循环里老是要反射
		FieldInfo[] fs = typeof(TConfigLine).GetFields();

		// 处理第一行的字段信息
		string[] fieldNames = lines[0].Split(SPLIT_FIELD);
		// Stays -1 when no column carries the key name, which is rejected below whenever a key is
		// required.
		int keyIndex = -1;

		// 缓存一下字段信息和备注
		m_fieldNames = fieldNames;
		m_fieldComments = tableHeadTowLine ? lines[1].Split(SPLIT_FIELD) : null;

		// 处理字段信息
		bool atLeastOneFieldAcceptable = false;
		// Maps each column to the index of the same-named field in fs, or to -1. With columns ID,
		// Note, Name and fs holding ID then Name, this becomes [0, -1, 1].
		int[] colIndexToClsIndex = new int[fieldNames.Length];
		for (int i = 0; i < fieldNames.Length; i++)
		{
			bool acceptable = false;
			for (int j = 0; j < fs.Length; j++)
			{
				FieldInfo field = fs[j];
				// Names must match exactly, including case; two columns with the same name map to
				// one field, and the later column's value wins.
				if (fieldNames[i] == field.Name)
				{
					acceptable = true;
					colIndexToClsIndex[i] = j;

					// 如果是主键
					if (fieldNames[i] == m_keyName)
					{
						keyIndex = i;
					}

					break;
				}
			}

			if (!acceptable)
			{
				colIndexToClsIndex[i] = -1;
			}

			atLeastOneFieldAcceptable |= acceptable;
		}

		// 字段为空，或没有接受的字段
		if (fieldNames.Length == 0 || !atLeastOneFieldAcceptable)
		{
			throw new Exception(GetErrorMsg("配置格式错误"));
		}

		// 如果有主键
		if (!string.IsNullOrEmpty(m_keyName))
		{
			if (keyIndex == -1)
			{
				throw new Exception("类" + typeof(TConfigLine).ToString() + " 要加属性：" + m_keyName);
			}
			// The dictionary kind follows the key field's declared type, not the cell text.
			InitDic(fs[colIndexToClsIndex[keyIndex]].FieldType, totalLine);
		}

		// 数据处理
		for (int i = m_dataStartLine; i < totalLine; i++)
		{
			// 获取数据
			string line = lines[i];
			// A row shorter than the header leaves the missing fields at their constructed
			// defaults; only longer rows are rejected.
			string[] data = line.Split(SPLIT_FIELD);
			// TConfigLine needs a public parameterless constructor, or this throws at runtime,
			// since the class constraint does not demand one.
			TConfigLine configLine = Activator.CreateInstance<TConfigLine>();

			// 检验行数据是否过长
			if (data.Length > colIndexToClsIndex.Length)
			{
				// Row numbers in these messages are i + 1, the one-based line in the text, header
				// lines included.
				throw new Exception(GetErrorMsg("数据列数超过标题列数", i + 1));
			}

			// 取出主键
			object key = null;
			System.Type dicKeyType = null;
			for (int j = 0; j < data.Length; j++)
			{
				// 初始化数据
				string str = data[j];				// 数据字符串
				int clsIndex = colIndexToClsIndex[j];	// 对应的字段
												   // 忽略未知列
				if (str == null || clsIndex == -1)
				{
					continue;
				}

				object obj;							// 解析出来的数据
				int code;
				System.Type type = fs[clsIndex].FieldType;
				if (fs[clsIndex].FieldType.IsArray)
				{
					// Array cells split on ';' and each piece is parsed as the element type, so a
					// Vector3[] cell 1#2#3;4#5#6 gives two vectors.
					code = ParseArray(type.GetElementType(), string.IsNullOrEmpty(str) ? ZERO_STRINGS_ARRAY : str.Split(SPLIT_ARRAY), out obj);
				}
				else
				{
					code = ParseValue(type, str, out obj);
				}

				// 解析结果
				if (code == ERROR_CODE_SUCCESS)
				{
					fs[clsIndex].SetValue(configLine, obj);
				}
				else if (code == ERROR_CODE_PARSE_FAILED)
				{
					throw new Exception(GetErrorMsg("数据格式转换失败：" + str, i + 1, fieldNames[j],
						"你尝试将 [<color='yellow'>" + str + "</color>] 转成 [<color='yellow'>"
							+ type.Name + "</color>] 类型"));
				}
				else if (code == ERROR_CODE_NOT_SUPPORT_TYPE)
				{
					throw new Exception(GetErrorMsg("不支持的数据类型", i + 1, fieldNames[j], null));
				}

				// 记录主键
				if (j == keyIndex)
				{
					// The key comes from the parsed value, so the cell 007 in an int key column
					// indexes the row as 7.
					key = obj;
					dicKeyType = type;
				}
			}

			// Data rows are stored from index 0, offset by the number of header lines.
			dataArr.SetValue(configLine, i - m_dataStartLine);

			// 如果有主键
			if (!string.IsNullOrEmpty(m_keyName) && key != null)
			{
				// A row too short to reach the key column has no key and is stored without being
				// indexed.
				AddDic(dicKeyType, m_keyName, key, configLine);
			}
		}

		// 赋值
		m_dataArr = dataArr;
	}

	private void InitDic(System.Type keyType, int cnt)
	{
		// int and string keys get typed dictionaries, so lookups by those types need no boxing;
		// float, enum and other keys share the object-keyed one, where a boxed key matches only a
		// boxed key of the same type and value.
		if (keyType == TYPE_INT)
		{
			m_dataDic_int_key = new Dictionary<int, TConfigLine>();
		}
		else if (keyType == TYPE_STRING)
		{
			m_dataDic_string_key = new Dictionary<string, TConfigLine>();
		}
		else
		{
			m_dataDic = new Dictionary<object, TConfigLine>();
		}
	}

	/// <summary>
	/// A repeated key throws; the key value is passed where the row number normally goes in the
	/// message.
	/// </summary>
	void AddDic(System.Type keyType, string keyName, object key, TConfigLine configLine)
	{
		if (keyType == TYPE_INT)
		{
			int tmp = (int)key;
			if (m_dataDic_int_key.ContainsKey(tmp))
			{
				throw new Exception(GetErrorMsg("配置文件的主键重复", key, keyName));
			}
			m_dataDic_int_key.Add((int)key, configLine);
		}
		else if (keyType == TYPE_STRING)
		{
			string tmp = (string)key;
			if (m_dataDic_string_key.ContainsKey(tmp))
			{
				throw new Exception(GetErrorMsg("配置文件的主键重复", key, keyName));
			}
			m_dataDic_string_key.Add((string)key, configLine);
		}
		else
		{
			if (m_dataDic.ContainsKey(key))
			{
				throw new Exception(GetErrorMsg("配置文件的主键重复", key, keyName));
			}
			m_dataDic.Add(key, configLine);
		}
	}

	public void Load(ConfigBase<TConfigLine> config)
	{
		this.Load(config.Export());
	}
	/// <summary>
	/// Searches whichever dictionary exists, int first. Against a string-keyed table the int
	/// becomes text, so 5 finds the row keyed "5"; in the object dictionary the boxed int matches
	/// only int keys, such as those ReBuildDic stores. Returns null when the key is absent or the
	/// table has no key.
	/// </summary>
	public TConfigLine GetLine(int key)
	{
		TConfigLine ret = default(TConfigLine);

		if (m_dataDic_int_key != null)
		{
			m_dataDic_int_key.TryGetValue(key, out ret);
			return ret;
		}
		else if (m_dataDic_string_key != null)
		{
			Logger.Error("传入GetLine的key类型与定义类型不一致: " + typeof(TConfigLine).ToString());
			string tmp = key.ToString();
			if (!m_dataDic_string_key.ContainsKey(tmp))
				return default(TConfigLine);
			return m_dataDic_string_key[tmp];
		}
		else if (m_dataDic != null)
		{
			Logger.Error("传入GetLine的key类型与定义类型不一致:" + typeof(TConfigLine).ToString());
			if (!m_dataDic.ContainsKey(key))
				return default(TConfigLine);
			return m_dataDic[key];
		}
		return default(TConfigLine);
	}
	/// <summary>
	/// Mirror of GetLine(int): string-keyed tables are searched directly and int-keyed ones after
	/// parsing the text, so "5" finds the row keyed 5.
	/// </summary>
	public TConfigLine GetLine(string key)
	{
		TConfigLine ret = default(TConfigLine);

		if (m_dataDic_string_key != null)
		{
			m_dataDic_string_key.TryGetValue(key, out ret);
			return ret;
		}
		else if (m_dataDic_int_key != null)
		{
			Logger.Error("传入GetLine的key类型与定义类型不一致: " + typeof(TConfigLine).ToString());
			int tmp = -1;
			int.TryParse(key, out tmp);
			if (!m_dataDic_int_key.ContainsKey(tmp))
				return default(TConfigLine);
			return m_dataDic_int_key[tmp];
		}
		else if (m_dataDic != null)
		{
			Logger.Error("传入GetLine的key类型与定义类型不一致:" + typeof(TConfigLine).ToString());
			if (!m_dataDic.ContainsKey(key))
				return default(TConfigLine);
			return m_dataDic[key];
		}
		return default(TConfigLine);
	}

	/// <summary>
	/// Builds the object-keyed dictionary from m_dataArr, reading the key field through reflection,
	/// for rows that exist without a Load. GetLine checks the typed dictionaries first, so it
	/// reaches this index only while they are null.
	/// </summary>
	public void ReBuildDic()
	{
		// Without a key name or any rows there is nothing to index, and any earlier dictionary is
		// left as it is.
		if (string.IsNullOrEmpty(m_keyName) || m_dataArr == null || m_dataArr.Length == 0)
		{
			return;
		}

		// 做个字典映射
		m_dataDic = new Dictionary<object, TConfigLine>();
		FieldInfo targetField = typeof(TConfigLine).GetField(m_keyName);
		for (int i = 0; i < m_dataArr.Length; i++)
		{
			object key = targetField.GetValue(m_dataArr[i]);
			if (m_dataDic.ContainsKey(key))
			{
				throw new Exception(GetErrorMsg("配置文件的主键重复", key));
			}
			m_dataDic.Add(key, m_dataArr[i]);
		}
	}

	/// <summary>
	/// 导出
	/// </summary>
	/// <returns>The export.</returns>
	public string Export()
	{
		// Writes text in the layout Load reads: the header, the comment row if one was loaded,
		// then one tab-separated line per row.
		StringBuilder builder = new StringBuilder();
		FieldInfo[] fs = typeof(TConfigLine).GetFields();

		// 处理第一行的字段头
		string[] title = m_fieldNames;

		// 如果为空需要自己填充
		if (title == null)
		{
			// Without stored names, every public field becomes a column in GetFields order.
			title = new string[fs.Length];
			for (int i = 0; i < title.Length; i++)
			{
				title[i] = fs[i].Name;
			}
		}

		// 构建 列索引
		int[] colIndexToClsIndex = new int[title.Length];
		for (int i = 0; i < title.Length; i++)
		{
			bool acceptable = false;
			for (int j = 0; j < fs.Length; j++)
			{
				FieldInfo field = fs[j];
				if (title[i] == field.Name)
				{
					acceptable = true;
					colIndexToClsIndex[i] = j;
					break;
				}
			}
			if (!acceptable)
			{
				colIndexToClsIndex[i] = -1;
			}
		}

		// 添加消息头
		AppendLine(builder, title);
		// 如果存在备注则添加备注
		if (m_fieldComments != null)
		{
			// Comment rows were recognised on load by their leading // or whitespace, so writing
			// them back unchanged lets Load recognise them again.
			AppendLine(builder, m_fieldComments);
		}

		// 遍历数据
		for (int i = 0; i < m_dataArr.Length; i++)
		{
			int error = ERROR_CODE_SUCCESS;

			// Columns with no matching field stay null here and come out as empty cells.
			string[] content = new string[title.Length];
			for (int j = 0; j < title.Length; j++)
			{
				int clsIndex = colIndexToClsIndex[j];
				if (clsIndex != -1)
				{
					string str;
					object obj = fs[clsIndex].GetValue(m_dataArr[i]);
					System.Type type = fs[clsIndex].FieldType;
					if (type.IsArray)
					{
						// A null array field exports as an empty cell and loads back as a
						// zero-length array.
						error = AntiParseArray(type.GetElementType(), (Array)obj, out str);
					}
					else
					{
						error = AntiParseValue(type, obj, out str);
					}

					// 解析结果
					if (error == ERROR_CODE_SUCCESS)
					{
						content[j] = str;
					}
					else if (error == ERROR_CODE_PARSE_FAILED)
					{
						// Here the row number is the data index plus one, not the line in the
						// text.
						throw new Exception(GetErrorMsg("数据格式转换失败", i + 1, title[j],
							"你尝试将 [<color='yellow'>" + obj + "</color>] 转成 [<color='yellow'>"
								+ type.Name + "</color>] 类型"));
					}
					else if (error == ERROR_CODE_NOT_SUPPORT_TYPE)
					{
						throw new Exception(GetErrorMsg("不支持的数据类型", i + 1, title[j]));
					}
				}
			}

			// 添加消息内容
			AppendLine(builder, content);
		}

		return builder.ToString();
	}

	public object Clone()
	{
		// The copy is a new instance of the same runtime type, filled from exported text, so only
		// values that survive Export carry over; m_keyName is not copied and comes from the new
		// instance's own construction.
		ConfigBase<TConfigLine> cloneObj = ScriptableObject.CreateInstance(this.GetType()) as ConfigBase<TConfigLine>;
		cloneObj.Load(this.Export());
		return cloneObj;
	}

	/// <summary>
	/// Joins cells with tabs and ends the line with \r\n; a null cell appends nothing and leaves
	/// the tabs around it.
	/// </summary>
	private void AppendLine(StringBuilder sb, string[] data)
	{
		for (int i = 0; i < data.Length; i++)
		{
			if (i > 0)
			{
				sb.Append(SPLIT_FIELD);
			}
			sb.Append(data[i]);
		}
		sb.Append("\r\n");
	}

	//-----------------------------------------------
	// 清除只要不需要保留的数据应用程序资源。
	public void Clear()
	{
		// Array slots are nulled in place rather than the array being dropped, so any other holder
		// of this array also sees them empty. The dictionaries are emptied but kept, so GetLine
		// returns null afterwards.
		m_fieldNames = null;
		m_fieldComments = null;
		m_keyName = null;

		// 重要：把数据列表清空，必须对每个数据进行清空，而不是直接丢弃
		if (m_dataArr != null)
		{
			for (int i = 0; i < m_dataArr.Length; i++)
			{
				m_dataArr[i] = null;
			}
		}

		// 清空字典
		if (m_dataDic != null)
		{
			m_dataDic.Clear();
		}
		if (m_dataDic_int_key != null)
		{
			m_dataDic_int_key.Clear();
		}
		if (m_dataDic_string_key != null)
		{
			m_dataDic_string_key.Clear();
		}
	}


	#region 构建
	/// <summary>
	/// Converts one cell to the given type and returns a code. An empty cell gives 0, false, zero
	/// vectors or a null item with success, but an empty enum cell fails.
	/// </summary>
	private static int ParseValue(System.Type type, string value, out object result)
	{
		bool success = true;
		if (type == TYPE_STRING)
		{
			result = value;
		}
		else if (type == TYPE_INT)
		{
			int tmp = 0;
			if (!string.IsNullOrEmpty(value))
			{
				success = int.TryParse(value, out tmp);
			}
			result = tmp;
		}
		else if (type == TYPE_FLOAT)
		{
			float tmp = 0f;
			if (!string.IsNullOrEmpty(value))
			{
				success = float.TryParse(value, out tmp);
			}
			result = tmp;
		}
		else if (type == TYPE_BOOL)
		{
			bool tmp = false;
			if (!string.IsNullOrEmpty(value))
			{
				success = bool.TryParse(value, out tmp);
			}
			result = tmp;
		}
		else if (type.BaseType == TYPE_ENUM)
		{
			Enum ev;
			try
			{
				// Names are case-sensitive, and numeric text such as 2 parses to the enum value 2
				// even when no member is named for it.
				ev = Enum.Parse(type, value, false) as Enum;
			}
			catch (Exception)
			{
				ev = null;
				success = false;
			}
			result = ev;
		}
		else if (type == TYPE_VECTOR2)
		{
			Vector2 tmp = new Vector2();
			if (!string.IsNullOrEmpty(value))
			{
				float f;
				//兼容老配置 ；  与#
				char charSplit = SPLIT_SUB_ARRAY;
				// Components are split on '#', or on ';' when no '#' appears, so 1.5#2 and 1.5;2
				// both give (1.5, 2). Inside array fields, ';' has already split the elements, so
				// only '#' works there.
				if (value.IndexOf(SPLIT_SUB_ARRAY) == -1)
				{
					charSplit = SPLIT_ARRAY;
				}
				string[] strArr = value.Split(charSplit);
				// Any other component count fails; a component that fails to parse leaves 0 in
				// that coordinate.
				if (strArr.Length == 2)
				{
					success &= float.TryParse(strArr[0], out f);
					tmp.x = f;
					success &= float.TryParse(strArr[1], out f);
					tmp.y = f;
				}
				else
				{
					success = false;
				}
			}
			result = tmp;
		}
		else if (type == TYPE_VECTOR3)
		{
			Vector3 tmp = new Vector3();
			if (!string.IsNullOrEmpty(value))
			{
				//兼容老配置 ；  与#
				char charSplit = SPLIT_SUB_ARRAY;
				if (value.IndexOf(SPLIT_SUB_ARRAY) == -1)
				{
					charSplit = SPLIT_ARRAY;
				}
				string[] strArr = value.Split(charSplit);
				// Same separators as Vector2, with exactly three components required.
				if (strArr.Length == 3)
				{
					success &= float.TryParse(strArr[0], out tmp.x);
					success &= float.TryParse(strArr[1], out tmp.y);
					success &= float.TryParse(strArr[2], out tmp.z);
				}
				else
				{
					success = false;
				}
			}
			result = tmp;
		}
		else if (type == TYPE_VECTOR3_ARRAY)
		{
			// Vectors are separated by ',' and components by '#' only; 1#2#3,,4#5#6 gives three
			// vectors, with the empty middle one left at zero.
			string[] strVectorArr = value.Split(SPLIT_ARRAY_2);
			if (!string.IsNullOrEmpty(value) && strVectorArr.Length > 0)
			{
				Vector3[] vectorArr = new Vector3[strVectorArr.Length];
				for (int i = 0, iMax = strVectorArr.Length; i < iMax; i++)
				{
					if (!string.IsNullOrEmpty(strVectorArr[i]))
					{
						string str = strVectorArr[i];
						char charSplit = SPLIT_SUB_ARRAY;
						string[] strArr = str.Split(charSplit);

						Vector3 tmp = new Vector3();
						if (strArr.Length == 3)
						{
							success &= float.TryParse(strArr[0], out tmp.x);
							success &= float.TryParse(strArr[1], out tmp.y);
							success &= float.TryParse(strArr[2], out tmp.z);
							vectorArr[i] = tmp;
						}
						else
						{
							success = false;
						}
					}
				}
				result = vectorArr;
			}
			else
			{
				result = new Vector3[0];
			}
		}
		else if (type == TYPE_ITEM)
		{
			if (!string.IsNullOrEmpty(value))
			{
				ItemInfo item = new ItemInfo();
				char charSplit = SPLIT_SUB_ARRAY;
				if (value.IndexOf(SPLIT_SUB_ARRAY) == -1)
				{
					charSplit = SPLIT_ARRAY;
				}
				string[] strArr = value.Split(charSplit);
				// Expects an ID and a count, with an optional third float day; 1001#5 gives ID
				// 1001 and count 5 with day at its default, and parts past the third are ignored.
				if (strArr.Length >= 2)
				{
					success &= int.TryParse(strArr[0], out item.ID);
					success &= int.TryParse(strArr[1], out item.cnt);
					if(strArr.Length > 2)
					{
						success &= float.TryParse(strArr[2], out item.day);
					}
				}
				else
				{
					success = false;
				}
				result = item;
			}
			else
			{
				// An empty cell leaves the field null rather than an empty item.
				result = null;
			}
		}
		else
		{
			result = null;
			// Unsupported types return at once, so the success flag is never consulted.
			return ERROR_CODE_NOT_SUPPORT_TYPE;
		}

		if (!success)
		{
			return ERROR_CODE_PARSE_FAILED;
		}

		return ERROR_CODE_SUCCESS;
	}

	/// <summary>
	/// Builds an array of eleType from strings that are already split. Jagged element types recurse
	/// with '#' as the inner separator, so an int[][] cell 1#2;3 becomes [[1, 2], [3]]. Parsing
	/// stops at the first failing element and returns its code with the partly filled array.
	/// </summary>
	private static int ParseArray(System.Type eleType, string[] values, out object result)
	{
		object val;
		int code = ERROR_CODE_SUCCESS;
		Array target = Array.CreateInstance(eleType, values.Length);

		for (int i = 0; i < target.Length; i++)
		{
			if (eleType.IsArray)
				code = ParseArray(eleType.GetElementType(), string.IsNullOrEmpty(values[i]) ? ZERO_STRINGS_ARRAY : values[i].Split(SPLIT_SUB_ARRAY), out val);
			else
				code = ParseValue(eleType, values[i], out val);

			if (code != ERROR_CODE_SUCCESS)
			{
				break;
			}
			target.SetValue(val, i);
		}

		result = target;

		return code;
	}

	/// <summary>
	/// Same as ParseArray, but converts each string directly, with no handling of nested arrays.
	/// </summary>
	private static int ParseArray2(System.Type eleType, string[] values, out object result)
	{
		object val;
		int code = ERROR_CODE_SUCCESS;
		Array target = Array.CreateInstance(eleType, values.Length);

		for (int i = 0; i < target.Length; i++)
		{
			code = ParseValue(eleType, values[i], out  val);
			if (code != ERROR_CODE_SUCCESS)
			{
				break;
			}
			target.SetValue(val, i);
		}

		result = target;

		return code;
	}

	#endregion

	#region 反构建
	/// <summary>
	/// Inverse of ParseValue, producing text that ParseValue reads back; a null result becomes an
	/// empty cell.
	/// </summary>
	private static int AntiParseValue(System.Type type, object value, out string result)
	{
		result = null;
		if (type == TYPE_STRING)
		{
			result = (string)value;
		}
		else if (type == TYPE_INT)
		{
			result = value.ToString();
		}
		else if (type == TYPE_FLOAT)
		{
			result = value.ToString();
		}
		else if (type == TYPE_BOOL)
		{
			// bool.TryParse ignores case, so the upper-case text reads back.
			result = ((bool)value) ? "TRUE" : "FALSE";
		}
		else if (type.BaseType == TYPE_ENUM)
		{
			// Enum names are written as declared, so the case-sensitive Enum.Parse reads them back.
			result = value.ToString();
		}
		else if (type == TYPE_VECTOR2)
		{
			if (value != null)
			{
				Vector2 val = (Vector2)value;
				// '#' is the separator ParseValue tries first, and it stays valid inside array
				// cells that are split on ';'.
				result = string.Format("{0}#{1}", val.x, val.y);
			}
			else
			{
				result = null;
			}
		}
		else if (type == TYPE_VECTOR3)
		{
			if (value != null)
			{
				Vector3 val = (Vector3)value;
				result = string.Format("{0}#{1}#{2}", val.x, val.y, val.z);
			}
			else
			{
				result = null;
			}
		}
		else if (type == TYPE_VECTOR3_ARRAY)
		{
			if (value != null)
			{
				Vector3[] val = (Vector3[])value;
				if (val == null || val.Length == 0)
				{
					result = null;
				}
				else
				{
					result = "";
					for (int i = 0, iMax = val.Length; i < iMax; i++)
					{
						if (i != 0)
						{
							result += SPLIT_ARRAY_2;
						}
						// [(1,2,3), (4,5,6)] becomes 1#2#3,4#5#6.
						result += string.Format("{0}#{1}#{2}", val[i].x, val[i].y, val[i].z);
					}
				}
			}
			else
			{
				result = null;
			}
		}
		else if (type == TYPE_ITEM)
		{
			if (value != null)
			{
				ItemInfo item = (ItemInfo)value;
				// A zero day is left out, giving ID#cnt, which reads back with day at its default.
				if(item.day == 0)
					result = string.Format("{0}#{1}", item.ID, item.cnt);
				else
					result = string.Format("{0}#{1}#{2}", item.ID, item.cnt, item.day);
			}
			else
			{
				result = null;
			}
		}
		else
		{
			result = null;
			return ERROR_CODE_NOT_SUPPORT_TYPE;
		}

		return ERROR_CODE_SUCCESS;
	}

	private static int AntiParseArray(System.Type eleType, Array values, out string result)
	{
		StringBuilder builder = new StringBuilder();
		int code = ERROR_CODE_SUCCESS;

		// A null array returns null, which Export writes as an empty cell, the same text a
		// zero-length array produces.
		if (values == null)
		{
			result = null;
			return code;
		}

		for (int i = 0; i < values.Length; i++)
		{
			string val;
			if (eleType.IsArray)
			{
				// Inner arrays are joined with "#", the separator ParseArray splits them on.
				code = AntiParseArray(eleType.GetElementType(), (Array)values.GetValue(i), out val);
				if (val != null)
				{
					// For the int[][] value [[1, 2], [3]], the inner text 1;2 becomes 1#2 and the
					// result is 1#2;3, the same cell ParseArray splits back.
					val = val.Replace(SPLIT_ARRAY, SPLIT_SUB_ARRAY);
				}
			}
			else
			{
				code = AntiParseValue(eleType, values.GetValue(i), out  val);
			}
			// Stops at the first failing element and returns the partial text with the code.
			if (code != ERROR_CODE_SUCCESS)
			{
				break;
			}
			if (i > 0)
			{
				builder.Append(SPLIT_ARRAY);
			}
			builder.Append(val);
		}

		result = builder.ToString();

		return code;
	}

	#endregion

	/// <summary>
	/// Formats a tagged message with the config type, row, column and detail; null arguments print
	/// as empty.
	/// </summary>
	static string GetErrorMsg(string message, object row = null, object field = null, string content = null)
	{
		return string.Format("【配置】{0} {1} 行:{2} 列:{3}\n{4}", message, typeof(TConfigLine)
			, row, field, content);
	}
}
