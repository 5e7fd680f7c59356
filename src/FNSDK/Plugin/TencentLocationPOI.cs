/*
 * Describes one point of interest from a location result (name, address, category, distance,
 * coordinates, direction and id) as strings; TencentLocationData holds a list of these.
 */
namespace FNSDK.Plugin
{
    public class TencentLocationPOI : FNParam
    {
        public string name { get; set; } //地点名称
        public string address { get; set; } //地址
        public string catalog { get; set; } //地点类型
        public string distance { get; set; } //距离
        public string latitude { get; set; } //返回纬度
        public string longitude { get; set; } //返回经度
        public string uid { get; set; } //地点唯一标识
        public string direction { get; set; } //方位

        /// <summary>
        /// Converting a string creates an empty instance and hands the text to fromJson; only the
        /// parameterless constructor exists here.
        /// </summary>
        public static implicit operator TencentLocationPOI(string source)
        {
            TencentLocationPOI object1 = new TencentLocationPOI();
            object1.fromJson(source);
            return object1;
        }

        public static implicit operator string(TencentLocationPOI source)
        {
            if (source != null)
                return source.toJson();
            return null;
        }
    }
}
