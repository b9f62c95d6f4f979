// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, answering as on a desktop
// player: nothing is called; a call returns the type's default, except that a Java object asked
// for (a static field such as currentActivity, or a call result) is a blank one whose calls do
// nothing in turn.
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

		public void Call(string methodName, params object[] args) { }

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
