/*
 * Opens the offer wall unless the network is busy, then checks every frame until it is no longer
 * busy and closes the menu.
 */
using System.Collections;


/// <summary>
/// オファーウォール表示メニュー
/// </summary>
public class MenuRecommend : MenuBase
{
	/*====================================================
	 * public function
	 *==================================================*/
	/// <summary>
	/// メニュー表示処理
	/// </summary>
	public override void Show( object param )
	{
		// オファーウォール開く
		if ( !ApplilinkNetwork.IsBusy() ) {
			ApplilinkNetwork.OpenRecommendList( ApplilinkNetwork.AdLocation.REC_LOCATION_5 );
		}

		// The wait runs even when nothing was opened, so a busy network also leads to a close.
		StartCoroutine( WaitRecommendList() );
	}

	private IEnumerator WaitRecommendList() {
		while ( ApplilinkNetwork.IsBusy() ) {
			yield return 0;
		}

		IsDestroyable = true;
		NotifyMenuEvent( Menu.EVENT.CLOSE );
	}
}
