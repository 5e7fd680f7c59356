/*
 * Reads the binary operating-area file from LogicUtil.BinCfg into arrays of area records per scene
 * item type, then builds OperatingArea objects for an owner from those records. ReadData walks
 * tagged sections until an 'End' tag, and CreateOAs wraps each stored record of the requested
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Logic
{
    class ConfigOperatingArea : IConfig
    {
        Dictionary<SceneItemType, OperatingAreaInfo[]> oaDic;
        public override void Load(string fileName)
        {
            base.Load(fileName);

            // No presence check here: a missing entry makes the indexer throw KeyNotFoundException
            // outside the try, so it is not wrapped.
            byte[] fileBuffer = LogicUtil.BinCfg[fileName];
            using (MemoryStream ms = new MemoryStream(fileBuffer))
            using (BinaryReader reader = new BinaryReader(ms))
            {
                // Read errors, including reading past the end without an 'End' tag, are rethrown
                // with message and stack trace, keeping the original as InnerException.
                try
                { ReadData(reader); }
                catch (Exception ex)
                { throw new Exception(string.Format("加载交互区出错：{0}\r\n{1}", ex.Message, ex.StackTrace), ex); }
            }
        }

        void ReadData(BinaryReader reader)
        {
            oaDic = new Dictionary<SceneItemType, OperatingAreaInfo[]>();
            for (; ; )
            {
                string stype = reader.ReadString();
                if (stype == "End")
                {
                    break;
                }

                // Per area: id, type and anim strings, min and max as three floats each, then the
                // operating point's position and direction.
                int areaCount = reader.ReadInt32();
                OperatingAreaInfo[] oaInfos = new OperatingAreaInfo[areaCount];
                for (int j = 0; j < areaCount; j++)
                {
                    OperatingAreaInfo oaInfo = new OperatingAreaInfo();
                    oaInfo.id = reader.ReadInt32();
                    oaInfo.areaType = reader.ReadString();
                    oaInfo.areaAnim = reader.ReadString();
                    oaInfo.min = new V3(
                        reader.ReadSingle(),
                        reader.ReadSingle(),
                        reader.ReadSingle());
                    oaInfo.max = new V3(
                        reader.ReadSingle(),
                        reader.ReadSingle(),
                        reader.ReadSingle());
                    oaInfo.operatingPoint = new PosAndRot();
                    oaInfo.operatingPoint.pos = new V3(
                      reader.ReadSingle(),
                      reader.ReadSingle(),
                      reader.ReadSingle());
                    oaInfo.operatingPoint.pos.y = 0;   //和水平地面相交的点坐标设置为Y=0
                    oaInfo.operatingPoint.dir = new V3(
                      reader.ReadSingle(),
                      reader.ReadSingle(),
                      reader.ReadSingle());
                    oaInfos[j] = oaInfo;
                }
                // An unknown tag makes Enum.Parse throw, and a repeated tag makes Dictionary.Add
                // throw.
                oaDic.Add((SceneItemType)Enum.Parse(typeof(SceneItemType), stype), oaInfos);
            }
        }

        public OperatingArea[] CreateOAs(SceneItemType oa, MapObj owner)
        {
            if (oaDic.ContainsKey(oa))
            {
                OperatingArea[] oaAry = new OperatingArea[oaDic[oa].Length];
                for (int i = 0; i < oaAry.Length; i++)
                {
                    // Fresh wrappers on each call, but they share the stored record objects; an
                    // absent type returns null, not an empty array.
                    oaAry[i] = new OperatingArea() { owner = owner, oaCfg = oaDic[oa][i] };
                }
                return oaAry;
            }
            return null;
        }
    }
}
