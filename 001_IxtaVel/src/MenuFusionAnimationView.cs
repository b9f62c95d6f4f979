/*
 * Plays the fusion effect in stages. It loads a texture for each recipe ID, builds the normal or
 * success effect model, fits each texture onto one of its planes recipe_00 to recipe_04, then
 * plays the animation and a sound track. Update then moves from PLAY to FADING, starting a menu
 * fade on a tap, near the clip end or when the clip stops, and calls Hide once the fade is over.
 * Hide releases the load handles and destroys each mesh and material copied for the planes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuFusionAnimationView : ViewBase
{
	/// <summary>
	/// During PLAY, fading starts once less than this many seconds remain, so a 3 s clip starts
	/// fading after about 2 s.
	/// </summary>
	const float fade_out_start_time = 1.0f;
	const float fade_out_time = 0.5f;

	// 最大アイコン数
	const int ICON_MAX_NUM = 5;

	const int NUM_VERTICES = 4;
	/// <summary>
	/// Plane size scales by texture size over these values, so a 256x128 texture doubles the
	/// plane's width and keeps its height.
	/// </summary>
	const float DEFAULT_TEX_W = 128.0f;
	const float DEFAULT_TEX_H = 128.0f;

	[SerializeField]
	Object m_prefabEftNormal;

	[SerializeField]
	Object m_prefabEftSuccess;

	enum STEP {
		READY,
		PLAY,
		FADING,
	}
	/// <summary>
	/// READY while textures load, PLAY once the clip starts, FADING until the fade ends and Hide
	/// runs.
	/// </summary>
	STEP m_step;

	Animation m_anim;
	float m_anim_timer;

	// texture load用
	List<int> m_load_handles;
	// 動的生成marerial用
	List<Material> m_new_materials;
	// 動的生成mesh用
	List<Mesh> m_new_meshes;
	// レシピ画像格納
	List<Texture2D> m_recipe_textures;

	// サウンドプレイヤー
	SoundEffectPlayer m_player;
	// フォードアウト制御
	UIController m_uiController;

	/// ------------------------------------------

	void Update()
	{
		switch (m_step) {
		case STEP.READY: break;

		case STEP.PLAY:
			m_anim_timer -= Time.deltaTime;
			// 以下いずれかの条件が真ならブレンドアウトを始める
			// 誰かがタップ
			// 演出終了までのマージンが少ない
			// アニメーション終了
			if (Input.GetMouseButtonDown(0) ||
				m_anim_timer < fade_out_start_time ||
				(m_anim.isPlaying == false)) {
				if (m_uiController != null) {
					m_uiController.FadeOut(fade_out_time, UIFade.LAYER.MENU);
				}
				// FADING hides once the UIController fade ends, or at once when there is none.
				m_step = STEP.FADING;
			}
			break;

		case STEP.FADING:
			if (m_uiController == null || m_uiController.IsFading() == false) {
				Hide();
			}
			break;
		}
	}

	public void Show(SoundEffectPlayer player, UIController ui_controller, int base_id, int[] add_ids, bool success)
	{
		m_new_materials = new List<Material>();
		m_new_meshes = new List<Mesh>();
		m_load_handles = new List<int>();
		m_recipe_textures = new List<Texture2D>();
		m_player = player;
		m_uiController = ui_controller;

		m_step = STEP.READY;

		List<int> ids = new List<int>();
		ids.Add(base_id);
		// The base ID always comes first and zero add IDs are dropped, so base 5 with {7, 0, 9}
		// gives {5, 7, 9}, matching planes recipe_00 to recipe_02.
		foreach(int i in add_ids) {
			if (i == 0) continue;// 飾りはなしでも良い
			ids.Add(i);
		}
		StartCoroutine(ShowFunc(ids.ToArray(), success));
	}

	private IEnumerator ShowFunc(int[] ids, bool success)
	{
		// アイコンロード
		yield return StartCoroutine(LoadRecipeTextures(ids));

		// 演出生成
		GameObject adjuster = transform.FindChild("FbxAdjuster").gameObject;
		GameObject effect = (GameObject)Instantiate(success? m_prefabEftSuccess : m_prefabEftNormal);
		effect.transform.parent = adjuster.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;

		// plane一覧
		Renderer[] renderers = effect.GetComponentsInChildren<Renderer>();

		// マテリアル埋め込み
		for(int i = 0; i < ICON_MAX_NUM; i++) {
			// planeがFBXモデルに含まれる、オブジェクトパス構造比較でplaneを探し出す
			// recipe_00(10),01(11),02(12)...
			string obj_path = string.Format("recipe_{0:d2}", i);
			GameObject plane_obj = null;
			foreach(Renderer r in renderers) {
				// If several renderers share the name, the last one found is used.
				if (r.gameObject.name == obj_path) plane_obj = r.gameObject;
			}
			// オブジェクト無かった
			if (plane_obj == null) continue;
			// レシピ数と個数合わない
			if (i >= ids.Length) {
				// 余ったアイテムは非表示にする
				plane_obj.renderer.enabled = false;
				// With three IDs, recipe_03 and recipe_04 are hidden here.
				continue;
			}

			// メッシュ頂点拡大
			// meshを動的生成
			MeshFilter meshFilter = plane_obj.GetComponent<MeshFilter>();
			Mesh mesh = meshFilter.mesh;
			// 生成メッシュリストに登録
			m_new_meshes.Add(mesh);
			if (mesh.vertices.Length != NUM_VERTICES) continue;

			// テクスチャの横幅,高さ
			// recipe_idに対応する画像を抽出
			Texture2D tex = (i < m_recipe_textures.Count) ? m_recipe_textures[i] : null;
			// 幅率,高さ率
			float scale_w = 0.0f;
			// With no texture both scales stay 0, collapsing the plane to a point so nothing
			// shows.
			float scale_h = 0.0f;
			// テクスチャが無い:表示を切るだけ切る
			if (tex != null) {
				scale_w = tex.width / DEFAULT_TEX_W;
				scale_h = tex.height / DEFAULT_TEX_H;
			}
			// 平面拡大
			Vector3[] vertices = new Vector3[NUM_VERTICES];
			for(int j = 0; j < NUM_VERTICES; j++) {
				vertices[j] = new Vector3(
					mesh.vertices[j].x * scale_w,
					mesh.vertices[j].y * scale_h,
					mesh.vertices[j].z);
			}
			// meshに頂点を突っ込む
			mesh.vertices = vertices;
			// 頂点位置が変わったので、メッシュの端っこの再計算
			mesh.RecalculateBounds();

			// マテリアルを動的複製する
			Material mtrl = new Material(plane_obj.renderer.sharedMaterial);
			// マテリアルにレシピ画像を突っ込む
			mtrl.mainTexture = tex;
			// 生成マテリアルリストに登録
			m_new_materials.Add(mtrl);
			// 自作マテリアルを設定する
			plane_obj.renderer.sharedMaterial = mtrl;
		}

		// アニメーション情報を格納
		m_anim = effect.GetComponent<Animation>();

		// 盛り上げSE
		m_anim.Play();
		// Update counts this clip length down to time the fade.
		m_anim_timer = m_anim.clip.length;
		m_step = STEP.PLAY;

		if (m_player != null) {
			m_player.PlayTrack(0);
		}
	}

	/// ------------------------------------------
	public void Hide()
	{
		StopAllCoroutines();
		foreach (int handle in m_load_handles) {
			if(handle != 0) ResourceMgr.Unload(handle);
		}
		m_load_handles.Clear();
		foreach (Material mtrl in m_new_materials) {
			Destroy(mtrl);
		}
		m_new_materials.Clear();
		foreach (Mesh mesh in m_new_meshes) {
			Destroy(mesh);
		}
		m_new_meshes.Clear();
		m_recipe_textures = null;
		// m_anim sits on the instantiated effect, so this removes the whole effect model.
		Destroy(m_anim.gameObject);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	IEnumerator LoadRecipeTextures(int[] recipe_ids)
	{
		// レシピ取得
		foreach (int recipe_id in recipe_ids) {
			// レシピマスタ情報取得:recipe_id
			Restaurant.RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
			// データがねぇ
			if (recipe == null || recipe.id == 0) {
				// A null keeps the texture index aligned with the recipe ID index.
				m_recipe_textures.Add(null);
				continue;
			}

			// リソースマネージャに「決められた番号で画像を探して取りに行け」（ローカルから or サーバから）
			uint crc = GameWork.GetTextureNameCrc(recipe.tex_id);
			int handle = ResourceMgr.Load(crc, true);
			// リストに突っ込む:srcまでのパスハンドル
			m_load_handles.Add(handle);

			// ちゃんとしたロードならCOROUTINE必須
			while (!ResourceMgr.IsDone(handle)) {
				yield return 0;
			}

			// 細かい情報の場合、ここでエラー
			if (ResourceMgr.IsError(handle)) {
				// Stops at the first failed load; ShowFunc goes on with the textures gathered so
				// far.
				yield break;
			}

			// 取れた奴の画像を丸ごと抽出（ここデカイ画像抽出するからメモリメチャ食う）
			Texture2D texture = (Texture2D)ResourceMgr.GetObject(crc);
			// 画像をリストに突っ込む
			m_recipe_textures.Add(texture);
		}
	}
}
