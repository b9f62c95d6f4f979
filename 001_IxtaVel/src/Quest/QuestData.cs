/*
 * Builds a snapshot of one quest for display from whichever server message arrived: the full quest
 * info or a success, failure, open or progress notice. The notice constructors take an optional
 * previous QuestData for the same quest and copy from it the fields their message lacks, or fall
 * back to placeholder values. Properties have private setters, so after construction only the flag
 * and status methods change a snapshot. The status CompletedStart marks a restarted quest and
 * reverts to Complete when the update flag is reset or the quest is opened.
 */
using System;
using System.Collections.Generic;
using IxtaVel;

namespace Quest {
	/// <summary>クエスト情報格納クラス</summary>
	public class QuestData {

		/// <summary>報酬アイテム種別点数</summary>
		public struct Reward {
			/// <summary>報酬種別</summary>
			public RewardType reward_type;
			/// <summary>報酬アイテム点数</summary>
			public int reward;
		}

        /// <summary>レシピクエストのデータ</summary>
        public struct RecipeData
        {
            /// <summary>料理必須か</summary>
            public bool requireCook;
            /// <summary>レシピ進捗</summary>
            /// <para>key:レシピid</para>
            /// <para>value:数値化した進捗 PROGRESS_MIN〜PROGRESS_MAXで表現</para>
            public Dictionary<int, int> recipeProgress;

            public const int PROGRESS_MIN = 0;  // 進捗は0以下にならない
            public const int PROGRESS_MAX = 100;// サーバ側の進捗ゲージに合わせてある
        }

