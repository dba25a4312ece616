/*
 * Creates the data folder named by the sole argument, hands its full path to a Host, and prints
 * Host.Execute's reply to each input line until "quit" or end of input.
 */
using System;
using System.IO;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("Usage: dotnet run --project example -- DATA_FOLDER");
			Environment.Exit(2);
		}

		Directory.CreateDirectory(args[0]);
		Host host = new Host(Path.GetFullPath(args[0]));
		Console.Write("> ");
		for (string line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
		{
			Console.Write(host.Execute(line) + "> ");
		}
	}
}
