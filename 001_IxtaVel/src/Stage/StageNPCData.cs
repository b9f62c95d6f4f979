namespace Stage
{
	/// <summary>
	/// ステージNPCデータ
	/// </summary>
	public class StageNPCData
	{
		public NPC_SEX	sex;			// 性別
		public uint		hair_id;		// 髪の固有ID
		public uint		face_id;		// 顔の固有ID
		public uint		body_id;		// 体の固有ID
	}
}
