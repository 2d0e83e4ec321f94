/*
 * Runs the example uninstaller as a separate mono process against a throwaway data folder and
 * checks what happens to EqData inside it. xUnit builds a new instance for each test, so each test
 * gets its own temp directory, which Dispose removes. RunUninstall puts a nested file in EqData,
 * points the child at the temp folder and sends one answer line on standard input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// installutil /u の代わりに mono Uninstall.exe を実行して、アンインストールを確かめるテストです。
/// </summary>
public class UninstallTests : IDisposable
{
    private readonly string dataHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    private string EqDataDir => Path.Combine(dataHome, "Belnedex System Planning", "Seacd", "2", "EqData");

    public void Dispose()
    {
        Directory.Delete(dataHome, true);
    }

    /// <summary>
    /// EqData フォルダを作成し、dir の Uninstall.exe を answer を標準入力に渡して実行します。
    /// </summary>
    private int RunUninstall(string dir, string answer, out string output)
    {
        Directory.CreateDirectory(Path.Combine(EqDataDir, "sub"));
        File.WriteAllText(Path.Combine(EqDataDir, "sub", "data.txt"), "data");
        ProcessStartInfo info = new ProcessStartInfo("mono", "Uninstall.exe")
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        // Mono takes the per-user data folder from this variable, so the EqData path checked here
        // lies under the temp directory.
        info.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["LANG"] = "C.UTF-8";
        using (Process process = Process.Start(info))
        {
            process.StandardInput.WriteLine(answer);
            // Closing input lets any further read in the child see end of input instead of
            // waiting.
            process.StandardInput.Close();
            // Reading all output before waiting keeps a full pipe from blocking the child.
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    [Fact]
    public void WithoutLicenseSetting_DeletesEqDataAndKeepsParent()
    {
        // Only these two files are copied, so no LicenseSetting.exe sits beside the uninstaller
        // here.
        string dir = Directory.CreateDirectory(Path.Combine(dataHome, "bin")).FullName;
        foreach (string name in new[] { "Uninstall.exe", "CustomInstaller.dll" })
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(dir, name));
        }

        Assert.Equal(0, RunUninstall(dir, "", out _));
        Assert.False(Directory.Exists(EqDataDir));
        Assert.True(Directory.Exists(Path.GetDirectoryName(EqDataDir)));
    }

    [Fact]
    public void AnswerN_DeletesEqData()
    {
        Assert.Equal(0, RunUninstall(AppDomain.CurrentDomain.BaseDirectory, "N", out _));
        Assert.False(Directory.Exists(EqDataDir));
    }

    [Fact]
    public void AnswerC_CancelsAndKeepsEqData()
    {
        // The license stub treats C as a cancel and exits with 2, so the run must fail and leave
        // the seeded file in place.
        int exitCode = RunUninstall(AppDomain.CurrentDomain.BaseDirectory, "C", out string output);

        Assert.Contains("アンインストールを中止します", output);
        Assert.NotEqual(0, exitCode);
        Assert.True(File.Exists(Path.Combine(EqDataDir, "sub", "data.txt")));
    }
}
