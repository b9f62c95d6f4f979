/*
 * Forwards each call unchanged to libad and returns its result. libsd calls Init once with 8
 * voices and Update once per its own update, and passes its port index plus one, so channels 1 to
 * 8 map to ports 0 to 7.
 */
using UnityEngine;
using live2d.framework;


public static class libadR
{
	public static string Init(string dataPath, int nVoices)
	{
		return libad.Init(dataPath, nVoices);
	}
	
	public static string ShutDown()
	{
		return libad.ShutDown();
	}

	public static string SetDataRootFolder(string dataPath)
	{
		return libad.SetDataRootFolder(dataPath);
	}


	public static void Update()
	{
		libad.Update();
	}

	// suspend/resume
	public static void Suspend()
	{
		libad.Suspend();
	}
	
	public static void Resume()
	{
		libad.Resume();
	}

	public static string Play(int ch, string sndName, string sndExt, int vol)
	{
		return libad.Play(ch, sndName, vol);
	}

	public static string Stop(int ch)
	{
		return libad.Stop(ch);
	}
	
	public static int PauseOn(int ch)
	{
		return libad.PauseOn(ch);
	}

	public static int PauseOff(int ch)
	{
		return libad.PauseOff(ch);
	}

	/// <summary>
	/// libsd calls this only when its computed volume changed, and reads a negative return as
	/// channel out of range.
	/// </summary>
	public static int SetVolume(int ch, int vol)
	{
		return libad.SetVolume(ch, vol);
	}

	public static int GetPlayStat(int ch)
	{
		return libad.GetPlayStat(ch);
	}

	public static bool IsActive(int ch)
	{
		return libad.IsActive(ch);
	}

	public static bool IsPlaying(int ch)
	{
		return libad.IsPlaying(ch);
	}
	
	public static bool IsPausing(int ch)
	{
		return libad.IsPausing(ch);
	}

	public static int  GetVolume(int ch)
	{
		return libad.GetVolume(ch);
	}


	/// <summary>
	/// libsd passes loopS -1 and loopE 0 for no loop.
	/// </summary>
	public static int SetLoop(int ch, int loopS, int loopE)
	{
		return libad.SetLoop(ch, loopS, loopE);
	}
}
