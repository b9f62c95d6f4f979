/*
 * Record for one finite item, filled by ItemWork.SetItemInfoList from server data.
 */
using UnityEngine;
using Item;

namespace Item
{
	public class ItemInfo
	{
		public uint id;
		public uint tex_id;
		public string name;
		public string description;
		public TAB tab;
		public CATEGORY category;
		public DISPLAY zero_disp_flag;
		public USE use_flag;
		public IxtaVel.FiniteItemEffectData m_effectData; // 効果データ
	}
}
