using System;

#if USE_LIVE2D
using live2d;
using live2d.framework;
#endif

using SERIAL_ID = System.UInt32;

public partial class CommunicateManager
{
	private const Int32 ILLEGAL_RECIPE_LEVEL							= 255;
	private const Int32 COMMUNICATE_RING_BUFFER_SIZE = 10;

	public static void SetCallback( Int32 nIndex, GetCompsitionInfoCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetCompsitionInfoCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ActRecipePowerUpCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ActRecipePowerUpCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetDownloadDataTypeCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetDownloadDataTypeCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, CompDownloadDataCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, CompDownloadDataCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolEventAllCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolEventAllCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetEventListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetEventListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ReadEventCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ReadEventCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, AddEventCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, AddEventCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolEventCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolEventCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, StartSkinshipCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, StartSkinshipCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, EndSkinshipCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, EndSkinshipCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetEventListV2Callback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetEventListV2Callback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, DrawGachaCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, DrawGachaCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetGachaListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetGachaListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetGachaLogCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetGachaLogCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, DrawGachaReserveCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, DrawGachaReserveCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ChangePPSecurityCodeCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ChangePPSecurityCodeCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, SetPPRealBirthdayCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, SetPPRealBirthdayCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolSupportPointDefsCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolSupportPointDefsCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolTextSettingBySupportPointCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolTextSettingBySupportPointCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetIdolComingBoostSettingBySupportPointCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetIdolComingBoostSettingBySupportPointCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, GetRecommendItemListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	public static void SetCallback( Int32 nIndex, GetTelopListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetTelopListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	private void setCallback( Int32 nIndex, GetRecommendItemListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}


	public static void SetCallback( Int32 nIndex, GetFiniteItemListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetFiniteItemListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, GetItemShopProductListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetItemShopProductListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ExchangeItemShopProductConfirmCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeItemShopProductConfirmCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ExchangeItemShopProductReserveCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeItemShopProductReserveCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, CheckSpecifiedExpansionLevelCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, CheckSpecifiedExpansionLevelCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, PurchaseSpecifiedExpansionLevelCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, PurchaseSpecifiedExpansionLevelCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, ExchangeFurnitureConfirmCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeFurnitureConfirmCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ExchangeFurnitureReserveCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeFurnitureReserveCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ExchangeFromFurnitureReserveCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeFromFurnitureReserveCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ExchangeFromFurnitureConfirmCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ExchangeFromFurnitureConfirmCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, GetTextureTblCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetTextureTblCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetBGMListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, GetBGMListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}


	public static void SetCallback( Int32 nIndex, LocalQuestListCallback callback ) {
		if ( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, LocalQuestListCallback callback ) {
		if ( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if ( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, InfoListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, InfoListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, InfoGetCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, InfoGetCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, SystemInfoRareCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SystemInfoRareCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, SystemInfoRateCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SystemInfoRateCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, SystemInfoTensionCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SystemInfoTensionCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, SystemInfoEnterTextCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SystemInfoEnterTextCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, InfoDeleteCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, InfoDeleteCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}
	public static void SetCallback( Int32 nIndex, InfoReadCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, InfoReadCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, LocalQuestCompletionCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, LocalQuestCompletionCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ScriptGetCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ScriptGetCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, MicroStorageLoadCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, MicroStorageLoadCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, ScriptSetCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, ScriptSetCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, MicroStorageSaveCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private void setCallback( Int32 nIndex, MicroStorageSaveCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, SetAPNSDeviceTokenCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SetAPNSDeviceTokenCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, SetGCMRegistrationIDCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SetGCMRegistrationIDCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, SetPushNotificationFlagsCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, SetPushNotificationFlagsCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, GetQuestListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, GetQuestListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}



	public static void SetCallback( Int32 nIndex, GetQuestProgressCallback callback ) {
		if ( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, GetQuestProgressCallback callback ) {
		if ( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if ( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, CheckQuestCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, CheckQuestCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetRankingForOutingListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, GetRankingForOutingListCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetNPCParamsCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}
	private void setCallback( Int32 nIndex, GetNPCParamsCallback callback ) {
		if( nIndex >= 0 && nIndex < COMMUNICATE_RING_BUFFER_SIZE ) {
			if( m_communicateRequestBuffer[ nIndex ] != null ) {
				m_communicateRequestBuffer[ nIndex ].SetCallback( callback );
			}
		}
	}

	public static void SetCallback( Int32 nIndex, GetRecipeListCallback callback ) {
		if( s_Instance != null ) {
			s_Instance.setCallback( nIndex, callback );
		}
	}

	private CommunicateRequest[]						m_communicateRequestBuffer;
	private int											m_nBufferCounter;

	private static CommunicateManager					s_Instance;

	public CommunicateManager () {

		if ( s_Instance != null ) {
			DebugUtil.LogError( "CommunicateManager: Cannot have two instances." );
			return;
		}

		s_Instance = this;

		m_communicateRequestBuffer = new CommunicateRequest[ COMMUNICATE_RING_BUFFER_SIZE ];

		for( Int32 i = 0; i < COMMUNICATE_RING_BUFFER_SIZE; ++i ) {
			m_communicateRequestBuffer[ i ] = null;
		}
		m_nBufferCounter = -1;

	}
}
