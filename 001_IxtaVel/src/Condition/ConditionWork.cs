/*
 * Serializable containers for conditions: a DataList holds Data entries, each with a key, quest
 * id, completion flag and Parameter array carrying per-condition progress.
 */
using IxtaVel;

/**
	@brief お手伝い条件
*/
namespace Condition {
	/**
		@brief 達成条件
	*/
	[System.Serializable]
	public class Parameter {
		public uint cid;
		public uint param1;
		public uint param2;
		public uint param3;
		public bool progress;
	};
	
	/**
		@brief 達成条件データ
	*/
	[System.Serializable]
	public class Data {
		public uint key;
		public int quest_id;
		public uint num;
		public Parameter[] parameter;
		public bool completed;
	};
	
	/**
		@brief 達成条件データリスト
	*/
	[System.Serializable]
	public class DataList {
		public uint num;
		public Data[] list;
	};
}
