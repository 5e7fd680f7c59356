/*
 * Chooses character positions in a string. GetRandomPos maps slot numbers to string indices,
 * giving all indices in order for strings of three characters or fewer. For longer strings it
 * gives three distinct random ones; an empty string gives an empty map.
 */
using System.Collections.Generic;
using UnityEngine;

class ChatRepeat
{
    public Dictionary<int, int> pos;   //自坐标
    public Dictionary<int, char> chars; //字母
    public int cnt;

    public static Dictionary<int, int> GetRandomPos(string str)
    {
        int len = str.Length;
        Dictionary<int, int> pos = new Dictionary<int, int>();
        for (int i = 0; i < len; i++)
        {
            pos.Add(i, i);
        }
        // Three swaps of the first slots with random slots keep the map a permutation. The three
        // indices returned are therefore always distinct. Random.Range with int bounds excludes
        // len.
        if (len > 3)
        {
            for (int i = 0; i < 3; i++)
            {
                int randomPos = Random.Range(0, len);
                int tmp = pos[i];
                pos[i] = pos[randomPos];
                pos[randomPos] = tmp;
            }
            Dictionary<int, int> p = new Dictionary<int, int>();
            for (int i = 0; i < 3; i++)
            {
                p.Add(i, pos[i]);
            }
            return p;
        }
        else
        {
            return pos;
        }
    }
}
