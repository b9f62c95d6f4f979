/*
 * Names text resource categories and the sheets under each, with sheet numbers restarting at zero
 * for every category group.
 */
namespace TextRes {
	public enum CATEGORY : uint {
		  UI,
		  DIALOG,
		  COMMON,
		  BALLOON,
	}
	public enum SHEET : uint {
		  UI_COMMON,
		  UI_LOGIN,
		  UI_RESTAURANT,
		  UI_IDOL,
		  UI_PROFILE,
		  UI_COOK,
		  UI_ITEMSTORE,
		  UI_LAYOUT,
		  UI_MAINMENU,
		  UI_ODEKAKE,
		  UI_GOUSEI,
		  UI_GACHA,
		  UI_BOSS,
		  UI_STAMP,
		  UI_PRESENT,
		  UI_EXCHANGE,
		  /// <summary>
		  /// DIALOG_SYSTEM, COMMON_COMMON and BALLOON_OLDMAN all equal UI_COMMON (0), so a SHEET
		  /// value alone cannot tell which group a sheet belongs to.
		  /// </summary>
		  DIALOG_SYSTEM = 0,
		  DIALOG_OLDMAN,
		  DIALOG_ERROR,
		  DIALOG_BUTTON,
		  DIALOG_REWARD,
		  COMMON_COMMON = 0,
		  BALLOON_OLDMAN = 0,
		  BALLOON_OTOWA,
		  BALLOON_KIRISHIMA,
		  BALLOON_TSUJI,
		  BALLOON_FUWA,
		  BALLOON_DATE,
		  BALLOON_KANZAKI,
		  BALLOON_CUSTOMERS,
      BALLOON_COLLABORATE_00,
      BALLOON_COLLABORATE_01,
	}
}
