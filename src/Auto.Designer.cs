namespace AutoUpDate {
  partial class Auto {
    /// <summary>
    /// 必需的设计器变量。
    /// </summary>
    private System.ComponentModel.IContainer components = null;


    /// <summary>
    /// 清理所有正在使用的资源。
    /// </summary>
    /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows 窗体设计器生成的代码

    /// <summary>
    /// 设计器支持所需的方法 - 不要
    /// 使用代码编辑器修改此方法的内容。
    /// </summary>
    private void InitializeComponent() {
      this.progressBar_down = new System.Windows.Forms.ProgressBar();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label_morelog = new System.Windows.Forms.Label();
      this.backgroundWorker_UpDate = new System.ComponentModel.BackgroundWorker();
      this.SuspendLayout();
      // 
      // progressBar_down
      // 
      this.progressBar_down.Location = new System.Drawing.Point(119, 7);
      this.progressBar_down.Name = "progressBar_down";
      this.progressBar_down.Size = new System.Drawing.Size(259, 23);
      this.progressBar_down.TabIndex = 0;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 12);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(107, 12);
      this.label1.TabIndex = 1;
      this.label1.Text = "程序正在自动更新:";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(14, 44);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(59, 12);
      this.label2.TabIndex = 2;
      this.label2.Text = "详细信息:";
      // 
      // label_morelog
      // 
      this.label_morelog.AutoSize = true;
      this.label_morelog.ForeColor = System.Drawing.Color.RoyalBlue;
      this.label_morelog.Location = new System.Drawing.Point(79, 44);
      this.label_morelog.Name = "label_morelog";
      this.label_morelog.Size = new System.Drawing.Size(0, 12);
      this.label_morelog.TabIndex = 3;
      // 
      // backgroundWorker_UpDate
      // 
      this.backgroundWorker_UpDate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_UpDate_DoWork);
      this.backgroundWorker_UpDate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_UpDate_RunWorkerCompleted);
      // 
      // Auto
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(416, 68);
      this.Controls.Add(this.label_morelog);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.progressBar_down);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Auto";
      this.Text = "图宝贝－自动升级程序";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    public System.Windows.Forms.ProgressBar progressBar_down;
    private System.ComponentModel.BackgroundWorker backgroundWorker_UpDate;
    public System.Windows.Forms.Label label_morelog;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    Config config;
  }
}
