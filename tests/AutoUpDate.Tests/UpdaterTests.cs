/*
 * Runs AutoUpDate.exe by itself as a process against a Site. The tests check the files it
 * downloads, the autoupdate.error file, the date and version it saves, and the cmd it starts. Only
 * AutoUpDate.exe is installed, so its behaviour depends only on the settings and list that each
 * test writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using Xunit;

namespace AutoUpDate.Tests {
  public class UpdaterTests {
    [Fact]
    public void UpdateDownloadsListedFilesSavesDateAndVersionAndStartsCmd() {
      using (Site site = new Site()) {
        site.Files["/a.txt"] = "A";
        site.Files["/files/b.txt"] = "B";
        // Each entry is URL$name. The second entry puts /files/b.txt at sub/b.txt, a folder that
        // Install does not create.
        site.List("2026-12-01", "1.2.3.4", site.Url + "a.txt$a.txt", site.Url + "files/b.txt$sub/b.txt");
        string dir = site.Install("AutoUpDate.exe");
        string script = Path.Combine(dir, "done.sh");
        // The script creates cmd.ran. chmod +x lets it be started directly by its path as cmd.
        File.WriteAllText(script, "#!/bin/sh\ntouch \"" + Path.Combine(dir, "cmd.ran") + "\"\n");
        Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
        // Replaces the settings that Install wrote, now with the script as cmd.
        site.WriteSettings(dir, script);

        Site.Run(dir, "AutoUpDate.exe");

        Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "a.txt")));
        Assert.Equal("B", File.ReadAllText(Path.Combine(dir, "sub", "b.txt")));
        Assert.False(File.Exists(Path.Combine(dir, "autoupdate.error")));
        XmlDocument settings = new XmlDocument();
        settings.Load(Path.Combine(dir, "system", "autoupdate.xml"));
        // The date is parsed rather than matched as text, so any format that equals 2026-12-01
        // passes.
        Assert.Equal(new DateTime(2026, 12, 1), DateTime.Parse(settings.SelectSingleNode("/update/date").InnerText));
        Assert.Equal("1.2.3.4", settings.SelectSingleNode("/update/version").InnerText);
        // The command may still be running when the updater ends, so cmd.ran is polled for up to 5
        // seconds (50 tries of 100 ms).
        for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "cmd.ran")); i++) Thread.Sleep(100);
        Assert.True(File.Exists(Path.Combine(dir, "cmd.ran")));
      }
    }

    // 读不到升级列表时窗口留着显示错误, 本地配置不变
    [Fact]
    public void UnreadableListKeepsSettings() {
      using (Site site = new Site()) {
        // No List call is made, so /update.xml answers 404.
        string dir = site.Install("AutoUpDate.exe");

        // A false result means the updater was still running after 10 seconds and was killed.
        Assert.False(Site.Ends(dir, "AutoUpDate.exe", 10000));
        Assert.Contains("<date>2009-01-01</date><version>1.0.0.0</version>", File.ReadAllText(Path.Combine(dir, "system", "autoupdate.xml")));
      }
    }

    // 下载失败 (404) 和指向程序目录之外的文件名都记入 autoupdate.error, 正常的文件照样下载
    [Fact]
    public void FailedAndOutsideDownloadsAreNamedInErrorFile() {
      using (Site site = new Site()) {
        site.Files["/a.txt"] = "A";
        // missing.txt is not in Files and answers 404. ../outside.txt points above the install
        // folder. The valid a.txt is listed after both.
        site.List("2026-12-01", "1.2.3.4", site.Url + "missing.txt$missing.txt", site.Url + "a.txt$../outside.txt", site.Url + "a.txt$a.txt");
        string dir = site.Install("AutoUpDate.exe");

        Site.Run(dir, "AutoUpDate.exe");

        Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "a.txt")));
        // This is the path where the ../outside.txt entry would have been written.
        Assert.False(File.Exists(Path.Combine(dir, "..", "outside.txt")));
        string error = File.ReadAllText(Path.Combine(dir, "autoupdate.error"));
        Assert.Contains("missing.txt", error);
        Assert.Contains("outside.txt", error);
      }
    }
  }
}
