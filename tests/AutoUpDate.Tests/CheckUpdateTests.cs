/*
 * Checks when CheckUpdate hands over to AutoUpDate.exe, using a local Site whose update list date
 * is compared with the 2009-01-01 date that the installed settings carry. Two tests run the
 * programs as processes; one calls NeedUpdate inside the test process.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoUpDate.Tests {
  public class CheckUpdateTests {
    // 宿主程序创建 CheckUpdate(container) 后, 升级程序被启动、下载文件并更新本地配置
    [Fact]
    public void HostHandsOverToUpdaterWhenListIsNewer() {
      using (Site site = new Site()) {
        site.Files["/a.txt"] = "A";
        site.List("2026-12-01", "1.2.3.4", site.Url + "a.txt$a.txt");
        string dir = site.Install("HostApp.exe", "AutoUpDate.exe");

        Site.Run(dir, "HostApp.exe");

        string settings = Path.Combine(dir, "system", "autoupdate.xml");
        // The settings are written by another process after HostApp.exe ends, so the file is
        // polled every 100 ms for up to 600 tries, about 60 seconds.
        for (int i = 0; i < 600 && !File.ReadAllText(settings).Contains("1.2.3.4"); i++) Thread.Sleep(100);
        Assert.Contains("1.2.3.4", File.ReadAllText(settings));
        Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "a.txt")));
      }
    }

    // 升级列表不比本地配置新时, 宿主程序照常运行, 不启动升级程序
    [Fact]
    public void HostKeepsRunningWhenListIsNotNewer() {
      using (Site site = new Site()) {
        site.Files["/a.txt"] = "A";
        site.List("2009-01-01", "1.2.3.4", site.Url + "a.txt$a.txt");
        string dir = site.Install("HostApp.exe", "AutoUpDate.exe");

        // A false result means HostApp.exe was still running after 10 seconds and was then killed.
        Assert.False(Site.Ends(dir, "HostApp.exe", 10000));
        Assert.False(File.Exists(Path.Combine(dir, "a.txt")));
      }
    }

    // 本地配置的日期是 2009-01-01: 升级列表更新时为 true, 不更新或读不到列表时为 false
    [Theory]
    [InlineData("2026-12-01", true)]
    [InlineData("2009-01-01", false)]
    [InlineData(null, false)]
    public void NeedUpdateOnlyWhenListDateIsNewer(string listDate, bool expected) {
      using (Site site = new Site()) {
        if (listDate != null) site.List(listDate, "1.0.0.0");
        // The settings go under the test output folder, so its system subfolder must already exist
        // for WriteAllText to succeed. In the null case no list is published, so /update.xml
        // answers 404.
        site.WriteSettings(AppDomain.CurrentDomain.BaseDirectory, "");
        Assert.Equal(expected, new CheckUpdate(new Form()).NeedUpdate());
      }
    }
  }
}
