/*
 * Writes an embedded EUpdate.exe into an installed product's folder. It reads the folder from the
 * machine-wide Windows Installer registry entry, asks the user to confirm, then copies the
 * resource out. Any exception ends the run with its message shown in a dialog.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;

namespace EPatch
{
    static class Program
    {
        /// <summary>
        /// Product code in the 32-hex-digit form, without braces or hyphens, that names the key
        /// under the Installer's Products tree.
        /// </summary>
        private const string ProductGUID = "7875BA997F15B3545BBD76534885AFCA";
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // S-1-5-18 is the LocalSystem SID, under which per-machine installs are recorded;
                // a null key means no such entry, so the run stops.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + ProductGUID + @"\InstallProperties");
                if (key == null)
                {
                    MessageBox.Show("「英単語8000」がインストールされていません。\nアップデートを終了します。", "EPatch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // If InstallLocation is absent this is null, and Path.Combine below throws into
                // the catch.
                string folder = (string)key.GetValue("InstallLocation");
                key.Close();

                if (MessageBox.Show("「英単語8000」を更新します。\nよろしいですか？", "EPatch", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                //EUpdate.exeを抽出
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                Stream input = myAssembly.GetManifestResourceStream("EPatch.Resources.EUpdate.exe");
                // FileMode.Create replaces any existing EUpdate.exe in the folder.
                FileStream output = new FileStream(Path.Combine(folder, "EUpdate.exe"), FileMode.Create);
                BinaryWriter writer = new BinaryWriter(output);
                // The buffer is sized from the resource stream's length, so the whole file is held
                // in memory.
                byte[] buf = new byte[input.Length];
                input.Read(buf, 0, buf.Length);
                writer.Write(buf);
                input.Close();
                writer.Close();
                output.Close();
                MessageBox.Show("更新を完了しました。", "EPatch", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Errors such as denied write access to the install folder end up here.
                MessageBox.Show(ex.Message, "EPatch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
