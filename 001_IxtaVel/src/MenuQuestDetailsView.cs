/*
 * Shows a quest's details either as a popup or inside the menu: a title with an optional image, a
 * progress bar and percentage, an optional deadline counter and a scrolling description. Show
 * looks up the quest, hides every child, activates the view and starts ShowFunc. ShowFunc waits
 * for the quest image to load, then picks one of four detail prefabs by whether an image exists
 * and whether a cook button applies. The image material is created once, reused, and destroyed in
 * OnDestroy. Hide destroys the detail instance and unloads the image.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class MenuQuestDetailsView : ViewBase
{
	/// <summary>
	/// POPUP plays the occurrence animation with rings hidden and an open sound; MENU plays the
	/// details animation with rings shown and may offer the cook button.
	/// </summary>
	public enum TYPE
	{
		POPUP = 0,
		MENU = 1,
	}


	[SerializeField]
	private UnityEngine.Object m_prefabText;

	[SerializeField]
	private UnityEngine.Object m_prefabNullImg;

	[SerializeField]
	private UnityEngine.Object m_prefabNullImgJumpCook;

	[SerializeField]
	private UnityEngine.Object m_prefabWithImg;

	[SerializeField]
	private UnityEngine.Object m_prefabWithImgJumpCook;

	[SerializeField]
	private UnityEngine.Object m_prefabLimitCounter;


	/// <summary>
	/// Set by Show before ShowFunc starts; LoadImage and UnloadImage use it to build the image path
	/// and to decide whether anything was requested.
	/// </summary>
	private Quest.QuestData m_quest;

	private GameObject m_details;

	private Material m_imgMtrl;

	/// <summary>
	/// Handle returned by ResourceMgr.Load; while it is 0, UnloadImage skips the unload call.
	/// </summary>
	private int m_loadHandle;

	void OnDestroy()
	{
		if (m_imgMtrl != null)
		{
			Destroy(m_imgMtrl);
			m_imgMtrl = null;
		}
	}

	public void Show(TYPE type, int quest_id)
	{
		Quest.QuestData quest = QuestWork.GetQuestData(quest_id);
		// An unknown quest id closes the view and raises CLOSE instead of showing empty details.
		if (quest == null)
		{
			Hide();
			return;
		}

		this.m_quest = quest;

		// Children stay hidden until the coroutine has built the details, so nothing half-filled
		// shows while the image loads.
		foreach (Transform child in this.gameObject.transform)
		{
			child.gameObject.SetActive(false);
		}

		this.gameObject.SetActive(true);

		StartCoroutine(ShowFunc(type));
	}

	public void Hide()
	{
		if (m_details != null)
		{
			Destroy(m_details);
			m_details = null;
		}
		UnloadImage();

		this.gameObject.SetActive(false);
		this.NotifyUIEvent(UI_EVENT.CLOSE);
	}

	IEnumerator ShowFunc(TYPE type)
	{
		yield return StartCoroutine(LoadImage());
		// Null when the image is absent or not a Texture2D, which selects the no-image prefabs.
		Texture2D img_tex = ResourceMgr.GetObject(QuestWork.GetQuestImagePath(this.m_quest.id)) as Texture2D;

		PackedSprite category = this.transform.FindChild("Category").GetComponent<PackedSprite>();
		Transform rings = this.transform.transform.FindChild("MenuRings");
		SimpleSprite image = null;
		// The cook button is offered only from the menu, for a started quest whose recipe requires
		// cooking; popups never show it.
		bool jumpToRecipe = (type == TYPE.MENU)
						 && (this.m_quest.status == Quest.Status.Start)
						 && this.m_quest.recipe_data.requireCook;

		if (img_tex != null)
		{
			if (jumpToRecipe)
			{
				this.m_details = Instantiate(m_prefabWithImgJumpCook, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
				image = this.m_details.transform.FindChild("Title/Image").GetComponent<SimpleSprite>();
				ActivateApplyBtn( this.m_details, "BtnApply" );
			}
			else
			{
				this.m_details = Instantiate(m_prefabWithImg, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
				image = this.m_details.transform.FindChild("Title/Image").GetComponent<SimpleSprite>();
			}
		}
		else
		{
			if (jumpToRecipe)
			{
				this.m_details = Instantiate(m_prefabNullImgJumpCook, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
				ActivateApplyBtn( this.m_details, "BtnApply" );
			}
			else
			{
				this.m_details = Instantiate(m_prefabNullImg, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
			}
		}

		// Parented with an identity local transform so the prefab's layout is relative to this
		// view.
		this.m_details.transform.parent = this.transform;
		this.m_details.transform.localPosition = Vector3.zero;
		this.m_details.transform.localRotation = Quaternion.identity;
		this.m_details.transform.localScale = Vector3.one;

		SpriteTextAdjuster quest_name = this.m_details.transform.FindChild("Title/Text").GetComponent<SpriteTextAdjuster>();
		UIScrollList list = this.m_details.transform.FindChild("MenuList").GetComponent<UIScrollList>();
		PackedSprite bar = this.m_details.transform.FindChild("Title/Bar").GetComponent<PackedSprite>();
		PackedSprite bar_base = this.m_details.transform.FindChild("Title/BarBase").GetComponent<PackedSprite>();
		UINumber progress = this.m_details.transform.FindChild("Title/Progress").GetComponent<UINumber>();

		// プロパティの更新はアニメーション後に有効になる為
		// ここでUtilityObjectのオフを解除している。
		foreach (Transform child in this.gameObject.transform)
		{
			child.gameObject.SetActive(true);
		}
		this.gameObject.SetActive(true);

		switch (type)
		{
		case TYPE.POPUP:
			category.PlayAnim("QuestOccur");
			rings.gameObject.SetActive(false);
			break;
		case TYPE.MENU:
			category.PlayAnim("QuestDetails");
			foreach (Transform child in this.gameObject.transform)
			{
				child.gameObject.SetActive(true);
			}
			rings.gameObject.SetActive(true);
			break;
		}

		// The material's texture is replaced on every show, even with null; only image rows
		// receive the material.
		if (this.m_imgMtrl == null)
		{
			this.m_imgMtrl = new Material(Shader.Find("Unlit/Transparent"));
		}
		this.m_imgMtrl.mainTexture = img_tex;

		if (image != null && img_tex != null)
		{
			image.renderer.sharedMaterial = this.m_imgMtrl;
			image.Setup(img_tex.width, img_tex.height, new Vector2(0.0f, img_tex.height), new Vector2(img_tex.width, img_tex.height));
		}

		quest_name.Text = TextResource.GetQuestName(this.m_quest.id);

		float progress_rate = 1.0f;
		int percentage = 0;
		// Complete quests show a full bar and 100. Otherwise the rate is progress_now/progress_end
		// clamped to 0..1, or 0 when progress_end is 0.
		if (this.m_quest.status == Quest.Status.Complete)
		{
			progress_rate = 1.0f;
			percentage = 100;
		}
		else
		{
			if (this.m_quest.progress_end == 0)
			{
				progress_rate = 0.0f;
			}
			else
			{
				progress_rate = (float)this.m_quest.progress_now / (float)this.m_quest.progress_end;
				progress_rate = Mathf.Clamp01(progress_rate);

				float local_rate = ConditionWork.Instance.QuestProgress(this.m_quest.id);

				// Blends server and local rates by their shares. With progress 3/4, local_num 1 of
				// all_num 4 and local_rate 0.5, the result is 0.75*0.75 + 0.5*0.25 = 0.6875. A
				// negative local_rate skips the blend.
				if (this.m_quest.all_num > 0 && this.m_quest.local_num > 0 && local_rate >= 0.0f)
				{
					// 進捗割合をクエストのタイプ別に算出している。
					// 以上の計算式では一緒に計算されてしまうのでここで
					// 再計算を行う。
					float client = (float)this.m_quest.local_num / (float)this.m_quest.all_num;
					float server = 1.0f - client;

					progress_rate = progress_rate * server + local_rate * client;
					progress_rate = Mathf.Clamp01(progress_rate);
				}
			}

			// 100%は「クエスト達成」時にしか表示しない
			percentage = Mathf.Min(99, QuestWork.CalcPercentage(progress_rate));

			// 期限付きなら制限時間を表示する
			if(this.m_quest.with_deadline)
			{
				GameObject	go		= Instantiate(m_prefabLimitCounter, new Vector3(0.0f, 0.0f, -0.03f), Quaternion.identity) as GameObject;
				GameObjectUtil.Attatch(go, bar_base.gameObject, true);
				LimitCounter counter = go.GetComponent<LimitCounter>();
				
				uint count = 0;
				// Both times are unsigned, so the difference is taken only while the limit is
				// still ahead; once it has passed, the counter gets 0.
				if(TimeUtil.GetNowTime() < m_quest.local_limit)
				{
					count = m_quest.local_limit - TimeUtil.GetNowTime();
				}
				
				counter.SetCount(count);
			}
		}

		// The bar scales horizontally by the rate, so 0.6875 draws it at that fraction of its full
		// width.
		bar.transform.localScale = new Vector3(progress_rate, 1.0f, 1.0f);
		progress.Value = percentage;

		GameObject item = Instantiate(m_prefabText, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
		SpriteText memo = item.transform.FindChild("Text").GetComponent<SpriteText>();

		memo.Text = TextResource.GetQuestDescription(this.m_quest.id);
		list.AddItem(item);
		list.RepositionItems();

		if(type == TYPE.POPUP)
		{
			Sound.PlaySe("SE_SYS_DW_OPNE", 0.0f);
		}
	}

	IEnumerator LoadImage()
	{
		if (m_quest != null)
		{
			// IsDone is polled once per frame, so ShowFunc can fetch the texture as soon as this
			// coroutine finishes.
			this.m_loadHandle = ViewBase.ResourceMgr.Load(QuestWork.GetQuestImagePath(this.m_quest.id), true);
			while (!ViewBase.ResourceMgr.IsDone(this.m_loadHandle))
			{
				yield return 0;
			}
		}
	}

	void UnloadImage()
	{
		if (m_quest != null && this.m_loadHandle != 0)
		{
			ViewBase.ResourceMgr.Unload(this.m_loadHandle);
		}
	}

	void OnTappedClose()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
		this.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

	void ActivateApplyBtn(GameObject root, string sBtnName)
	{
		//ボタン取得
		Transform tBtn = root.transform.FindChild(sBtnName);
		// A missing button or UIButton component leaves the prefab unchanged.
		if(tBtn == null) return;
		UIButton btn = tBtn.GetComponent<UIButton>();
		if(btn == null) return;

		//ボタンを有効にして、タップ検知先をこのインスタンスに変更
		btn.gameObject.SetActive(true);
		// Taps on this button now invoke their method on this view.
		btn.scriptWithMethodToInvoke = this;
	}

	void OnTappedApply()
	{
		Sound.PlaySe("SE_SYS_TOUCH_OK", 0.0f);

		UnityEngine.Debug.Log("TappedApplyButton");
		// The quest id goes into m_arg before the event is raised, so TAP_TO_NQ_COOK listeners can
		// read which quest was chosen.
		this.m_arg = this.m_quest.id;
		this.NotifyUIEvent(UI_EVENT.TAP_TO_NQ_COOK);
	}
}
