/*
 * Runs the whole update as a small form. Once the form loads, a BackgroundWorker reads Config,
 * fetches the file list from the configured URL through Update, and downloads each entry into the
 * program directory with DownFile. Status text and the progress bar are changed from that worker
 * thread through Invoke. Failed downloads collect in the error field, which is written to
 * autoupdate.error when the bar reaches its maximum. If DoWork raised no exception and a command
 * is configured, completion asks the application to exit, records the server's date and version in
 * the local config and starts that command.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace AutoUpDate {

  public partial class Auto : Form {

    // 选项
    public string cmd = null;

    /// <summary>
    /// Set only when DoWork catches an exception; a single failed download does not set it, since
    /// those failures are only added to error.
    /// </summary>
    public bool hasError = false;
    /// <summary>
    /// Accumulated failure text, one entry per failed download; null or blank means every download
    /// succeeded.
    /// </summary>
    public string error = null;

    #region 选项设置
    public string url = null;
    #endregion

    public Auto() {
      // 初始化进程
      InitializeComponent();
      UiC("正在升级过程中....", false);
      // 窗口句柄建立后再启动升级线程, 线程通过 Invoke 更新界面
      Load += delegate { backgroundWorker_UpDate.RunWorkerAsync(); };
    }

    // 线程启动
    private void backgroundWorker_UpDate_DoWork(object sender, DoWorkEventArgs e) {
      // 初始化信息
      try {
        // The Config constructor loads system/autoupdate.xml and throws if the file or one of its
        // nodes is missing; that lands in the generic catch below.
        this.config = new Config();
        url = config.url;
        cmd = config.cmd;
        if (config.url == null) throw new MyException("没有获取到升级到地址,请查看配置文件");


        UiC("正在执行自动升级", false);
        Update update = new Update();
        string[] files = null;
        UiC("正在链接服务器", false);
        try {
          files = update.getUpFiles(url);
        }
        catch (Exception e3) {
          MessageBox.Show(e3.Message);
          WriteError(e3.Message);
          throw new MyException("链接服务器,失败");
        }
        // getUpFiles swallows its own errors and returns null with status still false, so this
        // check is what turns an unreachable server into a visible failure.
        if (!update.status) throw new MyException("链接服务器,失败");
        UiC("获取到升级信息,准备下载..", false);
        UpdateFile(files);

      }
      catch (MyException e2) {
        // Showing the message in red and forcing the bar full also writes or deletes
        // autoupdate.error, depending on error.
        UiC(e2.Message, true);
        UpprogressBar(true);
        hasError = true;

      }
      catch (Exception e1) {
        // Other exceptions only reach autoupdate.error; the status label keeps whatever text it
        // last had.
        WriteError(e1.Message);
        hasError = true;
      }

    }

    //线程完成
    private void backgroundWorker_UpDate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      try {
        // cmd stays null when Config could not be built. An empty cmd still updates the local
        // information but starts nothing.
        if (!hasError && cmd != null) {
          Application.Exit();
          config.UpdateLocalInformationLibrary();
          if (cmd != "") Process.Start(cmd);
        }

      }
      catch {
        MessageBox.Show("执行预置命令失败!", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }



    // 显示状态信息
    private void UiC(string str, bool isred) {
      // Called from the worker thread as well, so the call is re-posted to the UI thread.
      if (InvokeRequired) { Invoke(new Action<string, bool>(UiC), str, isred); return; }
      this.label_morelog.Text = str;
      if (isred == false) {
        this.label_morelog.ForeColor = System.Drawing.Color.RoyalBlue;
      }
      if (isred) {
        this.label_morelog.ForeColor = System.Drawing.Color.Red;
      }

    }

    // 更新文件 集合
    private void UpdateFile(string[] files) {
      // An empty or missing list counts as finished, so the bar is forced full and the error file
      // is handled.
      if (files == null || files.Length <= 0) {
        UiC("升级完成,但没有发现需要升级到文件.", true);
        UpprogressBar(true);
        return;
      }
      // Maximum equals the entry count, so each entry advances the bar by exactly one step, good
      // or bad.
      Invoke(new MethodInvoker(delegate {
        this.progressBar_down.Maximum = files.Length;
        this.progressBar_down.Value = 0;
      }));
      int t = 0;
      for (int i = 0; i < files.Length; i++) {
        string onefile = files[i];
        // Each entry must be "source$target" with exactly one '$'; for example "src$bin/a.dll"
        // downloads "src" to bin/a.dll under the program directory. Malformed entries still
        // advance the bar so it can reach its maximum.
        if (onefile != null && onefile.Split('$').Length == 2) {
          string[] ds = onefile.Split('$');
          UpdateFile(ds[0], ds[1]);
          t++;
        } else {
          UpprogressBar();
        }

      }
      // t counts well-formed entries; with none, nothing would have finished the bar, so it is
      // forced full here.
      if (t == 0) {
        UiC("升级完成,更新配置中没有发现需要升级到文件.", true);
        UpprogressBar(true);
      }
    }

    // 升级一个文件
    private void UpdateFile(string url, string filename) {
      string downPath = AppDomain.CurrentDomain.BaseDirectory + filename;
      try {
        DownFile df = new DownFile();
        UiC("正在下载" + filename, false);
        // The path check runs first, so a target such as "..\x.exe" that resolves outside the
        // program directory is never downloaded and counts as a failure.
        bool isDown = IsInsideBaseDirectory(downPath) && df.DownFileFromUrl(url, downPath);
        if (isDown) {
          UiC("下载" + filename + "完成", false);
        }
        if (!isDown) {
          UiC("下载" + filename + "失败", true);
          // "--1" marks a refused or failed download, "--2" one that threw.
          error = error + "下载" + url + " 到 " + downPath + "--1失败\r\n";
        }
      }
      catch (Exception e2) {
        UiC("下载" + filename + "失败" + e2.Message, true);
        error = error + "下载" + url + " 到 " + downPath + "--2失败\r\n" + e2.Message;
      }

      // Advanced after every entry, whether it succeeded or failed, so the bar reaches its maximum
      // after the last one.
      UpprogressBar();
    }
    // 判断目标路径是否位于程序目录之内
    private static bool IsInsideBaseDirectory(string path) {
      // A trailing separator is added so that a sibling folder such as D:\App2 does not pass as
      // inside D:\App.
      string baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
      if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) {
        baseDir += Path.DirectorySeparatorChar;
      }
      string fullPath = Path.GetFullPath(path);
      // Both paths are full paths here, so ".." segments are already resolved before the prefix
      // compare.
      return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }

    // 更新进度条
    private void UpprogressBar() {
      UpprogressBar(false);
    }

    //需要结束进度条
    private void UpprogressBar(bool ismax) {
      // Adds one to the bar, capped at Maximum; for example with Maximum 3 and Value 2 it becomes
      // 3 and the final step runs. ismax skips straight to the final step.
      if (InvokeRequired) { Invoke(new Action<bool>(UpprogressBar), ismax); return; }
      int max = this.progressBar_down.Maximum;
      int val = this.progressBar_down.Value + 1;
      if (val >= max) {
        this.progressBar_down.Value = this.progressBar_down.Maximum;
      }
      if (val < max) {
        this.progressBar_down.Value = val;
      }
      // The final step either reports the collected errors or removes an old autoupdate.error.
      if (this.progressBar_down.Value >= max || ismax) {
        this.progressBar_down.Value = max;
        if (error != null && error.Trim().Length > 0) {
          UiC("升级工作完成,但有错误,请查看错误信息!", true);
          WriteError(error);
        } else {
          string f = AppDomain.CurrentDomain.BaseDirectory + "autoupdate.error";
          if (File.Exists(f)) {
            File.Delete(f);
          }

        }

      }

    }

    /// <summary>
    /// FileMode.Create empties the file first, so only the latest message is kept.
    /// </summary>
    private void WriteError(string str) {
      FileStream filestream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "autoupdate.error", FileMode.Create);
      StreamWriter streamwriter = new System.IO.StreamWriter(filestream);
      streamwriter.BaseStream.Seek(0, SeekOrigin.End);
      streamwriter.WriteLine(str);
      streamwriter.Flush();
      streamwriter.Close();
      filestream.Close();

    }




  }
}
