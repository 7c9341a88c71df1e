using System;
using System.Collections.Generic;

namespace Example
{
	/// <summary>
	/// The start: loads the start-up scene and runs frames. Commands come from the arguments or,
	/// when there are none and input is redirected, from standard input:
	///   wait SECONDS | tap METHOD | touch | screen | quit
	/// The game first runs until the start scene shows its start view; then the commands run in
	/// order. With no commands the screen is printed once the start view shows.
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
			if (!ExampleHost.RunUntilStartView(120f)) {
				Console.WriteLine("== the start view did not show within 120 seconds");
				Console.Write(ExampleHost.Screen());
				return 1;
			}

			if (commands.Count == 0) {
				Console.Write(ExampleHost.Screen());
				return 0;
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
