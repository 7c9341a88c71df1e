// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass; there is no Java here, so calls do nothing and answer the default.
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) { }

		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }

		public void Dispose() { }
	}
}
