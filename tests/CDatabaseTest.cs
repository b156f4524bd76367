// EUpdate からは届かない EStart.CDatabase の場合: id の頭で読むデータベースが決まること、
// データベースのファイルが無ければエラーになること。
// 使い方: mono CDatabaseTest.exe update.mdb data.mdb 無いファイル
using System;

static class CDatabaseTest
{
    static int Main( string[] args )
    {
        EStart.CDatabase oDB = new EStart.CDatabase( args[0], args[1], "" );
        // SetConfigValue は data.mdb に書く: update で始まる id は update.mdb から読まれる
        oDB.SetConfigValue( "update_url", "data.mdb" );
        oDB.SetConfigValue( "data_test", "data.mdb" );
        oDB.ChargeConfig();
        if( oDB.GetConfigValue( "update_url" ) == "" || oDB.GetConfigValue( "update_url" ) == "data.mdb" || oDB.GetConfigValue( "data_test" ) != "data.mdb" )
        {
            Console.WriteLine( "update_url: " + oDB.GetConfigValue( "update_url" ) + ", data_test: " + oDB.GetConfigValue( "data_test" ) );
            return 1;
        }

        try
        {
            new EStart.CDatabase( args[2], args[1], "" ).ChargeConfig();
            Console.WriteLine( "a missing update.mdb was opened" );
            return 1;
        }
        catch( Exception ) { return 0; }
    }
}
