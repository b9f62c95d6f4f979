/*
 * Loads character effect prefabs keyed by CRC and instantiates them under a parent object, either
 * at once or after an asynchronous load. A type-to-CRC table feeds a CRC-to-path table used with
 * Resources.Load, while CRCs found in the package go through the ResourceManager and are queued as
 * LoadingData. Update polls that queue each frame, registers finished prefabs in the shared
 * m_resource dictionary and spawns effects for requests that were not cancelled. Callers get an
 * EffectHandle holding either the pending LoadingData or the created effect, and the dictionaries
 * exist only after Start has called Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// エフェクト種別がリソースの参照を持つ派生クラスを生成しないで、
/// こちらでFactoryとして管理します。
/// </summary>
public class CharacterEffectFactory : MonoBehaviour
{
  /// <summary>
  /// シングルトンインスタンス。
  /// </summary>
  public static CharacterEffectFactory s_instance;

  /// <summary>
  /// リソースマネージャ。
  /// </summary>
  private ResourceManager m_resmgr;

  /// <summary>
  /// エフェクトリソース辞書。
  /// </summary>
  private Dictionary<uint, GameObject> m_resource;

  /// <summary>
  /// エフェクトリソースのCrc値とファイル名の対応付け辞書。
  /// </summary>
  private Dictionary<uint, string> m_effect_files;

  /// <summary>
  /// ロード中のエフェクトリソース情報。
  /// </summary>
  public class LoadingData
  {
    /// <summary>
    /// Object the effect will be attached to once loading finishes; together with crc it is the key
    /// IsAliveEffect matches against.
    /// </summary>
    public GameObject gameObject;
    public uint crc;
    /// <summary>
    /// Set by Update when the request is settled, after which Update removes the entry;
    /// EffectHandle.Destroy reads it to choose between destroying and cancelling.
    /// </summary>
    public bool loaded;
    /// <summary>
    /// Set by EffectHandle.Destroy while the load is pending, so Update still registers the prefab
    /// but skips creating the effect.
    /// </summary>
    public bool reqCancel;

    public LoadingData()
    {
      this.gameObject = null;
      this.crc = 0;
      this.loaded = false;
      this.reqCancel = false;
    }

    public LoadingData(GameObject gameObject, uint crc)
    {
      this.gameObject = gameObject;
      this.crc = crc;
      this.loaded = false;
      this.reqCancel = false;
    }
  }

  /// <summary>
  /// ロード中のエフェクトリソースのリスト。
  /// </summary>
  private List<LoadingData> m_loadingList;

  /// <summary>
  /// エフェクトタイプと、Crc値の対応付け辞書。
  /// </summary>
  static readonly Dictionary<CharacterEffect.Type, UInt32> s_type_to_crc = new Dictionary<CharacterEffect.Type, UInt32>()
  {
    { CharacterEffect.Type.Sweat,    0x9A9980F2 },
    { CharacterEffect.Type.Shock,    0x877662EC },
    { CharacterEffect.Type.Anger,    0x04C8C087 },
    { CharacterEffect.Type.Shine,    0xF85D316F },
    { CharacterEffect.Type.Flower0,  0x7E5F927D },
    { CharacterEffect.Type.Flower1,  0x7A9E8FCA },
    { CharacterEffect.Type.Flower2,  0x77DDA913 },
    { CharacterEffect.Type.Guruguru0,0x23E74452 },
    { CharacterEffect.Type.Guruguru1,0x272659E5 },
  };

  /// <summary>
  /// エフェクトResouce.Loadで読み込むファイルと、Crc値の対応付け辞書。
  /// </summary>
  static readonly Dictionary<uint, string> s_effect_files = new Dictionary<uint, string>() 
  { 
    { 0x9A9980F2, "Effects/sweat_001" },
    { 0x877662EC, "Effects/shock_001" },
    { 0x04C8C087, "Effects/anger_000" },
    { 0xF85D316F, "Effects/shop_effect_shine_001" },
    { 0x7E5F927D, "Effects/flower_000" },
    { 0x7A9E8FCA, "Effects/flower_001" },
    { 0x77DDA913, "Effects/flower_002" },
    { 0x23E74452, "Effects/guruguru_000" },
    { 0x272659E5, "Effects/guruguru_001" },
  };

  /// <summary>
  /// シングルトンインスタンス。
  /// </summary>
  /// <value>The instance.</value>
  public static CharacterEffectFactory Instance
  {
    get
    {
      // Looked up by scene object name on first use and cached; if no such object exists, null is
      // returned and the search repeats on the next access.
      if (s_instance == null)
      {
        DebugUtil.Log("CharacterEffectFactory.Instance");
        GameObject gameObject = GameObject.Find("CharacterEffectFactory");
        if (gameObject != null)
        {
          s_instance = gameObject.GetComponent<CharacterEffectFactory>();
        }
      }
      return s_instance;
    }
  }

  /// <summary>
  /// ビルトインに登録されているエフェクトが読めたかどうか。
  /// </summary>
  /// <value>フラグが返ります。</value>
  public bool IsBuiltInLoaded
  {
    get;
    set;
  }

  /// <summary>
  /// リソースマネージャ。
  /// </summary>
  /// <value>The m_resmgr.</value>
  public ResourceManager ResMgr
  {
    get
    {
      if (m_resmgr == null)
      {
        // Found by scene object name on first access and cached, so a ResourceManager object must
        // exist in the scene by then.
        m_resmgr = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
      }
      return m_resmgr;
    }
  }

  #region 関数

  /// <summary>
  /// 初期化を行います。
  /// </summary>
  public void Initialize()
  {
    DebugUtil.Log("Initialize");
    // Both collections are created only here, so lookups and loads need Start to have run first.
    m_resource = new Dictionary<uint, GameObject>();
    m_loadingList = new List<LoadingData>();
    return;
  }

  /// <summary>
  /// ビルトインのエフェクトリソースを読み込みます。
  /// </summary>
  public static void LoadBuiltInEffects()
  {
    Instance.loadBuiltInEffects();
  }

  /// <summary>
  /// ビルトインのエフェクトリソースを読み込みます。
  /// </summary>
  private void loadBuiltInEffects()
  {
    // Repeated calls return at once after the first full pass.
    if (IsBuiltInLoaded)
    {
      return;
    }

    // ビルトインのエフェクトリソースを読み込む。
    foreach (KeyValuePair<UInt32, string> kvp in s_effect_files)
    {
      // CRCs already registered, for example by loadResource, are kept; a path Resources.Load
      // cannot find is stored as a null entry.
      if (!m_resource.ContainsKey(kvp.Key))
      {
        GameObject obj = Resources.Load(kvp.Value) as GameObject;
        m_resource.Add(kvp.Key, obj);
      }
    }

    IsBuiltInLoaded = true;
  }

  /// <summary>
  /// ロード中のリストに追加します。
  /// </summary>
  /// <param name="loadingData">Loading data.</param>
  private void addLoadingList(LoadingData loadingData)
  {
    m_loadingList.Add(loadingData);
  }

  /// <summary>
  /// リソースがロードされているかを判定します。
  /// </summary>
  /// <returns><c>true</c>, if resource was found, <c>false</c> otherwise.</returns>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static bool FindResource(uint crc)
  {
    return Instance.findResource(crc);
  }

  /// <summary>
  /// リソースがロードされているかを判定します。
  /// </summary>
  /// <returns>フラグが返ります。</returns>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  private bool findResource(uint crc)
  {
    // Also true for a CRC registered with a null prefab, in which case CreateEffect skips loading
    // and CreateEffect_ returns null.
    return m_resource.ContainsKey(crc);
  }

  /// <summary>
  /// エフェクトのリソースをロードする関数。
  /// </summary>
  /// <returns>リソースをロードしたかどうか。</returns>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static int LoadResource(uint crc)
  {
    return Instance.loadResource(crc);
  }

  /// <summary>
  /// エフェクトのリソースをロードする関数。
  /// </summary>
  /// <returns>The resource.</returns>
  /// <param name="crc">Crc.</param>
  private int loadResource(uint crc)
  {
    // パッケージ内にあった場合。
    if (FileUtil.IsExists(crc, true))
    {
      // A package file starts an asynchronous ResourceManager load; return code 0 tells
      // CreateEffect to queue a LoadingData that Update completes.
      ResMgr.Load(crc, false);
      return 0;
    }
    else if (s_effect_files.ContainsKey(crc))
    {
      // ロードして、まだ登録されていない場合に登録する。
      GameObject obj = Resources.Load(s_effect_files[crc]) as GameObject;
      if (!m_resource.ContainsKey(crc))
      {
        m_resource.Add(crc, obj);
      }
      // Code 1 means the prefab, possibly null, is now in m_resource and can be instantiated right
      // away; -1 below means the CRC is in neither source.
      return 1;
    }
    // 見つからなかった。
    return -1;
  }

  /// <summary>
  /// エフェクトの生成を行う関数。
  /// </summary>
  /// <remarks>リソースをロードしていない場合は null を返します。</remarks>
  /// <returns>生成されたエフェクトが返ります。</returns>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  private CharacterEffect CreateEffect_(GameObject parent, uint crc)
  {
    // Returns null without instantiating when the parent is null or the CRC has no prefab or only
    // a null one.
    if (parent == null)
    {
      return null;
    }

    if (!m_resource.ContainsKey(crc) || m_resource[crc] == null)
    {
      return null;
    }

    // Instantiate.
    GameObject instance = Instantiate(m_resource[crc]) as GameObject;
    // Null when the prefab has no CharacterEffect, in which case Parent and Crc are not set.
    CharacterEffect effect = instance.GetComponent<CharacterEffect>();

    // マテリアルにシェーダが指定されていないと見えないのでここでいれる。
    MeshRenderer[] renderers = instance.transform.GetComponentsInChildren<MeshRenderer>();
    if (renderers != null)
    {
      foreach (MeshRenderer renderer in renderers)
      {
        foreach (Material material in renderer.sharedMaterials)
        {
          // A material whose shader failed to resolve shows the internal error shader and gets
          // Unlit/Transparent instead; sharedMaterials is edited, so every user of that material
          // sees the change.
          if (material.shader.name == "Hidden/InternalErrorShader")
          {
            material.shader = Shader.Find("Unlit/Transparent");
          }
        }
      }
    }

    if (effect != null)
    {
      effect.Parent = parent;
      // Crc is the value GetCharacterEffectGOsInChildren filters on when effects are destroyed,
      // stopped or checked.
      effect.Crc = crc;
    }

    return effect;
  }

  /// <summary>
  /// エフェクトの生成を行う関数。
  /// </summary>
  /// <remarks>リソースをロードしていない場合は null を返します。</remarks>
  /// <returns>生成されたエフェクトが返ります。</returns>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="type">利用するエフェクトの種類。</param>
  private CharacterEffect CreateEffect_(GameObject parent, CharacterEffect.Type type)
  {
    // Types missing from s_type_to_crc create nothing.
    if (s_type_to_crc.ContainsKey(type))
    {
      CreateEffect_(parent, s_type_to_crc[type]);
    }

    return null;
  }

  /// <summary>
  /// エフェクトの生成を行う関数。
  /// </summary>
  /// <returns>生成されたエフェクトが返ります。</returns>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static EffectHandle CreateEffect(GameObject parent, uint crc)
  {
    EffectHandle handle = new EffectHandle();
    // A registered CRC instantiates at once; otherwise loadResource decides: 0 queues a
    // LoadingData and returns without an effect, 1 falls through to instantiation, -1 returns an
    // empty handle.
    if (!CharacterEffectFactory.FindResource(crc))
    {
      // Resouce.Loadの場合は即時Instantiateされる。Assetbundleは非同期なため、JobAssetBundleTaskのMonoBehaviorでアップデートされる
      int resource = CharacterEffectFactory.LoadResource(crc);

      if (resource == 0)
      {
        LoadingData loadingData = new LoadingData(parent, crc);
        handle.loadingData = loadingData;
        Instance.addLoadingList(loadingData);
      }
      // Both 0 (queued) and -1 (unknown CRC) leave here with effect still null.
      if (resource != 1)
      {
        return handle; // ロード待ち。
      }
    }
    handle.effect = Instance.CreateEffect_(parent, crc);
    return handle;
  }

  /// <summary>
  /// エフェクトの生成を行う関数。
  /// </summary>
  /// <returns>生成されたエフェクトが返ります。</returns>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="type">利用するエフェクトの種類。</param>
  public static EffectHandle CreateEffect(GameObject parent, CharacterEffect.Type type)
  {
    EffectHandle handle = new EffectHandle();
    // Unknown types yield a handle with neither field set.
    if (CharacterEffectFactory.s_type_to_crc.ContainsKey(type))
    {
      handle = CreateEffect(parent, CharacterEffectFactory.s_type_to_crc[type]);
    }
    return handle;
  }

  static IEnumerable<GameObject> GetCharacterEffectGOsInChildren(GameObject go, uint crc)
  {
    // The parameterless GetComponentsInChildren includes go itself but skips inactive objects.
    return go.GetComponentsInChildren<CharacterEffect>()
      .Where(effect => effect.Crc == crc)
      .Select(effect => effect.gameObject);
  }

  /// <summary>
  /// エフェクトの破棄を行う関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static void DestroyEffect(GameObject parent, uint crc)
  {
    if (parent == null)
    {
      return;
    }
    foreach (GameObject go in GetCharacterEffectGOsInChildren(parent, crc))
    {
      // Unity defers Destroy to the end of the frame, so the objects are still found by
      // IsAliveEffect until then.
      Destroy(go);
    }
  }

  /// <summary>
  /// エフェクトの破棄を行う関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="type">利用するエフェクトの種類。</param>
  public static void DestroyEffect(GameObject parent, CharacterEffect.Type type)
  {
    if (CharacterEffectFactory.s_type_to_crc.ContainsKey(type))
    {
      DestroyEffect(parent, CharacterEffectFactory.s_type_to_crc[type]);
    }
  }

  /// <summary>
  /// エフェクトの停止・削除を行う関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static void StopAndDestroyParticleEffect(GameObject parent, uint crc)
  {
    if (parent == null)
    {
      return;
    }

    // Matched objects without a ParticleSystem are skipped, and the rest are only stopped, not
    // destroyed.
    var particleSystems = GetCharacterEffectGOsInChildren(parent, crc)
      .Select(go => go.GetComponent<ParticleSystem>())
      .Where(ps => ps != null);
    foreach (var ps in particleSystems) ps.Stop();
  }

  /// <summary>
  /// エフェクトの停止・削除を行う関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="type">利用するエフェクトの種類。</param>
  public static void StopAndDestroyParticleEffect(GameObject parent, CharacterEffect.Type type)
  {
    if (CharacterEffectFactory.s_type_to_crc.ContainsKey(type))
    {
      StopAndDestroyParticleEffect(parent, CharacterEffectFactory.s_type_to_crc[type]);
    }
  }

  /// <summary>
  /// parentに紐付けられた全てのエフェクトの破棄を行う関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  public static void DestroyEffect(GameObject parent)
  {
    if (parent == null)
    {
      return;
    }

    // Removes every CharacterEffect under parent regardless of CRC; EffectHandle.Destroy relies on
    // this once a queued load has finished.
    CharacterEffect[] charaEffects = parent.GetComponentsInChildren<CharacterEffect>();
    foreach (CharacterEffect chara in charaEffects)
    {
      Destroy(chara.gameObject);
    }
    return;
  }

  /// <summary>
  /// エフェクトが生きているか問い合わせる関数。
  /// </summary>
  /// <param name="parent">親のゲームオブジェクト。</param>
  /// <param name="crc">利用するエフェクトのCRC。</param>
  public static bool IsAliveEffect(GameObject parent, uint crc)
  {
    if (parent == null)
    {
      return false;
    }

    // Pending loads count as alive, so a queued request reports true before any object exists.
    foreach (LoadingData loadingData in Instance.m_loadingList)
    {
      if (loadingData.gameObject == parent && loadingData.crc == crc)
      {
        // ロード中.
        return true;
      }
    }

    if (GetCharacterEffectGOsInChildren(parent, crc).Count() > 0) return true;
    return false;
  }

  /// <summary>
  /// 生成直後に一回だけ。
  /// </summary>
  private void Start()
  {
    // Initialize runs on the component Instance finds by scene object name.
    Instance.Initialize();
    return;
  }

  /// <summary>
  /// 持っているロードしているアセットを引きます。
  /// </summary>
  private void Update()
  {
    // Before Start has run the list is null and the frame is skipped.
    if (m_loadingList == null)
    {
      DebugUtil.Log(m_loadingList);
      return;
    }

    foreach (LoadingData loadingData in m_loadingList)
    {
      // Waits for the resource manager to finish; CRCs already registered are created from the
      // stored prefab and marked loaded.
      if (m_resource.ContainsKey(loadingData.crc))
      {
        if (!loadingData.reqCancel)
        {
          // Reached when another request or loadResource registered the CRC meanwhile; a null
          // prefab here is ignored by CreateEffect_.
          CreateEffect_(loadingData.gameObject, loadingData.crc);
        }
        loadingData.loaded = true;
      }
      else if (ResMgr.IsDone(loadingData.crc))
      {
        GameObject loaded_object = null;
        UnityEngine.Object obj = ResMgr.GetObject(loadingData.crc);
        DebugUtil.Log("Effect Prefab Name = " + (obj != null ? obj.name : "null"));
        if (loadingData.reqCancel && obj == null)
        {
          // requested to cancel effect creation for this loading resource.
        }
        else if (obj == null)
        {
          // {0:x8} prints the CRC as eight lowercase hex digits.
          DebugUtil.LogError(String.Format("effect {0:x8} : not found.", loadingData.crc));
        }
        else
        {
          loaded_object = obj as GameObject;
          if (loaded_object != null)
          {
            // The component is added to the loaded prefab itself, so every later instance made
            // from it carries these settings.
            CharacterEffect charaEffect = loaded_object.AddComponent<CharacterEffect>();
            if (charaEffect != null)
            {
              // 属性情報を入れたい。
              charaEffect.DepthOffset = -0.5f;
              charaEffect.CharaShift = new Vector3(0.0f, 1.4f, -0.3f);
              charaEffect.Billboarding = true;
              charaEffect.CorrectRotation = false;
              charaEffect.WaitAnime = true;

              // Registered before CreateEffect so that call finds the CRC and instantiates
              // immediately instead of queueing the request again.
              m_resource.Add(loadingData.crc, loaded_object);
              if (!loadingData.reqCancel)
              {
                CharacterEffectFactory.CreateEffect(loadingData.gameObject, loadingData.crc);
              }
            }
          }
        }

        if (loaded_object == null)
        {
          // A failed load is recorded as null so the CRC is not requested again.
          m_resource.Add(loadingData.crc, loaded_object);
        }
        // Marked rather than removed here, because the list cannot change while foreach enumerates
        // it.
        loadingData.loaded = true;
      }
    }
    // Settled entries leave the queue only after the loop; unsettled ones are polled again next
    // frame.
    m_loadingList.RemoveAll(x => x.loaded);
  }

  #endregion 関数

  #region EffectHandle

  /// <summary>
  /// CharacterEffectのハンドル。
  /// </summary>
  public class EffectHandle
  {
    public LoadingData loadingData; // ロード中はこちらが有効になる。
    public CharacterEffect effect; // ロード後はこちらが有効になる。

    public EffectHandle()
    {
    }

    public void Destroy()
    {
      if (loadingData != null)
      {
        // When already loaded, every CharacterEffect under the parent is destroyed; otherwise the
        // request is flagged for Update to skip. Either way the handle drops its reference.
        if (loadingData.loaded)
          CharacterEffectFactory.DestroyEffect(loadingData.gameObject);
        else
          loadingData.reqCancel = true;

        loadingData = null;
      }
      else if (effect != null)
      {
        // Destroys the whole GameObject of the created instance.
        UnityEngine.Object.Destroy(effect.gameObject);
        effect = null;
      }
    }
  }

  #endregion EffectHandle
};
