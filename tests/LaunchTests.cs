/*
 * Runs the built launcher as a child process against versioned login folders in a private config
 * directory and matches its standard output. The constructor sets up a fresh temporary folder,
 * update adds config/VelriRen/login/<version> entries, run points XDG_CONFIG_HOME at that config
 * folder, and assertStarted checks the reported path and the echoed arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each case starts the built launcher under Mono in a process of its own, as a user does: the launcher
// keeps its choice in static fields. The stand-in login client lies in DefaultLogin beside a copy of it.
public class LaunchTests : IDisposable
{
	const string dll = "VelriRen.PSA.Login.dll";
	/// <summary>
	/// A new name for each instance keeps cases apart, since xUnit builds one instance per test.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "launch-" + Guid.NewGuid().ToString("N"));

	public LaunchTests()
	{
		string bin = AppDomain.CurrentDomain.BaseDirectory;
		Directory.CreateDirectory(Path.Combine(dir, "DefaultLogin"));
		File.Copy(Path.Combine(bin, "VelriRen.PSA.exe"), Path.Combine(dir, "VelriRen.PSA.exe"));
		File.Copy(Path.Combine(bin, dll), Path.Combine(dir, "DefaultLogin", dll));
	}

	public void Dispose() => Directory.Delete(dir, true);

	/// <summary>
	/// A null source leaves the version folder empty, and the returned path lets a case overwrite
	/// the copied file.
	/// </summary>
	string update(string version, string source = "DefaultLogin/" + dll)
	{
		string folder = Path.Combine(dir, "config", "VelriRen", "login", version);
		Directory.CreateDirectory(folder);
		if (source != null)
			File.Copy(Path.Combine(dir, source), Path.Combine(folder, dll));
		return Path.Combine(folder, dll);
	}

	string run(string args)
	{
		var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "VelriRen.PSA.exe") + "\" " + args)
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
		};
		start.EnvironmentVariables["MONO_IOMAP"] = "all";
		// Mono takes the application data folder from XDG_CONFIG_HOME, so the launcher searches
		// the folders that update creates.
		start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dir, "config");
		using (var process = Process.Start(start))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	/// <summary>
	/// \W accepts either path separator, and each case expects /path: to follow its own arguments.
	/// </summary>
	static void assertStarted(string folder, string args, string output) =>
		Assert.Matches(@"Starting login client from path \S*" + folder + @"\W" + dll.Replace(".", @"\.") +
			@"\r?\nStand-in login client [\d.]+ started with arguments: " + args + " /path:", output);

	[Fact]
	public void WithoutAnUpdateTheDefaultStartsWithTheArgumentsAndPath()
	{
		assertStarted("DefaultLogin", "a b", run("a b"));
	}

	[Fact]
	public void TheNewestVersionAboveTheBuiltInOneThatHoldsTheDllStarts()
	{
		update("17.03.03.00");
		update("17.03.04.00");
		update("17.03.04.01");
		update("latest");
		update("17.03.09.00", null);
		update("17.03.05.00");
		assertStarted("17.03.05.00", "a", run("a"));
	}

	[Fact]
	public void DefaultArgumentStartsTheDefaultDespiteAnUpdate()
	{
		update("17.03.05.00");
		assertStarted("DefaultLogin", "/DEFAULT", run("/DEFAULT"));
	}

	[Fact]
	public void AnUpdateThatIsNoAssemblyLogsTheErrorAndStartsTheDefault()
	{
		File.WriteAllText(update("17.03.05.00"), "not an assembly");
		string output = run("a");
		Assert.Contains("Error starting updated login client, falling back to default: ", output);
		assertStarted("DefaultLogin", "a", output);
	}

	[Fact]
	public void AnUpdateWithoutTheLoginStartupStartsTheDefault()
	{
		update("17.03.05.00", "VelriRen.PSA.exe");
		Assert.Contains("Stand-in login client 17.3.4.0 started with arguments: a /path:", run("a"));
	}
}
