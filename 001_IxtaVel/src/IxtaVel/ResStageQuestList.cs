/*
 * Pairs a count, nums, with an array of Stage.StageQuestInfo entries.
 */
using UnityEngine;
using NetCore;

namespace IxtaVel
{
	public class ResStageQuestList
	{
		public	int	nums;
		public Stage.StageQuestInfo[] data;
	}
}
