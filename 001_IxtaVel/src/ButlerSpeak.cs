using System;
using UnityEngine;

/// <summary>
/// 執事 (またはお手伝いのアイドル) の吹き出し. 前に話してから SPEAK_INTERVAL 秒は普通の台詞を控える.
/// 話し始め (StartSpeak) では RestaurantLocalSaveData の執事会話フラグの台詞を優先する.
/// 台詞は吹き出しシート (執事は BALLOON_OLDMAN, アイドルはそのアイドルのシート) の行.
/// </summary>
public class ButlerSpeak
{
	private const float SPEAK_INTERVAL = 30.0f;

	// 吹き出しシートの行
	private const int ROW_NORMAL = 1;
	private const int ROW_PASS = 2;
	private const int ROW_POOR_FOOD_STOCK = 3;
	private const int ROW_NEW_YEAR = 4;
	private const int ROW_JOIN_RANKING = 6;
	private const int ROW_NEW_QUEST = 7;

	private Character m_character;
	private float m_last_speak_time = float.MinValue;

	public ButlerSpeak(Character character)
	{
		m_character = character;
	}

	/// <summary>
	/// 話し始め. フラグの立った台詞を言えたら true
	/// </summary>
	public bool StartSpeak()
	{
		RestaurantLocalSaveData data = RestaurantWork.Instance.LocalSaveData;
		if (data == null) {
			return false;
		}
		DateTime now = DateTime.Now;
		// 新年 (1/1～1/3) は一度だけ. フラグは期間外に RestaurantWork が下ろす
		if (now.Month == 1 && now.Day <= 3 && !data.GetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewYear)) {
			data.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewYear, true);
			return Speak(ROW_NEW_YEAR);
		}
		if (data.GetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.JoinRanking)) {
			data.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.JoinRanking, false);
			return Speak(ROW_JOIN_RANKING);
		}
		if (data.GetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewQuest)) {
			data.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewQuest, false);
			return Speak(ROW_NEW_QUEST);
		}
		return false;
	}

	public void NormalSpeak()
	{
		if (CanSpeak()) {
			Speak(ROW_NORMAL);
		}
	}

	/// <summary>
	/// ヒロインのそばを通る時
	/// </summary>
	public void PassSpeak()
	{
		if (CanSpeak()) {
			Speak(ROW_PASS);
		}
	}

	/// <summary>
	/// 料理の置き場所が無い時 (間隔に関係なく言う)
	/// </summary>
	public void PoorFoodStockSpeak()
	{
		Speak(ROW_POOR_FOOD_STOCK);
	}

	/// <summary>
	/// 吹き出しを消した時. すぐにはまた話さない
	/// </summary>
	public void ResetSpeakTimer()
	{
		m_last_speak_time = Time.time;
	}

	private bool CanSpeak()
	{
		return Time.time - m_last_speak_time >= SPEAK_INTERVAL;
	}

	private bool Speak(int row)
	{
		if (m_character == null) {
			return false;
		}
		m_character.PopText(TextResource.GetText(TextId(row)));
		m_last_speak_time = Time.time;
		return true;
	}

	/// <summary>
	/// TextRes.TEXT_ID の吹き出し (BALLOON, シート = 0 執事, 1～ アイドル ID) の行
	/// </summary>
	private uint TextId(int row)
	{
		uint sheet = m_character.IsIdol() ? (uint)m_character.GetIdolId() : 0u;
		return (uint)TextRes.TEXT_ID.TXT_BALLOON_OLDMAN_NULL + (sheet << 16) + (uint)row;
	}
}
