// Stand-in for the Unity engine (UnityEngine): Debug, writing one line a message to standard output. A stand-in.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		static void Write(string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			// Carriage returns are dropped and line breaks become a literal \n, unlike Unity's
			// console, which keeps multi-line messages.
			Console.Out.WriteLine(kind + text.Replace("\r", "").Replace("\n", "\\n"));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception)
		{
			// Only the exception's type, message and first stack frame are printed, unlike Unity,
			// which logs the whole stack trace.
			var method = new System.Diagnostics.StackTrace(exception).GetFrame(0)?.GetMethod();
			string at = method == null ? "" : " (at " + method.DeclaringType?.Name + "." + method.Name + ")";
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + at);
		}
	}
}
