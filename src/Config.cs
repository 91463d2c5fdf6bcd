/*
 * Reads the local system/autoupdate.xml in the program directory, giving the server url, the
 * command to run afterwards and the last update date. GetVersion and GetUpdateDate read the XML at
 * url, falling back to defaults on any failure. UpdateLocalInformationLibrary copies the server's
 * date and version into the local file.
 */
using System;
using System.IO;
using System.Xml;

namespace AutoUpDate {
  public class Config {
    public string cmd = null;
    public string url = null;
    public DateTime LastedDate = DateTime.Parse("2009-01-01");
    public string v = "1.0.0.0";


    public Config() {
      string filePath = AppDomain.CurrentDomain.BaseDirectory + "/system/autoupdate.xml";
      if (filePath != "" && filePath != null) {
        XmlDocument xd = new XmlDocument();
        // Load throws if the file is missing, and a missing node makes SelectSingleNode return
        // null, so InnerText throws.
        xd.Load(filePath);
        url = xd.SelectSingleNode("/update/url").InnerText;
        cmd = xd.SelectSingleNode("/update/cmd").InnerText;

        // Parsed with the current culture, the same one ToShortDateString uses when this value is
        // written back.
        LastedDate = DateTime.Parse(xd.SelectSingleNode("/update/date").InnerText);
      } else {
        WriteError("找不到配置文件");
        throw new MyException("找不到配置文件");
      }



    }
    // 获取版本号信息
    public Version GetVersion() {
      XmlDocument doc = new XmlDocument();
      // External resources referenced inside the document are not resolved.
      doc.XmlResolver = null;
      try {
        doc.Load(this.url);
        // On any failure v keeps its previous value, the default or the last version read.
        v = doc.SelectSingleNode("/update/version").InnerText;

      }
      catch {
      }

      // Throws if v is not a valid dotted version string.
      return new Version(v);
    }

    public DateTime GetUpdateDate() {
      // Fallback returned when the server document cannot be read or parsed.
      DateTime dt = DateTime.Parse("2008-01-01");
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      try {
        doc.Load(this.url);
        dt = DateTime.Parse(doc.SelectSingleNode("/update/date").InnerText);
      }
      catch {

      }

      return dt;
    }

    // 更新本地信息

    public void UpdateLocalInformationLibrary() {
      try {
        string f = AppDomain.CurrentDomain.BaseDirectory + "system/autoupdate.xml";
        XmlDocument xd = new XmlDocument();
        xd.Load(f);

        // Each call to GetUpdateDate and GetVersion loads the server document again.
        xd.SelectSingleNode("/update/date").InnerXml = this.GetUpdateDate().ToShortDateString();

        xd.SelectSingleNode("/update/version").InnerXml = this.GetVersion().ToString();

        xd.Save(f);
      }
      catch (Exception e) {
        // Any failure leaves the local file as it was and goes to config.error.
        WriteError(e.Message + AppDomain.CurrentDomain.BaseDirectory + "/system/autoupdate.xml");
      }
    }

    private void WriteError(string str) {
      FileStream filestream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "config.error", FileMode.Create);
      StreamWriter streamwriter = new System.IO.StreamWriter(filestream);
      streamwriter.BaseStream.Seek(0, SeekOrigin.End);
      streamwriter.WriteLine(str);
      streamwriter.Flush();
      streamwriter.Close();
      filestream.Close();

    }
  }
}
