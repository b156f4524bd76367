// Stand-in for the product's Windows Installer registration, which these machines lack: writes
// InstallLocation under the key that EPatch reads, into Mono's registry (kept in files under
// MONO_REGISTRY_PATH). Usage: mono Register.exe INSTALL_FOLDER
using Microsoft.Win32;

static class Register
{
    static void Main(string[] args)
    {
        RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7875BA997F15B3545BBD76534885AFCA\InstallProperties");
        key.SetValue("InstallLocation", args[0]);
        key.Close();
    }
}
