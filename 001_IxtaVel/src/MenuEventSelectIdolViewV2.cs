/*
 * Replaces the row builder of the base selection view with a layout that has separate idol and etc
 * sub-panels. Loading, listing and tap handling stay with the base view. An idol row shows the
 * affinity icon and an opened/all event count, while the etc row (ID 0) shows only its own name
 * panel. The New badge is stricter here, counting only opened events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * アイドル選択画面ver2.
 */
public class MenuEventSelectIdolViewV2 : MenuEventSelectIdolView
{
	private const int FACE_WIDTH = 128;
	private const int FACE_HEIGHT = 128;

	[SerializeField]
	protected GameObject m_prefabIdolItemV3 = null;

	/*
	 * 表示物件(ボタン)生成.
	 */
	protected override GameObject CreateItem(int idol_id, string idol_name, Color color, int sk_patam, Texture2D texture)
	{
		// オブジェクト名
		string obj_img = "IdolImage";
		string obj_info = "IdolInfo";
		string obj_et = "EtcInfo";
		string obj_nm = "IdolName";
		string obj_bs = "IdolNameBase";
		string obj_enm = "EtcName";
		string obj_ebs = "EtcNameBase";
		string obj_sk = "SkinShip";
		string obj_pr = "EventProgress";
		string obj_new = "NewIcon";

		GameObject item = Instantiate(
			m_prefabIdolItem,
			new Vector3(0f, 0f, -0.05f),
			Quaternion.identity
		) as GameObject;

		// アイドル画像
		SimpleSprite m_image = item.transform.FindChild(obj_img).GetComponent<SimpleSprite>();

		GameObject m_parent_ii = item.transform.FindChild(obj_info).gameObject;
		GameObject m_parent_ei = item.transform.FindChild(obj_et).gameObject;

		// 選択ボタン
		UIButton btn = item.transform.GetComponentInChildren<UIButton>();

		SpriteTextAdjuster m_text;
		UIBaseWindow m_base;
		// ID 0 is the etc row added by SetIdolList, so only EtcInfo is shown and its name objects
		// are used.
		if (idol_id == 0) {
			m_parent_ii.SetActive(false);
			m_parent_ei.SetActive(true);

			m_text = m_parent_ei.transform.FindChild(obj_enm).GetComponent<SpriteTextAdjuster>();
			m_base = m_parent_ei.transform.FindChild(obj_ebs).GetComponent<UIBaseWindow>();
		}
		else {
			m_parent_ii.SetActive(true);
			m_parent_ei.SetActive(false);

			m_text = m_parent_ii.transform.FindChild(obj_nm).GetComponent<SpriteTextAdjuster>();
			m_base = m_parent_ii.transform.FindChild(obj_bs).GetComponent<UIBaseWindow>();
			// 好感度アイコン
			EventHeartIcon sk_star = m_parent_ii.transform.FindChild(obj_sk).GetComponent<EventHeartIcon>();
			sk_star.SetIdol(idol_id);
			// イベント進捗
			SpriteTextAdjuster sta_progress = m_parent_ii.transform.FindChild(obj_pr).GetComponent<SpriteTextAdjuster>();
			Idol.StoryEventInfo info = IdolWork.GetStoryEventInfo(idol_id);
			// Shows opened over total events: 3 opened of 10 gives "3/10".
			sta_progress.Text = info.m_nOpendEventNum + "/" + info.m_nAllEventNum;
		}

		// 顔アイコン
		if (m_image.renderer.sharedMaterial == null) {
			m_image.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}
		m_image.renderer.sharedMaterial.mainTexture = texture;
		if (texture != null) {
			// The face is drawn at 92% of the texture size, truncated, so a 128x128 icon becomes
			// 117x117, while the last two arguments still span the whole texture.
			m_image.Setup((int)(texture.width * 0.92f), (int)(texture.height * 0.92f), new Vector2(0, texture.height), new Vector2(texture.width, texture.height));
		}
		else {
			m_image.Setup(0.0f, 0.0f, Vector2.zero, Vector2.zero);	// empty
		}
		// 名前
		m_text.Text = idol_name;
		// 名前部属色
		m_base.SetColor(color);
		// タップイベント登録
		btn.SetInputDelegate(
			delegate(ref POINTER_INFO ptr) {
				if (ptr.evt == btn.whenToInvoke) {
					OnSelectedIdol(idol_id);
				}
			}
		);
		// New! : アイドルとイベント一覧から判定
		if (IdolWork.EventInfos == null) {
			DestroyImmediate(item.transform.FindChild(obj_new).gameObject);
		}
		else {
			IEnumerable<Idol.EventInfo> no_opens =
				IdolWork.EventInfos.Where(evnt => evnt.cid == idol_id).Where(evnt => evnt.count == 0).Where(evnt => evnt.isOpened == true);
			if (no_opens.Count() == 0) {
				DestroyImmediate(item.transform.FindChild(obj_new).gameObject);
			}
		}

		return item;
	}
}
