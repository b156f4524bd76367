// Jet OLE DB プロバイダ (Microsoft.Jet.OLEDB.4.0) の代替: Mono には無いため、Windows 以外の
// ビルドだけに組み込む。EStart.CDatabase が呼ぶメンバーだけを持ち、処理は Mono.Data.Sqlite で
// SQLite に任せる。.mdb ファイルは SQLite のデータベースである。
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    class OleDbConnection
    {
        internal SqliteConnection m_cnn = new SqliteConnection();

        public string ConnectionString
        {
            get { return m_cnn.ConnectionString; }
            // A string without a Data Source key leaves the previous SQLite connection string in
            // place, whereas System.Data.OleDb replaces the whole string on every set.
            set
            {
                // Data Source だけを使う (SQLite にはパスワードが無いので無視する)
                foreach( string strPart in value.Split( ';' ) )
                {
                    string[] arrKeyValue = strPart.Split( new char[]{ '=' }, 2 );
                    if( arrKeyValue[0].Trim() == "Data Source" )
                    {
                        // Jet と同じく、無いファイルはエラー
                        m_cnn.ConnectionString = "Data Source=" + arrKeyValue[1].Replace( '\\', '/' ) + ";FailIfMissing=True";
                    }
                }
            }
        }

        public void Open() { m_cnn.Open(); }
        public void Close() { m_cnn.Close(); }
        public OleDbTransaction BeginTransaction() { return new OleDbTransaction( m_cnn.BeginTransaction() ); }
    }

    class OleDbTransaction
    {
        internal SqliteTransaction m_trans;

        public OleDbTransaction( SqliteTransaction trans ) { m_trans = trans; }
        public void Commit() { m_trans.Commit(); }
        public void Rollback() { m_trans.Rollback(); }
    }

    class OleDbCommand
    {
        SqliteCommand m_cmd = new SqliteCommand();

        public OleDbConnection Connection { set { m_cmd.Connection = value.m_cnn; } }
        public OleDbTransaction Transaction { set { m_cmd.Transaction = value.m_trans; } }
        public CommandType CommandType { set { m_cmd.CommandType = value; } }
        public string CommandText { set { m_cmd.CommandText = value; } }
        /// <summary>
        /// Gives a SqliteParameterCollection, not the OleDbParameterCollection of
        /// System.Data.OleDb.
        /// </summary>
        public SqliteParameterCollection Parameters { get { return m_cmd.Parameters; } }
        public int ExecuteNonQuery() { return m_cmd.ExecuteNonQuery(); }
    }

    class OleDbDataAdapter
    {
        SqliteDataAdapter m_adapter;

        public OleDbDataAdapter( string strSql, OleDbConnection oCnn ) { m_adapter = new SqliteDataAdapter( strSql, oCnn.m_cnn ); }
        public int Fill( DataSet ds, string strTable ) { return m_adapter.Fill( ds, strTable ); }
    }
}
