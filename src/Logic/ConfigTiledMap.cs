/*
 * Tile map loaded from the binary blob that LogicUtil.BinCfg holds under the file name, in this
 * order: minimum corner, height, tile counts along X and Z, tile size, then one integer per tile.
 * CfgTime converts a seconds string into whole frames.
 */
using System;
using System.IO;
using Logic;

namespace Logic
{
    struct CfgTime
    {
        private int value;
        private CfgTime(int v)
        {
            value = v;
        }
        public static implicit operator int(CfgTime c)
        {
            return c.value;
        }
        /// <summary>
        /// Multiplies by LogicConst.FPS and truncates, so "1.25" at 20 frames per second would give
        /// 25.
        /// </summary>
        public static CfgTime Parse(string s)
        {
            return new CfgTime((int)(double.Parse(s) * LogicConst.FPS));
        }
    }
    class ConfigTiledMap : IConfig
    {
        public V3 MinPoint;
        public double Height;
        public int TileCountX;
        public int TileCountZ;
        public double TileSize;
        public int[] Tiles;

        /// <summary>
        /// Runs the base load first and then parses the binary data; any read failure is rethrown
        /// with the file name and the original stack trace attached.
        /// </summary>
        public override void Load(string fileName)
        {
            base.Load(fileName);

            byte[] src = LogicUtil.BinCfg[fileName];
            using (MemoryStream ms = new MemoryStream(src))
            using (BinaryReader br = new BinaryReader(ms))
            {
                try
                {
                    ReadData(br);
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("加载瓦片地图[{0}]出错：{1}\r\n{2}", fileName, e.Message, e.StackTrace), e);
                }
            }
        }

        private void ReadData(BinaryReader reader)
        {
            // Only X and Z are stored in the file; the Y of the minimum point is always 0.
            MinPoint = new V3(reader.ReadSingle(), 0, reader.ReadSingle());
            Height = reader.ReadSingle();
            TileCountX = reader.ReadInt32();
            TileCountZ = reader.ReadInt32();
            TileSize = reader.ReadSingle();
            // Tiles are stored X-major: tile (x, z) sits at x * TileCountZ + z, so with 4 tiles
            // along Z, tile (2, 1) is index 9.
            Tiles = new int[TileCountX * TileCountZ];
            for (int x = 0; x < TileCountX; ++x)
                for (int z = 0; z < TileCountZ; ++z)
                    Tiles[x * TileCountZ + z] = reader.ReadInt32();
        }
    }
}
