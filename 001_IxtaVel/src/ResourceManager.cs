/*
 * Loads assets by path or CRC with reference counting, finishing at most one request per frame.
 * Load registers an entry keyed by a string hash and queues a request. A coroutine started from
 * Update takes one queued request at a time and loads it from an AssetBundle file if FileUtil
 * finds one, otherwise through Resources, then sets the entry's done and error flags. Callers poll
 * IsDone and IsError with the returned key, read the object with GetObject, and release it with
 * Unload. A level load stops the coroutine and discards every entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// Per-key state shared between the loader coroutine and the public calls; Init resets it
	/// before the entry is dropped.
	/// </summary>
	private class AssetData
	{
		public UnityEngine.Object m_assetObject = null;
		public string m_path;

		/// <summary>
		/// Number of outstanding Load calls for this key; the entry is removed when Unload brings
		/// it to zero after loading has finished.
		/// </summary>
		public int m_refCount = 0;
		/// <summary>
		/// When set, the loaded object is passed to Resources.UnloadAsset on release.
		/// </summary>
		public bool m_unload = false;

		public bool m_done = false;
		/// <summary>
		/// Set when the count reaches zero mid-load; the coroutine then drops the entry instead of
		/// storing the result.
		/// </summary>
		public bool m_cancel = false;
		public bool m_error = false;
		/// <summary>
		/// True when m_path holds an 8-digit hex CRC instead of a path.
		/// </summary>
		public bool m_isCrc = false;

		public void Init()
		{
			m_assetObject = null;
			m_path = null;
			m_refCount = 0;
			m_unload = false;
			m_done = false;
			m_cancel = false;
			m_error = false;
			m_isCrc = false;
		}
	}

	private const string TEX_MANAGED_PATH = "Textures/Managed/";
	private const string MDL_MANAGED_PATH = "Models/Managed/";
	private const string EFX_MANAGED_PATH = "Effects/Managed/";
	private const string SNDTBL_MANAGED_PATH = "Sound/Managed/";

	/// <summary>
	/// Entries by key, where the key is path.GetHashCode() or the hash of the CRC formatted as 8
	/// lowercase hex digits.
	/// </summary>
	private Dictionary<int,AssetData> m_dicAssets;
	/// <summary>
	/// Pending loads, mapping key to path or hex CRC; a request leaves this queue once the
	/// coroutine handles it, whatever the outcome.
	/// </summary>
	private Dictionary<int,string> m_dicLoadRequest;
	private System.Object lockObject;

	/// <summary>
	/// Set by the coroutine once it is running, so Update starts it only once; reset on level load
	/// after StopAllCoroutines.
	/// </summary>
	private bool m_busy = false;

	public static string ManagedTexturePath { get { return TEX_MANAGED_PATH; } }
	public static string ManagedModelPath { get { return MDL_MANAGED_PATH; } }
	public static string ManagedEffectPath { get { return EFX_MANAGED_PATH; } }
	public static string ManagedSoundTablePath { get { return SNDTBL_MANAGED_PATH; } }

	private void Awake()
	{
		m_dicAssets = new Dictionary<int, AssetData>();
		m_dicLoadRequest = new Dictionary<int, string>();
		lockObject = new System.Object();
	}

	private void Start ()
	{
	}

	private void Update()
	{
		if (!m_busy)
		{
			StartCoroutine( UpdateLoadQueue());
		}
	}

	private void OnDestroy()
	{
		DestroyAll();
	}

	/// <summary>
	/// Asks FileUtil with true first, then with false. Null means neither location holds the file,
	/// and the caller falls back to Resources.
	/// </summary>
	private string GetAssetFilePath(string filename)
	{
		// DLしたAssetBundleのファイル
		if (FileUtil.IsExists(filename, true))
		{
			DebugUtil.Log(string.Format("Exists(sub dir): filename = {0}", filename));
			return FileUtil.GetFullPath(filename, true);
		}
		// 解凍したAssetBundleのファイル
		if (FileUtil.IsExists(filename, false))
		{
			DebugUtil.Log(string.Format("Exists(root dir): filename = {0}", filename));
			return FileUtil.GetFullPath(filename, false);
		}

		DebugUtil.Log(string.Format("Not Exists: filename = {0}", filename));

		return null;
	}

	private string GetAssetFilePath(uint crc)
	{
		// DLしたAssetBundleのファイル
		if (FileUtil.IsExists(crc, true))
		{
			DebugUtil.Log(string.Format("Exists(sub dir): crc = 0x{0:x8}", crc));
			return FileUtil.GetFullPath(crc, true);
		}
		// 解凍したAssetBundleのファイル
		if (FileUtil.IsExists(crc, false))
		{
			DebugUtil.Log(string.Format("Exists(root dir): crc = 0x{0:x8}", crc));
			return FileUtil.GetFullPath(crc, false);
		}

		DebugUtil.Log(string.Format("Not Exists: crc = 0x{0:x8}", crc));

		return null;
	}

	private IEnumerator UpdateLoadQueue()
	{
		m_busy = true;

		while (true)
		{
			lock (lockObject)
			{
				// Stays 0 when the queue is empty, so nothing is removed.
				int removeKey = 0;

				// Only the first queued request is handled per pass, because every path through
				// the loop body ends in break.
				foreach (KeyValuePair<int, string> kvp in m_dicLoadRequest)
				{
					bool isCrc = m_dicAssets[kvp.Key].m_isCrc;

					string filePath = null;

					removeKey = kvp.Key;

					if (isCrc)
					{
						try
						{
							// Parses the hex string back into the CRC; for example, "00001a2b"
							// gives 0x1A2B. A parse failure leaves filePath null.
							uint crc = System.Convert.ToUInt32(kvp.Value, 16);

							filePath = GetAssetFilePath( crc);
						}
						catch (Exception e)
						{
							DebugUtil.LogError( "crc parse error:" + kvp.Value + ","  + e.Message);
						}
					}
					else
					{
						filePath = GetAssetFilePath( kvp.Value);
					}

					if (filePath != null)
					{
						DebugUtil.Log("ResourceManager.Loading(AssetBundle):" + filePath);

						WWW www = new WWW("file://" + filePath);

						// Waits across frames for the file load; the entry may be unloaded or
						// destroyed meanwhile, hence the checks that follow.
						yield return www;

						if( !m_dicAssets.ContainsKey( kvp.Key))
						{
							www.Dispose();
							www = null;

							DebugUtil.LogError( "m_dicAsset not contains key : " + kvp.Key);

							// The entry disappeared while loading; the request is still removed
							// from the queue below.
							break;
						}

						if (string.IsNullOrEmpty(www.error))
						{
							if (www.isDone)
							{
								// キャンセルならば、m_dicAssetから、キーの削除
								if (m_dicAssets[kvp.Key].m_cancel)
								{
									m_dicAssets[kvp.Key].Init();
									m_dicAssets.Remove(kvp.Key);
								}
								else
								{
									if (www.assetBundle != null && www.assetBundle.mainAsset != null)
									{
										m_dicAssets[kvp.Key].m_assetObject = www.assetBundle.mainAsset;

										// Unload(false) frees the bundle but keeps the main asset
										// object already taken from it.
										www.assetBundle.Unload(false);

										// ロード完了
										m_dicAssets[kvp.Key].m_done = true;
									}
									else
									{
										// ロード完了、エラー
										m_dicAssets[kvp.Key].m_done = true;
										// Marked done as well as error, so pollers stop waiting.
										m_dicAssets[kvp.Key].m_error = true;
									}
								}

								www.Dispose();
								www = null;
							}
						}
						else
						{
							// ロードエラー
							DebugUtil.LogError("WWW error:" + www.error);

							www.Dispose();
							www = null;

							// キャンセルならば、m_dicAssetから、キーの削除
							if (m_dicAssets[kvp.Key].m_cancel)
							{
								m_dicAssets[kvp.Key].Init();
								m_dicAssets.Remove(kvp.Key);
							}
							else
							{
								// ロード完了、エラー
								m_dicAssets[kvp.Key].m_done = true;
								m_dicAssets[kvp.Key].m_error = true;
							}
						}
					}
					else
					{
						DebugUtil.Log("ResourceManager.Loading(Resources):" + kvp.Value);
						
						if( !m_dicAssets.ContainsKey( kvp.Key))
						{
							DebugUtil.LogWarning( "m_dicAsset not contains key : " + kvp.Key);

							break;
						}

						// キャンセルならば、m_dicAssetから、キーの削除
						if (m_dicAssets[kvp.Key].m_cancel)
						{
							m_dicAssets[kvp.Key].Init();
							m_dicAssets.Remove(kvp.Key);
						}
						else
						{
							if (m_dicAssets[kvp.Key].m_isCrc)
							{
								uint crc = System.Convert.ToUInt32(kvp.Value, 16);

								// Maps the CRC to a Resources path; an empty result leaves the
								// object null, which marks the entry as an error below.
								string path = LocalResourceList.Find( crc);

								if (!string.IsNullOrEmpty(path))
								{
									m_dicAssets[kvp.Key].m_assetObject = Resources.Load(path);
								}
							}
							else
							{
								m_dicAssets[kvp.Key].m_assetObject = Resources.Load(kvp.Value);
							}

							// ロード完了
							m_dicAssets[kvp.Key].m_done = true;

							if (m_dicAssets[kvp.Key].m_assetObject == null)
							{
								m_dicAssets[kvp.Key].m_error = true;
							}
						}
					}

					break;
				}

				if (removeKey != 0)
				{
					m_dicLoadRequest.Remove(removeKey);
				}
			}

			// Yields one frame between requests, so at most one request finishes loading per
			// frame.
			yield return 0;
		}
	}

	/// <summary>
	/// Every entry is discarded on a level change, so old keys then read as done and in error, and
	/// GetObject returns null for them.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		StopAllCoroutines();

		m_busy = false;

		DestroyAll();
	}

	/// <summary>
	/// Checks FileUtil with true and then LocalResourceList; the location FileUtil checks with
	/// false is not consulted here.
	/// </summary>
	public static bool Exists(uint crc)
	{
		if( FileUtil.IsExists( crc, true))
		{
			return true;
		}
		else if( LocalResourceList.Find( crc) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the key callers use for the other calls, or 0 for an empty path. A repeat call for a
	/// path that is loaded or loading only bumps the count and withdraws any pending cancel, so the
	/// load is not queued twice.
	/// </summary>
	public int Load(string path, bool unloadAsset = false)
	{
		if (string.IsNullOrEmpty(path))
		{
			return 0;
		}

		DebugUtil.Log("ResourceManager.Load:" + path);

		int hash = path.GetHashCode();

		lock (lockObject)
		{
			if (!m_dicAssets.ContainsKey(hash))
			{
				AssetData data = new AssetData();
				data.m_path = path;
				data.m_refCount = 1;
				data.m_unload = unloadAsset;
				m_dicAssets.Add(hash, data);
				m_dicLoadRequest.Add(hash, path);
			}
			else
			{
				m_dicAssets[hash].m_refCount++;
				m_dicAssets[hash].m_cancel = false;
			}
		}

		return hash;
	}
	
	public int Load(uint crc, bool unloadAsset = false)
	{
		if (crc==0)
		{
			return 0;
		}

		DebugUtil.Log("Resources.Load:" + crc.ToString("x8"));
		
		// Keys the CRC by its 8-digit hex form (0x1A2B becomes "00001a2b"), the same form the
		// Unload, GetObject, IsDone and IsError overloads hash.
		int hash = crc.ToString("x8").GetHashCode();

		lock (lockObject)
		{
			if (!m_dicAssets.ContainsKey(hash))
			{
				AssetData data = new AssetData();
				data.m_path = crc.ToString("x8");
				data.m_isCrc = true;
				data.m_refCount = 1;
				data.m_unload = unloadAsset;
				m_dicAssets.Add(hash, data);
				m_dicLoadRequest.Add(hash, data.m_path);
			}
			else
			{
				m_dicAssets[hash].m_refCount++;
				m_dicAssets[hash].m_cancel = false;
			}
		}
		
		return hash;
	}

	/// <summary>
	/// The caller must hold lockObject. For example, two Loads give a count of 2; the first Unload
	/// leaves 1, and the second drops it to 0 and either cancels a running load or releases and
	/// removes the entry.
	/// </summary>
	private void UnloadData(int key)
	{
		if (m_dicAssets.ContainsKey(key))
		{
			m_dicAssets[key].m_refCount--;

			if (m_dicAssets[key].m_refCount <= 0)
			{
				m_dicAssets[key].m_refCount = 0;

				// リファレンスカウントが0になったが、ロード中
				if (!m_dicAssets[key].m_done)
				{
					// キャンセル要求を出す
					m_dicAssets[key].m_cancel = true;
				}
				else
				{
					// ロード中でないならば、m_dicAssetから、アンロードしてキーの削除
					if (m_dicAssets[key].m_assetObject != null)
					{
						if (m_dicAssets[key].m_unload)
						{
							Resources.UnloadAsset(m_dicAssets[key].m_assetObject);
						}
					}

					m_dicAssets[key].Init();
					m_dicAssets.Remove(key);
				}
			}
		}
	}

	public void Unload(int key)
	{
		lock (lockObject)
		{
			UnloadData(key);
		}
	}
	
	public void Unload(string path)
	{
		int key = path.GetHashCode();

		Unload(key);
	}
	
	public void Unload(uint crc)
	{
		int key = crc.ToString("x8").GetHashCode();

		Unload(key);
	}

	public UnityEngine.Object GetObject(int key)
	{
		UnityEngine.Object obj = null;

		lock (lockObject)
		{
			if (m_dicAssets.ContainsKey(key))
			{
				obj = m_dicAssets[key].m_assetObject;
			}
		}

		return obj;
	}

	public UnityEngine.Object GetObject(string path)
	{
		int key = path.GetHashCode();

		return GetObject(key);
	}
	
	public UnityEngine.Object GetObject(uint crc)
	{
		int key = crc.ToString("x8").GetHashCode();

		return GetObject(key);
	}

	public bool IsDone(int key)
	{
		// Unknown keys read as done, so a poll on a released or discarded key ends.
		bool val = true;
		
		lock (lockObject)
		{
			if (m_dicAssets.ContainsKey(key))
			{
				val = m_dicAssets[key].m_done;
			}
		}
	
		return val;
	}

	public bool IsDone(string path)
	{
		int key = path.GetHashCode();

		return IsDone(key);
	}
	
	public bool IsDone(uint crc)
	{
		int key = crc.ToString("x8").GetHashCode();
		
		// Like the other overloads, this checks the done flag, so a finished load that failed
		// also reads as done.
		return IsDone(key);
	}

	public bool IsError(int key)
	{
		// Unknown keys read as an error.
		bool val = true;
		
		lock (lockObject)
		{
			if (m_dicAssets.ContainsKey(key))
			{
				val = m_dicAssets[key].m_error;
			}
		}
	
		return val;
	}

	public bool IsError(string path)
	{
		int key = path.GetHashCode();

		return IsError(key);
	}
	
	public bool IsError(uint crc)
	{
		int key = crc.ToString("x8").GetHashCode();

		return IsError(key);
	}

	private void DestroyAll()
	{
		lock (lockObject)
		{
			m_dicLoadRequest.Clear();

			foreach (KeyValuePair<int, AssetData> kvp in m_dicAssets)
			{
				if (kvp.Value.m_assetObject != null)
				{
					if (kvp.Value.m_unload)
					{
						Resources.UnloadAsset(kvp.Value.m_assetObject);
						kvp.Value.m_assetObject = null;
					}
				}
			}

			m_dicAssets.Clear();
		}

		// Runs after the lock is released and sweeps unreferenced objects, including those not
		// flagged for explicit unload.
		Resources.UnloadUnusedAssets();

		HeapInfo.GC();
	}
}
