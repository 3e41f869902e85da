/*
 * Drives the update steps against the LiveUpdateService proxy and the LiveUpdate.ini beside the
 * executable. It compares the server version with the installed one, passes file info and byte
 * blocks through by offset, records the downloaded version and unzips into the temporary folder.
 * One shared instance holds the proxy, and the ini is reopened on each call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NtNorrafenPrinter.Main.com.norrafen.webprintliveupdate;

namespace NtNorrafenPrinter.Main.Helpers
{
	/// <summary>
	/// 在线升级：向升级服务查询版本、下载更新文件并解压缩。
	/// </summary>
	public class LiveUpdateUitls
	{
		/// <summary>
		/// The constructor is private, so this is the only instance.
		/// </summary>
		public static readonly LiveUpdateUitls Instance = new LiveUpdateUitls();
		/// <summary>
		/// 更新文件的临时下载目录
		/// </summary>
		public static readonly string DOWNLOAD_TEMP_FOLDER = Path.Combine(Application.StartupPath, "~updateFiles");
		private static readonly string UPDATE_CONFIG_FILE_NAME = Path.Combine(Application.StartupPath, "LiveUpdate.ini");
		private readonly LiveUpdateService service = new LiveUpdateService();

		private LiveUpdateUitls()
		{
		}

		/// <summary>
		/// 从服务器检查版本，服务器的版本大于本机程序版本时返回 true
		/// </summary>
		public bool CheckCurrentVersion(out string serverVersion)
		{
			serverVersion = service.GetCurrentVersion();
			string currentVersion = new IniFile(UPDATE_CONFIG_FILE_NAME).ReadString("LiveUpdate", "CurrentVersion", "0.0.0.0");
			return new Version(serverVersion) > new Version(currentVersion);
		}

		public UpdateFileInfo GetUpdateFileInfo()
		{
			return service.GetUpdateFileInfo();
		}

		/// <summary>
		/// 保存下载程序的版本到本地配置文件
		/// </summary>
		public void SaveDownloadVersion(string version)
		{
			// Only DownloadVersion is written here; CurrentVersion and other keys are kept.
			new IniFile(UPDATE_CONFIG_FILE_NAME).WriteString("LiveUpdate", "DownloadVersion", version);
		}

		/// <summary>
		/// 从偏移量开始获取更新文件的下一个数据块，结束时为空
		/// </summary>
		public byte[] GetUpdateFileBlock(long offset)
		{
			return service.GetUpdateFileBlock(offset);
		}

		/// <summary>
		/// 解压缩更新文件到临时下载目录，保留子目录
		/// </summary>
		public void UnZipFile(string zipPath)
		{
			// A null filter extracts every entry.
			new FastZip().ExtractZip(zipPath, DOWNLOAD_TEMP_FOLDER, null);
		}
	}
}
