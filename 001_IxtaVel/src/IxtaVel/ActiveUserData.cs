namespace IxtaVel
{

	/// <summary>
	/// Data for an active user, including the outfit item IDs it shows.
	/// </summary>
	public class ActiveUserData
	{
		public uint				uid;					//ユーザーのUID
		public string			user_name;				//ユーザー名
		public uint				time;
		public string			hello_comment;			//アクティブユーザーのコメント
		public string			eat_comment;			//ごはんのコメント
		public ushort			hair_id;				//髪型アイテムID
		public ushort			head_id;				//帽子アイテムID
		public ushort			body_id;				//服アイテムID
	};
}
