/*
 * Component a host application uses to start AutoUpDate.exe when an update exists. Check starts a
 * background thread that compares the server date from Config with the local one and, if newer,
 * launches AutoUpDate.exe and asks the application to exit. UpdateVersion does the same by
 * comparing a given version with the entry assembly's, first ending a process named "desker".
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

namespace AutoUpDate {
  public class CheckUpdate : System.ComponentModel.Component {

    private System.ComponentModel.IContainer components = null;
    private System.Threading.Thread backgroundThread;
    private System.Windows.Forms.Form form;

    public CheckUpdate(System.Windows.Forms.Form fr) {
      form = fr;
      InitializeComponent();
    }
    /// <summary>
    /// This constructor starts the check immediately; the form constructor does not, so Check must
    /// be called there.
    /// </summary>
    public CheckUpdate(System.ComponentModel.IContainer container) {
      container.Add(this);
      Check();
      InitializeComponent();
    }

    // 检查更新方法
    public void Check() {
      this.backgroundThread = new Thread(new ThreadStart(this.UpdateThread));
      this.backgroundThread.IsBackground = true;
      this.backgroundThread.Start();
    }

    // 更新条件:如果需要升级返回true
    public bool NeedUpdate() {
      // Throws if the local system/autoupdate.xml is missing or incomplete.
      Config config = new Config();
      DateTime localVersion = config.LastedDate;
      // When the server cannot be read this is a fixed early fallback date, so the result is
      // normally false.
      DateTime updateVersion = config.GetUpdateDate();
      if (updateVersion > localVersion) {
        return true;
      } else {
        return false;
      }
    }

    // 更新版本
    public void UpdateVersion(Version version) {
      Version OldVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
      if (version > OldVersion) {
        Process[] ps = Process.GetProcesses();
        foreach (Process p in ps) {
          // Only the first matching process is ended.
          if (p.ProcessName.ToLower() == "desker") {
            p.Kill();
            break;
          }
        }
        Process.Start("AutoUpDate.exe");
        Application.Exit();
      }
      if (this.backgroundThread != null) this.backgroundThread.Abort();
    }

    // 自动升级 开启进程线程任务

    private void UpdateThread() {
      // The whole check runs on the background thread so a slow server does not block the host's
      // UI.
      if (!NeedUpdate()) return;
      Process.Start("AutoUpDate.exe");
      Application.Exit();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region 组件设计器生成的代码

    ///   <summary> 
    ///   设计器支持所需的方法 - 不要使用代码编辑器修改
    ///   此方法的内容。       
    ///   </summary> 
    private void InitializeComponent() {
     // 
     // CheckUpdate 
     // 
    }

    #endregion 

    private delegate void UpdateVersionDelegate(Version version);
  }
}
