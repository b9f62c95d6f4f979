using UnityEngine;

namespace IxtaVel
{
/// <summary>
/// One retry reward entry: an item id and its count.
/// </summary>
public class StageQuestRetryItem
{

	/// \~japanese
	/// @breif アイテムID
	public uint id;

	/// \~japanese
	/// @breif アイテム数
	public uint num;


public StageQuestRetryItem()
{
}

};

/// \~japanese
/// @breif カジノリトライ情報
///
/// ヘッダに定義されている内容をメンバに持つ。
///
public class StageQuestRetryData
{

	/// \~japanese
	/// @breif リトライまで時間(秒)
	public uint retry_wait;

	/// \~japanese
	/// @breif ジュエル獲得数
	public uint jewel;

	/// \~japanese
	/// @breif 一覧に含まれる アイテム数
	public uint item_nums;

	/// \~japanese
	/// @breif アイテム 一覧
	public StageQuestRetryItem[] item_datas = null;


public StageQuestRetryData()
{
}

};

/// <summary>
/// Result of a stage quest end: stage data, per-stage rewards, the item-box flag and retry
/// information.
/// </summary>
public class ResNotifyStageQuestEnd
{

	/// \~japanese
	/// @breif ステージクエスト情報
	public Stage.StageData stage;

	/// \~japanese
	/// @breif Rewardを貰えたステージの数
	public uint reward_nums;

	/// \~japanese
	/// @breif 報酬情報データ
	public Stage.StageQuestRewardData[] reward_data = null;

	/// \~japanese
	/// @breif アイテムボックス獲得リミットになり、報酬がアイテムボックスに入った
	public bool use_item_box;

	/// \~japanese
	/// @breif 進軍リトライ情報
	public StageQuestRetryData retry_data;


public ResNotifyStageQuestEnd()
{
}

}

}
