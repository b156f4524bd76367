/* USER32.DLL (Windows のもの) の代わり: Program.cs が呼ぶ ShowWindow と SetForegroundWindow だけ。
   Mono ではどのプロセスも MainWindowHandle が 0 で、動かすウィンドウが無いため、Windows が
   そのハンドルに返すとおり 0 (FALSE) を返す。libUSER32.DLL.so として EUpdate.exe の隣に置く。 */
int ShowWindow( void *hWnd, int nCmdShow ){ return 0; }
int SetForegroundWindow( void *hWnd ){ return 0; }
