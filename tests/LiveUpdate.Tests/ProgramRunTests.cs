/*
 * Runs the built program end to end. Each test gets a new instance: the constructor copies the
 * program's output to a temporary app folder, points its config at Port and zips generated content
 * into a package folder. RunProgram then starts the update service on that package with dotnet,
 * waits for its port and runs the program under mono. The assertions check installed files, the
 * ini and the started script, and Dispose stops the server and deletes everything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// One test at a time: a child process that ends while the form test opens the X display can make that fail.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiveUpdate.Tests
{
	/// <summary>
	/// Runs the built program, as its users do, from a temporary copy of its output with mono,
	/// against the stand-in update server started on a package folder that the test fills.
	/// </summary>
	public class ProgramRunTests : IDisposable
	{
		const string Port = "5081";
		/// <summary>
		/// Both come from AssemblyMetadata attributes on the test assembly; Single throws if one is
		/// missing or repeated.
		/// </summary>
		static readonly string Root = Metadata("Root"), Configuration = Metadata("Configuration");
		readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly string app, package, content;
		Process server;
		readonly List<string> serverOutput = new List<string>();

		public ProgramRunTests()
		{
			app = Directory.CreateDirectory(Path.Combine(work, "app")).FullName;
			package = Directory.CreateDirectory(Path.Combine(work, "package")).FullName;
			content = Directory.CreateDirectory(Path.Combine(work, "content")).FullName;
			foreach (string file in Directory.GetFiles(Path.Combine(Root, "src", "bin", Configuration, "net48")))
				File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
			string config = Path.Combine(app, "LiveUpdate.FileUpdate.exe.config");
			// The copied config targets port 5080; this redirects it to Port.
			File.WriteAllText(config, File.ReadAllText(config).Replace(":5080/", ":" + Port + "/"));
			// The script creates a "ran" file beside itself, so its presence proves the program
			// started RunFileName.
			File.WriteAllText(Path.Combine(app, "ran.sh"), "#!/bin/sh\ntouch \"$(dirname \"$0\")/ran\"\n");
			Process.Start("chmod", "+x " + Path.Combine(app, "ran.sh")).WaitForExit();
			File.WriteAllText(Path.Combine(app, "LiveUpdate.ini"), "[LiveUpdate]\nCurrentVersion=1.0.0.0\nRunFilePath=\nRunFileName=ran.sh\n");

			// A fixed seed gives the same 204800 random bytes each run. Random data barely
			// compresses, so the zip spans several of the server's 64 KiB blocks.
			var random = new Random(7);
			var data = new byte[200 * 1024];
			random.NextBytes(data);
			File.WriteAllBytes(Path.Combine(content, "data.bin"), data);
			File.WriteAllText(Path.Combine(content, "readme.txt"), "version 1.1.0.0");
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(content, "sub")).FullName, "sub.txt"), "in a subfolder");
			// Recursive, so sub/sub.txt is packed with its folder.
			new FastZip().CreateZip(Path.Combine(package, "update.zip"), content, true, null);
		}

		public void Dispose()
		{
			// The server only starts in RunProgram, so it can be null here.
			if (server != null && !server.HasExited)
			{
				server.Kill();
				server.WaitForExit();
			}
			Directory.Delete(work, true);
		}

		static string Metadata(string key)
		{
			return typeof(ProgramRunTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;
		}

		void RunProgram(string serverVersion)
		{
			File.WriteAllText(Path.Combine(package, "version.txt"), serverVersion);
			string stub = Path.Combine(Root, "stubs", "LiveUpdateService", "bin", Configuration, "net10.0", "LiveUpdateService.dll");
			server = Process.Start(new ProcessStartInfo("dotnet", $"\"{stub}\" \"{package}\" --urls http://127.0.0.1:{Port}") { UseShellExecute = false, RedirectStandardOutput = true });
			// Output arrives on another thread, hence the lock.
			server.OutputDataReceived += (sender, e) => { lock (serverOutput) serverOutput.Add(e.Data); };
			server.BeginOutputReadLine();
			// Retries every 200 ms until the port accepts. On the 101st failure the filter is
			// false and the exception fails the test.
			for (int i = 0; ; i++)
			{
				try { new TcpClient("127.0.0.1", int.Parse(Port)).Close(); break; }
				catch (SocketException) when (i < 100) { Thread.Sleep(200); }
			}
			// The working directory is the copy, so the program finds its config and ini there.
			using (var program = Process.Start(new ProcessStartInfo("mono", "LiveUpdate.FileUpdate.exe") { WorkingDirectory = app, UseShellExecute = false }))
			{
				if (!program.WaitForExit(120000)) program.Kill();
				Assert.True(program.HasExited && program.ExitCode == 0, "the program did not end by itself");
			}
		}

		string Ini => File.ReadAllText(Path.Combine(app, "LiveUpdate.ini"));

		void AssertInstalled()
		{
			foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
				Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(app, file.Substring(content.Length + 1))));
			Assert.Contains("CurrentVersion=1.1.0.0", Ini);
			Assert.False(Directory.Exists(Path.Combine(app, "~updateFiles")));
			// Waits up to 50 × 100 ms for the script's marker, since the script may still be
			// starting.
			for (int i = 0; i < 50 && !File.Exists(Path.Combine(app, "ran")); i++) Thread.Sleep(100);
			Assert.True(File.Exists(Path.Combine(app, "ran")), "RunFileName was not started");
		}

		[Fact]
		public void NewerVersionIsDownloadedInstalledAndStarted()
		{
			RunProgram("1.1.0.0");
			AssertInstalled();
		}

		[Fact]
		public void PartialDownloadIsContinued()
		{
			// The first 70000 bytes go in the partial download file, so the program should resume
			// from there.
			string partial = Path.Combine(Directory.CreateDirectory(Path.Combine(app, "~updateFiles")).FullName, "update.zip.~udf");
			File.WriteAllBytes(partial, File.ReadAllBytes(Path.Combine(package, "update.zip")).Take(70000).ToArray());
			RunProgram("1.1.0.0");
			AssertInstalled();
			// The server logs each requested offset; resuming means 70000 appears and 0 never
			// does.
			Assert.Contains("GetUpdateFileBlock(70000)", serverOutput);
			Assert.DoesNotContain("GetUpdateFileBlock(0)", serverOutput);
		}

		[Fact]
		public void SameVersionChangesNothing()
		{
			// Records the path and content of each top-level file, so an equal list after the run
			// means nothing there was added, removed or changed.
			string[] before = Directory.GetFiles(app).Select(f => f + File.ReadAllText(f)).ToArray();
			RunProgram("1.0.0.0");
			Assert.Equal(before, Directory.GetFiles(app).Select(f => f + File.ReadAllText(f)).ToArray());
		}
	}
}
