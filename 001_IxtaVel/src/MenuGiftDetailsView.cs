/*
 * Shows one present's detail: its icon image above a scroll list holding a single text item with
 * the present's message. Show stores the id and message, then runs ShowFunc. ShowFunc waits for
 * LoadImage to finish before it wires the texture into a material and adds the text item. Hide
 * releases the loaded texture, clears the list and fields, and raises CLOSE. The tap handlers only
 * play a sound and raise events.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレゼントの詳細表示ビュー.
/// </summary>
public class MenuGiftDetailsView : ViewBase {
	// メッセージ用のプレハブを指定
	[SerializeField]
	private Object m_prefabText;

	private UIScrollList m_list;				// リストビュー
	private Material m_imgMtrl;					// シンプルスプライトのマテリアル
	private int m_id;							// プレゼントのID
	private string m_message;					// 説明文
	/// <summary>
	/// A value of 0 means no texture is held. LoadImage and UnloadImage keep it at 0 whenever
	/// nothing is loaded.
	/// </summary>
	private int m_loadHandle;					// 画像ハンドラ
	//--------------------------------------------------------------------------------

	/// <summary>破棄.</summary>
	private void OnDestroy() {
		if (m_imgMtrl != null) {
			Destroy(m_imgMtrl);
			m_imgMtrl = null;
		}
	}

	/// <summary>表示.</summary>
	public void Show(int id, string message) {
		// The object is activated before StartCoroutine, because Unity does not start coroutines
		// on an inactive GameObject.
		gameObject.SetActive(true);
		m_id = id;
		m_message = message;
		StartCoroutine(ShowFunc());
	}

	/// <summary>非表示.</summary>
	public void Hide() {
		// 表示されていないなら返す.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		UnloadImage();

		m_id = 0;
		m_message = null;

		// 表示項目をクリアする.
		if (m_list != null) {
			m_list.ClearList(true);
		}

		// ゲームオブジェクトを非アクティブ化.
		gameObject.SetActive(false);

		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	/// <summary>表示処理.</summary>
	/// <returns></returns>
	private IEnumerator ShowFunc() {
		// 画像取得.
		yield return StartCoroutine(LoadImage());

		// テクスチャの取得
		Texture2D img_tex = null;
		// The handle stays 0 when no icon path was found, so the image is set up with a null
		// texture.
		if (m_loadHandle != 0) {
			img_tex = ResourceMgr.GetObject(m_loadHandle) as Texture2D;
		}

		// ゲームオブジェクトをアクティブ化.
		gameObject.SetActive(true);

		// UIの設定.
		// 表示画像.
		SimpleSprite image
			= transform.FindChild("Title/Image").GetComponent<SimpleSprite>();
		m_list = transform.FindChild("MenuList").GetComponent<UIScrollList>();

		// シンプルスプライトにマテリアルを設定
		if (m_imgMtrl == null) {
			// Created once and reused on every Show. OnDestroy destroys it.
			m_imgMtrl = new Material(Shader.Find("Unlit/Transparent"));
		}
		m_imgMtrl.mainTexture = img_tex;
		if (image != null) {
			image.renderer.sharedMaterial = m_imgMtrl;
			if (img_tex != null) {
				// The sprite takes the texture's pixel size, so a 128x96 icon gives a 128x96
				// sprite covering the whole texture. With no texture, the sprite is sized to zero.
				image.Setup((float)img_tex.width, (float)img_tex.height,
				new Vector2(0, (float)img_tex.height), new Vector2((float)img_tex.width, (float)img_tex.height));
			} else {
                image.Setup((float)0, (float)0,
                new Vector2(0, 0), new Vector2(0, 0));
			}
		}

		// プレハブからの生成.
		GameObject obj =
			Instantiate(m_prefabText, new Vector3(0.0f, 0.0f, -0.01f),
			            Quaternion.identity) as GameObject;

		SpriteText msg = obj.transform.FindChild("Text").GetComponent<SpriteText>();
		if (string.IsNullOrEmpty(m_message)) {
			msg.Text = string.Empty;
		} else {
			msg.Text = m_message;
		}

		m_list.AddItem(obj);

		m_list.RepositionItems();
	}

	/// <summary>
	/// 画像取得.
	/// </summary>
	private IEnumerator LoadImage() {
		// Reset first, so an early exit on a failed path leaves no stale handle for ShowFunc or
		// UnloadImage.
		m_loadHandle = 0;

		uint crc = GetIconTexturePathCrc();

		// アイコンテクスチャのPath取得失敗の場合.
		if (crc == 0) {
			yield break;
		}

		// リソース読み込み.
		m_loadHandle = ResourceMgr.Load(crc);
		while (!ResourceMgr.IsDone(m_loadHandle)) {
			yield return 0;
		}
	}

	/// <summary>
	/// 画像解放.
	/// </summary>
	private void UnloadImage() {
		// 画像が読み込まれている場合は解放.
		if (m_loadHandle != 0) {
			ResourceMgr.Unload(m_loadHandle);
			// Cleared so a later call does not unload the same handle twice.
			m_loadHandle = 0;
		}
	}

	/// <summary>閉じるをタップ.</summary>
	public void OnTappedClose() {
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

	/// <summary>受け取るをタップ.</summary>
	public void OnTappedReceive() {
		Sound.PlaySe("SE_SYS_TOUCH");
		NotifyUIEvent(UI_EVENT.TAP_GIFTBOX_MENU_RECEIVE);
	}

	/// <summary>アイテムのアイコンパス-CRCを取得する</summary>
	/// <returns>アイテムのアイコンパス-CRC,取得失敗時は0を返す.</returns>
	private uint GetIconTexturePathCrc() {
		IxtaVel.PresentInfo item;

		// 識別子からアイテム情報取得.
		if (PresentWork.GetPresentInfo(m_id, out item)) {
			// アイテム種別からパス取得.
			if (item.item_type == (int)Present.TYPE.JEWEL) {
				// Jewels use a fixed path's CRC. Other types map icon_id to a texture name CRC
				// through GameWork.
				return (uint)StringCRC.Calc(UIParams.JEWEL_ICON_TEXPATH);
			} else {
				uint resId = GameWork.GetTextureNameCrc(item.icon_id);
				return resId;
			}
		}

		// An unknown id returns 0, which makes LoadImage skip loading.
		return 0;
	}
}
