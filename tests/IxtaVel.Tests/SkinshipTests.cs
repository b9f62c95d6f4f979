using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The ScriptSequence scene: a scenario program run by ScenarioCore, a skinship from its opening
	/// through touches on the Live2D model's fields to its result, and the rules they rest on.
	/// </summary>
	[Collection("Player")]
	public class SkinshipTests : IDisposable
	{
		public SkinshipTests()
		{
			Player.Reset();
			Player.RegisterScene("ScriptSequence", BuildScriptSequence);
		}

		public void Dispose()
		{
			Player.Reset();
		}

		// The scene's root objects, as the ScriptSequence scene holds them.
		private static void BuildScriptSequence()
		{
			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>().orthographic = true;
			new GameObject("L2dCamera").AddComponent<Camera>();
			new GameObject("ResourceManager").AddComponent<ResourceManager>();
			Player.Placeholder("QuitButton");
			Player.Placeholder("UIRoot");
			Player.Placeholder("UIManager").AddComponent<UIManager>();
			Player.Placeholder("InputManager").AddComponent<InputManager>();
			Player.Placeholder("SoundPlayer").AddComponent<SoundPlayer>();
			Player.Placeholder("TalkTextController").AddComponent<TalkTextController>();
			GameObject model = Player.Placeholder("L2dModelController");
			model.AddComponent<L2dModelController>();
			model.transform.Find("m_plane").GetComponent<MeshFilter>().sharedMesh = Quad();
			new GameObject("ScenarioCore").AddComponent<ScenarioCore>();
		}

		// The model plane and the touch mark are quads, as in their prefabs.
		private static Mesh Quad()
		{
			return new Mesh {
				vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0) },
				colors = new[] { Color.white, Color.white, Color.white, Color.white },
			};
		}

		private static ScenarioCore StartSkinship()
		{
			// The prefabs as they are: the touch mark is a quad, the pooled effects wait to be played.
			((GameObject)Resources.Load("Scenario/Prefabs/TouchMark")).GetComponent<MeshFilter>().sharedMesh = Quad();
			foreach (string effect in new[] { "000", "002", "004", "006", "008", "012", "013", "014" }) {
				((GameObject)Resources.Load("Effects/Skinship_" + effect)).GetComponent<ParticleSystem>().playOnAwake = false;
			}
			GameWork.SetScriptType(GameWork.ScriptType.Skinship);
			GameWork.SetScriptParamForSkinship(new GameWork.ScriptParamForSkinship { idolId = 1, scriptName = "skinship_01" });
			Player.LoadScene("ScriptSequence");
			return ScenarioCore.GetInstance();
		}

		private static SkinshipBackstage Backstage(ScenarioCore core)
		{
			return core.IsRegistered(SkinshipCore.SCENARIO_WORKER_KEY) ? SkinshipCore.GetRegisteredInstance().Backstage : null;
		}

		private static void Tap(Vector2 screenPos)
		{
			Input.SimulateTap(screenPos);
			Player.Frames(3);
		}

		/// <summary>
		/// Runs the skinship: taps each touch field that lights up (when touchFields is true), and
		/// elsewhere taps the screen now and then to go past the opening and the talk window.
		/// </summary>
		private static ScenarioController.SkinshipResultParam RunSkinship(ScenarioCore core, bool touchFields)
		{
			for (int frame = 0; frame < 3000 && core.ScenarioController.SSResult == null; frame++) {
				SkinshipBackstage backstage = Backstage(core);
				TouchField lit = null;
				if (backstage != null && backstage.TouchFields != null) {
					lit = Array.Find(backstage.TouchFields, f => f.IsActive);
				}
				if (lit != null && touchFields) {
					// A touch, then two seconds for its effects to play out.
					Tap(Camera.main.WorldToScreenPoint(lit.Mark.transform.position));
					Player.Frames(60);
				} else if ((backstage == null || backstage.TouchFields == null) && frame % 15 == 0) {
					Tap(new Vector2(320, 40));
				} else {
					Player.Frame();
				}
			}
			return core.ScenarioController.SSResult;
		}

		private static void RunToEnd(ScenarioCore core, string workerKey)
		{
			for (int frame = 0; frame < 300 && core.IsRegistered(workerKey); frame++) {
				Player.Frame();
			}
		}

		[Fact]
		public void SkinshipRunsFromOpeningThroughTouchesToItsResult()
		{
			ScenarioCore core = StartSkinship();
			core.Skipping = true;

			SkinshipResultOf(core, touchFields: true, expectedLastMode: 3);
			// StartSkinship cannot be skipped, so it stopped the skipping.
			Assert.False(core.Skipping);

			// The program goes on after the skinship (HideModel) to its end, which releases the workers.
			RunToEnd(core, L2dModelController.SCENARIO_WORKER_KEY);
			Assert.False(core.IsRegistered(L2dModelController.SCENARIO_WORKER_KEY));
			Assert.Null(Player.LastException);
		}

		[Fact]
		public void SkinshipWithoutTouchesEndsAfterTheNormalStage()
		{
			ScenarioCore core = StartSkinship();
			// The target in the normal stage times out, which fills the miss count.
			SkinshipResultOf(core, touchFields: false, expectedLastMode: 1);
		}

		private static void SkinshipResultOf(ScenarioCore core, bool touchFields, int expectedLastMode)
		{
			ScenarioController.SkinshipResultParam result = RunSkinship(core, touchFields);
			Assert.NotNull(result);
			Assert.Equal(expectedLastMode, result.lastMode);
		}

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
