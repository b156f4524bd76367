/*
 * Keeps the updater to a single instance and away from the running main program. If EUpdate is
 * already running, its windows are brought forward and this process exits. Otherwise any EStart
 * processes are killed, or, while Eitango8K runs, the user is told to close it and no update
 * starts. Only then does the FUpdate form run, given a flag set from the command line.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace EUpdate
{
    static class Program
    {
        /// <summary>
        /// Win32 show-command value that restores a minimized window to its normal size and
        /// position.
        /// </summary>
        const int SW_NORMAL = 1;

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The count includes this process, so more than one means another copy is already
            // running.
            if (Process.GetProcessesByName("EUpdate").Length > 1)
            {
                foreach (Process p in Process.GetProcessesByName("EUpdate"))
                {
                    // A process with no main window has a zero handle and is skipped; this
                    // includes this process, whose form does not exist yet.
                    if (p.MainWindowHandle.ToInt32() != 0)
                    {
                        ShowWindow(p.MainWindowHandle, SW_NORMAL);
                        SetForegroundWindow(p.MainWindowHandle);
                    }
                }
            }
            else
            {
                if( Process.GetProcessesByName("EStart").Length >= 1 )
                {
                    for( int i = Process.GetProcessesByName("EStart").Length -1; i >= 0; i-- )
                    {
                        Process.GetProcessesByName("EStart")[i].Kill();
                    }
                }
                else if( Process.GetProcessesByName("Eitango8K").Length >= 1 )
                {
                    MessageBox.Show( "「英単語8000」が起動しているためアップデートができません。\n「英単語8000」を終了させてから、再度アップデートを実行してください。", "英単語8000 - アップデート", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                    // メッセージ表示中に終了されていれば、前面に出すものは無い
                    Process[] arrProcesses = Process.GetProcessesByName("Eitango8K");
                    if( arrProcesses.Length >= 1 )
                    {
                        ShowWindow( arrProcesses[0].MainWindowHandle, SW_NORMAL);
                        SetForegroundWindow( arrProcesses[0].MainWindowHandle);
                    }
                    // Returns without starting the form, so nothing is updated while Eitango8K may
                    // still be open.
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                
                bool blnFromStart = false;
                if( args.Length == 1 )
                {
                    // True only for exactly one argument equal to FROMSTART, compared
                    // case-sensitively; any other argument or count leaves false.
                    blnFromStart = ( args[0] == "FROMSTART" ? true : false );
                }
                Application.Run(new EUpdate.FUpdate( blnFromStart ) );
            }
        }
    }
}
