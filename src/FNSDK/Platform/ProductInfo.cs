/*
 * Describes one purchase: the product, price, quantity, coin rate and name, the buyer's uid, role
 * and server, and a callbackInfo string, all held as text and convertible to and from JSON.
 */
using UnityEngine;

namespace FNSDK.Platform
{
	public class ProductInfo : FNParam
	{
        /// <summary>
        /// Price, count and rate are strings, so numbers must be formatted by the caller, for
        /// example "6" rather than 6.
        /// </summary>
        public string price{ get; set; }
        public string productId{ get; set; }
        public string productName{ get; set; }
        public string productDesc{ get; set; }
        public string productCount{ get; set; }
        public string rate{ get; set; }
        public string coinName{ get; set; }
        public string uid{ get; set; }
        public string serverId{ get; set; }
        public string roleId{ get; set; }
        public string roleName{ get; set; }
        public string roleLevel{ get; set; }
        public string callbackInfo{ get; set; }

        public ProductInfo() : base()
        {
		}

		public ProductInfo(string jsonStr) : base(jsonStr){
			
		}

		public static implicit operator ProductInfo(string source)
		{		
			ProductInfo object1 = new ProductInfo();
			object1.fromJson(source);
			return object1;
		}
		
		public static implicit operator string(ProductInfo source)
		{
			if (source != null)
				return source.toJson();
			return null;
		}
    }
}
