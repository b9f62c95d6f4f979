/*
 * Builds the options screen as a scroll list under a tab menu, with rows for vibration, message
 * speed, BGM on/off, two push-notification types and a caution text, in that order. Each row is a
 * prefab whose radio buttons are preset from stored settings. Tapping a button updates the public
 * properties or the push-flag bitmask, which other code reads back through the getters. The BGM
 * row also drives the SoundPlayer directly: its off handler saves the playing queue entry so the
 * on handler can re-add it. Show builds every row, and Hide deactivates the view and reports
 * CLOSE.
 */
using System;
using UnityEngine;

/*-----------------------------------------------------------------------
   MenuOptionView
 ------------------------------------------------------------------------*/
public class MenuOptionView : ViewBase
{
	/// <summary>
	/// Each setting row has its own prefab, and the first three rows also have a spawn position
	/// passed to Instantiate; m_itemSpace becomes the scroll list's itemSpacing in Show.
	/// </summary>
	[SerializeField] UnityEngine.Object m_prefabVibration;
	[SerializeField] Vector3 m_posVibration;
	[SerializeField] UnityEngine.Object m_prefabMsgSpeed;
	[SerializeField] Vector3 m_posMsgSpeed;
	[SerializeField] UnityEngine.Object m_prefabPurchase;
	[SerializeField] UnityEngine.Object m_prefabBGMOnOff;
	[SerializeField] Vector3 m_posBGMOnOff;
	[SerializeField] float m_itemSpace;
	[SerializeField] UnityEngine.Object m_prefabTabMenu;

	[SerializeField] UnityEngine.Object m_prefabPushNotification = null;	// プッシュ通知設定用のプレファブ
	[SerializeField] UnityEngine.Object m_prefabNotificationCaution = null;	// 注意事項

	/// <summary>
	/// Loaded from UserData when the vibration row is built; after that only taps on the row's
	/// buttons change it.
	/// </summary>
	public bool Vibrate
	{
		get;
		private set;
	}

	/// <summary>
	/// Holds whatever UserData returned until a button is tapped; after a tap it is one of the
	/// button values 0, 127 or 255.
	/// </summary>
	public byte MessageSpeed
	{
		get;
		private set;
	}

	public bool BGMOnOff
	{
		get;
		private set;
	}
	/// <summary>
	/// Captured in Show after the BGM row is built, so it keeps the value from when the menu opened
	/// while BGMOnOff follows taps.
	/// </summary>
	public bool OrgBGMOnOff
	{
		get;
		private set;
	}
	// プッシュ通知設定用のフラグ
	// 通知したい種類のビット値を論理和したものが設定される.
	private int m_nPushNotificationFlags = 0;
	public int PushNotificationFlags { get { return m_nPushNotificationFlags; } }

	private TabMenu m_tabMenu = null;
	SoundPlayer m_sound;
	/// <summary>
	/// The BGM off handler saves the current queue entry here outside battle mode, and the on
	/// handler re-inserts the matching entry. In battle mode they are reset to 0 and empty, so no
	/// entry matches.
	/// </summary>
	private int m_nCurrentBgmId = 0;
	private string m_strCurrentBgmLabel;

