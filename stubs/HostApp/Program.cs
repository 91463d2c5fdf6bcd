// 宿主程序的替身: 代替随 AutoUpDate.exe 一起发布、在窗体上使用 CheckUpdate 组件的程序, 只为让 CheckUpdate 运行起来。
// 启动时像窗体设计器那样创建 CheckUpdate(container): 升级列表的日期比本地配置新时, 由它启动 AutoUpDate.exe 并退出本程序。
using System;
using System.ComponentModel;
using System.Windows.Forms;
using AutoUpDate;

namespace HostApp {
  static class Program {
    [STAThread]
    static void Main() {
      Form form = new Form();
      form.Text = "HostApp";
      IContainer components = new Container();
      form.Load += delegate { new CheckUpdate(components); };
      Application.Run(form);
    }
  }
}
