/*
 * Builds slash-terminated paths under the persistent data folder, including its web subfolder.
 */
using UnityEngine;

public class ResourceDataPath : System.Object
{

	public static string GetBasePath()
	{
		return Application.persistentDataPath + "/";
	}

	public static string GetPath()
	{
		return GetBasePath();
	}

	public static string GetWebPath()
	{
		return GetPath() + "web/";
	}
}
