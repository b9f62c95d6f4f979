/*
 * Random helpers for skinship: a weighted draw without repeats, a shuffle built on it, a level
 * pick scattered around a source level, a retrying random number with exclusions, and moving a
 * mark off screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinshipUtil
{
	/**
	 * 重み付けされた抽選を行う。
	 * 同じ種類の抽選結果は被らない。
	 * entries	: 抽選に用いる配分。結果出力は配列添字で行う。要素数は0以上のこと。合計は1以上であること。
	 * numChoices	: 抽選結果を何個返すか
	 */
	public static int[] Lottery (int[] entries, int numChoices)
	{
		int ofs = 0;
		foreach (int entry in entries) {
			ofs += entry;
		}

		// Each type index is repeated as many times as its weight, so weights {2,1} give the table
		// {0,0,1} and type 0 is drawn with chance 2/3.
		List<int> table = new List<int> (ofs);
		for (int typeId = 0; typeId < entries.Length; typeId++) {
			for (int rate = 0; rate < entries[typeId]; rate++) {
				table.Add (typeId);
			}
		}
		if (table.Count <= 0) {
			return null;
		}

		int[] picks = new int[numChoices];
		int random;
		// Picks are filled from the last slot back to the first.
		while (numChoices > 0) {
			random = UnityEngine.Random.Range (0, table.Count);
			// 被りの無いように除去
			int kind = table [random];
			// Every copy of the drawn type is removed, so that type cannot be drawn again.
			table.RemoveAll ( delegate(int entry){
				return entry == kind;
			});
			// 今回使うネタからピック
			picks [--numChoices] = kind;
		}
		return picks;
	}

	/** 状態が被らないようにシャッフルリストを返す */
	public static int[] GetShuffledList (int numEntries)
	{
		int[] entries = new int[numEntries];

		for (int typeId = 0; typeId < numEntries; typeId++) {
			entries [typeId] = 1;
		}

		// With all weights 1 and one draw per type, the result is a random ordering of
		// 0..numEntries-1.
		return Lottery (entries, numEntries);
	}

	/* 感度LVを利用して今の感度LVから散らばる値を取る */
	public static int GetScatteringFriendshipLv (SkinshipCore core, int srcFriendshipLv, int numEntries)
	{
		if (srcFriendshipLv < 0 || srcFriendshipLv >= numEntries) {
			DebugUtil.LogError ("Invalid friendshipLv: " + srcFriendshipLv);
			return 0;
		}
		int[] entries = new int[numEntries];
		for (int typeId = 0; typeId < numEntries; typeId++) {
			entries [typeId] = 0;
		}
		for (int rate = 0; rate < core.Backstage.Basic.Item.choiseRatio.Length; rate++) {
			// Ratio index CHOISE_RATIO_CENTER_IDX maps to srcFriendshipLv itself, and each step
			// away shifts the level by one. Levels outside 0..numEntries-1 are dropped.
			int choice = rate - SkinshipBasic.Entry.CHOISE_RATIO_CENTER_IDX;
			int friendshipLv = srcFriendshipLv + choice;
			if (friendshipLv < 0) {
				continue;
			}
			if (friendshipLv >= entries.Length) {
				continue;
			}
			entries [friendshipLv] = core.Backstage.Basic.Item.choiseRatio [rate];
		}
		int[] picks = Lottery (entries, 1);
		return picks [0];
	}

	// 好感度UPを演出するのに利用する。
	// 本来Randから範囲内の数値を振るのと同義だが第三引数をstaticにもつ必要がなかったので利用。
	public static int GetRandValue (int begin, int end, int[] excludes)
	{
		int ret = 0;
		int idx = 0;
		// Makes at most ten draws, and if every draw hits an exclusion the last one is returned
		// anyway. Range(int,int) never returns end.
		while (idx++ < 10) {
			ret = UnityEngine.Random.Range (begin, end);
			// 除外判定を行う
			bool success = true;
			foreach (int exclude in excludes) {
				if (ret == exclude) {
					success = false;
					break;
				}
			}
			if (success) {
				break;
			}
		}
		return ret;
	}

	// タッチ範囲表示のアイコンをフレームアウト位置へ
	public static void FrameOut (GameObject mark)
	{
		// Places the mark at x and y 0, one unit below the main camera's z.
		mark.transform.position = new Vector3 (0, 0, Camera.main.transform.position.z - 1.0f);
	}
}
