/*
 * Wraps two password-protected Jet (.mdb) databases, an update database and a data database, each
 * with its own OleDb connection and in-memory DataSet. ChargeConfig copies the m_config table of
 * both databases into a "config" table in the matching DataSet, and ChargeUpdate copies m_update
 * from the update database into "update". GetConfigValue and GetUpdateVersion read only those
 * cached tables, so the matching Charge call must run first. The two Set methods write straight to
 * the database inside a transaction and leave the cached tables as they were. Each method opens
 * its connection and closes it again before returning.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace EStart
{
    class CDatabase
    {
        OleDbConnection m_oleCnnUpdate;
        OleDbConnection m_oleCnnData;
        DataSet m_dsUpdate;
        DataSet m_dsData;

        public CDatabase( string strUpdatePath, string strDataPath, string strPass )
        {
            this.m_oleCnnUpdate = new OleDbConnection();
            this.m_oleCnnUpdate.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strUpdatePath + ";Persist Security Info=True;Jet OLEDB:Database Password=" + strPass;
            this.m_dsUpdate = new DataSet();

            this.m_oleCnnData = new OleDbConnection();
            // Persist Security Infoは必ず指定しないとエラー
            this.m_oleCnnData.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDataPath + ";Persist Security Info=True;Jet OLEDB:Database Password=" + strPass;
            this.m_dsData = new DataSet();
        }

        public void ChargeConfig()
        {
            // Each table is cleared before Fill so that a repeated call replaces the cached rows
            // instead of appending to them.
            string sqlStatemnt = "";
            
            // 更新用データベース
            this.m_oleCnnUpdate.Open();

            if( this.m_dsUpdate.Tables["config"] != null )
            {
                this.m_dsUpdate.Tables["config"].Clear();
            }
            sqlStatemnt = "SELECT * FROM [m_config]";
            OleDbDataAdapter adapterUpdateConfig = new OleDbDataAdapter( sqlStatemnt, this.m_oleCnnUpdate );
            adapterUpdateConfig.Fill( this.m_dsUpdate, "config" );

            this.m_oleCnnUpdate.Close();

            // データベース
            this.m_oleCnnData.Open();

            if( this.m_dsData.Tables["config"] != null )
            {
                this.m_dsData.Tables["config"].Clear();
            }
            sqlStatemnt = "SELECT * FROM [m_config]";
            OleDbDataAdapter adapterDataConfig = new OleDbDataAdapter( sqlStatemnt, this.m_oleCnnData );
            adapterDataConfig.Fill( this.m_dsData, "config" );

            this.m_oleCnnData.Close();
        }

        public void ChargeUpdate()
        {
            this.m_oleCnnUpdate.Open();

            if( this.m_dsUpdate.Tables["update"] != null )
            {
                this.m_dsUpdate.Tables["update"].Clear();
            }
            string sqlStatemnt = "SELECT * FROM [m_update]";
            OleDbDataAdapter adapterUpdate = new OleDbDataAdapter( sqlStatemnt, this.m_oleCnnUpdate );
            adapterUpdate.Fill( this.m_dsUpdate, "update" );

            this.m_oleCnnUpdate.Close();
        }

        /// <summary>
        /// The id prefix picks the cache: "update_url" starts with "update" and is looked up in the
        /// update database's config, while "data_update_last" fails that test, matches "data" and
        /// goes to the data database. Substring(0, 6) is evaluated first, so an id shorter than six
        /// characters throws. Returns "" when the prefix matches neither or when the filter does
        /// not leave exactly one row.
        /// </summary>
        public string GetConfigValue( string id )
        {
            if( id.Substring( 0, 6 ) == "update" )
            {
                DataView dvConfig = this.m_dsUpdate.Tables["config"].DefaultView;
                // Single quotes are doubled so the id stays one string literal inside the filter
                // expression. The filter is set on the table's shared DefaultView and stays there
                // after the call.
                dvConfig.RowFilter = "id='" + id.Replace( "'", "''" ) + "'";

                if( dvConfig.Count == 1 )
                {
                    return dvConfig[0]["value"].ToString();
                }
            }
            else if( id.Substring( 0, 4 ) == "data" )
            {
                DataView dvConfig = this.m_dsData.Tables["config"].DefaultView;
                dvConfig.RowFilter = "id='" + id.Replace( "'", "''" ) + "'";

                if( dvConfig.Count == 1 )
                {
                    return dvConfig[0]["value"].ToString();
                }
            }

            return "";
        }

        /// <summary>
        /// Null is treated as "". Returns "" unless exactly one cached row matches the file. The
        /// caller compares this with the server's version, so a file that has no row here is
        /// treated as out of date.
        /// </summary>
        public string GetUpdateVersion( string file )
        {
            DataView dvUpdate = this.m_dsUpdate.Tables["update"].DefaultView;
            dvUpdate.RowFilter = "file='" + ( file ?? "" ).Replace( "'", "''" ) + "'";

            if( dvUpdate.Count == 1 )
            {
                return dvUpdate[0]["version"].ToString();
            }

            return "";
        }

        /// <summary>
        /// Delete-then-insert replaces any existing row for the id, or adds one if there is none,
        /// in a single transaction. On any failure the transaction is rolled back, the connection
        /// is closed and the exception is rethrown. The cached "config" table is not refreshed.
        /// </summary>
        public void SetConfigValue( string id, string value )
        {
            this.m_oleCnnData.Open();
            OleDbTransaction trans = this.m_oleCnnData.BeginTransaction();

            try
            {
                // コマンドはトランザクションオブジェクトと関連付ける
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = this.m_oleCnnData; // コマンドオブジェクトのConnectionプロパティにコネクションをセット
                cmd.Transaction = trans; // コマンドオブジェクトのTransactionプロパティにトランザクションをセット
                cmd.CommandType = CommandType.Text;

                // OleDb parameters are positional: the '?' markers are filled in the order the
                // parameters are added, and their names are ignored.
                cmd.CommandText = "DELETE FROM [m_config] WHERE [id]=?";
                cmd.Parameters.AddWithValue( "@id", id ?? "" );
                cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                // With no column list, the two values fill m_config's columns in table order, id
                // first and then value.
                cmd.CommandText = "INSERT INTO [m_config] VALUES(?, ?)";
                cmd.Parameters.AddWithValue( "@id", id ?? "" );
                cmd.Parameters.AddWithValue( "@value", value ?? "" );
                cmd.ExecuteNonQuery();

                trans.Commit(); // コミット
                this.m_oleCnnData.Close(); // コネクションの終了
            }
            catch (Exception e1)
            {
                trans.Rollback(); // ロールバック
                this.m_oleCnnData.Close(); // コネクションの終了
                throw (e1);
            }
        }

        /// <summary>
        /// Works like SetConfigValue but targets m_update on the update database, keyed by file
        /// path. The cached "update" table is not refreshed.
        /// </summary>
        public void SetUpdateVersion( string file, string version )
        {
            this.m_oleCnnUpdate.Open();
            OleDbTransaction trans = this.m_oleCnnUpdate.BeginTransaction();

            try
            {
                // コマンドはトランザクションオブジェクトと関連付ける
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = this.m_oleCnnUpdate; // コマンドオブジェクトのConnectionプロパティにコネクションをセット
                cmd.Transaction = trans; // コマンドオブジェクトのTransactionプロパティにトランザクションをセット
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "DELETE FROM [m_update] WHERE [file]=?";
                cmd.Parameters.AddWithValue( "@file", file ?? "" );
                cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                cmd.CommandText = "INSERT INTO [m_update] VALUES(?, ?)";
                cmd.Parameters.AddWithValue( "@file", file ?? "" );
                cmd.Parameters.AddWithValue( "@version", version ?? "" );
                cmd.ExecuteNonQuery();

                trans.Commit(); // コミット
                this.m_oleCnnUpdate.Close(); // コネクションの終了
            }
            catch (Exception e1)
            {
                trans.Rollback(); // ロールバック
                this.m_oleCnnUpdate.Close(); // コネクションの終了
                throw (e1);
            }
        }
    }
}
