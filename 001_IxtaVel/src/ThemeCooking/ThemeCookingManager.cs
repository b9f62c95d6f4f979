/*
 * Holds the theme-cooking settings and tracks bosses in two ID lists: bosses that have come, and
 * bosses whose entry the server has confirmed. ComeBoss adds to the first list.
 * NotifyThemeCookingBossEnter's callback adds to the second. An Excellent rating in SetBossResult
 * settles money, then sends a defeat notice. That notice's handler shows each reward in turn and
 * clears the boss from the second list at the end. LeaveBoss drops the ID from both lists and
 * CancelBoss empties both. Magnifications are integers in 1/10000 units, so 10000 means 1.0. They
 * feed the recipe-multiplier, event-point and idol-gauge calculations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Restaurant;
using Stage;
using IxtaVel;
using UnityEngine;

using Random = UnityEngine.Random;

namespace ThemeCooking
{
	// テーマ料理パック管理
	public class ThemeCookingManager : MonoBehaviour
	{
		#region member
		// インスタンス
		private static ThemeCookingManager s_instance;

		// テーマ料理パック 設定データ
		protected ThemeCookingSettingData m_settingData = new ThemeCookingSettingData();

		// UIController
		protected UIController m_ctrl;
		
		// コメントがステージにある BossInfo.uid が保持される
		protected List<uint> m_aruComingBossIDs = new List<uint>();
		
		// ボスが出ている状態
		protected List<uint> m_aruNeedCancelBossIDs = new List<uint>();

		// 演出系
		private SoundPlayer m_sound;
		private Animation m_telopAnim	 = null;
		#endregion
		#region property
		/// <summary>
		/// Reads the current settings, so it changes whenever SetThemeCookingSettingData is called.
		/// </summary>
		public uint EVENT_POINT_MAX{ get { return m_settingData.m_uMaxEventPoint; } }
		public static ThemeCookingManager Instance { get { return s_instance; } }

		protected UIController Controller
		{
			get
			{
				if (m_ctrl == null)
				{
					// Cached after the first successful lookup of the "HUDCamera/Root" object.
					GameObject controllerObj = GameObject.Find("HUDCamera/Root");
					m_ctrl = controllerObj.GetComponent<UIController>();
				}
				return m_ctrl;
			}
		}

		private SoundPlayer SoundPlayer
		{
			get
			{
				if( m_sound == null ){
					m_sound = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>() as SoundPlayer;
				}
				return m_sound;
			}
		}
		#endregion
		#region public method
		public void Awake()
		{
			// The static Instance points at whichever component ran Awake last.
			s_instance = this;
		}

		public void Update()
		{
		}

		public void SetThemeCookingSettingData(ref ThemeCookingSettingData settingData)
		{
			// Replaces the settings used by every lookup and calculation below.
			m_settingData = settingData;
		}

		public bool IsAvailableThemeCooking()
		{
			// 入店条件を満たしていなければ利用不可能
			if (UserData.IsEntryThemeCooking() == false)
			{
				return false;
			}
			
			// ミニゲーム中も利用不可能
			if (Stage.Manager.Instance.IsBattleModeNonNullCheck == true)
			{
				return false;
			}
			return true;
		}

		public ThemeCookingSettingData GetSettingData()
		{
			return m_settingData;
		}

		// ボスIDからBossデータを取得
		public Stage.StageBossData GetBossData(uint uBossId)
		{
			// Linear search that returns the first entry with a matching ID; an unknown ID logs a
			// warning and returns null, which callers must handle.
			for (int i = 0; i < m_settingData.m_arBossInfos.Count; ++i)
			{
				if (uBossId == m_settingData.m_arBossInfos[i].m_uBossId)
				{
					return m_settingData.m_arBossInfos[i].m_bossData;
				}
			}
			
			DebugUtil.LogWarning("Unkown Boss ID");
			
			return null;
		}

		public BossInfo GetBossInfo(uint uBossId)
		{
			// Same search as GetBossData but returns the whole BossInfo entry.
			for (int i = 0; i < m_settingData.m_arBossInfos.Count; ++i)
			{
				if (uBossId == m_settingData.m_arBossInfos[i].m_uBossId)
				{
					return m_settingData.m_arBossInfos[i];
				}
			}
			
			DebugUtil.LogWarning("Unkown Boss ID");
			
			return null;
		}

		// ボス出現状態にする
		public void ComeBoss(uint uBossID)
		{
			// 登場済みテーブルに登録
			if (!m_aruComingBossIDs.Contains(uBossID))
			{
				// Duplicates are logged and not added, so this method keeps each ID in the list at
				// most once.
				m_aruComingBossIDs.Add(uBossID);
			}
			else
			{
				DebugUtil.LogError("Same Boss(" + uBossID + ") is Coming");
			}
		}
		
		// ボスのコメント登場演出
		public void ShowBossEnterEffect()
		{
			// テロップのアニメーション再生
			m_telopAnim 		= Stage.Util.CreateTelop( ChallengeTelop.LABEL.ENTER );
			// サウンド
			this.SoundPlayer.PlaySe( "SE_C_QUE_BOSS", 0 );

		}
		
		// ボスのコメントが立ち去った
		public void LeaveBoss(uint uBossID)
		{
			// 登場済みテーブルから削除
			if (m_aruComingBossIDs.Contains(uBossID))
			{
				// RemoveAll drops every copy of the ID.
				m_aruComingBossIDs.RemoveAll((uint uID) => { return uID == uBossID; });
			}
			else
			{
				DebugUtil.LogError("Boss(" + uBossID + ") is not Coming");
			}
			
			// ボス出現中！
			if (m_aruNeedCancelBossIDs.Contains(uBossID))
			{
				// Leaving also clears the confirmed-entry list, with no error if the ID is absent
				// there.
				m_aruNeedCancelBossIDs.RemoveAll((uint uID) => { return uID == uBossID; });
			}
		}
		
		// ボスの判定タイミングありか
		public bool IsComingBoss()
		{
			if (m_aruComingBossIDs.Count > 0)	return true;
			
			return false;
		}

		// 中断タイミングのボスありか
		public bool IsComingNeedCancelBoss()
		{
			if (m_aruNeedCancelBossIDs.Count > 0)	return true;
			
			return false;
		}
		
		// 勝ち負けをした後に処理
		public void RemoveNeedCancelBoss(uint uBossID)
		{
			// ボス出現中！
			if (m_aruNeedCancelBossIDs.Contains(uBossID))
			{
				m_aruNeedCancelBossIDs.RemoveAll((uint uID) => { return uID == uBossID; });
			}
			else
			{
				DebugUtil.LogError("Boss(" + uBossID + ") is not Coming");
			}
		}

		// 次に出すボスをランダムに決定
		public uint GetNextComeBossID()
		{
			// Each boss not already coming is rolled independently. Random.Range(0, 10000) yields
			// 0..9999, so it passes with probability AppearRate*mag/10000. During bonus time mag
			// is 2, so AppearRate 3000 gives a 60% chance. Returns 0 when there are no settings or
			// no boss passes.
			if (m_settingData.m_arBossInfos.Count > 0)
			{
				int nBonusMag = 1;
				if (UserData.IsBonusTimeOnThemeCooking())
				{
					nBonusMag = 2;
				}

				List<BossInfo> aruBossList = new List<BossInfo>();
				
				// 出現確率により出現候補を抽出する
				foreach (BossInfo boss in m_settingData.m_arBossInfos)
				{
					if ((Random.Range(0, 10000) < (boss.AppearRate * nBonusMag)) 
						&& !m_aruComingBossIDs.Contains(boss.m_uBossId))
					{
						aruBossList.Add(boss);
					}
				}
				if (aruBossList.Count == 0)
				{
					return 0;
				}
				// Candidates are grouped by m_nAppearRate. If bosses with keys 500 and 3000 both
				// pass, the 500 group is chosen.
				var gourps = 
					from boss in aruBossList
					group boss by boss.m_nAppearRate;
				// Sorting by ascending key is needed only with several groups; First then takes
				// the lowest key.
				if (gourps.Count() > 1)
				{
					gourps = 
						from i in gourps
						orderby i.Key
						select i;
				}
				var group = gourps.First();
				if (group.Count() == 1)
				{
					return group.ElementAt(0).m_uBossId;
				}
				// With several bosses sharing the lowest key, one is picked through
				// RandomUtil.RandomElement.
				return RandomUtil.RandomElement(group).m_uBossId;
			}
			return 0;
		}

		// 専門料理Flagによる倍率を取得する
		public float GetMagnificantByPreferenceFlag(Restaurant.RecipeInfo info)
		{
			for (int i = 0; i < m_settingData.m_arSubGenreInfos.Count; ++i)
			{
				if (m_settingData.m_arSubGenreInfos[i].IsMatchRecipe(info))
				{
					// The first matching sub-genre wins; 15000 becomes 1.5. Returns 1.0 when none
					// match.
					return m_settingData.m_arSubGenreInfos[i].m_nMagnification / 10000.0f;
				}
			}
			return 1.0f;
		}

		// 特定料理による倍率を取得する
		public float GetMagnificantBySpecificRecipe(Restaurant.RecipeInfo info)
		{
			for (int i = 0; i < m_settingData.m_arSpecificRecipeInfos.Count; ++i)
			{
				if (m_settingData.m_arSpecificRecipeInfos[i].m_nRecipeId == info.id)
				{
					// The multiplier comes from the first entry whose recipe ID matches; no match
					// gives 1.0.
					return m_settingData.m_arSpecificRecipeInfos[i].m_nMagnification / 10000.0f;
				}
			}
			return 1.0f;
		}

		// テーマ料理かチェックする
		public bool IsThemeRecipe(Restaurant.RecipeInfo info)
		{
			if (m_settingData.m_eGenre == info.genre)
			{
				return true;
			}
			return false;
		}

		// テーマ料理を抽出する
		public IEnumerable<Restaurant.RecipeInfo> GetThemeRecipes(IEnumerable<Restaurant.RecipeInfo> recipes)
		{
			// Where is deferred, so the genre check uses the settings current when the result is
			// enumerated.
			var filterd = recipes.Where((Restaurant.RecipeInfo recipe)=>IsThemeRecipe(recipe));
			return filterd;
		}

		// テーマ料理イベント情報を受信する
		public IEnumerator GetThemeCookingEventInfo()
		{
			// Builds the request, registers the handler as its callback, then waits on
			// ExecuteHttpRequest.
			int nIndex = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.GET_THEME_COOKING_EVENT_INFO);
			CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetThemeCookingEventInfoCallback(GetThemeCookingEventInfoHandler));
			
			RequestData request = CommunicateManager.FinishCreateRequest(nIndex, true);
			
			yield return	StartCoroutine(ExecuteHttpRequest(request));
		}

		// リクエスト実行
		public IEnumerator ExecuteHttpRequest(RequestData request)
		{
			// Waits frame by frame until the request is queued, then started, then no longer busy.
			while (HttpRequestManager.AddRequest(request) == false)
			{
				yield return 0;
			}
			while (HttpRequestManager.IsStarted(request.ID) == false)
			{
				yield return 0;
			}
			while (HttpRequestManager.IsBusy() == true)
			{
				yield return 0;
			}
			if (HttpRequestManager.IsError())
			{
				// The error is read and cleared before the dialog is shown.
				uint error = HttpRequestManager.GetErrorCode();
				
				HttpRequestManager.ClearError();
				
				bool is_fatal = NetworkManager.IsFatalError(error);
				
				// The final is_fatal argument comes back as arg in ErrorDialoghandlerToClose.
				Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, is_fatal, new UIHandler(ErrorDialoghandlerToClose), is_fatal);
				
				yield return 0;
			}
		}

		public void GetThemeCookingEventInfoHandler(uint error, ref ThemeCookingEventInfo eventInfo)
		{
			if (error == NetCoreDefine.ERROR_NONE)
			{
				// The stored bonus flag is what makes GetNextComeBossID double appearance rates.
				// Non-success results are ignored here.
				UserData.SetIsBonusTimeOnThemeCooking(eventInfo.m_isBonusTime);
				RestaurantManager.Instance.Menus.ShowThemeCookingEventInfoMenu(eventInfo.m_arbChunk);
			}
		}

		public void ErrorDialoghandlerToClose(System.Object sender, UI_EVENT ui_event, System.Object arg)
		{
			switch (ui_event)
			{
			case UI_EVENT.CLOSE:
				// The cast relies on ExecuteHttpRequest passing a bool as the dialog argument;
				// only a fatal error triggers Reboot.
				bool fatal = (bool)arg;
				if (fatal)
				{
					RestaurantManager.Instance.Reboot();
				}
				break;
			default:
				break;
			}
		}
		
		// ボス出現イベント送信
		public IEnumerator NotifyThemeCookingBossEnter(ThemeCookingBossCustomer boss)
		{
			// リクエスト発行
			{
				int nIndex = CommunicateManager.StartCreateRequest();
				Dictionary<string, object> dicParam = new Dictionary<string, object>();
				// The ID is captured so the callback can register it in the confirmed-entry list
				// without reading the customer again.
				uint bossId = boss.CustomerInfo.bossId;
				dicParam.Add("boss_id", bossId);
				CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER, dicParam);
				// The callback stores the bonus flag and marks the boss as notified. It also adds
				// the ID to the confirmed-entry list once; it does not look at the error value.
				CommunicateManager.SetCallback(nIndex, new CommunicateManager.NotifyThemeCookingBossEnterCallback(delegate(uint error, ref ResNotifyThemeCookingBossEnter res){
					UserData.SetIsBonusTimeOnThemeCooking(res.m_isBonusTime);
					boss.IsEndNotifyEnter = true;
					if (!m_aruNeedCancelBossIDs.Contains(bossId))
					{
						m_aruNeedCancelBossIDs.Add(bossId);
					}
				}));
				RequestData request = CommunicateManager.FinishCreateRequest(nIndex, true);
				yield return StartCoroutine(ExecuteHttpRequest(request));
			}
		}

		public void SetBossResult(CustomerInfo customerInfo, FoodRating eRating)
		{
			// 勝ち負け判定を受信
			if (eRating == FoodRating.Excellent)
			{
				// Only Excellent sends a defeat notice; other ratings leave the ID in the
				// confirmed-entry list.
				StartCoroutine(NotifyThemeCookingBossDefeat(customerInfo.bossId));
			}
		}

		// ボス撃退通知
		public IEnumerator NotifyThemeCookingBossDefeat(uint uBossId)
		{
			// 決算を送らないと、Web側のチェックでエラーになることがある
			yield return StartCoroutine(RestaurantManager.Instance.AccountForMoney());

			// リクエスト発行
			{
				int nIndex = CommunicateManager.StartCreateRequest();
				Dictionary<string, object> dicParam = new Dictionary<string, object>();
				dicParam.Add("boss_id", uBossId);
				CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT, dicParam);
				CommunicateManager.SetCallback(nIndex, new CommunicateManager.NotifyThemeCookingBossDefeatCallback(NotifyThemeCookingBossDefeatHandler));
				RequestData request = CommunicateManager.FinishCreateRequest(nIndex, true);
				yield return StartCoroutine(ExecuteHttpRequest(request));
			}
		}
		public void NotifyThemeCookingBossDefeatHandler(uint error, ref ResNotifyThemeCookingBossDefeat res)
		{
			if (error == NetCoreDefine.ERROR_NONE)
			{
				UserData.SetIsBonusTimeOnThemeCooking(res.m_isBonusTime);
				// The reward list from the response starts the CheckReward dialog chain.
				CheckReward(res.m_uBossId, res.m_listRewardDatas);
			}
		}

		protected void CheckReward(uint uBossId, List<ThemeCookingBossDefeatRewardData> rewardDatas)
		{
			// Each call takes the first reward off the list, mutating it. The dialog returns that
			// same list as arg, and TAP_OK recurses with it, so rewards appear one after another.
			// Unsupported types recurse at once. For example, [ITEM, RECORD, RICH] shows the item
			// dialog. After OK, RECORD is skipped with a warning and RICH is shown. After the next
			// OK the empty list ends the chain.
			if(rewardDatas.Count > 0)
			{
				ThemeCookingBossDefeatRewardData rewardData = rewardDatas[0];
				rewardDatas.RemoveAt(0);
				UIHandler handler = delegate(System.Object sender, UI_EVENT ui_event, System.Object arg)
				{
					if (ui_event == UI_EVENT.TAP_OK)
					{
						CheckReward(uBossId, arg as List<ThemeCookingBossDefeatRewardData>);
					}
				};
				switch(rewardData.m_eRewardType)
				{
				default:
					DebugUtil.LogError("Invalid reward type: " + rewardData.m_eRewardType);
					CheckReward(uBossId, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_ITEM:
					RestaurantManager.Instance.UIController.ShowDialogGetItem(rewardData.m_uId, (int)rewardData.m_uNum, handler, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_FURNITURE_OPEN:
					RestaurantManager.Instance.UIController.ShowDialogFurnitureOpen((int)rewardData.m_uId, handler, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_FURNITURE_GET:
					RestaurantManager.Instance.UIController.ShowDialogGetFurniture((int)rewardData.m_uId, (int)rewardData.m_uNum, handler, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_RICH:
					RestaurantManager.Instance.UIController.ShowDialogGetRich((int)rewardData.m_uNum, handler, rewardDatas);
					// Rich and jewels are granted when the dialog opens, not when OK is tapped.
					UserData.AddRich(rewardData.m_uNum);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_JEWEL:
					RestaurantManager.Instance.UIController.ShowDialogGetJewel((int)rewardData.m_uNum, handler, rewardDatas);
					UserData.AddJewel(rewardData.m_uNum, 2);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_RECORD:
					DebugUtil.LogWarning("Not support reward type: " + rewardData.m_eRewardType);
					CheckReward(uBossId, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_BGM:
					// The flag tells RestaurantWork to refresh its BGM list.
					RestaurantWork.Instance.BGMListUpdateFlag = true;
					RestaurantManager.Instance.UIController.ShowDialogGetBgm((int)rewardData.m_uId, handler, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_RECIPE:
					RestaurantManager.Instance.UIController.ShowDialogGetRecipe((int)rewardData.m_uId, (int)rewardData.m_uNum, handler, rewardDatas);
					RestaurantWork.Instance.AddRecipe((int)rewardData.m_uId, (int)rewardData.m_uNum);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_EVENT:
					DebugUtil.LogWarning("Not support reward type: " + rewardData.m_eRewardType);
					CheckReward(uBossId, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_YELL:
					string yellText = TextResource.GetText(2359297u);
					// The fetched text is used as a format string, and m_uNum fills its
					// placeholder.
					RestaurantManager.Instance.UIController.ShowDialogOK(Dialog.TYPE.NORMAL, string.Format(yellText, (int)rewardData.m_uNum),
						handler, rewardDatas);
					break;
				case THEME_COOKING_REWARD_TYPE.THEME_COOKING_REWARD_EVENT_POINT:
					string pointText = TextResource.GetText(2359298u);
					RestaurantManager.Instance.UIController.ShowDialogOK(Dialog.TYPE.NORMAL, string.Format(pointText, (int)rewardData.m_uNum),
						handler, rewardDatas);
					// The same amount is passed to both Add and Commit.
					UserData.AddThemeCookingEventPoint(rewardData.m_uNum);
					UserData.CommitThemeCookingEventPoint(rewardData.m_uNum);
					break;
				}
			}
			else
			{
				// An empty list marks the end of the reward chain for this boss.
				RemoveNeedCancelBoss(uBossId);
			}
		}

		// テーマ料理倍率が付いているならその倍率を返す
		protected uint GetThemeCookingMagnification(Restaurant.RecipeInfo recipeInfo)
		{
			// Returns 0 for a recipe outside the theme genre. Otherwise it starts at 10000 and
			// takes the first matching sub-genre value. It then multiplies by the first matching
			// specific-recipe value, truncating. Sub-genre 15000 with specific 20000 gives
			// 15000*20000/10000 = 30000.
			uint value = 10000;
			if (recipeInfo.genre != m_settingData.m_eGenre)
			{
				return 0;
			}
			for (int i = 0; i < m_settingData.m_arSubGenreInfos.Count; ++i)
			{
				if (m_settingData.m_arSubGenreInfos[i].IsMatchRecipe(recipeInfo))
				{
					value = (uint)m_settingData.m_arSubGenreInfos[i].m_nMagnification;
					break;
				}
			}
			for (int i = 0; i < m_settingData.m_arSpecificRecipeInfos.Count; ++i)
			{
				if (m_settingData.m_arSpecificRecipeInfos[i].m_nRecipeId == recipeInfo.id)
				{
					value = (uint)(value * m_settingData.m_arSpecificRecipeInfos[i].m_nMagnification / 10000.0f);
					break;
				}
			}
			return value;
		}

		// 料理した料理からイベントポイントを算出する
		public uint CalcEventPoint(RecipeInfo recipeInfo, int nRecipeLevel, int nIdolId)
		{
			uint mag = GetThemeCookingMagnification(recipeInfo);
			uint point = 0;
			// A mag of 0 means a non-theme recipe, which earns a flat 1 point before any idol
			// bonus.
			if (mag <= 0)
			{
				point = 1;
			}
			else
			{
				if (recipeInfo.unit == 0)
				{
					// A recipe with unit 0 returns 0 immediately, skipping the idol bonus as well.
					return 0;
				}
				else
				{
					// 料理の美味しさ指標を計算する
					uint deliCal = (uint)Mathf.FloorToInt(RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(recipeInfo, nRecipeLevel));
					// Floored deliciousness is halved and divided by unit: 125 with unit 2 gives
					// 31.25. After rounding to three decimals, mag 10000 adds 0.5 and truncates,
					// giving 31. Other magnifications scale and round up: 15000 gives 46.875,
					// which becomes 47.
					float basePoint = deliCal / 2.0f / recipeInfo.unit;
					float roundedPoint = (float)Math.Round(basePoint, 3);
					if (mag == 10000)
					{
						point = (uint)(roundedPoint + 0.5f);
					}
					else
					{
						float scaledPoint = roundedPoint * mag / 10000;
						point = (uint)Math.Ceiling(scaledPoint);
					}
				}
			}
			if (nIdolId > 0)
			{
				// Each idol point adds 50, so a favorite recipe (3 points) adds 150.
				point += (uint)(CalcIdolPoint(recipeInfo, nIdolId) * 50);
			}
			return point;
		}

		// 出現中のボスをすべてキャンセルする
		public void CancelBoss()
		{
			// Both lists are emptied locally; nothing is sent to the server.
			m_aruComingBossIDs.Clear();
			m_aruNeedCancelBossIDs.Clear();
		}

		// 料理によるアイドルポイント計算
		public int CalcIdolPoint(RecipeInfo recipeInfo, int nIdolId)
		{
			int idolPoint;
			// Specially made or favorite scores 3, liked 2, disliked or abhorred 0, anything else
			// 1.
			if (recipeInfo.IsSpeciallyMadeForIdol(nIdolId) || recipeInfo.IsFavoriteByIdol(nIdolId))
			{
				idolPoint = 3;
			}
			else if (recipeInfo.IsLikedByIdol(nIdolId))
			{
				idolPoint = 2;
			}
			else if (recipeInfo.IsDislikedByIdol(nIdolId) || recipeInfo.IsAbhorByIdol(nIdolId))
			{
				idolPoint = 0;
			}
			else
			{
				idolPoint = 1;
			}
			return idolPoint;
		}

		// アイドルポイントが設定値を超えた分の％を算出 nPointOffsetは三軒目出す時に超えるカウント数計算
		public float CalcIdolPointGaugePos(int nIdolID, int nPointOffset = 0)
		{
			// Walks the idol's thresholds, with nMinPoint tracking the previous one. With
			// thresholds [100, 300] and 150 points, the result is (150-100)/(300-100) = 0.25.
			int nIdolPointForDisp = UserData.GetThemeCookingIdolPointForDisp(nIdolID);
			int nMinPoint = 0;
			if (m_settingData.m_dicIdolPointSettings.ContainsKey((uint)nIdolID))
			{
				List<uint> idolPointSettings = m_settingData.m_dicIdolPointSettings[(uint)nIdolID];
				for (int i = 0; i < idolPointSettings.Count; ++i)
				{
					int nMaxPoint = (int)idolPointSettings[i];
					if (nIdolPointForDisp + nPointOffset < nMaxPoint)
					{
						return (nIdolPointForDisp + (float)nPointOffset - (float)nMinPoint) / (nMaxPoint - nMinPoint);
					}
					// When the offset pushes the points past this threshold but the displayed
					// points alone are below it, the gauge reads full: 80 points with offset 60
					// against 100 gives 1.
					if (nIdolPointForDisp < nMaxPoint)
					{
						return 1f;
					}
					nMinPoint = nMaxPoint;
				}
				// Returns -1 when the points are beyond every threshold or the idol has no
				// settings.
				return -1f;
			}
			return -1f;
		}
		#endregion
	}
}
