/*
 * Replays login bonus progress. InitSequence follows the login bonus history chains in
 * GameWork.SystemData and builds one entry per chain, holding the stamp sheets to show and the
 * rewards earned. EvalSequence then goes through these entries in order. For each one it shows the
 * sheets and waits for the view's CLOSE, then opens one reward dialog per result and waits for OK.
 * After the last entry it hides the menu, which reports CLOSE to the owner. Show runs InitSequence
 * before starting the coroutine, because the coroutine reads m_bonuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxtaVel;

public class MenuLoginStamp : MenuBase
{
	[SerializeField] private Object m_prefabView;

	private List<BonusInfo> m_bonuses;

	private MenuLoginStampView m_view = null;
	private bool m_confirmedView;

	/// <summary>
	/// The view is created on first use with ViewEventHandler attached.
	/// </summary>
	private MenuLoginStampView View
	{
		get
		{
			if (m_view == null)
			{
				m_view = Controller.CreateMenuView<MenuLoginStampView>(Menu.TYPE.LOGIN_STAMP, ViewEventHandler);
			}
			return m_view;
		}
	}

	public override void Show(object param)
	{
		base.Show(param);
		gameObject.SetActive(true);

		InitSequence();
		StartCoroutine(EvalSequence());
	}

	public override void Hide()
	{
		base.Hide();
		NotifyMenuEvent(Menu.EVENT.CLOSE);
	}

	public override void OnPushBack()
	{
		// Back acts like closing the view and ends the current sheet wait in EvalSequence.
		View.NotifyUIEvent(UI_EVENT.CLOSE);
	}

	public void InitSequence()
	{
		LoginBonusData data = GameWork.SystemData.login_bonus;

		m_bonuses = new List<BonusInfo>();

		// Sheets and histories are indexed by id; when ids repeat, the later array entry wins.
		Dictionary<uint, LoginBonusSheet> sheetMap = new Dictionary<uint, LoginBonusSheet>();
		for (int i = 0; i < data.sheet_num; ++i)
		{
			sheetMap[data.sheet[i].sheet_id] = data.sheet[i];
		}

		Dictionary<uint, LoginBonusHistory> historyMap = new Dictionary<uint, LoginBonusHistory>();
		for (int i = 0; i < data.history_num; ++i)
		{
			historyMap[data.history[i].history_id] = data.history[i];
		}

		Dictionary<uint, bool> evaluated = new Dictionary<uint, bool>();

		// Each history not yet visited starts a chain that follows next_history. Every visited id
		// is marked, so a later history already in a chain is skipped and each chain yields
		// exactly one BonusInfo.
		for (int historyIndex = 0; historyIndex < data.history_num; ++historyIndex)
		{
			if (historyIndex >= data.history.Length)
				break;
			LoginBonusHistory history = data.history[historyIndex];

			if (evaluated.ContainsKey(history.history_id))
			{
				continue;
			}

			List<MenuLoginStampView.SheetInfo> sheets = new List<MenuLoginStampView.SheetInfo>();
			List<ResultInfo> results = new List<ResultInfo>();

			while (true)
			{
				evaluated[history.history_id] = true;

				if (!sheetMap.ContainsKey(history.sheet_id))
				{
					break;
				}

				LoginBonusSheet dtaSheet = sheetMap[history.sheet_id];

				MenuLoginStampView.SheetInfo sheetInfo = new MenuLoginStampView.SheetInfo();
				sheetInfo.SheetTexId = dtaSheet.sheet_tex_id;
				sheetInfo.NumSlots = (int)dtaSheet.grid_num;
				// Grid numbers start at 1 and become stamp counts, capped at NumSlots-1. For
				// example, start_grid 3 and end_grid 12 on a 10-slot sheet give Before 2 and After
				// 9.
				sheetInfo.BeforeStamps = (int)history.start_grid - 1;
				sheetInfo.AfterStamps = (int)history.end_grid - 1;
				sheetInfo.NeedShowing = true;
				sheetInfo.NeedHiding = true;
				sheetInfo.BeforeStamps = sheetInfo.BeforeStamps >= sheetInfo.NumSlots ? sheetInfo.NumSlots - 1 : sheetInfo.BeforeStamps;
				sheetInfo.AfterStamps = sheetInfo.AfterStamps >= sheetInfo.NumSlots ? sheetInfo.NumSlots - 1 : sheetInfo.AfterStamps;
				// A history that adds no stamps ends the chain without collecting rewards, though
				// sheets gathered earlier are kept.
				if (sheetInfo.BeforeStamps >= sheetInfo.AfterStamps)
				{
					break;
				}
				if (history.visible)
				{	// 表示しない履歴（シートの受け渡し）もあるので非表示シートは追加しない
					sheets.Add(sheetInfo);
				}

				// The sheet object is already in the list, so the slot textures filled here still
				// reach the view. Unlisted grid numbers keep texture 0.
				sheetInfo.SlotTexIds = new uint[dtaSheet.grid_num];
				for (int gridIndex = 0; gridIndex < dtaSheet.grid_num; ++gridIndex)
				{
					sheetInfo.SlotTexIds[gridIndex] = 0;
				}

				for (int infoIndex = 0; infoIndex < dtaSheet.grid_info_num; ++infoIndex)
				{
					if (infoIndex >= dtaSheet.grid.Length)
						continue;
					LoginBonusGrid grid = dtaSheet.grid[infoIndex];
					int gridIndex = (int)grid.grid_number - 1;

					if (gridIndex < 0 || gridIndex >= sheetInfo.SlotTexIds.Length)
					{
						continue;
					}

					sheetInfo.SlotTexIds[gridIndex] = grid.grid_tex_id;

					// Rewards come only from newly stamped grids, those after start_grid up to
					// end_grid. For example, start 3 and end 5 give grids 4 and 5. Jewel rewards
					// use the common jewel icon.
					if (grid.grid_number > history.start_grid && grid.grid_number <= history.end_grid)
					{
						foreach (LoginBonusItem item in grid.item)
						{
							ResultInfo resultInfo = new ResultInfo();
							resultInfo.TexId = item.bonus_type == LOGIN_BONUS_TYPE.BONUS_JEWEL ? (int)UIParams.JEWEL_ICON_TEXID : (int)item.icon_id;
							resultInfo.Num = (int)item.bonus_num;
							resultInfo.Text = item.bonus_name;
							results.Add(resultInfo);
						}
					}
				}

				if (history.next_history == 0)
				{	// 履歴の終わり
					break;
				}

				history = historyMap[history.next_history];
			}

			if (sheets.Count > 0)
			{
				// The first sheet is not animated in and the last is not animated out; sheets in
				// between do both.
				sheets[0].NeedShowing = false;
				sheets[sheets.Count - 1].NeedHiding = false;
			}
			
			{
				// An entry is added even with no sheets or results; EvalSequence simply skips the
				// empty parts.
				BonusInfo info = new BonusInfo();
				info.sheets = sheets;
				info.results = results;
				m_bonuses.Add(info);
			}
		}
	}

	class BonusInfo
	{
		public List<MenuLoginStampView.SheetInfo> sheets;
		public List<ResultInfo> results;
	}

	class ResultInfo
	{
		public int TexId;
		public int Num;
		public string Text;
	}

	IEnumerator EvalSequence()
	{
		foreach (BonusInfo bi in m_bonuses)
		{
			if( bi.sheets.Count > 0 )
			{
				// Reset before showing; ViewEventHandler sets it when the view closes.
				m_confirmedView = false;
				// シート
				View.Show(bi.sheets);
				while (!m_confirmedView)
				{
					yield return 0;
				}
				View.Hide();
			}

			// 結果
			foreach (ResultInfo ri in bi.results)
			{
				// Each dialog has its own flag, captured by its callback, and only TAP_OK ends the
				// wait.
				bool confirmed = false;
				// ダイアログ
				Controller.ShowDialogLoginBonus(ri.TexId, ri.Num, ri.Text,
					(object sender, UI_EVENT ui_event, object arg) => {
						if (ui_event == UI_EVENT.TAP_OK)
						{
							confirmed = true;
						}
					});
				while (!confirmed)
				{
					yield return 0;
				}
				// ダイアログ終わり
			}
		}

		// 終了時処理
		Hide();
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		// Every event other than CLOSE is ignored.
		if (ui_event == UI_EVENT.CLOSE)
		{
			m_confirmedView = true;
		}
	}
}
