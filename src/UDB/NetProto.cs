/*
 * Message codes for the protocol, running from 0 to 18 with each value used once.
 */
using System;
using UDB;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UDB
{
    // Protocol depending messages are described here
    enum NetProto
    {
        Test = 00,
        /// <summary>
        /// 00 + 1 evaluates to 1, placing Report right after Test.
        /// </summary>
        Report = 00 + 1,
        ListClient = 2,
        Connect = 3,
        GetChildren = 4,
        SetActive = 5,
        GetComponents = 6,
        SetComponentField = 7,
        PushLog = 8,
        Screenshot = 9,
        Script = 10,
        BinFile = 11,
        OpenPath = 12,
        DataPath = 13,
        ListRec = 14,
        GetRec = 15,
        SaveRec = 16,
        DelFile = 17,
        DelRec = 18,
    };
}
