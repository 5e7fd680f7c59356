/*
 * Loads one map's binary data, found in LogicUtil.BinCfg under the file name, into collider shapes
 * and born-point groups per scene item type. Load hands the bytes to ReadData, which reads a
 * version and then tagged sections until an 'End' tag, sending collider sections to ReadColliders
 * and item sections to ReadBornPoints. ColliderInfo derives edge normals, lengths, bounds and a
 * bounding radius from its points in UpdateData, called after points change. Callers then query
 * born points by type, optionally filtered by group name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Logic
{
    class ConfigMap : IConfig
    {
        /// <summary>
        /// Null until a ColliderGroup section is read; a map without one leaves it null, and a
        /// second such section replaces the first.
        /// </summary>
        ColliderInfo[] mColliders;
        Dictionary<SceneItemType, BornPointGroup[]> mBornPointGroupsDic;

        public ColliderInfo[] Colliders
        { get { return mColliders; } }

        public override void Load(string fileName)
        {
            base.Load(fileName);

            // A missing entry only logs and returns, leaving mColliders and the born-point
            // dictionary null.
            if (!LogicUtil.BinCfg.ContainsKey(fileName))
            {
                LogicUtil.LogError("地图不存在：" + fileName);
                return;
            }
            
            byte[] fileBuffer = LogicUtil.BinCfg[fileName];
            using (MemoryStream ms = new MemoryStream(fileBuffer))
            using (BinaryReader reader = new BinaryReader(ms))
            {
                // Any read failure, including running past the buffer end without an 'End' tag, is
                // rethrown with the file name, message and stack trace, keeping the original as
                // InnerException.
                try
                { ReadData(reader); }
                catch (Exception ex)
                { throw new Exception(string.Format("加载地图[{0}]出错：{1}\r\n{2}", fileName, ex.Message, ex.StackTrace), ex); }
            }
        }

        /// <summary>
        /// Distinct group names from Killer and Survivor sections in first-seen order; ReadData
        /// adds to it but never clears it.
        /// </summary>
        public List<string> ActorBornPointGroupNameList = new List<string>();

        void ReadData(BinaryReader reader)
        {
            // 读取Item类型名称
            string[] itemTypeNames = Enum.GetNames(typeof(SceneItemType));

            // 分组出生点
            mBornPointGroupsDic = new Dictionary<SceneItemType, BornPointGroup[]>();

            // 读取版本号
            int version = reader.ReadInt32();
            LogicUtil.LogInfo("map version:{0}", version);

            // Each pass reads one length-prefixed tag string; a tag that is neither ColliderGroup,
            // a SceneItemType name nor End reads no payload, so the following bytes are taken as
            // the next tag.
            for (; ; )
            {
                string stype = reader.ReadString();
                if (stype == "ColliderGroup")
                {
                    ReadColliders(reader);
                }
                else if (itemTypeNames.IndexOf(stype) != -1)
                {
                    ReadBornPoints(reader, stype);
                }                
                else if (stype == "End")
                {
                    break;
                }
            }
        }

        void ReadColliders(BinaryReader reader)
        {
            int num = reader.ReadInt32();
            mColliders = new ColliderInfo[num];
            for (int i = 0; i < num; i++)
            {
                ColliderInfo info = mColliders[i] = new ColliderInfo();
                info.ReadData(reader);
            }
        }

        void ReadBornPoints(BinaryReader reader, string type)
        {
            int num = reader.ReadInt32();
            BornPointGroup[] groups = new BornPointGroup[num];
            for (int i = 0; i < num; i++)
            {
                BornPointGroup group = new BornPointGroup();
                group.GroupName = reader.ReadString();

                // Only actor sections feed the name list; the inner scan keeps it free of
                // duplicates across both sections.
                if (type == "Killer" || type == "Survivor")
                {
                    bool repeat = false;
                    for (int j = 0; j < ActorBornPointGroupNameList.Count; j++)
                    {
                        if (ActorBornPointGroupNameList[j] == group.GroupName)
                        {
                            repeat = true;
                            break;
                        }
                    }

                    if (repeat == false)
                    {
                        ActorBornPointGroupNameList.Add(group.GroupName);
                    }
                }

                int subnum = reader.ReadInt32();
                group.BornPoints = new PosAndRot[subnum];
                for (int j = 0; j < subnum; j++)
                {
                    // Each point is position x,y,z and direction x,y,z as 32-bit floats, then a
                    // count of hidden operating-area ids followed by the ids; a count of zero or
                    // less reads none and leaves hideOaIdAry unassigned.
                    PosAndRot pr = new PosAndRot();
                    pr.pos = new V3(
                            reader.ReadSingle(),
                            reader.ReadSingle(),
                            reader.ReadSingle());
                    pr.dir = new V3(
                        reader.ReadSingle(),
                        reader.ReadSingle(),
                        reader.ReadSingle());

                    int hideOaAcount = reader.ReadInt32();
                    if (hideOaAcount > 0)
                    {
                        pr.hideOaIdAry = new int[hideOaAcount];
                        for (int k = 0; k < hideOaAcount; k++)
                        {
                            pr.hideOaIdAry[k] = reader.ReadInt32();
                        }
                    }
                   
                    group.BornPoints[j] = pr;
                }
                groups[i] = group;
            }
            // The tag text becomes the key via Enum.Parse; a second section of the same type makes
            // Dictionary.Add throw, which Load wraps.
            mBornPointGroupsDic.Add((SceneItemType)Enum.Parse(typeof(SceneItemType), type), groups);
        }

        /// <summary>
        /// Returns a new list holding the stored group objects; a null groupName keeps every group
        /// of the type, and an absent type gives an empty list.
        /// </summary>
        public List<BornPointGroup> GenerateBornPointGroupsByName(SceneItemType type, string groupName = null)
        {
            var result = new List<BornPointGroup>();
            if(!mBornPointGroupsDic.ContainsKey(type))
            {
                return result;
            }
            BornPointGroup[] groups = mBornPointGroupsDic[type];
            foreach (var group in groups)
            {
                if (groupName == null || group.GroupName == groupName)
                {
                    result.Add(group);
                }
            }
            return result;
        }

        public BornPointGroup[] GetBornPointGroup(SceneItemType type)
        {
            if (!mBornPointGroupsDic.ContainsKey(type))
            {
                return null;
            }
            return mBornPointGroupsDic[type];
        }
    }


    /// <summary>
    /// Collision shape in the horizontal x,z plane with a vertical extent; UpdateData must run
    /// after points change to refresh normal, len, bounds and maxRadius.
    /// </summary>
    public class ColliderInfo
    {
        /*
         * points length == 1 own cylinder data
         * points length == 2 own line data
         * points length >= 3 own polygon data
         */
        public V2[] points;

        // normal[i] = (points[i + 1] - points[i]).Normal()
        public V2[] normal;
        public double[] len;
        public double addRadius;
        public double maxRadius;

        // Min.y = base height; Max.y = Top height;
        public V3 min;
        public V3 max;

        // 用于倾斜墙、坡
        public double inclienHeight;
        public V2 inclineZero;
        public V2 inclineVector;


        public bool Enable = true;


        public void UpdateCylinderPos(V3 pos, double radius, double height)
        {
            if (points == null || points.Length != 1)
                points = new V2[1];

            addRadius = radius;
            points[0] = new V2(pos.x, pos.z);

            // Example: height 2, radius 1, inclienHeight 0; the single point gives a zero edge and
            // zero horizontal half-extent, so maxRadius = √(1²+1²) ≈ 1.414 and the x,z bounds
            // become centre ±1.
            UpdateData(pos.y, pos.y + height);
        }

        public void UpdateCubePos(V3 pos, V3 size, V2 dir)
        {
            // A zero size turns the collider off and drops its geometry rather than leaving a
            // degenerate box; a later non-zero size turns it on again.
            if (size.IsZero)
            {
                points = normal = null;
                len = null;
                Enable = false;
                return;
            }
            Enable = true;

            if (points == null || points.Length != 4)
            {
                points = new V2[4];
            }

            addRadius = 0;
            dir.Normalize();
            // A zero direction falls back to (1,0); otherwise the components are swapped and
            // halved before the corner loop uses dir for Dot and Cross.
            if (dir.IsZero)
                dir = new V2(1, 0);
            else
                dir = new V2(dir.z * 0.5, dir.x * 0.5);

            for (int i = 0; i < 4; i++)
            {
                // Signs over i = 0..3 give (+x,+z), (+x,-z), (-x,-z), (-x,+z), so consecutive
                // points are adjacent corners and the last edge closes back to the first.
                V2 v = new V2((i < 2) ? size.x : -size.x, ((i + 1) % 4) < 2 ? size.z : -size.z);
                points[i] = new V2(pos.x + dir.Dot(v), pos.z + dir.Cross(v));
            }
            UpdateData(pos.y, pos.y + size.y);
        }

        public void UpdateData(double bottom, double top)
        {
            if (normal == null || normal.Length != points.Length)
            {
                normal = new V2[points.Length];
                len = new double[points.Length];
            }

            min = new V3(double.MaxValue, bottom, double.MaxValue);
            max = new V3(double.MinValue, top, double.MinValue);

            for (int i = 0; i < points.Length; i++)
            {
                V2 v1 = points[i];
                // The modulo closes the outline: with two points both edges are the same segment
                // in opposite directions, and with one point the edge is zero, which gets a zero
                // normal instead of a division by zero.
                V2 diff = points[(i + 1) % points.Length] - v1;
                double l = len[i] = diff.Magnitude();
                if (l <= 0)
                {
                    normal[i] = V2.Zero;
                }
                else
                {
                    normal[i] = diff.Normal() * (1 / l);
                }

                // 更新边
                if (v1.x < min.x)
                    min.x = v1.x;
                if (v1.z < min.z)
                    min.z = v1.z;
                if (v1.x > max.x)
                    max.x = v1.x;
                if (v1.z > max.z)
                    max.z = v1.z;
            }

            // Worked case: a 2×2 square from (0,0) with bottom 0, top 2 and no addRadius or
            // incline gives hs (1,1,1) and maxRadius √3 ≈ 1.732.
            V3 hs = (max - min) * 0.5;
            hs.y += inclienHeight;
            V2 v2 = (V2)hs;
            if (v2.IsZero)
            {
                maxRadius = new V2(hs.y, addRadius).Magnitude();
            }
            else
            {
                // v2 rescaled to length addRadius is added to hs before taking the length; the x,z
                // bounds grow by addRadius only afterwards.
                maxRadius = (hs + v2 * (addRadius / v2.Magnitude())).Magnitude();
            }

            min.x -= addRadius;
            min.z -= addRadius;
            max.x += addRadius;
            max.z += addRadius;
        }

        public void ReadData(BinaryReader reader)
        {
            // Record layout: bottom, top and addRadius as floats, a point count, two floats per
            // point, then inclienHeight and two float pairs for inclineZero and inclineVector.
            double bottom = reader.ReadSingle();
            double top = reader.ReadSingle();
            addRadius = reader.ReadSingle();
            int num = reader.ReadInt32();
            points = new V2[num];

            for (int i = 0; i < num; i++)
            {
                points[i] = new V2(reader.ReadSingle(), reader.ReadSingle());
            }

            // Read before UpdateData runs, so it counts in maxRadius.
            inclienHeight = reader.ReadSingle();
            inclineZero = new V2(reader.ReadSingle(), reader.ReadSingle());
            inclineVector = new V2(reader.ReadSingle(), reader.ReadSingle());
            UpdateData(bottom, top);
        }
    }

    public class BornPointGroup
    {
        public string GroupName;
        public PosAndRot[] BornPoints;
    }

    public class OperatingAreaInfo
    {
        public int id;
        public string areaType;
        public string areaAnim;
        public V3 min;
        public V3 max;
        public PosAndRot operatingPoint;//操作点的位置
    }
}
