/*
 * Runs the options menu, creating its view on first use. On Hide, any changed vibrate, message
 * speed and BGM settings are written to UserData and saved. A changed push notification setting is
 * sent over the network first, and the view hides only after the callback or the error dialog is
 * done. The view's CLOSE event destroys the view and reports the menu closed.
 */
using UnityEngine;
using System;

public class MenuOption : MenuBase {
	private MenuOptionView m_view;

	public MenuOption() {
	}

	private MenuOptionView View {
		get {
			if( m_view == null ) {
				m_view = Controller.CreateMenuView<MenuOptionView>( Menu.TYPE.OPTION, ViewEventHandler );
			}
			return m_view;
		}
	}


	public override void
	Show( object param ) {
		View.Show();
	}
	
	public override void
	Hide() {
		bool hideView = false;
		// hideView ends up true when any local setting changed and must be saved.
		if( UserData.GetVibrate() != View.Vibrate ) {
			UserData.SetVibrate( View.Vibrate );
			hideView = true;
		}
		if( UserData.GetMessageSpeed() != View.MessageSpeed ) {
			UserData.SetMessageSpeed( View.MessageSpeed );
			hideView = true;
		}
		// BGM is compared with the view's starting value rather than with UserData.
		if( View.BGMOnOff != View.OrgBGMOnOff ) {
			UserData.SetBGMOnOff( View.BGMOnOff );
			hideView = true;
		}
		// The local settings are saved before the send starts. If the send does not start, the
		// view hides at once.
		if( UserData.GetPushNotificationFlags() != View.PushNotificationFlags ) {
			if( hideView ) {
				UserData.Save();
			}
			if( !NativeNotificationManager.StartSendPushNotificationFlags( View.PushNotificationFlags, SendPushNotificationCallback ) ) {
				View.Hide();
			}
		} else {
			if( hideView ) {
				UserData.Save();
			}
			View.Hide();
		}
	}

	public override void
	OnPushBack() {
		View.NotifyUIEvent( UI_EVENT.TAP_CLOSE );
	}

	private void
	ViewEventHandler( System.Object sender, UI_EVENT ui_event, System.Object arg ) {
		switch( ui_event ) {
		case UI_EVENT.TAP_CLOSE:			//閉じるボタン
			Hide();
			break;
		case UI_EVENT.CLOSE:
			if( m_view != null ) {
				// Clearing the field makes the next View access build a new view.
				UnityEngine.GameObject.Destroy( m_view.gameObject );
				m_view = null;
			}
			IsDestroyable = true;
			NotifyMenuEvent( Menu.EVENT.CLOSE );
			break;
		}
	}

	private void SendPushNotificationCallback( uint error ) {
		// The flags are stored in UserData only when the send succeeds with error 0.
		if( error == 0u ) {
			UserData.SetPushNotificationFlags( View.PushNotificationFlags );
			DebugUtil.LogWarning("SendPushNOtificationCallback flag = "+View.PushNotificationFlags);
			View.Hide();
		} else {
			HttpRequestManager.ClearError();
			// Error 1 hides the view without a dialog. Any other code shows an error dialog and
			// passes isFatal as its argument.
			if( error == 1u ) {
				View.Hide ();
			} else {
				System.Boolean isFatal = NetworkManager.IsFatalError( error );
				Controller.ShowErrorDialog( (NetCore.HTTP_ERROR)error, isFatal, ErrorDialoghandlerPushNotification, isFatal );
			}
		}
	}

	private void ErrorDialoghandlerPushNotification(System.Object sender, UI_EVENT ui_event, System.Object arg) {
		switch( ui_event ) {
		case UI_EVENT.CLOSE:			//閉じるボタン
			// arg is the isFatal flag given to ShowErrorDialog. A fatal error reboots the app
			// instead of hiding the view.
			System.Boolean isFatal = (System.Boolean)arg;
			if( isFatal ) {
				RestaurantManager.Instance.Reboot();
			} else {
				View.Hide();
			}
			break;
		default:
			break;
		}
	}
}
