/*
 * Record for one shop product, filled by ItemWork.SetShopItemInfoList.
 */
using UnityEngine;
using ShopItem;

namespace ShopItem
{
	public class ItemInfo
	{
		public uint id;
		public uint tex_id;
		public string name;
		public string exp;
		public TAB tab;
		public BUSINESS_TYPE type;
		public uint money;
		public STATUS stats;
	}
}
