/*
 * Holds a location result (coordinates, accuracy, address parts down to street number, and a list
 * of nearby points of interest) as strings, convertible to and from JSON text through implicit
 * operators.
 */
using System.Collections.Generic;

namespace FNSDK.Plugin
{
    /// <summary>
    /// Unlike the Platform types, this class declares no JSON constructor, so parsing goes through
    /// the implicit string conversion or through fromJson on a new instance.
    /// </summary>
    public class TencentLocationData : FNParam
    {
        /// <summary>
        /// Coordinates are strings, so they must be parsed before any arithmetic.
        /// </summary>
        public string latitude { get; set; } //返回纬度
        public string longitude { get; set; } //返回经度
        public string altitude { get; set; } //返回海拔信息
        public string accuracy { get; set; } //地理位置精度
        public string name { get; set; } //描述位置信息
        public string address { get; set; } //格式化后具体地址
        public string nation { get; set; } //国家
        public string province { get; set; } //省份
        public string city { get; set; } //城市
        public string district { get; set; } //区县
        public string town { get; set; } //市镇
        public string village { get; set; } //乡村
        public string street { get; set; } //街道
        public string streetNo { get; set; } //门牌号
        public List<TencentLocationPOI> poiList { get; set; }

        public static implicit operator TencentLocationData(string source)
        {
            TencentLocationData object1 = new TencentLocationData();
            object1.fromJson(source);
            return object1;
        }

        public static implicit operator string(TencentLocationData source)
        {
            if (source != null)
                return source.toJson();
            return null;
        }
    }
}
