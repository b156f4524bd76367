/* 本体プログラムとランチャー (EStart) の代わり: どちらも別のプログラムなので、起動されたこと
   (名前と作業フォルダ) を作業フォルダの started.log に追記し、終了させられるまで動き続ける。
   Mono のプロセス一覧にその名前で出るよう、ネイティブの実行ファイルとして両方の名前でビルドする。 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main( int argc, char *argv[] )
{
    char szDir[4096];
    const char *pszName = strrchr( argv[0], '/' );
    FILE *fp = fopen( "started.log", "a" );

    if( fp == NULL || getcwd( szDir, sizeof( szDir ) ) == NULL ){ return 1; }
    fprintf( fp, "%s %s\n", pszName != NULL ? pszName + 1 : argv[0], szDir );
    fclose( fp );

    for( ;; ){ pause(); }
}