	public void Show()
	{
		// The tab menu is created first because its ScrollList holds every row; it is parented
		// under this view with an identity local transform.
		GameObject tab = Instantiate( m_prefabTabMenu ) as GameObject;
		tab.transform.parent				= transform;
		tab.transform.localPosition	= Vector3.zero;
		tab.transform.localRotation	= Quaternion.identity;
		tab.transform.localScale	= Vector3.one;

		m_tabMenu = tab.GetComponent<TabMenu>();
		m_tabMenu.SetTitle( Menu.CATEGORY.NORMAL );
		GameObject vibration				= CreateVibrationSetting();
		GameObject msgSpeed					= CreateMessageSpeedSetting();
		// Looked up before the BGM row is built; only that row's tap delegates use m_sound.
		m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		GameObject bgmonoff					= CreateBGMOnOffSeting();
		OrgBGMOnOff = UserData.GetBGMOnOff();
		
		UIScrollList	list					= m_tabMenu.ScrollList;
		list.itemSpacing = m_itemSpace;
		UIListItemContainer item = null;
		// Each row gets a UIListItemContainer added at runtime so the scroll list can hold it; the
		// order of the AddItem calls is the display order.
		item = vibration.AddComponent<UIListItemContainer>();
		list.AddItem( item );
		item = msgSpeed.AddComponent<UIListItemContainer>();
		list.AddItem( item );
		item = bgmonoff.AddComponent<UIListItemContainer>();
		list.AddItem( item );

		// プッシュ通知の設定を生成してリストに追加
		m_nPushNotificationFlags = UserData.GetPushNotificationFlags();
		// Rows are built for the first two entries of PushNotificationTypeOrder; their taps set or
		// clear bits in the flags read just above.
		for(int i = 0 ; i < 2 ; ++i)
		{
			GameObject notify;
			notify = CreatePushNotificationSettings(NativeNotificationManager.PushNotificationTypeOrder[i]);
			item = notify.AddComponent<UIListItemContainer>();
			list.AddItem(item);
		}

		// 注意事項を生成してリストに追加
		GameObject caution;
		caution = CreateNotificationCaution();
		item = caution.AddComponent<UIListItemContainer>();
		list.AddItem(item);

		// Runs after every row is added so the list is updated with its full content.
		list.UpdateCamera();

		m_tabMenu.ClearTabs();
		// No tabs are shown, and the handler passes every tab menu event unchanged to this view's
		// listeners.
		m_tabMenu.SetHandler( ( sender, ui_event, arg ) => NotifyUIEvent( ui_event ) );
	}

	public void Hide()
	{
		// Returning early when the view is already inactive keeps CLOSE from being reported twice.
		if ( !gameObject.activeInHierarchy ) {
			return;
		}
		gameObject.SetActive( false );
		NotifyUIEvent( UI_EVENT.CLOSE );
	}

