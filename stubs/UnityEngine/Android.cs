// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, answering as on a desktop
// player: nothing is called; a call returns the type's default, except that a Java object asked
// for (a static field such as currentActivity, or a call result) is a blank one whose calls do
// nothing in turn, and that a plugin's later reply to a named object says it failed, except the ad
// network's offer wall (RecommendNetwork_*): its app list is there, and the wall opened appears and
// is closed by its user a second later.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		internal AndroidJavaObject() { }

		static T Answer<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject();
			return default(T);
		}

		/// A Java plugin that answers later is handed a GameObject's name and the method that its
		/// UnitySendMessage reply calls; the plugins are not here, so the reply says "FAILED".
		public void Call(string methodName, params object[] args)
		{
			for (int i = 0; args != null && i + 1 < args.Length; i++)
			{
				string method = args[i + 1] as string;
				GameObject target = args[i] is string && method != null ? GameObject.Find((string)args[i]) : null;
				if (target != null)
				{
					if (methodName == "RecommendNetwork_OpenAppList")
					{
						Debug.Log("applilink: offer wall " + args[0] + " shown");
						target.SendMessage(method, "APPEAR", SendMessageOptions.DontRequireReceiver);
						target.GetComponent<MonoBehaviour>().StartCoroutine(CloseWall(target, method));
						return;
					}
					target.SendMessage(method, methodName == "RecommendNetwork_GetAppListStatus" ? "ENABLE" : "FAILED", SendMessageOptions.DontRequireReceiver);
					return;
				}
			}
		}

		/// The offer wall's user closes it a second later.
		static System.Collections.IEnumerator CloseWall(GameObject target, string method)
		{
			yield return new WaitForSeconds(1f);
			Debug.Log("applilink: offer wall closed");
			target.SendMessage(method, "CLOSE", SendMessageOptions.DontRequireReceiver);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(); }

		public void CallStatic(string methodName, params object[] args) { }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(); }

		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
