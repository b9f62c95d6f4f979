/*
 * Builds a layout by loading textures and attaching them to sprites under a child root object that
 * starts hidden. Build starts a load and queues it. Update polls the queue each frame and attaches
 * finished textures; once nothing is pending, it marks the layout ready and, with auto on, shows
 * it. Appear activates the root, lays out scroll lists, optionally centring short ones, then adds
 * a scale-in animation and plays the sound label. Awake creates the lists and finds the managers
 * that Build and Update use. OnDestroy releases everything ever built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/** ViewLyt合成オブジェクト */
public class ViewLytComposer : MonoBehaviour
{
	private ResourceManager m_resource;						//	リソース管理
	private SoundPlayer m_splayer;							//	SEプレイヤー
	private GameObject m_root;								//	合成対象の親
	/// <summary>
	/// Set only in Update and never cleared, so a Build after readiness attaches its texture but
	/// does not show the root again.
	/// </summary>
	private bool m_ready;									//	レイアウト準備完了フラグ
	private bool m_auto;									//	アタッチ完了時の自動表示フラグ
	/// <summary>
	/// This list holds only pending entries, while m_infos keeps every entry so that OnDestroy can
	/// release them all.
	/// </summary>
	private List<AttachInfo> m_loadings;					//	ロード中インスタンスリスト
	private List<AttachInfo> m_infos;						//	ロード済インスタンスリスト
	private List<ScrInfo> m_scrolls;						//	スクロールリスト情報
	private Action<ViewLyt.EVENT> m_handler;				//	コールバック
	private string m_se_label;								//	再生するSE
	private bool m_anim_enabled;							//	アニメーション有効(デフォルトはオフ)
	private ViewLyt.EVENT m_back_event;						//	Cancelボタン押下時のリアクション
	
	/** ロードに使用する情報クラス */
	private class AttachInfo
	{
		public TextureLoader loader = null;			//	テクスチャローダー
		public TextureAttacher attacher = null;		//	テクスチャアタッチャー

		public bool fit_tex;						//	テクスチャサイズをSpriteサイズにフィットさせる
		public bool tiled;							//	テクスチャをタイル表示（背景専用機能だが・・）
	}

	/** スクロールリスト用情報 */
	private class ScrInfo
	{
		public UIScrollList list = null;			//	スクロールリスト
		public bool centering;						//	センタリング指示
	}

	/** 表示対応の親を取得. */
	public GameObject Root
	{
		get { return m_root; }
	}

	/** 合成 */
	public void Build(object locator, UnityEngine.Object sprite, bool fit_texture, bool tiled = false, Shader shader = null)
	{
		// Loading begins at once, and the texture is attached later in Update.
		TextureLoader loader = new TextureLoader(m_resource, locator);
		TextureAttacher attacher = new TextureAttacher(sprite, shader);
		loader.Load();
		AttachInfo info = new AttachInfo ();
		info.loader = loader;
		info.attacher = attacher;
		info.fit_tex = fit_texture;
		info.tiled = tiled;
		m_infos.Add(info);
		m_loadings.Add (info);
	}

	/** 構築結果. */
	public bool IsReady
	{
		get { return m_ready; }
	}

	/** 自動表示オンオフ */
	public void SetAuto(bool auto)
	{
		m_auto = auto;
	}

	/** 効果音ラベルセット */
	public void SetSELabel(string label)
	{
		m_se_label = label;
	}

	/** アニメーション有効化 */
	public void SetAnim(bool enabled)
	{
		m_anim_enabled = enabled;
	}

	/** キャンセルボタン押下時のアクションを指定する */
	public void SetBackEvent(ViewLyt.EVENT evt)
	{
		m_back_event = evt;
	}

	/** キャンセルボタン押下時のアクションを取得する */
	public ViewLyt.EVENT GetBackEvent()
	{
		return m_back_event;
	}

	/** コールバックを登録する */
	public void SetHandler(Action<ViewLyt.EVENT> handler)
	{
		m_handler = handler;
	}

	/** コールバックを実行する */
	public void Notify(ViewLyt.EVENT evt)
	{
		if( m_handler != null )
		{
			m_handler(evt);
		}
	}

	/** SEを鳴らす */
	public void PlaySE(string label)
	{
		if( m_splayer == null ) { return; }
		if( string.IsNullOrEmpty(label) ){ return; }
		m_splayer.PlaySe(label, 0.0f);
	}

	/** スクロールリストを追加する */
	public void AddScrollList(UIScrollList list, bool centering)
	{
		// Before Awake the list is null, and the call is ignored.
		if( m_scrolls == null ) { return; }
		// The list's Data field carries the centring flag as well.
		list.Data = centering;
		m_scrolls.Add(new ScrInfo{ list=list, centering=centering });
	}

