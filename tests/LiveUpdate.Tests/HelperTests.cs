/*
 * Tests IniFile on a fresh temporary file and checks FrmMoveFiles.CurrentApplicationRuning against
 * this test process's own name.
 */
using System.Diagnostics;
using System.IO;
using NtNorrafenPrinter.Main.Forms;
using NtNorrafenPrinter.Main.Helpers;
using Xunit;

namespace LiveUpdate.Tests
{
	public class HelperTests
	{
		[Fact]
		public void IniFileReadsKeysFromTheirOwnSectionAndUpdatesInPlace()
		{
			// A random folder keeps runs apart; it must be created because writing does not create
			// directories.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "LiveUpdate.ini");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var ini = new IniFile(path);
			Assert.Equal("none", ini.ReadString("LiveUpdate", "CurrentVersion", "none"));

			ini.WriteString("LiveUpdate", "CurrentVersion", "1.0.0.0");
			Assert.Equal("1.0.0.0", ini.ReadString("LiveUpdate", "CurrentVersion", ""));

			// The same key also sits in [Other], and spaces surround '=' in [LiveUpdate], so
			// lookup must stay inside the section and trim.
			File.WriteAllLines(path, new[] { "[Other]", "CurrentVersion=9.9", "", "[LiveUpdate]", "CurrentVersion = 1.0.0.0", "RunFileName=a.exe", "", "[Last]", "X=1" });
			Assert.Equal("1.0.0.0", ini.ReadString("LiveUpdate", "CurrentVersion", ""));
			// [Last] lacks the key, so the default comes back even though [Other] has it.
			Assert.Equal("", ini.ReadString("Last", "CurrentVersion", ""));

			ini.WriteString("LiveUpdate", "CurrentVersion", "1.1.0.0");
			ini.WriteString("LiveUpdate", "DownloadVersion", "1.1.0.0");
			ini.WriteString("New", "Key", "v");
			// The replaced line loses its spaces, DownloadVersion goes after RunFileName and
			// before the blank line, and [New] is appended at the end.
			Assert.Equal(new[] { "[Other]", "CurrentVersion=9.9", "", "[LiveUpdate]", "CurrentVersion=1.1.0.0", "RunFileName=a.exe", "DownloadVersion=1.1.0.0", "", "[Last]", "X=1", "[New]", "Key=v" },
				File.ReadAllLines(path));
			Directory.Delete(Path.GetDirectoryName(path), true);
		}

		[Fact]
		public void CurrentApplicationRuningTellsWhetherTheNamedProgramRuns()
		{
			var form = new FrmMoveFiles();
			// RunFileName is static, so setting it affects every FrmMoveFiles.
			FrmMoveFiles.RunFileName = Process.GetCurrentProcess().ProcessName + ".exe";
			Assert.True(form.CurrentApplicationRuning());
			FrmMoveFiles.RunFileName = "no-such-program.exe";
			Assert.False(form.CurrentApplicationRuning());
		}
	}
}
