// The program: boots the game at its Loading scene and runs typed commands, one a line, until quit or end of input.
using System;

static class Program
{
	static void Main()
	{
		Host.Boot();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (line.Trim().Length == 0)
				continue;
			if (Console.IsInputRedirected)
				Console.WriteLine("> " + line.Trim());
			try {
				Console.Write(Host.Do(line));
			} catch (Exception e) {
				Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message);
			}
		}
	}
}
