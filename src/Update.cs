/*
 * Reads the server's update XML. getUpFiles returns the trimmed text of each /update/filelist/file
 * node and sets status once the document loads; any failure returns null and leaves status false.
 * HasNewVision compares the server version with the entry assembly's.
 */
using System;
using System.Xml;
using System.Reflection;

namespace AutoUpDate {
  public class Update {

    public bool status = false;
    public string[] getUpFiles(string url) {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      try {
        doc.Load(url);
        XmlNodeList xnl = doc.SelectNodes("/update/filelist/file");
        // SelectNodes gives an empty list when nothing matches, so a reachable document without
        // files yields an empty array.
        if (xnl != null) {
          string[] fl = new string[xnl.Count];
          for (int i = 0; i < xnl.Count; i++) {
            fl[i] = xnl[i].InnerText.Trim();
          }
          status = true;
          return fl;
        }
      }
      catch {
      }
      return null;
    }

    public bool HasNewVision() {
      Version oldVersion = Assembly.GetEntryAssembly().GetName().Version;
      Config c = new Config();
      Version newversion = c.GetVersion();
      return newversion > oldVersion;


    }
  }
}
