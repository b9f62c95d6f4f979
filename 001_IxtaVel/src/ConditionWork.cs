using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// お手伝い条件のワーク.
/// The local parts of quests: the server sends conditions (Condition.Data), each a list of
/// parameters; the game reports what happens with ConditionCheck, and a parameter of the same cid
/// is reached when the first value equals its param1 (0: any) and the others are at least
/// param2 and param3. A condition with all parameters reached is complete and is reported to the
/// server (GetCompleteKeyDictionary). Kept in PlayerPrefs between runs.
/// </summary>
public class ConditionWork
{
	private const string SaveKey = "ConditionWork";
	private const int SaveVersion = 1;

	// Condition kinds of the checks made here, beside those the callers pass (CWTYPE).
	private const uint STAGE_CHANGED = 264u;	// ステージ変更 (stage id)
	private const uint CUSTOMER_ACTION = 267u;	// お客様の行動 (ACTION_TYPE + 1)
	private const uint EAT_RESULT = 268u;		// 食事の結果 (recipe id, rating)

	private static ConditionWork s_instance;

	private List<Condition.Data> m_datas = new List<Condition.Data>();

	public static ConditionWork Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ConditionWork();
			}
			return s_instance;
		}
	}

	/// <summary>Set once the server's list has been taken in.</summary>
	public bool DataInitialized { get; set; }

	public void Init()
	{
		m_datas = new List<Condition.Data>();
		DataInitialized = false;
	}

	/// <summary>
	/// Takes in the server's list; a condition already held keeps the parameters reached so far.
	/// </summary>
	public void InitializeData(Condition.DataList dataList)
	{
		if (dataList != null && dataList.list != null)
		{
			foreach (Condition.Data data in dataList.list)
			{
				if (data == null)
				{
					continue;
				}
				Condition.Data old = Find(data.key);
				if (old != null)
				{
					for (int i = 0; data.parameter != null && old.parameter != null && i < data.parameter.Length && i < old.parameter.Length; ++i)
					{
						if (data.parameter[i] != null && old.parameter[i] != null && data.parameter[i].cid == old.parameter[i].cid)
						{
							data.parameter[i].progress |= old.parameter[i].progress;
						}
					}
					data.completed |= old.completed;
					m_datas.Remove(old);
				}
				UpdateCompleted(data);
				m_datas.Add(data);
			}
		}
		DataInitialized = true;
	}

	public void RemoveCondition(uint key)
	{
		m_datas.RemoveAll(data => data.key == key);
	}

	private Condition.Data Find(uint key)
	{
		return m_datas.FirstOrDefault(data => data.key == key);
	}

	/// <summary>
	/// Reports something that happened; the parameters of that cid it reaches are marked.
	/// </summary>
	public void ConditionCheck(uint cid, uint param1 = 0, uint param2 = 0, uint param3 = 0)
	{
		foreach (Condition.Data data in m_datas)
		{
			if (data.completed || data.parameter == null)
			{
				continue;
			}
			foreach (Condition.Parameter parameter in data.parameter)
			{
				if (parameter == null || parameter.progress || parameter.cid != cid)
				{
					continue;
				}
				if ((parameter.param1 == 0 || parameter.param1 == param1) && param2 >= parameter.param2 && param3 >= parameter.param3)
				{
					parameter.progress = true;
				}
			}
			UpdateCompleted(data);
		}
	}

	private static void UpdateCompleted(Condition.Data data)
	{
		if (data.parameter != null && data.parameter.Length > 0 && data.parameter.All(parameter => parameter == null || parameter.progress))
		{
			data.completed = true;
		}
	}

	public void CheckConditionCustomerAction(Restaurant.CustomerInfo info, Condition.ACTION_TYPE action)
	{
		ConditionCheck(CUSTOMER_ACTION, (uint)action + 1);
	}

	public void CheckConditionEatResult(Restaurant.CustomerInfo info, List<Restaurant.RecipeInfo> recipes, uint rating)
	{
		foreach (Restaurant.RecipeInfo recipe in recipes)
		{
			ConditionCheck(EAT_RESULT, (uint)recipe.id, rating);
		}
	}

	/// <summary>Stage.Manager.ChangeStageHandler.</summary>
	public void OnStageChanged(uint stageId)
	{
		ConditionCheck(STAGE_CHANGED, stageId);
	}

	/// <summary>Some condition is complete.</summary>
	public bool IsComp()
	{
		return m_datas.Any(data => data.completed);
	}

	/// <summary>
	/// The complete conditions: key to quest id; null when none.
	/// </summary>
	public Dictionary<uint, int> GetCompleteKeyDictionary()
	{
		var completed = m_datas.Where(data => data.completed).ToList();
		if (completed.Count == 0)
		{
			return null;
		}
		var dict = new Dictionary<uint, int>();
		foreach (Condition.Data data in completed)
		{
			dict[data.key] = data.quest_id;
		}
		return dict;
	}

	/// <summary>The keys of the conditions held.</summary>
	public List<uint> GetCheckKeyList()
	{
		return m_datas.Select(data => data.key).ToList();
	}

	/// <summary>
	/// Share of the parameters reached in the quest's conditions, 0 to 1; -1 when it has none.
	/// </summary>
	public float QuestProgress(int questId)
	{
		var datas = m_datas.Where(data => data.quest_id == questId).ToList();
		if (datas.Count == 0)
		{
			return -1.0f;
		}
		int all = 0;
		int reached = 0;
		foreach (Condition.Data data in datas)
		{
			int num = data.parameter == null ? 0 : data.parameter.Length;
			all += num;
			reached += data.completed ? num : data.parameter.Count(p => p != null && p.progress);
		}
		return all == 0 ? (datas.All(data => data.completed) ? 1.0f : 0.0f) : (float)reached / all;
	}

	public void Save()
	{
		using (var ms = new MemoryStream())
		{
			using (var bw = new BinaryWriter(ms))
			{
				bw.Write(SaveVersion);
				bw.Write(m_datas.Count);
				foreach (Condition.Data data in m_datas)
				{
					bw.Write(data.key);
					bw.Write(data.quest_id);
					bw.Write(data.completed);
					Condition.Parameter[] parameters = data.parameter ?? new Condition.Parameter[0];
					bw.Write(parameters.Length);
					foreach (Condition.Parameter parameter in parameters)
					{
						Condition.Parameter p = parameter ?? new Condition.Parameter();
						bw.Write(p.cid);
						bw.Write(p.param1);
						bw.Write(p.param2);
						bw.Write(p.param3);
						bw.Write(p.progress);
					}
				}
			}
			PlayerPrefs.SetString(SaveKey, Convert.ToBase64String(ms.ToArray()));
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads what Save kept; broken or missing data leaves the list empty.
	/// </summary>
	public void Load()
	{
		m_datas = new List<Condition.Data>();
		string saved = PlayerPrefs.HasKey(SaveKey) ? PlayerPrefs.GetString(SaveKey) : null;
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}
		try
		{
			using (var br = new BinaryReader(new MemoryStream(Convert.FromBase64String(saved))))
			{
				if (br.ReadInt32() != SaveVersion)
				{
					return;
				}
				int count = br.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					var data = new Condition.Data();
					data.key = br.ReadUInt32();
					data.quest_id = br.ReadInt32();
					data.completed = br.ReadBoolean();
					int num = br.ReadInt32();
					data.num = (uint)num;
					data.parameter = new Condition.Parameter[num];
					for (int j = 0; j < num; ++j)
					{
						var p = new Condition.Parameter();
						p.cid = br.ReadUInt32();
						p.param1 = br.ReadUInt32();
						p.param2 = br.ReadUInt32();
						p.param3 = br.ReadUInt32();
						p.progress = br.ReadBoolean();
						data.parameter[j] = p;
					}
					m_datas.Add(data);
				}
			}
		}
		catch (Exception e)
		{
			DebugUtil.LogError("ConditionWork.Load: " + e.Message);
			m_datas = new List<Condition.Data>();
		}
	}

	/// <summary>Forgets the conditions, and the saved ones.</summary>
	public void Delete()
	{
		m_datas = new List<Condition.Data>();
		PlayerPrefs.SetString(SaveKey, string.Empty);
		PlayerPrefs.Save();
	}
}
