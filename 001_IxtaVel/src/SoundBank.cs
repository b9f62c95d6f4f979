/*
 * Wraps one playback slot driven by the IAS plugin. Play resets the slot with Term, records the
 * label and creates a GameObject named after it. It then builds a plugin handle from the category
 * plus soundPlugin.genHandle() and starts playback at the bank volume times the category volume.
 * Stop, Pause and the volume calls act only while isBusy is set. UpdateSerial polls the plugin and
 * calls Term once the handle is no longer active, which frees the slot for reuse.
 */
using UnityEngine;

public class SoundBank
{
	#region 再生状況
	/// <summary>
	/// Set by a successful Play and cleared only by Term, so a stopped sound keeps the slot busy
	/// until UpdateSerial sees the plugin handle go inactive.
	/// </summary>
	public bool isBusy;
	public bool isStop;
	#endregion

	#region システム関係

	public int type;
	public GameObject soundObj;

	#endregion


	public SoundBank()
	{
		isBusy		= false;
		type		= 0;
		soundObj	= null;

		label		= null;
		IAS_category = -1;

		m_fVolume = 1.0f;
		m_fCategoryVolume = 1.0f;
	}

	public void Term()
	{
		if (soundObj != null) {
			GameObject.Destroy(soundObj);
			soundObj = null;
		}
		isBusy = false;
		isPaused = false;
		isStop = true;

		label = null;
		IAS_category = -1;
	}

	#region ラベル名を取得する
	public string Label
	{
		get { return label; }
	}
	#endregion

	#region 再生カテゴリのハンドル、ボリューム周り
	/// <summary>
	/// With update set, the stored bank volume is sent again so the plugin receives the new
	/// product; SetVolume ignores this while the slot is idle.
	/// </summary>
	public void SetCategoryVolume( float vol, bool update )
	{
		m_fCategoryVolume = vol;
		if( update )
		{
			SetVolume( m_fVolume );
		}

	}
	public void SetVolume( float vol )
	{
		
		if (isBusy)
		{
			// Example: vol 1.5 clamps to 1.0, and with a category volume of 0.5 the plugin gets
			// 0.5, applied with no fade.
			m_fVolume = Mathf.Clamp( vol, 0f, 1f );
			if( soundPlugin.isUsePlugin() )
			{
				float pvol = m_fVolume * m_fCategoryVolume;

				IAS.SetVolume(IAS_category, pvol, 0);
			}
		}
	}
	public float GetVolume()
	{
		if (isBusy)
		{
			return m_fVolume;
		}
		return 0.0f;
	}
	#endregion


	// 再生中かどうか
	public bool IsPlaying()
	{
		if (isBusy)
		{
			if( soundPlugin.isUsePlugin() )
			{
				return IAS.IsPlaying(IAS_category);
			}
		}
		return false;
	}
	public bool IsActive()
	{
		if (isBusy)
		{
			if( soundPlugin.isUsePlugin() )
			{
				return IAS.IsActive(IAS_category);
			}
		}
		return false;
	}

	public bool Play(string name, SoundCategory category, float vol, float fade, bool isLoop)
	{
		Term();

		if (string.IsNullOrEmpty(name))
		{
			DebugUtil.LogWarning("SoundBank:Play, name is null!, category:" + category +", vol:" + vol + ",fade:" + fade + ",loop:" + isLoop );
			return false;
		}

		try{

		m_fVolume	= vol;// 目標値
		float pvol	= m_fVolume * m_fCategoryVolume;
              
		// コンポーネントは最小限に。必要な収得はLabelで文字列(どうしてもとるときは）
		label		= name;

		// サウンドオブジェクト作成
		soundObj = new GameObject(name);

		{
			// シートボリューム取得と設定、ループ設定
			if (soundPlugin.isUsePlugin()) {
				// カテゴリーによって、Loadするハンドルを作り変える
				switch (category) {
				// Base values 1 to 4 by category; any other category keeps the -1 that Term set
				// before genHandle is added.
				case SoundCategory.SE:
					IAS_category = 1;
					break;
				case SoundCategory.BGM:
					IAS_category = 2;
					break;
				case SoundCategory.VOICE:
					IAS_category = 3;
					break;
				case SoundCategory.ENV:
					IAS_category = 4;
					break;
				}
				IAS_category += soundPlugin.genHandle();
				bool loopSound = !isLoop;
				// Fade is given in seconds and passed in milliseconds, e.g. 0.25 becomes 250.
				IAS.Play (IAS_category, name.ToUpper (), pvol, (int)(fade * 1000f), loopSound );
			}
		}

		isBusy		= true;
		isPaused	= false;
		isStop = false;

		return true;
		}
		catch( System.Exception e ){
			DebugUtil.Log( "AudioClip Load Error : " + e.Message );
		}

		return false;
	}
	public void Stop( float fade = 0.0f )
	{
		if (isBusy)
		{    
			if( soundPlugin.isUsePlugin() )
			{
				IAS.Stop(IAS_category, (int)(fade * 1000f));
			}
			isStop	= true;
		}
	}


	#region 一時停止系
	public void Pause(bool enable)
	{
		if (isBusy)
		{
			if (enable == true) {
				if( soundPlugin.isUsePlugin() )
				{
					IAS.PauseOn(IAS_category);
				}
				isPaused	= true;
			} else {
				if( soundPlugin.isUsePlugin() )
				{
					IAS.PauseOff(IAS_category);
				}
				isPaused	= false;
			}
		}
	}

	public bool IsPaused()
	{
		return (isBusy && isPaused);
	}
	#endregion

	public bool IsStop()
	{
		return (!isBusy || isStop);
	}

	#region システム

	// 更新
	public void UpdateSerial()
	{
		if (isBusy)
		{
			bool bActive = false;
			if (soundPlugin.isUsePlugin()) {
				bActive = IAS.IsActive(IAS_category);
			}

			if( !bActive ){
				Term();
			}
		}
	}

	private bool isPaused;// ポーズしたかどうか
	private string label;// ラベル
	private float m_fVolume;
	private float m_fCategoryVolume;
	private int IAS_category;
	#endregion
}