	/** 強制的に表示する */
	public void Appear()
	{
		if(!m_ready)
		{
			DebugUtil.LogError("ViewLytComposer.Appear: not yet ready.");
			return;
		}
		appear();
	}

	/** 表示 */
	private void appear()
	{
		m_root.SetActive(true);

		// アニメーションさせるとなぜかスクロールリスト内のアイテムが正しく並ばないため、Destroyする

		UIListItemContainer[] res = this.gameObject.GetComponentsInChildren<UIListItemContainer>();
		if( res != null )
		{
			foreach( UIListItemContainer cnt in res )
			{
				cnt.ScanChildren();
				cnt.FindOuterEdges();
			}
		}

		if( m_scrolls != null )
		{
			foreach( ScrInfo info in m_scrolls )
			{
				UIScrollList sl = info.list;
				sl.PositionItems();
				sl.UpdateCamera();
				// Centring applies only when the content is shorter than the view. With a view of
				// 300 and content of 200, the mover goes to y = -50, half of the leftover space.
				if( sl.ContentExtents < sl.viewableArea.y && info.centering )
				{
					// 中央配置・・・する場合は、ムーバーの位置を調整することで実現する
					// （中央配置に対応していないクラスが多いので、クラス改変ではこの仕様を実現出来ない）
					GameObject mover = sl.transform.FindChild("Mover").gameObject;
					mover.transform.localPosition = new Vector3(0, -0.5f*(sl.viewableArea.y-sl.ContentExtents), 0);
					
					// 強制表示（作成直後だと最初の要素のみ着いてきてこなかったから・・・・）
					for( int i=0 ; i<sl.Count ; ++i )
					{
						IUIListObject obj = sl.GetItem(i);
						obj.gameObject.SetActive(true);
						obj.Hide(false);
					}
					
					// 中央配置した状態で固定するため、スクロールリストを破棄する
					GameObject.Destroy(sl.collider);
					GameObject.Destroy(sl);
				}
			}
			// Emptied so a later display does not reposition the same lists.
			m_scrolls.Clear();
		}

		if( m_anim_enabled )
		{
			UIPanel panel = AddScaleAnimation(m_root);
			panel.BringIn();
		}

		if( !string.IsNullOrEmpty(m_se_label) )
		{
			// The label set by SetSELabel plays on each display.
			m_splayer.PlaySe(m_se_label, 0);

		}
	}

	/** 初期化（ローダー用意とか） */
	void Awake()
	{
		m_root = new GameObject("root");
		m_root.transform.parent = this.gameObject.transform;
		m_root.SetActive(false);
		m_splayer = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		m_resource = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		m_infos = new List<AttachInfo>();
		m_loadings = new List<AttachInfo>();
		m_auto = true;
		m_scrolls = new List<ScrInfo>();
	}

	// 更新
	void Update()
	{
		// If Build was never called, the layout becomes ready and appears on the first Update.
		if( m_loadings.Count == 0 )
		{
			if( !m_ready )
			{
				m_ready = true;
				if( m_auto ) { Appear(); }
			}
			return;
		}

		int cnt = 0;
		foreach( AttachInfo info in m_loadings )
		{
			if( info.loader.IsDone )
			{
				// ロードが終わったらロードを外してアタッチする
				Texture2D tex = info.loader.Tex;
				info.attacher.Attach(tex, info.tiled);
				// A null texture is still passed to Attach, but resizing needs real dimensions.
				if( info.fit_tex && tex != null )
				{
					info.attacher.SetSize(tex.width, tex.height);
				}
				cnt++;
			}
		}
		if( cnt > 0 )
		{
			// Removal happens after the loop because a foreach cannot change its list, and it
			// checks IsDone again for each entry.
			m_loadings.RemoveAll(obj => obj.loader.IsDone );
		}
	}

	// 終了時にアタッチ外して保持しているリソースを全解放（勝手に解放されないようなので・・・）
	void OnDestroy()
	{
		// Entries whose load never finished are released as well.
		foreach( AttachInfo info in m_infos )
		{
			info.attacher.Detach();
			info.loader.Unload();
		}
	}

	/** 拡大アニメーション */
	private static UIPanel AddScaleAnimation(GameObject go)
	{
		UIPanel	panel	=	go.AddComponent<UIPanel>();
		//
		var	anim	=	panel.transitions.list[0].AddElement(EZAnimation.ANIM_TYPE.Scale);
		anim.delay		=	0;
		anim.duration	=	0.8f;
		anim.easing		=	EZAnimation.EASING_TYPE.BackOut;
		anim.mode		=	EZAnimation.ANIM_MODE.FromTo;
		anim.vec		=  	Vector3.zero;
		anim.vec2		=  	Vector3.one;
		//
		return	panel;
	}
}
