/*
 * Updater form. On load it checks that the working directory is writable and makes sure a per-user
 * data.mdb exists. It then loads both databases through CDatabase and POSTs to the configured
 * update URL. The reply holds lines of the form "version,url", and every line whose version
 * differs from the locally recorded one goes into a ';'-joined list. A timer then downloads one
 * file per tick into a ".upd.temp" file under the startup folder and records its version. After
 * the last file, every temp file is renamed over its original, each "*.upd.exe" patch is run and
 * deleted, and the main executable may be launched. m_blnFromStart decides whether the user is
 * asked or the program just proceeds.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using EUpdate.Properties;

namespace EUpdate
{
    public partial class FUpdate : Form
    {
        #region Constant Definitions
        /// <summary>
        /// Per-user application-data folder that holds the data database, data.mdb.
        /// </summary>
        string c_strAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VALBEREN\\Eitango8k";
        /// <summary>
        /// Relative path, so Process.Start resolves it against the current working directory.
        /// </summary>
        string c_strEitango8KPath = "Eitango8K.exe";
        /// <summary>
        /// Appended to the "update_url" config value to form the check request URL.
        /// </summary>
        string c_strCheckURL = "/check.php";
        #endregion

        #region Inner Variable Definitions
        /// <summary>
        /// When true, no questions are asked and the main executable is launched directly once the
        /// form is done.
        /// </summary>
        bool m_blnFromStart;
        EStart.CDatabase m_oDB;
        /// <summary>
        /// Each entry is one "version,url" line from the server. This and m_intUpdateFileIdx carry
        /// the download state between timer ticks.
        /// </summary>
        string[] m_arrUpdateFiles;
        int m_intUpdateFilesCnt;
        /// <summary>
        /// Index of the next file to download. It starts at the default 0.
        /// </summary>
        int m_intUpdateFileIdx;
        #endregion

        #region Constructor
        public FUpdate( bool blnFromStart )
        {
            InitializeComponent();

            m_blnFromStart = blnFromStart;
        }
        #endregion

        #region Event Handler
        private void FUpdate_Load( object sender, EventArgs e )
        {
            try
            {
                // 管理者権限チェック
                StreamWriter adminWrite;
                
                // Writes and deletes a file in the current working directory. Any failure is taken
                // to mean administrator rights are missing, and the form closes.
                try{
                    adminWrite = File.CreateText( "check_admin.txt" );
                    adminWrite.WriteLine( "This is a check." );
                    adminWrite.Close();
                    File.Delete( "check_admin.txt" );
                }catch{
                    MessageBox.Show( "更新に失敗しました。\n管理者として実行してください。", "英単語8000 - アップデート", MessageBoxButtons.OK, MessageBoxIcon.Error );
                    Close();
                    return;
                }

                // The template in Contents is copied only when the user's data.mdb is missing, so
                // existing user data is kept.
                if( !File.Exists( this.c_strAppDataPath + "\\data.mdb" ) )
                {
                    if( !Directory.Exists( this.c_strAppDataPath ) ){ Directory.CreateDirectory( this.c_strAppDataPath ); }
                    File.Copy( "Contents\\data.mdb", this.c_strAppDataPath + "\\data.mdb", true );
                }

                // データベース読み込み
                this.m_oDB = new EStart.CDatabase( Application.StartupPath + "\\Contents\\update.mdb", this.c_strAppDataPath + "\\data.mdb", "<DB_PASSWORD>" );
                // Both cache loads must run before GetConfigValue and GetUpdateVersion are used
                // below.
                this.m_oDB.ChargeConfig();
                this.m_oDB.ChargeUpdate();

                string strXML;
                string strUpdateFileList = "";

                // 更新ファイル一覧取得
                m_intUpdateFilesCnt = 0;
                HttpWebRequest wrRequest = (HttpWebRequest)WebRequest.Create( this.m_oDB.GetConfigValue( "update_url" ) + c_strCheckURL );
                wrRequest.Method = "POST";
                wrRequest.Credentials = CredentialCache.DefaultCredentials;
                wrRequest.ContentType = "text/xml";
                // Timeout is one second. A timeout or any other request failure lands in the outer
                // catch.
                wrRequest.Timeout = 1000;

                HttpWebResponse wrResponse = (HttpWebResponse)wrRequest.GetResponse();

                Stream responseStream = wrResponse.GetResponseStream();
                StreamReader responseReader = new StreamReader( responseStream );
                strXML = responseReader.ReadToEnd();
                responseReader.Close();

                // 更新ファイル情報振り分け
                string[] arrAllFiles = strXML.Split( '\n' );
                foreach( string strAllFile in arrAllFiles )
                {
                    if( strAllFile != "" ){
                        string[] file = strAllFile.Split( ',' );
                        string strFilePath = file[1].Split( new string[]{ "/update" }, StringSplitOptions.None )[1];
                        string strFileLocalVer = this.m_oDB.GetUpdateVersion( strFilePath );
                        
                        // Any difference counts, not only a newer version. A file with no local
                        // record gets "" and is always included.
                        if( file[0] != strFileLocalVer )
                        {
                            // Entries are joined with ';' and split on ';' below, so a line
                            // containing ';' would come apart into separate entries.
                            strUpdateFileList += ( strUpdateFileList != "" ? ";" : "" ) + strAllFile;
                            this.m_intUpdateFilesCnt++;
                        }
                    }
                }
                this.m_arrUpdateFiles = strUpdateFileList.Split( ';' );

                // 最終確認日記録
                this.m_oDB.SetConfigValue( "data_update_last", DateTime.Now.ToString( "yyyy/MM/dd" ) );

                if( strUpdateFileList != "" )
                {
                    if( !this.m_blnFromStart )
                    {
                        DialogResult dlgResult = MessageBox.Show( "最新のファイルが見付かりました。\n更新しますか？", "英単語8000 - アップデート", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
                        if( dlgResult == DialogResult.No )
                        {
                            Close();
                            return;
                        }
                    }

                    // 更新実行
                    this.progBar.Minimum = 0;
                    this.progBar.Maximum = this.m_intUpdateFilesCnt;
                    this.progBar.Value = 0;
                    // The timer only starts when the list is non-empty, so the ticks never see the
                    // single "" entry that splitting an empty list gives.
                    this.timerUpdate.Start();
                }
                else
                {
                    if( !this.m_blnFromStart )
                    {
                        // 更新が見付からなかった場合
                        DialogResult dlgResult = MessageBox.Show( "すでに最新の状態になっています。\n「英単語8000」を開始しますか？", "英単語8000 - アップデート", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
                        if( dlgResult == DialogResult.Yes )
                        {
                            // 英単語8000を開始
                            Process.Start( this.c_strEitango8KPath );
                            Close();
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else
                    {
                        // Started from the start path with nothing to update, so the main
                        // executable is launched without asking.
                        Process.Start( this.c_strEitango8KPath );
                        Close();
                        return;
                    }
                }
            }
            catch( Exception ex )
            {
                MessageBox.Show( "更新に失敗しました。\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error );
                Close();
            }
        }

        private void timerUpdate_Tick( object sender, EventArgs e )
        {
            // Only one file is downloaded per tick. DownloadData blocks, so the form is redrawn
            // between files rather than during them.
            if( this.m_intUpdateFileIdx < this.m_arrUpdateFiles.Length )
            {
                string[] file = this.m_arrUpdateFiles[this.m_intUpdateFileIdx].Split( ',' );
                string strFilePath = file[1].Split( new string[]{ "/update" }, StringSplitOptions.None )[1];

                WebClient wc = new WebClient();
                byte[] arrFileData;
                try
                {
                    // Only a WebException is handled here: the timer stops, an error is shown and
                    // the form closes.
                    arrFileData = wc.DownloadData( file[1] );
                }
                catch( WebException ex )
                {
                    this.timerUpdate.Stop();
                    MessageBox.Show( "更新に失敗しました。\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    Close();
                    return;
                }

                // ディレクトリ作成
                CreateDirectory( strFilePath );
                
                // ファイル保存
                SaveUpdateFile( file[0], strFilePath, arrFileData );

                this.m_intUpdateFileIdx++;

                this.progBar.Value = this.m_intUpdateFileIdx;
                // Shows progress as, for example, "3 / 5".
                lblDetailCount.Text = this.m_intUpdateFileIdx + " / " + this.m_arrUpdateFiles.Length.ToString();
            }
            else
            {
                // 更新完了
                this.timerUpdate.Stop();
                this.Hide();

                // 一時ファイルリネーム処理
                RenameTempFiles();

                this.m_oDB.SetConfigValue( "data_update_last", DateTime.Now.ToString( "yyyy/MM/dd" ) );

                // パッチファイル処理
                string[] arrPatchFiles = Directory.GetFiles( Application.StartupPath, "*.upd.exe" );
                // Only the top level of the startup folder is searched. Patches run one at a time:
                // each is polled every 500 ms on the UI thread until it exits, and then deleted.
                foreach( string strPatch in arrPatchFiles )
                {
                    Process p = Process.Start( strPatch );
                    while( p.HasExited == false )
                    {
                        System.Threading.Thread.Sleep( 500 );
                    }
                    
                    File.Delete( strPatch );
                }

                if( !this.m_blnFromStart )
                {
                    DialogResult dlgResult = MessageBox.Show( "更新を完了しました。\n「英単語8000」を開始しますか？", "英単語8000 - アップデート", MessageBoxButtons.YesNo, MessageBoxIcon.Question );
                    if( dlgResult == DialogResult.Yes )
                    {
                        Process.Start( this.c_strEitango8KPath );
                        Close();
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    Process.Start( this.c_strEitango8KPath );
                    Close();
                }
            }
        }
        #endregion

        #region SubRoutine
        /// <summary>
        /// For "/Contents/sub/a.mdb" the split gives "", "Contents", "sub", "a.mdb". The loop
        /// starts at 1 to skip the empty segment and stops before the file name, which gives
        /// StartupPath\Contents\sub.
        /// </summary>
        private void CreateDirectory( string strFilePath )
        {
            string path = Application.StartupPath;
            string[] arrPath = strFilePath.Split( '/' );

            for( int i = 1; i < arrPath.Length - 1; i++ )
            {
                path = path + "\\" + arrPath[i];
            }

            path = GetPathInStartupFolder( path );

            if( !Directory.Exists( path ) )
            {
                Directory.CreateDirectory( path );
            }
        }

        private void SaveUpdateFile( string strFileVersion, string strFilePath, byte[] arrFileData )
        {
            string path = Application.StartupPath;
            string[] arrPath = strFilePath.Split( '/' );

            // Unlike CreateDirectory, the loop includes the file name, so "/Contents/sub/a.mdb"
            // becomes StartupPath\Contents\sub\a.mdb.upd.temp.
            for( int i = 1; i < arrPath.Length; i++ )
            {
                path = path + "\\" + arrPath[i];
            }

            path = GetPathInStartupFolder( path + ".upd.temp" );

            FileStream stream = new FileStream( path, FileMode.Create, FileAccess.Write );
            stream.Write( arrFileData, 0, arrFileData.Length );
            stream.Close();

            // 更新バージョンを記録
            this.m_oDB.SetUpdateVersion( strFilePath, strFileVersion );
        }

        /// <summary>
        /// GetFullPath resolves ".." segments before the check. Both paths end with a separator
        /// before the case-insensitive prefix test, so a sibling such as "App2" does not pass for
        /// "App", while the startup folder itself does. Any other result throws
        /// InvalidDataException.
        /// </summary>
        private string GetPathInStartupFolder( string path )
        {
            string basePath = Path.GetFullPath( Application.StartupPath ).TrimEnd( Path.DirectorySeparatorChar ) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath( path );

            if( !( fullPath.TrimEnd( Path.DirectorySeparatorChar ) + Path.DirectorySeparatorChar ).StartsWith( basePath, StringComparison.OrdinalIgnoreCase ) )
            {
                throw new InvalidDataException( "更新ファイルのパスが不正です。" );
            }

            return fullPath;
        }

        private void RenameTempFiles()
        {
            RenameTempFiles_rec( Application.StartupPath );
        }

        /// <summary>
        /// Walks the whole folder tree under the given path, depth first, renaming the temp files
        /// in each folder before moving into its subfolders.
        /// </summary>
        private void RenameTempFiles_rec( string strPath )
        {
            /*** 一時ファイル処理 ***/
            string[] arrTempFiles = Directory.GetFiles( strPath, "*.upd.temp" );

            foreach( string tempFile in arrTempFiles )
            {
                // オリジナルファイル名取得
                string oriFile = tempFile.Replace( ".upd.temp", "" );

                // The existing file is deleted first because File.Move throws when the destination
                // already exists.
                if( File.Exists( oriFile ) ){ File.Delete( oriFile ); }
                File.Move( tempFile, oriFile );
            }

            /*** 再起処理 ***/
            string[] arrChildDirs = Directory.GetDirectories( strPath );
            foreach( string ChildDir in arrChildDirs )
            {
                RenameTempFiles_rec( ChildDir );
            }
        }
        #endregion
    }
}
