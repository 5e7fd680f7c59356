/*
 * Links a map object to its operating-area config and keeps a world-space operating point derived
 * from the config's local point.
 */
namespace Logic {
    internal class OperatingArea : IOperatingArea {
        public MapObj owner;
        public PosAndRot operatingPoint; //操作点
        public OperatingAreaInfo oaCfg;
        
        public IMapObj Owner => owner;

        /// <summary>
        /// Rotates the local point and direction by the facing dir on the xz plane, then offsets
        /// only the position; the rotation zeroes y, so the result takes pos.y.
        /// </summary>
        public void UpdateOperatingPoint(V3 pos, V3 dir) {
            operatingPoint.dir = oaCfg.operatingPoint.dir.RotateLocalToParent2D(dir);
            operatingPoint.pos = oaCfg.operatingPoint.pos.RotateLocalToParent2D(dir);
            operatingPoint.pos += pos;
        }
    }
}
