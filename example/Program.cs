using System;
using System.Collections.Generic;

namespace Example
{
	/// <summary>
	/// The start: loads the start-up scene and runs frames. Commands come from the arguments or,
	/// when there are none and input is redirected, from standard input:
	///   wait SECONDS | tap METHOD [N] | type TEXT [N] | touch | screen | quit
	/// The game first runs until the start scene shows its start view (or the flow waits on a
	/// window for the player); then the commands run in order. With no commands the screen is
	/// printed then.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			List<string> commands = ExampleHost.ParseCommands(args);
			if (commands.Count == 0 && Console.IsInputRedirected) {
				commands = ExampleHost.ParseCommands(Console.In.ReadToEnd().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			}

			ExampleHost.Setup();
			ExampleHost.Start();
			bool startView = ExampleHost.RunUntilStartView(120f);
			if (!startView) {
				Console.WriteLine(ExampleHost.TopWindow != null
					? "== the flow waits on a window (the start view has not shown)"
					: "== the start view did not show within 120 seconds");
			}
			if (commands.Count == 0) {
				Console.Write(ExampleHost.Screen());
				return startView || ExampleHost.TopWindow != null ? 0 : 1;
			}
			foreach (string command in commands) {
				string output = ExampleHost.RunCommand(command);
				if (output == null) {
					break;
				}
				Console.Write(output);
			}
			return 0;
		}
	}
}
