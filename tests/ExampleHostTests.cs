/*
 * Feeds commands to Program.Main through a redirected console and checks the printed transcript,
 * including the error messages for an unknown command and a missing widget.
 */
using System;
using System.IO;
using Xunit;

public class ExampleHostTests : HostTest
{
	[Fact]
	public void ProgramReadsCommandsAndPrintsTheScreenAfterEach()
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter written = new StringWriter();
		Console.SetIn(new StringReader("open B\nmode Break\ntype 2 0\nsubmit\nbogus\nclick 9\nquit\nsubmit\n"));
		Console.SetOut(written);
		try
		{
			Program.Main(new[] { folder });
		}
		finally
		{
			// Restoring the console in finally keeps later tests printing to the real streams.
			Console.SetIn(input);
			Console.SetOut(output);
		}

		Assert.Contains("> --- t=", written.ToString());
		Assert.Contains("Duration [2]\"0\"", written.ToString());
		Assert.Contains("Unknown command: bogus", written.ToString());
		Assert.Contains("Cannot do that: ", written.ToString());
		Assert.Null(Saved());
	}
}
