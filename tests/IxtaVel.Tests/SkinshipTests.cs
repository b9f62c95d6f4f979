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

		private string m_scriptRoot;

		public void Dispose()
		{
			Player.ResourcesRoot = null;
			Player.Reset();
			if (m_scriptRoot != null) {
				Directory.Delete(m_scriptRoot, true);
			}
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
		// scenario program
		//****************************************

		private static int[] Op(ScenarioCore.Mnemonic mnemonic, params int[] operands)
		{
			int[] command = new int[4];
			command[0] = (int)mnemonic;
			operands.CopyTo(command, 1);
			return command;
		}

		/// <summary>
		/// A program file as ScenarioProgramResource reads it: header, commands, statics.
		/// </summary>
		private static byte[] Program(int[][] commands, object[] statics)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("SCRP"));
			w.Write(6);
			foreach (int v in new[] { 0, 40, 0, 40, commands.Length, 40, statics.Length, 40 + 16 * commands.Length }) {
				w.Write(v);
			}
			foreach (int[] c in commands) {
				foreach (int v in c) {
					w.Write(v);
				}
			}
			foreach (object s in statics) {
				if (s is string) {
					byte[] b = Encoding.UTF8.GetBytes((string)s);
					w.Write(0x02000000u | (uint)b.Length);
					w.Write(b);
				} else {
					w.Write(0u);
					w.Write((int)s);
				}
			}
			return ms.ToArray();
		}

		/// <summary>
		/// A text table with one entry (id 0, no speaker, no voice) as ScenarioTextResource reads it.
		/// </summary>
		private static byte[] Texts(string message)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			byte[] msg = Encoding.UTF8.GetBytes(message);
			int pool = 16 + 36;
			w.Write(Encoding.ASCII.GetBytes("SCRT"));
			foreach (int v in new[] { 1, 1, 16, 0, 0, pool, -1, 0, msg.Length, pool, 0, pool }) {
				w.Write(v);
			}
			w.Write(msg);
			return ms.ToArray();
		}

		/// <summary>
		/// Resources for a script of the test's own: a folder with the script and the model index.
		/// </summary>
		private void PlaceScript(string name, byte[] program, byte[] texts)
		{
			string root = m_scriptRoot = Path.Combine(Path.GetTempPath(), "skinship-tests-" + Guid.NewGuid().ToString("N"));
			string real = Player.ResourcesRoot;
			Directory.CreateDirectory(Path.Combine(root, "Live2d/Models"));
			File.Copy(Path.Combine(real, "Live2d/Models/model_res_info.bin.bytes"), Path.Combine(root, "Live2d/Models/model_res_info.bin.bytes"));
			Directory.CreateDirectory(Path.Combine(root, "Scenario/Bin"));
			File.WriteAllBytes(Path.Combine(root, "Scenario/Bin/" + name + ".scrprgbin.bytes"), program);
			File.WriteAllBytes(Path.Combine(root, "Scenario/Bin/" + name + ".scrtxtbin.bytes"), texts);
			Player.ResourcesRoot = root;
		}

		[Fact]
		public void ScenarioProgramRunsThroughItsWorkersToItsEnd()
		{
			int getValue = (int)ScenarioDefinition.Command.GetValueInArray;
			int setText = (int)ScenarioDefinition.Command.SetTalkWindowText;
			// picked = [10, 20, 30][1]; if picked == 20 show text 0, else branch = "else"; end
			PlaceScript("test", Program(new[] {
				Op(ScenarioCore.Mnemonic.Push, 0), Op(ScenarioCore.Mnemonic.Push, 1), Op(ScenarioCore.Mnemonic.Push, 2), Op(ScenarioCore.Mnemonic.MakeArray, 3),
				Op(ScenarioCore.Mnemonic.Push, 3), Op(ScenarioCore.Mnemonic.Call, getValue, 2), Op(ScenarioCore.Mnemonic.PushRetVal), Op(ScenarioCore.Mnemonic.StoreLocal, 4),
				Op(ScenarioCore.Mnemonic.LoadLocal, 4), Op(ScenarioCore.Mnemonic.Push, 1), Op(ScenarioCore.Mnemonic.Equal), Op(ScenarioCore.Mnemonic.JumpIfZero, 15),
				Op(ScenarioCore.Mnemonic.Push, 5), Op(ScenarioCore.Mnemonic.Call, setText, 1), Op(ScenarioCore.Mnemonic.Jump, 17),
				Op(ScenarioCore.Mnemonic.Push, 6), Op(ScenarioCore.Mnemonic.StoreLocal, 7),
				Op(ScenarioCore.Mnemonic.End),
			}, new object[] { 10, 20, 30, 1, "picked", 0, "else", "branch" }), Texts("0"));
			GameWork.SetScriptType(GameWork.ScriptType.Boot);
			GameWork.SetScriptParamForBoot(new GameWork.ScriptParamForBoot { scriptName = "test" });
			Player.LoadScene("ScriptSequence");
			ScenarioCore core = ScenarioCore.GetInstance();

			// The talk window holds the program until it is tapped.
			Player.Frames(60);
			Assert.True(core.IsRegistered(TalkManager.SCENARIO_WORKER_KEY));
			Assert.True(TalkManager.GetRegisteredInstance().IsBlockInterpret());
			Assert.Equal(20, core.GetLocalValue("picked"));

			Tap(new Vector2(320, 40));
			RunToEnd(core, TalkManager.SCENARIO_WORKER_KEY);
			Assert.False(core.IsRegistered(TalkManager.SCENARIO_WORKER_KEY));
			Assert.False(core.LocalValuesExists("branch"));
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
