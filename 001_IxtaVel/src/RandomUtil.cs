/*
 * Extension helpers over UnityEngine.Random: uniform element picking, in-place and copying
 * shuffles, weighted index selection, and normally distributed floats from the Box-Muller
 * transform, whose bounded variant resamples until a value lands in range.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class RandomUtil
{
	public static T RandomElementOrDefault<T>(this IEnumerable<T> source)
	{
		// Empty sequences return default(T) here without reaching RandomElement, so no error is
		// logged.
		return !source.Any() ? default(T) : source.RandomElement();
	}
	
	/// <summary>
	/// シーケンスから任意の値をランダムで返す.
	/// </summary>
	public static T RandomElement<T>(this IEnumerable<T> source)
	{
		if (source == null)
		{
			DebugUtil.LogError("source is null");
			return default(T);
		}
		
		if (!source.Any())
		{
			DebugUtil.LogError("source.Count() == 0");
			return default(T);
		}
		
		// The int overload of Random.Range excludes its upper bound, so the index lies in 0 to
		// Count()-1; Count and ElementAt each enumerate the sequence again.
		int index = UnityEngine.Random.Range(0, source.Count());
		return source.ElementAt(index);
	}

	/// <summary>
	/// 配列をシャッフル
	/// </summary>
	/// <param name="array"></param>
	/// <typeparam name="T"></typeparam>
	public static void Shuffle<T>(this T[] array)
	{
		// Fisher-Yates from the back: for length 3, index 2 swaps with a random index in 0..2,
		// then index 1 with one in 0..1; arrays of length 0 or 1 are left unchanged.
		int nextRndIndex = array.Length;

		while(nextRndIndex > 1)
		{
			nextRndIndex = nextRndIndex - 1;
			int rndIndex = UnityEngine.Random.Range(0, nextRndIndex + 1);

			T tmp_val           = array[rndIndex];
			array[rndIndex]     = array[nextRndIndex];
			array[nextRndIndex] = tmp_val;
		}
	}

	/// <summary>
	/// シャッフルされた値を取得
	/// </summary>
	/// <param name="source"></param>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static IEnumerable<T> GetShuffled<T>(this IEnumerable<T> source)
	{
		// ToArray copies the items, so the source keeps its order.
		T[] list = source.ToArray();
		list.Shuffle();

		return list;
	}

	/// <summary>
	/// weightsの重みづけで、インデックスをランダムで返す。
	/// </summary>
	public static int RandomWeights(int[] weights)
	{
		if (weights == null)
		{   // nullの場合は-1
			return -1;
		}
		
		int total = 0;
		foreach (int weight in weights)
		{
			total += Mathf.Max(0, weight);
		}
		
		// 一つも要素が重みを持っていないなら、-1
		if (total == 0)
		{
			return -1;
		}
		
		// Negative weights count as zero in both passes; e.g. {3, -2, 1} gives total 4, so rolls 0
		// to 2 return index 0 and roll 3 returns index 2.
		int rndWeight = UnityEngine.Random.Range(0, total);
		{
			int weightTotal = 0;
			for (int iIndex = 0; iIndex < weights.Length; iIndex++)
			{
				int tmpWeight = Mathf.Max(0, weights[iIndex]);
				if (rndWeight >= weightTotal && rndWeight < (weightTotal + tmpWeight))
				{
					return iIndex;
				}
				weightTotal += tmpWeight;
			}
			
			// 無いはずの値なので
			return -1;
		}
	}

	/// <summary>
	/// 0より大きく1以下の値(0 &lt; x &lt;= 1.0)をランダムに返す
	/// </summary>
	private static float RandomValueE0I1
	{
		get
		{
			while (true)
			{
				float value = UnityEngine.Random.value;
				// Rejecting values at or below float.Epsilon keeps the Log argument above zero, so
				// the square root gets a finite input.
				if (value > float.Epsilon)
				{
					return value;
				}
			}
		}
	}

	//=========================================================================
	/// <summary>
	/// 正規乱数（Normally distributed random numbers）.
	/// 
	/// Box-Muller法
	/// </summary>
	public static float NormallyDistributedRandom(float mean, float standardDeviation)
	{
		float u = Mathf.Sqrt(-2 * Mathf.Log(RandomValueE0I1));    // ( 0, 1]
		float v = 2 * Mathf.PI * UnityEngine.Random.value;        // [ 0, 1]
		float z = u * Mathf.Sin(v);
		return z * standardDeviation + mean;
	}
	
	/// <summary>
	/// 正規乱数（Normally distributed random numbers）で、求まる正規分布に沿った値を返す。
	/// min 未満で、max より大きい値が出る時は除外する。
	/// Box-Muller法では、-∞から∞までの範囲で値が出る。
	/// </summary>
	public static float NormallyDistributedRandomRange(float min, float max)
	{
		float halfWidth = (max - min) * 0.5f;
		float center    = min + halfWidth;
		
		while (true)
		{
			// divide by 3 だと、99.7% の値が 平均 から 標準偏差の 3倍 の間に
			// 収まる。
			float value = NormallyDistributedRandom(center, halfWidth / 3.0f);
			if (min <= value && value <= max)
			{
				return value;
			}
		}
	}
}
