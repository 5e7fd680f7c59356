/*
 * Holds one node of a nested menu tree, where children are further nodes found by name. Each
 * item's name, default input text, callback, type and radio state sit at the same index across
 * parallel lists. AddItem and RemoveItem keep those lists aligned and keep itemRadioIndexMapping
 * pointing at current indices. Execute passes parsed input to an item's write callback, and the
 * Read methods copy current values back into the stored text.
 */
using System.Collections.Generic;
using UnityEngine;

public class GMNode {
    public string name = "GMNode";
    public List<string> itemNames = new List<string>();
    public List<string> itemDefaultInputs = new List<string>();
    public List<bool> itemHorizontals = new List<bool>();
    public List<int> itemRadioSelects = new List<int>();
    public List<string[]> itemRadioLabels = new List<string[]>();
    public List<string[]> itemRadioItems = new List<string[]>();
    public Dictionary<string, int> itemRadioIndexMapping = new Dictionary<string, int>();
    public List<GMPanel.ReadAndWriteFunc> mFuncs = new List<GMPanel.ReadAndWriteFunc>();
    public List<GMItemType> itemTypes = new List<GMItemType>();
    public List<GMNode> children = new List<GMNode>(); // 如果有子节点,可以嵌套
    

    public int lastIndex = 0;
    
    /// <summary>
    /// Returns the first child with this name and creates one only when none matches, so repeated
    /// calls with one name share a node.
    /// </summary>
    public GMNode AddChildIfNeed(string childName) {
        //先在子节点中找
        for (int i = 0; i < children.Count; i++) {
            GMNode child = children[i];
            if (child.name == childName) {
                return child;
            }
        }
        //没找到,添加一个
        GMNode newNode = new GMNode();
        newNode.name = childName;
        children.Add(newNode);
        return newNode;
    }

    public GMNode RemoveChildIfHas(string childName) {
        //先在子节点中找
        for (int i = 0; i < children.Count; i++) {
            GMNode child = children[i];
            if (child.name == childName) {
                children.RemoveAt(i);
                return child;
            }
        }
        return null;
    }

    public GMNode GetChild(string childName) {
        //先在子节点中找
        for (int i = 0; i < children.Count; i++) {
            GMNode child = children[i];
            if (child.name == childName) {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Appends one entry to every parallel list so that all of them share the new index. Radio
    /// labels and values stay null until ReadRadioButton parses them. A repeated name makes
    /// Dictionary.Add throw.
    /// </summary>
    public void AddItem(string name, string defaultInput, GMPanel.ReadAndWriteFunc func, GMItemType type = GMItemType.BUTTON, int defalutSelect = 0, bool horizontal = false) {
        itemNames.Add(name);
        itemDefaultInputs.Add(defaultInput);
        itemRadioSelects.Add(defalutSelect);
        itemHorizontals.Add(horizontal);
        itemRadioLabels.Add(null);
        itemRadioItems.Add(null);
        itemRadioIndexMapping.Add(name, itemNames.Count - 1);
        mFuncs.Add(func);
        itemTypes.Add(type);
    }

    public void RemoveItem(string name) {
        for (int i = 0; i < itemNames.Count; i++) {
            if (itemNames[i] == name) {
                itemNames.RemoveAt(i);
                itemDefaultInputs.RemoveAt(i);
                mFuncs.RemoveAt(i);
                itemTypes.RemoveAt(i);
                itemHorizontals.RemoveAt(i);
                itemRadioSelects.RemoveAt(i);
                itemRadioLabels.RemoveAt(i);
                itemRadioItems.RemoveAt(i);
                itemRadioIndexMapping.Remove(name);
                // Later items shift down by one, so their mapped indices are rewritten; removing
                // index 1 of three items remaps the third item from 2 to 1.
                for (int j = i; j < itemNames.Count; j++) {
                    itemRadioIndexMapping[itemNames[j]] = j;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Saves the input as the new default, then sends the write callback one value per
    /// space-separated token, taking the text after the first colon; "hp:100 mp:50" yields {"100",
    /// "50"}.
    /// </summary>
    public void Execute(int index, string input) {
        lastIndex = index;
        itemDefaultInputs[index] = input;
        GMPanel.ReadAndWriteFunc func = mFuncs[index];
        if (func.WriteFunc != null) {
            string[] values = input.Split(' ');
            for (int i = 0; i < values.Length; i++) {
                if (values[i].IndexOf(":") != -1) {
                    values[i] = values[i].Split(':')[1]; 
                }
            }
            func.WriteFunc(values);
        }
    }

    public void Execute(int index) {
        Execute(index, itemDefaultInputs[index]);
    }

    /// <summary>
    /// Replaces each keyed token's value with the read value at the same position; "hp:100 mp:50"
    /// with {"120", "60"} becomes "hp:120 mp:60".
    /// </summary>
    public void ReadInput(int index) {
        string input = itemDefaultInputs[index];
        GMPanel.ReadAndWriteFunc func = mFuncs[index];
        if (func.ReadFunc != null) {
            string[] values = func.ReadFunc();
            string[] keyValues = input.Split(' ');
            for (int i = 0; i < keyValues.Length; i++) {
                if (keyValues[i].IndexOf(":") != -1 && i < values.Length) {
                    keyValues[i] = keyValues[i].Split(':')[0] + ":" + values[i];
                }
            }
            itemDefaultInputs[index] = string.Join(" ", keyValues);
        }
    }

    /// <summary>
    /// For a toggle, the first read value replaces the whole stored text.
    /// </summary>
    public void ReadToggle(int index) {
        GMPanel.ReadAndWriteFunc func = mFuncs[index];
        if (func.ReadFunc != null) {
            string[] values = func.ReadFunc();
            if (values.Length > 0) {
                itemDefaultInputs[index] = values[0];
            }
        }
    }

    /// <summary>
    /// Parses the stored text only once, so "on:1 off:0" gives labels {on, off} and values {1, 0}.
    /// Every token needs a colon, or indexing [1] throws.
    /// </summary>
    public void ReadRadioButton(int index) {
        if (itemRadioItems[index] == null) {
            string[] keyValues = itemDefaultInputs[index].Split(' ');
            itemRadioLabels[index] = new string[keyValues.Length]; // 标签
            itemRadioItems[index] = new string[keyValues.Length];   // 值
            for (int i = 0; i < keyValues.Length; i++) {
                string[] labelAndValue = keyValues[i].Split(':');
                itemRadioLabels[index][i] = labelAndValue[0];
                itemRadioItems[index][i] = labelAndValue[1];
            }   
        }
    }

	/// <summary>
	/// Returns an empty string when the name is unknown or the radio values are still unparsed.
	/// </summary>
	public string GetRadioValue(string name) {
		if (!itemRadioIndexMapping.ContainsKey (name)) {
			return "";
		}
		int index = itemRadioIndexMapping [name];
		if (itemRadioItems[index] == null) {
			return "";
		}
		return itemRadioItems[index][itemRadioSelects[index]];
	}
}
