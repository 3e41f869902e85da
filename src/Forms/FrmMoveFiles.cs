/*
 * Installs a downloaded update: on load it reads settings from an INI file beside the executable
 * into static fields, then a background worker moves every file under the download temp folder to
 * the same relative place under the startup folder, records the downloaded version as current,
 * starts the configured program and closes the form. A failed move stops the later steps, and the
 * completion handler shows the error and closes the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NtNorrafenPrinter.Main.Helpers;
namespace NtNorrafenPrinter.Main.Forms
{
	/// <summary>
	/// Summary description for FrmMoveFiles.
	/// </summary>
	public class FrmMoveFiles : System.Windows.Forms.Form
	{
		/// <summary>
		/// 新版本更新标识
		/// </summary>
		public static string AppUpdateTag = "";
		public static string RunFilePath = "";
		public static string RunFileName = "";
		public static string DownloadVersion = "";
		private System.Windows.Forms.Label label1;
		public readonly string DOWNLOAD_TEMP_FOLDER = Path.Combine(Application.StartupPath, "~updateFiles");
		public readonly string UPDATE_CONFIG_FILE_NAME = Path.Combine(Application.StartupPath, "LiveUpdate.ini");
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FrmMoveFiles()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		private void FrmMoveFiles_Load(object sender, EventArgs e)
		{
			IniFile file = new IniFile(UPDATE_CONFIG_FILE_NAME);
			// The worker started at the end of this handler reads these static fields, so they are
			// filled before it runs; each key falls back to the field's present value or to empty
			// text.
			AppUpdateTag = file.ReadString("LiveUpdate","AppUpdateTag",AppUpdateTag);
			RunFilePath = file.ReadString("LiveUpdate","RunFilePath","");
			RunFileName = file.ReadString("LiveUpdate","RunFileName","");


			DownloadVersion = file.ReadString("LiveUpdate","DownloadVersion","");
			backgroundWorker.RunWorkerAsync();

		}
		

		
		/// <summary>
		/// 移动文件到开始运行的文件夹中
		/// </summary>
		/// <param name="dirctory">要移动的文件夹</param>
		public void MoveDirectory(string dirctory)
		{
			string[] dirs = Directory.GetDirectories(dirctory);
			foreach (string dir in dirs)
			{
				// Maps a path under the temp folder to the same relative path under the startup
				// folder, e.g. with the temp folder at C:\App\~updateFiles,
				// C:\App\~updateFiles\plugins becomes C:\App\plugins; this works because recursion
				// starts at the temp folder, so every listed path begins with it.
				string tdir = Path.Combine(Application.StartupPath, dir.Substring(DOWNLOAD_TEMP_FOLDER.Length + 1));
				if (!Directory.Exists(tdir)) 
					Directory.CreateDirectory(tdir);
				// The target folder already exists before this call, so moves inside it have a
				// destination; the call empties and deletes the subfolder, which lets the
				// non-recursive delete at the end succeed.
				MoveDirectory(dir);
			}
			string[] files = Directory.GetFiles(dirctory);
			foreach (string filePath in files)
			{
				string fileName = Path.Combine(Application.StartupPath, filePath.Substring(DOWNLOAD_TEMP_FOLDER.Length + 1));
				// These three names are compared in lower case and deleted from the download
				// instead of moved, so they never replace the copies in the startup folder.
				if((Path.GetFileName(filePath).ToLower() == "liveupdate.fileupdate.exe") || (Path.GetFileName(filePath).ToLower() == "icsharpcode.sharpziplib.dll") || Path.GetFileName(filePath).ToLower() == "liveupdate.download.dll")
				{
					File.Delete(filePath);
				}
				else
				{
					// An existing target is cleared of its read-only attribute and removed first,
					// because File.Move fails when the destination exists and File.Delete fails on
					// read-only files.
					if (File.Exists(fileName))
					{
						File.SetAttributes(fileName, FileAttributes.Normal);//去除只读属性
						File.Delete(fileName);
					}
					// Files ending in .~udf, the suffix used for partial downloads, are discarded
					// rather than installed.
					if (Path.GetExtension(filePath) == ".~udf")
						File.Delete(filePath);
					else
						File.Move(filePath, fileName);
				}
			}
			Directory.Delete(dirctory);//删除已经完成文件转移的目录
		}


		/// <summary>
		/// 运行应用程序
		/// </summary>
		public void RunApplication()
		{
			// With an empty RunFilePath this is just the startup folder joined with RunFileName.
			string fullFilePath = Path.Combine(Application.StartupPath, Path.Combine(RunFilePath, RunFileName));
			Process.Start(fullFilePath);
		}


		/// <summary>
		/// 保存从网上下载的文件包含的程序版本到当前程序包版本
		/// </summary>
		public void SaveCurrentVersion(string version)
		{
			IniFile iniFile = new IniFile(UPDATE_CONFIG_FILE_NAME);
			iniFile.WriteString("LiveUpdate","CurrentVersion",version);
		}

		/// <summary>
		/// 查看下载文件运行的程序是否正在运行
		/// </summary>
		/// <returns>true:正在运行 false:没有运行</returns>
		public bool CurrentApplicationRuning()
		{
			foreach (Process p in Process.GetProcesses())
				if(p.ProcessName.ToLower() == RunFileName.ToLower().Substring(0,RunFileName.LastIndexOf('.')))
					return true;
			return false;
		}

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			MoveDirectory(DOWNLOAD_TEMP_FOLDER);//完成文件转移工作
			SaveCurrentVersion(DownloadVersion);//写入新的程序版本
			RunApplication();//运行更新的文件
			// DoWork runs off the UI thread, so Close is marshalled through Invoke when needed.
			if(this.InvokeRequired)
				this.Invoke(new MethodInvoker(()=>Close()));
			else
				Close();
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if(e.Error != null) 
			{
				MessageBox.Show("更新过程中发生严重错误：" + e.Error.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.Close();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label1.ForeColor = System.Drawing.Color.OrangeRed;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 61);
			this.label1.TabIndex = 1;
			this.label1.Text = " 正在更新本地文件...";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// FrmMoveFiles
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 61);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FrmMoveFiles";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "文件更新";
			this.Load += new System.EventHandler(this.FrmMoveFiles_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