	GameObject CreateVibrationSetting()
	{
		GameObject item = Instantiate( m_prefabVibration, m_posVibration, Quaternion.identity ) as GameObject;

		SpriteText text		= item.transform.FindChild("Category").GetComponent<SpriteText>();
		text.Text 			= TextResource.GetText( TextRes.TEXT_ID.OPTION_VIBRATION );

		// Index 0 is On and index 1 is Off; exactly one of them is preselected from the stored
		// setting.
		UIRadioBtn[] uibtn = new UIRadioBtn[2];
		uibtn[0] = item.transform.FindChild("BtnOn").GetComponentInChildren<UIRadioBtn>();
		uibtn[1] = item.transform.FindChild("BtnOff").GetComponentInChildren<UIRadioBtn>();
		Vibrate = UserData.GetVibrate();
		if ( Vibrate ) {
			uibtn[0].Value = true;
		}
		else {
			uibtn[1].Value = true;
		}

		uibtn[0].SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
			if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
				Vibrate = true;
				// Besides setting the property, tapping On vibrates the device once.
				Handheld.Vibrate();
				Sound.PlaySe("SE_SYS_TOUCH");
			}
		} );
		uibtn[1].SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
			if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
				Vibrate = false;
				Sound.PlaySe("SE_SYS_TOUCH");
			}
		} );
		return item;
	}

	GameObject CreateMessageSpeedSetting()
	{
		GameObject item = Instantiate( m_prefabMsgSpeed, m_posMsgSpeed, Quaternion.identity ) as GameObject;

		SpriteText text		= item.transform.FindChild("Category").GetComponent<SpriteText>();
		text.Text 			= TextResource.GetText( TextRes.TEXT_ID.OPTION_MESSAGE_SPEED );

		MessageSpeed		= UserData.GetMessageSpeed();

		UIRadioBtn[] uibtn = new UIRadioBtn[3];
		for ( int i = 0; i < 3; i++ ) {
			// val is declared inside the loop, so each delegate captures its own copy; BtnSpeed1,
			// for example, always sets 127. A stored speed equal to none of 0, 127 or 255 leaves
			// all three buttons unselected.
			byte val;
			switch ( i ) {
			case 0:  val =   0; break;
			case 1:  val = 127; break;
			default: val = 255; break;
			}
			string sbtn = string.Format( "BtnSpeed{0}", i );
			uibtn[i] = item.transform.FindChild( sbtn ).GetComponentInChildren<UIRadioBtn>();
			uibtn[i].SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
				if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
					MessageSpeed = val;
					Sound.PlaySe("SE_SYS_TOUCH");
				}
			} );
			if ( MessageSpeed == val ) {
				uibtn[i].Value = true;
			}
		}

		return item;
	}

	GameObject CreateBGMOnOffSeting()
	{
		GameObject item = Instantiate( m_prefabBGMOnOff, m_posBGMOnOff, Quaternion.identity ) as GameObject;

		SpriteText text		= item.transform.FindChild("Category").GetComponent<SpriteText>();
		text.text			= TextResource.GetText( TextRes.TEXT_ID.OPTION_BGM);
		DebugUtil.LogWarning("BGMSETTING:" + text.text);
		UIRadioBtn[] uibtn = new UIRadioBtn[2];
		uibtn[0] = item.transform.FindChild("BtnOn").GetComponentInChildren<UIRadioBtn>();
		uibtn[1] = item.transform.FindChild("BtnOff").GetComponentInChildren<UIRadioBtn>();
		BGMOnOff = UserData.GetBGMOnOff();
		if ( BGMOnOff ) {
			uibtn[0].Value = true;
		}
		else {
			uibtn[1].Value = true;
		}

		uibtn[0].SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
			if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
				// Turning BGM on writes the setting to UserData. In battle mode it restarts a
				// fixed battle track at full volume; otherwise it rebuilds the queue from the
				// player's selected BGM ids.
				BGMOnOff = true; UserData.SetBGMOnOff (true);
				if(RestaurantManager.Instance.StageManager.IsBattleMode == true){
					m_sound.StopBgm();
					m_sound.SetCategoryVolume( SoundCategory.BGM, 1.0f );
					m_sound.PlayBgm( "BGM_07", 0 ); // やる気ゲージMAつくバトルBGMを強制再生
				}else{
					Restaurant.BGMInfo[] bgmInfos = RestaurantWork.Instance.BGMInfos;

					m_sound.SetCategoryVolume(SoundCategory.BGM, 1.0f);
					int[] selectedId = UserData.GetSelectBGM();
					int enableNum=0;
					if (m_sound == null)
					{
						m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
					}
					m_sound.ClearBgmQueue();
					if (bgmInfos!=null)
					{
						// The loop stops at the first id of 0, at the first id not found in
						// bgmInfos, or after 50 entries. Array.BinarySearch needs bgmInfos sorted
						// by the key it compares against the id.
						for (int i = 0 ; i < 50 ; i++)
						{
							if (selectedId == null || selectedId[i] == 0)
							{
								break;
							}
							int Index = System.Array.BinarySearch(bgmInfos,selectedId[i]);
							if (Index >= 0)
							{
								string label = bgmInfos[Index].label;
								int id = bgmInfos[Index].id;
								// The entry saved by the off handler is added with InsertBgmQueue
								// instead of being appended like the others.
								if (label == m_strCurrentBgmLabel && id == m_nCurrentBgmId)
								{
									DebugUtil.LogWarning("InsertBGM: id = " + id + " / label = " + label);
									m_sound.InsertBgmQueue(id, label, 0);
								}
								else
								{
									DebugUtil.LogWarning("AddBGM: id = " + id + " / label = " + label);
									m_sound.AddBgmQueue(id, label);
								}
								enableNum++;
							}
							else
							{
								break;
							}
						}
					}
					// With no valid selection, a single BGM_01 entry with id 0 is queued, so
					// PlayBgmQueue never starts an empty queue.
					if(enableNum == 0)
					{
						m_sound.AddBgmQueue(0, "BGM_01");
					}
					m_sound.PlayBgmQueue(false);
				}
				Sound.PlaySe("SE_SYS_TOUCH");
			}
		} );
		uibtn[1].SetInputDelegate( delegate( ref POINTER_INFO ptr ) {
			if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) {
				BGMOnOff = false;
				// Off mutes the BGM category volume. Outside battle it saves the current queue id
				// and label before StopBgmQueue; in battle it clears them so the next On matches
				// no entry.
				m_sound.SetCategoryVolume( SoundCategory.BGM, 0);
				if(RestaurantManager.Instance.StageManager.IsBattleMode == true){
					m_nCurrentBgmId = 0;
					m_strCurrentBgmLabel = string.Empty;
				}else{
					m_nCurrentBgmId = m_sound.GetCurrentIdFromBgmQueue();
					m_strCurrentBgmLabel = m_sound.GetCurrentLabelFromBgmQueue();
					m_sound.StopBgmQueue();
				}
				Sound.PlaySe("SE_SYS_TOUCH");
			}
		} );
		return item;
	}

	/// プッシュ通知設定の生成関数
	/// <param name="eType">通知項目の種類</param>
	/// <returns>生成したゲームオブジェクト</returns>
	GameObject CreatePushNotificationSettings(NativeNotificationManager.PUSH_NOTIFICATION_TYPE eType)
	{
		GameObject item;
		item = Instantiate(m_prefabPushNotification) as GameObject;
		SpriteText text = item.transform.FindChild("Category").GetComponent<SpriteText>();
		text.text = NativeNotificationManager.GetPushNotificationTypeName(eType);
		DebugUtil.LogWarning("PushNotificationSettings:" + text.text);
		UIRadioBtn[] uibtn = new UIRadioBtn[2];
		uibtn[0] = item.transform.FindChild("BtnOn").GetComponentInChildren<UIRadioBtn>();
		uibtn[1] = item.transform.FindChild("BtnOff").GetComponentInChildren<UIRadioBtn>();
		// 現在の設定を読み込んで反映
		if(NativeNotificationManager.IsValidNotificationType(eType) == true)
		{
			uibtn[0].Value = true;
		}
		else
		{
			uibtn[1].Value = true;
		}

		// フラグの設定されていない項目の項目をタップした
		uibtn[0].SetInputDelegate(delegate(ref POINTER_INFO ptr)
		{
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				// eType is this method's parameter, so each row's delegates change only their own
				// type's bit.
				SetPushNotificationFlag(eType);
				DebugUtil.LogWarning ("PushNotificationType = "+eType.ToString());	
			}
		});
		// フラグの設定されている項目の項目をタップした
		uibtn[1].SetInputDelegate(delegate(ref POINTER_INFO ptr)
		{
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				UnsetPushNotificationFlag(eType);
				DebugUtil.LogWarning ("PushNotificationType = "+eType.ToString());	
			}
		});
		return item;
	}
	/// プッシュ通知設定用フラグを設定
	private void SetPushNotificationFlag(NativeNotificationManager.PUSH_NOTIFICATION_TYPE eType)
	{
		// The bit index is the type's integer value modulo 32, the bit width of int. For example,
		// a value of 3 gives mask 1<<3 = 8, so flags of 0 become 8; a value of 35 also maps to bit
		// 3.
		m_nPushNotificationFlags |= (int)(0x01 << ((int)eType % (sizeof(int) * 8)));
	}
	/// プッシュ通知設定用フラグを解除
	private void UnsetPushNotificationFlag(NativeNotificationManager.PUSH_NOTIFICATION_TYPE eType)
	{
		// Clears the same bit that SetPushNotificationFlag sets; with mask 8, flags of 12 become
		// 4.
		m_nPushNotificationFlags &= (int)~(0x01 << ((int)eType % (sizeof(int) * 8)));
	}

	/// 注意事項を生成する関数
	/// <returns>生成したゲームオブジェクト</returns>
	GameObject CreateNotificationCaution()
	{
		// The caution row is created at the prefab's own position, and its Description text comes
		// from the text resource.
		GameObject object_ = Instantiate(m_prefabNotificationCaution) as GameObject;
		SpriteText spriteText_ = object_.transform.FindChild("Description").GetComponent<SpriteText>();
		spriteText_.Text = TextResource.GetText(TextRes.TEXT_ID.OPTION_NOTIFICATION_CAUTION);

		return object_;
	}
}
