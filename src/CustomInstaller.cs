/*
 * Runs a custom uninstall step that first launches a license-setting program from the installer
 * assembly's folder in uninstall mode and waits for it to exit. If that program exits with the
 * cancel code, an InstallException stops the uninstall. Otherwise an EqData folder under the local
 * application data folder is deleted, and then the standard uninstall runs. Failing to launch the
 * program counts as permission to continue, and missing paths or deletion errors are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

/// <summary>
/// アセンブリに対するインストーラーのクラスです。
/// </summary>
[RunInstaller(true)]
public class CustomInstaller : Installer
{
    /// <summary>
    /// 定数クラスです。
    /// </summary>
    private class Constants
    {
        /// <summary>
        /// ライセンス情報のレジストリキー値の一番上位のキー名を取得します。
        /// </summary>
        public static readonly string LicenseRegKeyRoot = "SOFTWARE\\Belnedex System Planning\\Seacd\\2";

        /// <summary>
        /// ライセンス設定のためのWindowsアプリケーションの名称を取得します。
        /// </summary>
        public static readonly string LicenseSettingExeName = @"LicenseSetting.exe";

        /// <summary>
        /// ライセンス設定のためのWindowsアプリケーションにパラメータとして渡す、アンインストールモードを示すコマンドを取得します。
        /// </summary>
        public static readonly string UninstallModeCommand = @"/u";

        /// <summary>
        /// ローカルアプリケーションデータフォルダに作成されるEqDataフォルダまでのサブパス名を取得します。
        /// </summary>
        public static readonly string AppDataEqDataSubPathName = @"Belnedex System Planning\Seacd\2\EqData";

    }
    
    #region "Uninstall"

    /// <summary>
    /// コードが書き込まれたすべてのアンインストールアクションが含まれています。
    /// </summary>
    /// <param name="savedState">リソースおよびレジストリの設定が格納されているディクショナリオブジェクト</param>
    public override void Uninstall(IDictionary savedState)
    {

        // ライセンス情報のレジストリキーを削除する。
        if (DeleteLicenseInfo())
        {

            // セアカバックアップデータフォルダを削除する。
            string localAppDataDirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // If the special folder path comes back empty, only the folder cleanup is skipped; the
            // base uninstall still runs.
            if (!string.IsNullOrEmpty(localAppDataDirPath))
            {
                List<EntryPath> deleteTargetPaths = new List<EntryPath>();
                // Only the EqData folder is targeted, so its parent folders under local
                // application data are left in place.
                deleteTargetPaths.Add(new EntryPath(EntryPath.PathTypes.Directry, Path.Combine(localAppDataDirPath, Constants.AppDataEqDataSubPathName)));
                DeletePaths(deleteTargetPaths);
            }

            // 本来のアンインストール処理を行う。
            base.Uninstall(savedState);

        }
        else
        {
            // Throwing here skips base.Uninstall, so none of the installer's standard uninstall
            // actions run.
            throw new InstallException("\n\nアンインストールを中止します。");

        }

    }

    /// <summary>
    /// 指定したパスのファイル、フォルダを削除してみる。
    /// 指定したパスが存在しなくても気にしない。
    /// </summary>
    /// <param name="entryPaths"></param>
    private void DeletePaths(IEnumerable<EntryPath> entryPaths)
    {
        // Each entry is handled on its own, so a failure on one path does not stop later paths
        // from being tried.
        foreach (EntryPath entry in entryPaths)
        {
            // Exceptions from the existence checks or the deletes are swallowed, so a locked or
            // inaccessible path stays silently.
            try
            {
                if (entry.PathType == EntryPath.PathTypes.File)
                {
                    if (File.Exists(entry.PathName))
                    {
                        File.Delete(entry.PathName);
                    }
                }
                else if (entry.PathType == EntryPath.PathTypes.Directry)
                {
                    if (Directory.Exists(entry.PathName))
                    {
                        // Passing true removes all files and subfolders; without it, deleting a
                        // non-empty folder would throw.
                        Directory.Delete(entry.PathName, true);
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// ライセンス情報をレジストリから削除する。
    /// </summary>
    private bool DeleteLicenseInfo()
    {

        // Starts as true so that a failure to launch or wait on the program, which is caught
        // below, lets the uninstall go on.
        bool result = true;

        try
        {

            // レジストリに登録したライセンス情報を削除するための
            // ユーザーインターフェイスを表示する。
            Process process = Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Constants.LicenseSettingExeName), Constants.UninstallModeCommand);
            // Blocks until the user closes the program so that its exit code can be read.
            process.WaitForExit();

            // Only the cancel exit code stops the uninstall; the other exit codes are treated
            // alike here.
            if (process.ExitCode == ExitCode_CancelUninstall)
            {
                // アンインストールをキャンセルした。
                result = false;
            }

        }
        catch
        {
        }

        // For example, exit code 0 or 1 returns true and the uninstall continues, while exit code
        // 2 returns false.
        return result;
    }

    #endregion

    /// <summary>
    /// ライセンス設定のためのWindowsアプリケーションの戻り値を表します。
    /// </summary>
    private const int ExitCode_Uninstall = 0;                   //アンインストールモードで実行してライセンスを削除した。
    private const int ExitCode_NotDeleteLisence_Uninstall = 1;  //アンインストールモードで実行してライセンスを削除していない。
    /// <summary>
    /// This is the only code DeleteLicenseInfo compares against, so these values must match what
    /// the license program returns.
    /// </summary>
    private const int ExitCode_CancelUninstall = 2;             //アンインストールをキャンセルした。

    /// <summary>
    /// エントリパス情報を保持するリストの内容を表します。
    /// </summary>
    public class EntryPath
    {
        /// <summary>
        /// エントリパスの種類を表します。
        /// </summary>
        public enum PathTypes
        {
            File = 0,
            /// <summary>
            /// DeletePaths acts only on these two values and skips any other value.
            /// </summary>
            Directry = 1,
        }

        /// <summary>
        /// エントリパスの情報を保持するクラスの新しいインスタンスを初期化します。
        /// </summary>
        public EntryPath(PathTypes pathType, string pathName)
        {
            // No checks are made here; a null path fails both Exists checks, so nothing is deleted
            // for that entry.
            this.PathType = pathType;
            this.PathName = pathName;
        }

        /// <summary>
        /// エントリパスのタイプを取得または設定します。
        /// </summary>
        public PathTypes PathType { get; set; }

        /// <summary>
        /// エントリパスを取得または設定します。
        /// </summary>
        public string PathName {get;set;}
    }

}
