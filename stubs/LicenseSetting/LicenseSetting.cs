// メーカーのライセンス設定ツール LicenseSetting.exe の代わりとなるスタブです。
// 入手できない本物の代わりに、アンインストールモード (/u) だけをコンソールで行います。
using System;
using Microsoft.Win32;

/// <summary>
/// ライセンス設定のためのアプリケーションのスタブです。
/// </summary>
public class LicenseSetting
{
    /// <summary>
    /// ライセンス情報のレジストリキー値の一番上位のキー名です。
    /// </summary>
    private const string LicenseRegKeyRoot = "SOFTWARE\\Belnedex System Planning\\Seacd\\2";

    private const int ExitCode_Uninstall = 0;                   //アンインストールモードで実行してライセンスを削除した。
    private const int ExitCode_NotDeleteLisence_Uninstall = 1;  //アンインストールモードで実行してライセンスを削除していない。
    private const int ExitCode_CancelUninstall = 2;             //アンインストールをキャンセルした。

    /// <summary>
    /// アンインストールモード (/u) として、ライセンス情報を削除するかどうかをユーザーに尋ねます。
    /// </summary>
    public static int Main()
    {
        Console.WriteLine("ライセンス情報を削除しますか？ (Y: 削除する / N: 削除しない / その他: アンインストールを中止する)");
        string answer = (Console.ReadLine() ?? "").Trim();
        if (answer == "Y")
        {
            Registry.LocalMachine.DeleteSubKeyTree(LicenseRegKeyRoot, false);
            return ExitCode_Uninstall;
        }
        else if (answer == "N")
        {
            return ExitCode_NotDeleteLisence_Uninstall;
        }
        return ExitCode_CancelUninstall;
    }
}
