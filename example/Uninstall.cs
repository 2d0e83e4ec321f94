using System;
using System.Configuration.Install;

/// <summary>
/// installutil /u のうち、インストーラーツールが行う部分だけを行う例です。
/// </summary>
public class Uninstall
{
    /// <summary>
    /// CustomInstaller のアンインストールを実行します。中止されたときは 1 を返します。
    /// </summary>
    public static int Main()
    {
        try
        {
            // 保存された状態がないときのインストーラーツールと同じく、null を渡す。
            new CustomInstaller().Uninstall(null);
        }
        catch (InstallException ex)
        {
            Console.WriteLine(ex.Message);
            return 1;
        }
        return 0;
    }
}