		#region 属性
        /// <summary>ID</summary>
        public int id { get; private set; }
        /// <summary>クエスト種別</summary>
        public Type type { get; private set; }
        /// <summary>ステータス</summary>
        public Status status { get; private set; }
        /// <summary>制限時間(秒)</summary>
        public int limit { get; private set; }
		/// <summary>制限時間(秒)基準時刻</summary>
		public uint local_limit { get; private set; }
		/// <summary>名称</summary>
        public string name { get; private set; }
        /// <summary>説明</summary>
        public string comment { get; private set; }
        /// <summary>報酬個数</summary>
        public int reward_num { get; private set; }
        /// <summary>報酬情報</summary>
        public Reward[] reward_list { get; private set; }
        /// <summary>報酬お名前</summary>
        public string reward_name { get; private set; }
        /// <summary>条件指定進捗値</summary>
        public int progress_now { get; private set; }
        /// <summary>条件指定達成値</summary>
        public int progress_end { get; private set; }
        /// <summary>クエスト進捗全体パーセント</summary>
        public short all_num { get; private set; }
        /// <summary>クエスト進捗ローカルパーセント</summary>
        public short local_num { get; private set; }
        /// <summary>更新済みフラグ</summary>
        public bool updated { get; private set; }
		/// <summary>NEW表示フラグ</summary>
		public bool new_flag { get; private set; }
		/// <summary>アイコンid</summary>
		public int icon_id { get; private set; }
		/// <summary>制限時間つきか</summary>
		public bool with_deadline { get { return local_limit != 0; } }
        /// <summary>表示するタブ</summary>
        public TabType tab { get; private set; }
        /// <summary>レシピクエストのデータ</summary>
        public RecipeData recipe_data { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>有効なクエスト限定のコンストラクタ</summary>
        public QuestData(QuestInfo info) {
			// Built from the full quest list, so nothing is copied from an earlier snapshot and
			// both flags start cleared.
			id = info.qid;
			type = (Type)info.type;
			status = (Status)info.status;
			limit = info.limit;
			name = info.name;
			comment = info.comment;
			UpdateReward(info.reward_num, info.reward_list);
			progress_now = info.progress_now;
			progress_end = info.progress_end;
			all_num = info.all_num;
			local_num = info.local_num;
			updated = false;
			new_flag = false;
			icon_id = info.icon;
			tab = (TabType)info.tab;
            UpdateRecipeData(info.recipe_data);
            reward_name = string.Empty;
			// Must follow the assignment of limit, because the local deadline is computed from it.
			UpdateLocalLimitTime();
		}
		/// <summary>クリア通知用のコンストラクタ</summary>
		public QuestData(SuccessQuest info, QuestData old = null) {
			// Progress values are zeroed and status is forced to Complete; the deadline is copied
			// rather than recomputed, so it keeps its original end time.
			id = info.qid;
			type = (Type)info.type;
			UpdateReward(info.reward_num, info.reward_list);
			name = info.name;
			reward_name = info.reward_name;
			status = Status.Complete;
			progress_now = 0;
			progress_end = 0;
			all_num = 0;
			local_num = 0;
			updated = true;
			new_flag = false;
			// Without a previous snapshot, icon_id stays 0 and recipe_data keeps its default, with
			// no recipe progress map.
			if (old == null) {
				// 情報がない場合は表示情報がとれないので、
				// 仮情報を設定
				limit = 0;
				local_limit = 0;
				comment = string.Empty;
				tab = TabType.Normal;
			} else {
				limit = old.limit;
				local_limit = old.local_limit;
				comment = old.comment;
				icon_id = old.icon_id;
				tab = old.tab;
			}
		}
		/// <summary>失敗通知用のコンストラクタ</summary>
		public QuestData(FailureQuest info, QuestData old = null) {
			// The failure message carries only id, type and name; everything else comes from the
			// previous snapshot or from placeholders.
			id = info.qid;
			type = (Type)info.type;
			name = info.name;
			status = Status.Failure;
			updated = true;
			new_flag = false;
			if (old == null) {
				// 情報がない場合は表示情報がとれないので、
				// 仮情報を設定
				limit = 0;
				local_limit = 0;
				comment = string.Empty;
				reward_num = 0;
				reward_list = new Reward[0];
				reward_name = string.Empty;
				progress_now = 0;
				progress_end = 0;
				all_num = 0;
				local_num = 0;
				tab = TabType.Normal;
			} else {
                limit = old.limit;
                local_limit = old.local_limit;
                comment = old.comment;
                reward_num = old.reward_num;
                reward_list = old.reward_list;
                reward_name = old.reward_name;
                progress_now = old.progress_now;
                progress_end = old.progress_end;
                all_num = old.all_num;
                local_num = old.local_num;
				icon_id = old.icon_id;
				tab = old.tab;
			}
		}
		/// <summary>開始通知用のコンストラクタ</summary>
		public QuestData(OpenQuest info, QuestData old = null) {
			// Marks the quest as newly started, with new_flag set, and recomputes the local
			// deadline from the message's limit.
			id = info.qid;
			type = (Type)info.type;
			UpdateReward(info.reward_num, info.reward_list);
			name = info.name;
			comment = info.comment;
			reward_name = info.reward_name;
			progress_now = info.progress_now;
			progress_end = info.progress_end;
			all_num = info.all_num;
			local_num = info.local_num;
			limit = info.limit;
			status = Status.Start;
			updated = true;
			new_flag = true;
			icon_id = info.icon;
			tab = (TabType)info.tab;
            UpdateRecipeData(info.recipe_data);
            if (old == null) {
				// 仮情報
			} else if (old.updated && old.status == Status.Complete) {
				// 完了からの仕切りなおし時
				status = Status.CompletedStart;
				new_flag = false;
			}
			UpdateLocalLimitTime();
		}
		/// <summary>節目通知用のコンストラクタ</summary>
		public QuestData(QuestProgress info, QuestData old = null) {
			// Only progress and recipe data come from the message; the previous snapshot supplies
			// the rest.
			id = info.qid;
			progress_now = info.progress_now;
			progress_end = info.progress_end;
			all_num = info.all_num;
			local_num = info.local_num;
            UpdateRecipeData(info.recipe_data);
			// Without a previous snapshot, only the progress fields are set and the others keep
			// their default values.
			if (old == null) {
				// 未取得があるはずのため、情報更新しない
				DebugUtil.LogError("Nothing Quest Data " + info.qid);
			} else {
				// A progress notice for a quest not in Start is logged, and the new snapshot is
				// forced into Start.
				if (old.status != Status.Start) {
					// 開始のハズ
					DebugUtil.LogError("Quest is not started " + info.qid + ":" + old.status);
					status = Status.Start;
				}
				type = old.type;
				limit = old.limit;
                local_limit = old.local_limit;
                name = old.name;
                comment = old.comment;
                reward_num = old.reward_num;
                reward_list = old.reward_list;
                reward_name = old.reward_name;
                updated = old.updated;
				new_flag = old.new_flag;
				icon_id = old.icon_id;
				tab = old.tab;
			}
		}
		#endregion

		/// <summary>報酬個数変換</summary>
		private void UpdateReward(int i_num, QuestReward[] i_reward_list) {
			// Clamps the count to the list actually received. For example, a count of 3 with a
			// two-entry list logs an error and keeps 2 rewards, and a null list with a positive
			// count gives 0.
			reward_num = i_num;
			if (i_reward_list == null) {
				if (reward_num > 0) {
					DebugUtil.LogError("RewardList == null 0/" + reward_num);
					reward_num = 0;
				}
			} else if (i_reward_list.Length < reward_num) {
				DebugUtil.LogError("RewardList "+ i_reward_list.Length + "/" + reward_num );
				reward_num = i_reward_list.Length;
			}
			// Copies each server reward into a local struct, converting its type code to
			// RewardType.
			reward_list = new Reward[reward_num];
			for (int cnt = 0; cnt < reward_num; ++cnt) {
                Reward set = new Reward();
                set.reward_type = (RewardType)i_reward_list[cnt].reward_type;
				set.reward = i_reward_list[cnt].reward;
				reward_list[cnt] = set;
			}
		}

		/// <summary>更新通知リセット</summary>
		public void ResetUpdatedFlag() {
			// Clearing the update notice also ends the restarted-quest state.
			updated = false;
			if (status == Status.CompletedStart) {
				status = Status.Complete;
			}
		}

		/// <summary>更新通知フラグを立てる</summary>
		public void SetUpdatedFlag()
		{
			updated = true;
		}

		/// <summary>新規フラグリセット</summary>
		public void ResetNewFlag() {
			new_flag = false;
		}
		/// <summary>開封時のステータス更新</summary>
		public void Opened() {
			// Opening a restarted quest reverts it to Complete, but its update flag stays as it
			// is.
			if (status == Status.CompletedStart) {
				status = Status.Complete;
			}
		}

		/// <summary>ステータス変更</summary>
		public void ChangeStatus(Status status) {
			this.status = status;
		}

		/// <summary>
		/// ローカル残り時間計算
		/// </summary>
		private void UpdateLocalLimitTime() {
			// A limit of zero or less means no deadline, so local_limit 0 makes with_deadline
			// false.
			if (limit <= 0) {
				local_limit = 0;
			} else {
				// Turns the remaining seconds into an absolute local time, e.g. a current time of
				// 1000 and a limit of 60 give 1060.
				local_limit = TimeUtil.GetNowTime() + (uint)limit;
			}
		}

        /// <summary>レシピデータを変換する</summary>
        /// <param name="questRecipeData"></param>
        private void UpdateRecipeData(QuestRecipeData questRecipeData)
        {
            RecipeData recipeData = new RecipeData();
            recipeData.requireCook = questRecipeData.requireCook;

            // A new dictionary is filled only for recipe quests, so later changes to the source
            // map do not reach this snapshot.
            if (recipeData.requireCook)
            {
                // レシピ一覧
                recipeData.recipeProgress = new Dictionary<int, int>();
                foreach (var keyValue in questRecipeData.recipeProgress)
                {
                    recipeData.recipeProgress.Add(keyValue.Key, keyValue.Value);
                }
            }
            else
            {
                // Quests that do not require cooking carry a null progress map, so readers must
                // check requireCook or null first.
                recipeData.recipeProgress = null;
            }

            recipe_data = recipeData;
        }
	}
}
