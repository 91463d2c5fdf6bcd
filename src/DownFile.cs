/*
 * Downloads one URL to a local file. DownFileFromUrl first ends every process named "Desker", then
 * requests the URL and, on status 200, streams the body to disk through SaveBinaryFile. Failures
 * are written to down.error, which each write replaces, and reported as false rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;


namespace AutoUpDate {
  class DownFile {
    private void WriteError(string str) {
      FileStream filestream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "down.error", FileMode.Create);
      StreamWriter streamwriter = new System.IO.StreamWriter(filestream);
      streamwriter.BaseStream.Seek(0, SeekOrigin.End);
      streamwriter.WriteLine(str);
      streamwriter.Flush();
      streamwriter.Close();
      filestream.Close();

    }

    public bool DownFileFromUrl(string Url, string FileName) {

      Process[] ps = Process.GetProcessesByName("Desker");
      foreach (Process p in ps) {
        p.Kill();
      }

      bool flag = false;
      try {
        // Error statuses such as 404 make GetResponse throw, so they are recorded by the catch
        // below.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
        request.KeepAlive = true;
        HttpWebResponse hwrep = (HttpWebResponse)request.GetResponse();
        if (hwrep.StatusCode == HttpStatusCode.OK) {
          flag = SaveBinaryFile(hwrep, FileName);
        } else {
          WriteError(hwrep.StatusCode.ToString());
          return flag;
        }
      }

      catch (Exception exception) {
        WriteError(exception.ToString());
        Console.WriteLine(exception.ToString());
      }
      return flag;
    }
    private bool SaveBinaryFile(WebResponse response, string FileName) {
      bool Value = true;
      byte[] buffer = new byte[1024];
      Stream outStream = null;
      try {
        // An existing target is deleted first; if it is locked, Delete throws, the method returns
        // false and the old file stays.
        if (File.Exists(FileName)) {
          File.Delete(FileName);
        }
        // Creates any missing folders for nested target paths.
        string path = Path.GetDirectoryName(FileName);
        if (!Directory.Exists(path)) {
          Directory.CreateDirectory(path);
        }
        outStream = File.Open(FileName, FileMode.Create);
        Stream inStream = response.GetResponseStream();

        int l;
        do {
          // Copies in 1024-byte chunks until Read returns 0 at the end of the body.
          l = inStream.Read(buffer, 0, buffer.Length);
          if (l > 0) {
            outStream.Write(buffer, 0, l);
          }
        }
        while (l > 0);

        outStream.Close();
        inStream.Close();
      }
      catch (Exception e) {
        WriteError(e.Message);
        Value = false;
      }
      finally {
        // Closes the file and the response even when the copy failed.
        if (outStream != null) outStream.Close();
        response.Close();
      }
      return Value;
    }


  }
}
