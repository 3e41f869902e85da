/*
 * Shows the update dialog, and only when it closes with Yes runs the file-moving form as the
 * application's message loop.
 */
using System;
using System.Windows.Forms;
using NtNorrafenPrinter.Main.Forms;

namespace NtNorrafenPrinter.Main
{
	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点：下载更新成功后转移文件。
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (new FrmUpdate().ShowDialog() == DialogResult.Yes)
				Application.Run(new FrmMoveFiles());
		}
	}
}
