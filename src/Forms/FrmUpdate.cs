/*
 * Checks the server for a newer version and, if there is one, downloads the update archive block
 * by block on a background worker, then unzips it and deletes it. The worker passes status text to
 * the UI through the updateInfomation field, set just before each progress report, and the
 * progress handler copies it into the label. The completion handler sets DialogResult to Yes only
 * after a successful download, and IsNeedUpdate tells the caller whether an update was found.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NtNorrafenPrinter.Main.Helpers;
using NtNorrafenPrinter.Main.com.norrafen.webprintliveupdate;

namespace NtNorrafenPrinter.Main.Forms
{
	/// <summary>
	/// FrmUpdate 的摘要说明。
	/// </summary>
	public class FrmUpdate : System.Windows.Forms.Form
	{
		private System.ComponentModel.BackgroundWorker bgwLiveUpdate;
		private System.Windows.Forms.GroupBox gbUpdateInfo;
		private System.Windows.Forms.Label lblUpdateInfo;
		private System.Windows.Forms.ProgressBar progressBar;
		private readonly LiveUpdateUitls updateUitls = LiveUpdateUitls.Instance;
		private string updateInfomation = "";

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
        /// 是否需要更新
        /// </summary>
		public bool IsNeedUpdate { get; private set; }


		public FrmUpdate()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		private void FrmUpdate_Load(object sender, System.EventArgs e)
		{
			// While the version check runs, the label sits directly on the form and fills it; the
			// first progress report moves it back into the group box beside the progress bar.
			Controls.Remove(gbUpdateInfo);
			Controls.Add(lblUpdateInfo);

			lblUpdateInfo.AutoSize = false;
			lblUpdateInfo.Dock = DockStyle.Fill;
			lblUpdateInfo.BackColor = System.Drawing.Color.BurlyWood;
			lblUpdateInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblUpdateInfo.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			lblUpdateInfo.ForeColor = System.Drawing.Color.Red;
			lblUpdateInfo.Text = "正在联系服务器，检查程序版本信息...";

			bgwLiveUpdate.RunWorkerAsync();//启动后台更新线程
		}


		/// <summary>
		/// 下载并解压缩更新文件
		/// </summary>
		private void bgwLiveUpdate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			DownloadUpdateFile(e);
		}

		/// <summary>
		/// 下载和解压更新文件
		/// </summary>
		/// <param name="e"></param>
		private void DownloadUpdateFile(DoWorkEventArgs e)
		{
			string serverVersion;
			IsNeedUpdate = updateUitls.CheckCurrentVersion(out serverVersion);
			if (IsNeedUpdate)//从服务器检查版本并比较，如果服务器的版本大于本机程序版本时执行
			{
				UpdateFileInfo updateFileInfo = updateUitls.GetUpdateFileInfo();
				updateUitls.SaveDownloadVersion(serverVersion);//保存下载程序的版本到本地配置文件
				bool isUpdateFinished = false;//下载完成标识
				// Byte offset of the next block to request; zero means it is still to be taken
				// from the partial file's length.
				long ifileAppend=0;
				while(!isUpdateFinished)
				{
					FileStream fileWrite = null;
					MemoryStream msCompressed = null;
					try
					{
						if(!Directory.Exists(LiveUpdateUitls.DOWNLOAD_TEMP_FOLDER)) 
							Directory.CreateDirectory(LiveUpdateUitls.DOWNLOAD_TEMP_FOLDER);//确认临时下载目录的存在
						//下载保存的文件名
						string savedFilePath = Path.Combine(LiveUpdateUitls.DOWNLOAD_TEMP_FOLDER, Path.GetFileName(updateFileInfo.FileName));
						// Removing a finished file of the same name keeps the later rename from
						// failing, since File.Move will not overwrite.
						if(File.Exists(savedFilePath)) File.Delete(savedFilePath);//如果目标文件存在，先删除

						// Append mode creates the .~udf partial file or opens it at its end, so
						// bytes left by an interrupted run are kept; e.g. 40960 bytes already on
						// disk make the first request start at offset 40960.
						fileWrite = new FileStream(savedFilePath + ".~udf", FileMode.Append);//打开文件

						//偏移量为0时，使用文件中已下载的字节数作为偏移量继续下载
						if(ifileAppend == 0)
							ifileAppend = fileWrite.Length;

						//调用webservice获取数据块
						byte[] compressed = updateUitls.GetUpdateFileBlock(ifileAppend);

						// A null or empty block means the server has nothing past this offset,
						// which ends the download.
						if(compressed != null && compressed.Length > 0)
						{
							msCompressed = new MemoryStream(compressed);
							msCompressed.WriteTo(fileWrite);
							msCompressed.Flush();
							fileWrite.Flush();

							//每下载一块，都有把下载的数据长度加上,主要为了主旨进度条的
							ifileAppend += compressed.Length;
							// Integer division floors both figures; e.g. 524288 of 1048576 bytes
							// shows 512k / 1024k and reports 50 percent. The text is set before
							// ReportProgress so the handler picks it up with this percentage.
							this.updateInfomation = "下载进度：" + (ifileAppend / 1024) + "k / " + (updateFileInfo.FileLength / 1024) + "k";
							bgwLiveUpdate.ReportProgress((int)(ifileAppend * 100 / updateFileInfo.FileLength));
						}
						else
						{
							isUpdateFinished = true;
							// The streams are closed before the rename because an open handle
							// would block File.Move; closing them again in the finally block does
							// no harm.
							if(msCompressed != null) msCompressed.Close();
							if(fileWrite != null) fileWrite.Close();
							
							File.Move(savedFilePath + ".~udf", savedFilePath);

							this.updateInfomation = "下载完成，正在进行解压缩...";
							bgwLiveUpdate.ReportProgress(100);

							try
							{
								updateUitls.UnZipFile(savedFilePath);//文件解压缩
								Thread.Sleep(2000);
							}
							catch (Exception ex)
							{
								throw ex;
							}
							finally
							{
								// The archive is deleted whether or not unzipping succeeds.
								File.Delete(savedFilePath);
							}

							this.updateInfomation = "解压缩完成，正在更新程序文件和清理零时文件...";
							bgwLiveUpdate.ReportProgress(100);
							// The completion handler checks this result; isUpdateFinished, set
							// above, ends the loop.
							e.Result = "UpdateSuccessed";
						}
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						if (msCompressed != null) msCompressed.Close();
						if (fileWrite != null)
						{
							fileWrite.Close();
							fileWrite.Dispose();
						}
					}
				}
			}
			else
			{

				e.Result = "NoUpdated";
			}
		}

		/// <summary>
		/// 更新进度显示
		/// </summary>
		private void bgwLiveUpdate_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Runs on the UI thread; the layout swap happens only once, on the first report.
			if(!Controls.Contains(gbUpdateInfo))
			{
				Controls.Add(gbUpdateInfo);
				gbUpdateInfo.Controls.Add(this.lblUpdateInfo);
				lblUpdateInfo.Dock = DockStyle.None;
				lblUpdateInfo.AutoSize = true;
				lblUpdateInfo.BackColor = System.Drawing.SystemColors.Control;
				lblUpdateInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
				lblUpdateInfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
				lblUpdateInfo.ForeColor = System.Drawing.Color.OrangeRed;
			}

			this.lblUpdateInfo.Text = this.updateInfomation;//更新下载更新过程中的数据信息
			this.progressBar.Value = e.ProgressPercentage; //更新进度条
		}

		/// <summary>
		/// 线程完成任务时执行，如果下载成功返回对话框的Yes。如果取消下载或者出错，返回No
		/// </summary>
		private void bgwLiveUpdate_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if(e.Error == null) 
			{
				// Result is read only when no error occurred, and DoWork sets it on every path
				// that returns normally.
				if (e.Result.ToString() == "UpdateSuccessed")
				{
					this.updateInfomation = "下载和解压完成！";
					this.lblUpdateInfo.Text = this.updateInfomation;
					// The other paths only call Close, which leaves a modal caller with
					// DialogResult.Cancel.
					DialogResult = DialogResult.Yes;
					this.Close();
				}
				else
				{
					this.Close();
				}
			}
			else
			{
				MessageBox.Show("更新过程中发生严重错误：" + e.Error.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.Close();
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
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
		#region Windows 窗体设计器生成的代码

		private void InitializeComponent()
		{
			this.bgwLiveUpdate = new System.ComponentModel.BackgroundWorker();
			this.gbUpdateInfo = new System.Windows.Forms.GroupBox();
			this.lblUpdateInfo = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.gbUpdateInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// bgwLiveUpdate
			// 
			this.bgwLiveUpdate.WorkerReportsProgress = true;
			this.bgwLiveUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwLiveUpdate_DoWork);
			this.bgwLiveUpdate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwLiveUpdate_ProgressChanged);
			this.bgwLiveUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwLiveUpdate_RunWorkerCompleted);
			// 
			// gbUpdateInfo
			// 
			this.gbUpdateInfo.Controls.Add(this.lblUpdateInfo);
			this.gbUpdateInfo.Controls.Add(this.progressBar);
			this.gbUpdateInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbUpdateInfo.ForeColor = System.Drawing.Color.Navy;
			this.gbUpdateInfo.Location = new System.Drawing.Point(0, 0);
			this.gbUpdateInfo.Name = "gbUpdateInfo";
			this.gbUpdateInfo.Size = new System.Drawing.Size(384, 61);
			this.gbUpdateInfo.TabIndex = 3;
			this.gbUpdateInfo.TabStop = false;
			this.gbUpdateInfo.Text = "正在下载更新文件";
			// 
			// lblUpdateInfo
			// 
			this.lblUpdateInfo.AutoSize = true;
			this.lblUpdateInfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.lblUpdateInfo.ForeColor = System.Drawing.Color.OrangeRed;
			this.lblUpdateInfo.Location = new System.Drawing.Point(6, 46);
			this.lblUpdateInfo.Name = "lblUpdateInfo";
			this.lblUpdateInfo.Size = new System.Drawing.Size(234, 12);
			this.lblUpdateInfo.TabIndex = 4;
			this.lblUpdateInfo.Text = "正在联系服务器，检查程序版本信息...";
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 20);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(368, 18);
			this.progressBar.TabIndex = 3;
			// 
			// FrmUpdate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 61);
			this.Controls.Add(this.gbUpdateInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "FrmUpdate";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "自动升级...";
			this.Load += new System.EventHandler(this.FrmUpdate_Load);
			this.gbUpdateInfo.ResumeLayout(false);
			this.gbUpdateInfo.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
