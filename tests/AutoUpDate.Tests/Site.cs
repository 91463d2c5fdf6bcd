/*
 * Serves a throwaway update site on a free loopback port and installs programs into temporary
 * folders. A background thread answers each request from Files. Install and WriteSettings write
 * settings that point at that site's /update.xml. Run and Ends start an installed program under
 * mono and wait for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AutoUpDate.Tests {
  // 测试用的升级网站: 在 127.0.0.1 上提供升级列表和文件, 其他路径回答 404
  class Site : IDisposable {
    public readonly string Url;
    /// <summary>
    /// Keys are absolute URL paths such as "/a.txt"; each value is sent as a UTF-8 body.
    /// </summary>
    public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
    private readonly HttpListener listener = new HttpListener();

    public Site() {
      // Binding port 0 lets the OS pick a free port. The port is read, then the socket is stopped
      // so HttpListener can take it.
      TcpListener free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
      free.Stop();
      listener.Prefixes.Add(Url);
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    // 升级列表: 每个条目是 "下载地址$文件名"
    public void List(string date, string version, params string[] entries) {
      string xml = "<update><date>" + date + "</date><version>" + version + "</version><filelist>";
      foreach (string entry in entries) xml += "<file>" + entry + "</file>";
      Files["/update.xml"] = xml + "</filelist></update>";
    }

    private void Serve() {
      while (true) {
        HttpListenerContext c;
        // Dispose closes the listener, which makes GetContext throw, and the thread then ends.
        try { c = listener.GetContext(); } catch { return; }
        string body;
        if (Files.TryGetValue(c.Request.Url.AbsolutePath, out body)) {
          byte[] bytes = Encoding.UTF8.GetBytes(body);
          c.Response.OutputStream.Write(bytes, 0, bytes.Length);
        } else {
          // Any path not in Files gets a 404 with an empty body, including /update.xml before List
          // is called.
          c.Response.StatusCode = 404;
        }
        c.Response.Close();
      }
    }

    public void Dispose() {
      listener.Close();
    }

    // 把测试输出目录中的程序复制到新的临时目录, 写入指向本网站的本地配置 (日期 2009-01-01)
    public string Install(params string[] exes) {
      // Each call gets a new GUID folder. The extra app level means a "../" name still lands
      // inside that GUID folder.
      string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "app");
      Directory.CreateDirectory(Path.Combine(dir, "system"));
      foreach (string exe in exes) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), Path.Combine(dir, exe));
      WriteSettings(dir, "");
      return dir;
    }

    public void WriteSettings(string dir, string cmd) {
      File.WriteAllText(Path.Combine(dir, "system", "autoupdate.xml"), "<update><url>" + Url + "update.xml</url><cmd>" + cmd
        + "</cmd><date>2009-01-01</date><version>1.0.0.0</version></update>");
    }

    // 以独立进程运行 dir 中的程序, 等它结束
    public static void Run(string dir, string exe) {
      if (!Ends(dir, exe, 60000)) throw new TimeoutException(exe + " did not end");
    }

    // 以独立进程运行 dir 中的程序, 等它 ms 毫秒: 到时仍在运行 (窗口还开着) 就结束它并返回 false
    public static bool Ends(string dir, string exe, int ms) {
      ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, exe) + "\"");
      info.WorkingDirectory = dir;
      info.UseShellExecute = false;
      using (Process p = Process.Start(info)) {
        // On timeout WaitForExit returns false, and the process is killed so its window does not
        // outlive the test.
        if (p.WaitForExit(ms)) return true;
        p.Kill();
        return false;
      }
    }
  }
}
