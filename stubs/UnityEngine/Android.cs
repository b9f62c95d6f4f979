// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, answering as on a desktop
// player: nothing is called, every call returns the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		internal AndroidJavaObject() { }

		public void Call(string methodName, params object[] args) { }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

		public void CallStatic(string methodName, params object[] args) { }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
