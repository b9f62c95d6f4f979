using System;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The rules a skinship rests on (the skinship itself is played in IdolEventJobTests).
	/// </summary>
	public class SkinshipTests
	{
		//****************************************
		// rules
		//****************************************

		[Fact]
		public void LotteryPicksEachKindOnceAndNothingFromNoWeight()
		{
			int[] picks = SkinshipUtil.Lottery(new[] { 1, 5, 0, 2 }, 3);
			Array.Sort(picks);
			Assert.Equal(new[] { 0, 1, 3 }, picks);
			Assert.Null(SkinshipUtil.Lottery(new[] { 0, 0 }, 1));
			int[] shuffled = SkinshipUtil.GetShuffledList(5);
			Array.Sort(shuffled);
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, shuffled);
		}

		[Fact]
		public void FriendshipLevelFollowsTheBasicThresholds()
		{
			var basic = new SkinshipBasic();
			basic.Item.friendshipLv3Required = 300;
			basic.Item.friendshipLv2Required = 200;
			basic.Item.friendshipLv1Required = 100;
			Assert.Equal(SkinshipDefinition.FriendshipLv.Lv0, basic.GetFriendshipLv(99));
			Assert.Equal(SkinshipDefinition.FriendshipLv.Lv1, basic.GetFriendshipLv(100));
			Assert.Equal(SkinshipDefinition.FriendshipLv.Lv2, basic.GetFriendshipLv(250));
			Assert.Equal(SkinshipDefinition.FriendshipLv.Lv3, basic.GetFriendshipLv(300));
		}

		[Fact]
		public void ColliderContainsPointsInsideItsQuadOnly()
		{
			var collider = new SkinshipCollider();
			Vector2[] quad = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(0, 1) };
			Assert.True(collider.Contains(new Vector2(1, 0.5f), quad));
			Assert.True(collider.Contains(new Vector2(2, 0.5f), quad));
			Assert.False(collider.Contains(new Vector2(3, 0.5f), quad));
			Assert.False(collider.Contains(new Vector2(1, 0.5f), new[] { quad[0], quad[1], quad[2] }));
		}

		[Fact]
		public void FashionEntriesAreFoundByIdAndByCategoryByte()
		{
			var info = new L2dModelResInfo();
			foreach (int fashion in new[] { 0x01, 0x0100, 0x020000 }) {
				info.m_entries[new[] { 1, fashion }] = new L2dModelResInfo.Entry { charaId = 1, fashionId = fashion };
			}
			Assert.Equal(0x0100, info.GetEntry(1, 0x0100).fashionId);
			Assert.Null(info.GetEntry(2, 0x0100));
			Assert.Single(info.GetEntriesInCategory(1, L2dDefinition.FashionCategory.Category1));
			Assert.Equal(0x020000, info.GetEntriesInCategory(1, L2dDefinition.FashionCategory.Category2)[0].fashionId);
			Assert.Equal(2, L2dDefinition.Constants.GetRandomFashionCategory(0x03000005));
			Assert.Equal(-1, L2dDefinition.Constants.GetRandomFashionCategory(5));
		}
	}
}
