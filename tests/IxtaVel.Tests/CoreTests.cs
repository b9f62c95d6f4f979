/*
 * Each test runs against its own data folder. The constructor points IXTAVEL_DATA_DIR at a new
 * temporary directory and reinitialises UserData and the TextResource cache, and Dispose restores
 * the variable and deletes the folder. The UserData and TextResource calls are static, so this
 * reset keeps one test's values out of the next. Pack and TextTable build binary inputs by hand,
 * and RunInstall drives a PackInstaller whose output is then read back through FileUtil and
 * TextResource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Restaurant;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	// Core services: the player's saved data (UserData), the packs that the boot installs
	// (PackInstaller, FileUtil) and the texts read from them (TextResource), and the restaurant's
	// event sequences (EventManager, Sequence).
	public class CoreTests : IDisposable
	{
		private readonly string m_oldDataDir;
		private readonly string m_dataDir;

		public CoreTests()
		{
			m_oldDataDir = Environment.GetEnvironmentVariable("IXTAVEL_DATA_DIR");
			m_dataDir = Path.Combine(Path.GetTempPath(), "ixtavel-core-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_dataDir);
			global::UserData.Initialize();
			TextResource.ClearCache();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_oldDataDir);
			TextResource.ClearCache();
			try { Directory.Delete(m_dataDir, true); } catch (IOException) { }
		}

		// A restart: PlayerPrefs forgets what it holds and reads its file again.
		private void Restart()
		{
			// PlayerPrefs drops its cache when the path it reads changes, so HasKey is touched
			// while the variable points elsewhere; after it is restored, the next access rereads
			// the saved file.
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_dataDir + "-other");
			PlayerPrefs.HasKey("x");
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_dataDir);
			global::UserData.Initialize();
		}

		/// <summary>
		/// Every integer is a 4-byte little-endian BinaryWriter value: the file count, then per
		/// file the UTF-8 name length, the name, the data length and the data. One file "a" of 4
		/// bytes gives 4 + 4 + 1 + 4 + 4 = 17 bytes.
		/// </summary>
		private static byte[] Pack(params KeyValuePair<string, byte[]>[] files)
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			bw.Write(files.Length);
			foreach (var f in files) {
				byte[] name = Encoding.UTF8.GetBytes(f.Key);
				bw.Write(name.Length);
				bw.Write(name);
				bw.Write(f.Value.Length);
				bw.Write(f.Value);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// A one-entry table holds the count 1, the id, the UTF-8 length and the text; "t1" gives 4
		/// + 4 + 4 + 2 = 14 bytes.
		/// </summary>
		private static byte[] TextTable(uint id, string text)
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			byte[] body = Encoding.UTF8.GetBytes(text);
			bw.Write(1);
			bw.Write(id);
			bw.Write(body.Length);
			bw.Write(body);
			return ms.ToArray();
		}

		private static void RunInstall(PackInstaller installer)
		{
			// Deletion is driven to its end before installing. Each loop stops after 100 steps, so
			// an installer that stays busy fails the later IsBusy assertion instead of hanging the
			// test.
			installer.StartDelete();
			for (int i = 0; i < 100 && installer.IsBusy(); i++) installer.UpdateDelete();
			installer.StartInstall();
			for (int i = 0; i < 100 && installer.IsBusy(); i++) installer.UpdateInstall();
		}

		[Fact]
		public void UserDataKeepsValuesAcrossSaveAndFreshLoad()
		{
			Assert.False(global::UserData.IsExist());
			global::UserData.SetPlusPass("pass-1");
			global::UserData.SetLoginKey(Encoding.ASCII.GetBytes("key0123456789\0\0"));
			global::UserData.SetBGMOnOff(false);
			global::UserData.AddFavoriteRecipe(1001);
			global::UserData.SetDownloadingList(new[] { new byte[] { 1, 2, 3 } });
			global::UserData.BuiltInPackageInstalled();
			global::UserData.Save();

			Restart();
			// After Restart, values stay unloaded: the pass is empty until Load reads the save.
			Assert.Equal(string.Empty, global::UserData.GetPlusPass());
			Assert.True(global::UserData.IsExist());
			Assert.True(global::UserData.Load());

			Assert.Equal("pass-1", global::UserData.GetPlusPass());
			// The 15-byte key ends in two NUL bytes, which the string form drops.
			Assert.Equal("key0123456789", global::UserData.GetLoginKeyString());
			Assert.False(global::UserData.GetBGMOnOff());
			Assert.Contains(1001, global::UserData.GetFavoriteRecipes());
			Assert.Equal(new byte[] { 1, 2, 3 }, global::UserData.GetDownloadingList()[0]);
			Assert.True(global::UserData.IsBuiltInPackageInstalled());
		}

		[Fact]
		public void UserDataLoadFailsWithoutSaveAndSecurityCodesArePadded()
		{
			Assert.False(global::UserData.Load());
			Assert.Equal("0000", global::UserData.ConvertSecurityCode(0.ToString("X4")));
			// Codes are trimmed and left-padded with zeros to four digits, and a longer code keeps
			// its last four: "12345" gives "2345".
			Assert.Equal("0042", global::UserData.ConvertSecurityCode(" 42 "));
			Assert.Equal("2345", global::UserData.ConvertSecurityCode("12345"));
		}

		[Fact]
		public void JewelsSplitIntoPaidAndFree()
		{
			global::UserData.SetJewel(10, 0);
			global::UserData.SetJewel(3, 2);
			// Kind 1 comes out as kind 0 minus kind 2: 10 - 3 = 7. Adding 5 to kind 2 raises kind
			// 0 as well, so 15 - 8 leaves kind 1 at 7.
			Assert.Equal(7u, global::UserData.GetJewel(1));

			global::UserData.AddJewel(5, 2);
			Assert.Equal(15u, global::UserData.GetJewel(0));
			Assert.Equal(8u, global::UserData.GetJewel(2));
			Assert.Equal(7u, global::UserData.GetJewel(1));

			// Kind 0 of 2 is below kind 2's 8, and kind 1 stops at 0 rather than going negative or
			// wrapping.
			global::UserData.SetJewel(2, 0);
			Assert.Equal(0u, global::UserData.GetJewel(1));
		}

		[Fact]
		public void AutoRecoveryAddsPointsUpToTheMaximum()
		{
			var res = new SimpleUserData();
			res.hp_now = 2;
			res.hp_max = 10;
			res.hp_auto_recovery_point = 3;
			res.auto_recovery_interval_sec = 60;
			res.next_auto_recovery_sec = 0;
			global::UserData.SetSimpleUserData(res);

			// With next_auto_recovery_sec at 0, a recovery is due at once: 2 + 3 = 5, a single
			// step. The next time then lies past now, so the second call adds nothing.
			global::UserData.CheckAutoRecovery();
			Assert.Equal(5, global::UserData.GetAP());
			Assert.True(global::UserData.GetNextAutoRecoveryTime() > TimeUtil.GetNowTime());
			global::UserData.CheckAutoRecovery();
			Assert.Equal(5, global::UserData.GetAP());

			res.hp_now = 9;
			global::UserData.SetSimpleUserData(res);
			// 9 + 3 would be 12, but the result stops at hp_max, 10.
			global::UserData.CheckAutoRecovery();
			Assert.Equal(10, global::UserData.GetAP());
		}

		[Fact]
		public void MoneyIsKeptByUpdateWithoutAccountingAndTensionDecaysToZero()
		{
			global::UserData.SetRich(500);
			var res = new SimpleUserData();
			res.rich_now = 1;
			res.level = 4;
			// The update takes the level from res but keeps the local 500 instead of its rich_now
			// of 1; SetSimpleUserData then takes both.
			global::UserData.UpdateUserDataWithoutAccountingForMoney(res);
			Assert.Equal(500u, global::UserData.GetRich());
			Assert.Equal((ushort)4, global::UserData.GetLevel());
			global::UserData.SetSimpleUserData(res);
			Assert.Equal(1u, global::UserData.GetRich());

			global::UserData.AddIdolTension(2, 5);
			// Decay subtracts on each call and stops at zero: 5 - 3 = 2, then 2 - 3 gives 0.
			global::UserData.DecayIdolTension(3);
			Assert.Equal(2u, global::UserData.GetIdolTension(2));
			global::UserData.DecayIdolTension(3);
			Assert.Equal(0u, global::UserData.GetIdolTension(2));
		}

		[Fact]
		public void ThemeCookingPointsAreSentAsAddedAndShownAsCommitted()
		{
			global::UserData.SetThemeCookingIdolPoint(3, 10);
			// Added points count at once in the raw value (10 + 5 = 15), while the display value
			// stays 10 until those 5 are committed; an idol never set reads 0.
			global::UserData.AddThemeCookingIdolPoint(3, 5);
			Assert.Equal((ushort)15, global::UserData.GetThemeCookingIdolPoint(3));
			Assert.Equal(10, global::UserData.GetThemeCookingIdolPointForDisp(3));
			global::UserData.CommitThemeCookingIdolPoint(3, 5);
			Assert.Equal(15, global::UserData.GetThemeCookingIdolPointForDisp(3));
			Assert.Equal((ushort)0, global::UserData.GetThemeCookingIdolPoint(7));
		}

		[Fact]
		public void PackInstallsFilesThatFileUtilAndTextResourceReadBack()
		{
			uint id = (uint)TextRes.TEXT_ID.TXT_UI_CMN_INPUT;
			byte[] sound = { 9, 8, 7 };
			byte[] pack = Pack(
				new KeyValuePair<string, byte[]>(TextManager.FileName(0), TextTable(id, "t1")),
				new KeyValuePair<string, byte[]>("SoundList", sound));

			var installer = new PackInstaller();
			Assert.True(installer.SetData(pack, 0, 0));
			RunInstall(installer);

			Assert.False(installer.IsError());
			Assert.False(installer.IsBusy());
			Assert.Equal(installer.GetInstallSize(), installer.GetInstalledSize());
			Assert.Equal(1.0f, installer.Progress);
			Assert.Equal(sound, FileUtil.Load("SoundList"));
			Assert.Equal(3L, FileUtil.Length("SoundList"));
			Assert.Equal("t1", TextResource.GetText(TextRes.TEXT_ID.TXT_UI_CMN_INPUT));
			// An id with no entry in the table reads back as its number in text.
			Assert.Equal("2", TextResource.GetText(2u));
		}

		[Fact]
		public void BrokenPackIsRefusedAndBuiltInPacksInstallNothing()
		{
			byte[] pack = Pack(new KeyValuePair<string, byte[]>("a", new byte[] { 1, 2, 3, 4 }));
			var installer = new PackInstaller();
			// Passing 16, one byte under the 17-byte pack, makes SetData refuse it and set the
			// error flag; StartInstall then leaves the installer idle.
			Assert.False(installer.SetData(pack, 0, pack.Length - 1));
			Assert.True(installer.IsError());
			installer.StartInstall();
			Assert.False(installer.IsBusy());

			foreach (string name in new[] { "datapack00", "bgm00", "se00" }) {
				var asset = (TextAsset)Resources.Load("Data/" + name);
				// Each built-in asset is accepted but holds nothing to install: size 0, and one
				// delete step already leaves the installer idle.
				Assert.True(installer.SetData(asset.bytes, 0, 0));
				installer.StartDelete();
				installer.UpdateDelete();
				Assert.False(installer.IsBusy());
				Assert.Equal(0u, installer.GetInstallSize());
			}
		}

		[Fact]
		public void EventManagerRunsEachSequenceToItsEndBeforeTheNext()
		{
			NotifyInfoWork.ClearImportantInfo();
			var events = new EventManager();
			events.Initialize(null);
			events.AddEvent(EventManager.TYPE.NOTIFY_IMPORTANT_INFO, null);
			events.AddEvent(EventManager.TYPE.OPEN_ITEM_MENU, true);

			// One Exec leaves one event queued at LOW priority with the item sequence not yet
			// running, so the news event, added first, starts first.
			events.Exec(false);
			Assert.Equal(1, events.Count(EventManager.PRIORITY.LOW));
			Assert.False(events.IsRunningUseItemSequence);

			// The news sequence has nothing to show and ends; the item menu sequence starts.
			events.Exec(false);
			Assert.Equal(0, events.Count(EventManager.PRIORITY.LOW));
			Assert.True(events.IsRunningUseItemSequence);

			// Without a HUD the item menu cannot open, so it ends on its first frame.
			events.Exec(false);
			Assert.False(events.IsRunningUseItemSequence);
		}
	}
}
