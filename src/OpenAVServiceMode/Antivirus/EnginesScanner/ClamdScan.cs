/*
 * Scans a file or string with ClamAV's clamd and keeps the raw reply in ret, which isVirus,
 * isSuspectet and getVirusName parse afterwards. When ClamIp is the loopback address, LocalScan
 * sends zMULTISCAN with the full path over a raw socket and reads until clamd closes the
 * connection, while strings go through ClamdClient.Instream. Any other address streams the file or
 * string content to port 3310 and rebuilds the reply in the same "name: virus FOUND" form. A
 * finding whose name starts with PUA. or Revoked.CRT. counts as suspected rather than virus. ret
 * is per instance, so one instance must not run two scans at once.
 */
using Clamson.Clamd;
using Clamson.Clamd.Model;
using Pelmevel.Base;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OpenAVServiceMode.Antivirus.EnginesScanner
{
  public class ClamdScan : EngineInterface
  {
    private const string ClassName = "ClamdScan";
    /// <summary>
    /// Holds the raw clamd reply of the last scan; each scan clears it first.
    /// </summary>
    private string ret = string.Empty;

    static string ClamIp = "127.0.0.1";
    static object locker = new object();

    public ClamdScan()
    {

    }
    public ConfFile Conf(MAC mac)
    {
      return new ConfFile(mac, Module.LocalPath("conf/engines/clamav-ipport"), "127.0.0.1:" + Module.PortClamd().ToString());
    }
    public bool isVirus()
    {
      // A hit needs a ':' and a " FOUND" after it, as in "C:\a.exe: Eicar FOUND"; the first ':'
      // may be the drive colon, which still lies before " FOUND".
      int first = ret.IndexOf(":");
      if (first != -1)
      {
        int last = ret.LastIndexOf(" FOUND");
        if (last != -1 && last > first)
        {
          if (!getVirusName().StartsWith("PUA.") && !getVirusName().StartsWith("Revoked.CRT."))
          {
            return true;
          }
        }
      }
      return false;
    }
    public string getEngineName()
    {
      return "ClamAV";
    }
    public bool isSuspectet()
    {
      int first = ret.IndexOf(":");
      if (first != -1)
      {
        int last = ret.LastIndexOf(" FOUND");
        if (last != -1 && last > first)
        {
          if (getVirusName().StartsWith("PUA.") || getVirusName().StartsWith("Revoked.CRT."))
            return true;
        }
      }
      return false;
    }
    public string getVirusName()
    {
      // Takes the text from two characters after the last ':' and drops the last six characters
      // after that. For "x: Eicar FOUND" plus one terminator or newline (length 15, ':' at 1),
      // Substring(3, 6) gives "Eicar " with a trailing space, which EnginesScan trims.
      for (int i = ret.Length - 1; i >= 0; i--)
        if (ret[i] == ':')
          return ret.Substring(i + 2, ret.Length - i - 8);
      return "UnknowVirus [" + ret + "]";
    }
    public InfoRet Scan(ScanRequestInterface FileToScan)
    {
      ret = string.Empty;
      bool isLocal;
      lock (locker)
      {
        isLocal = ClamIp.CompareTo("127.0.0.1") == 0;
      }
      if (isLocal)
      {
        return LocalScan(FileToScan);
      }
      else
      {
        if (FileToScan.isScanFile())
        {

          try
          {
            ClamdClient c;
            // Remote scans use the fixed port 3310, not the module's clamd port used by the local
            // path.
            lock (locker)
              c = new ClamdClient(ClamIp, 3310);
            // The content is streamed, so the remote host needs no access to the path.
            using (FileStream stream = new FileStream(FileToScan.PathGet(), FileMode.Open, FileAccess.Read))
            {
              ClamdResult result = c.Instream(stream);
              if (result.HasVirus)
              {

                for (int i = 0; i < result.InfectedFiles.Count; i++)
                {
                  // The reply is rebuilt in the "name: virus FOUND" form, so the local parsing
                  // methods also work on remote results.
                  ret += result.InfectedFiles[i].FileName + ": " + result.InfectedFiles[i].VirusName + " FOUND\n";
                }
              }
            }
          }
          catch (Exception e)
          {
            return new InfoRet(ClassName, "Scan", e.Message, false);
          }
        }
        else if (FileToScan.isScanString())
        {

          try
          {
            ClamdClient c;
            lock (locker)
              c = new ClamdClient(ClamIp, 3310);

            // A string is sent as its UTF-8 bytes.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(FileToScan.StringGet())))
            {
              ClamdResult result = c.Instream(stream);
              if (result.HasVirus)
              {
                for (int i = 0; i < result.InfectedFiles.Count; i++)
                {
                  ret += result.InfectedFiles[i].FileName + ": " + result.InfectedFiles[i].VirusName + " FOUND\n";
                }
              }
            }
          }
          catch (Exception e)
          {
            return new InfoRet(ClassName, "Scan", e.Message, false);
          }

        }
        return new InfoRet();
      }
    }

    public InfoRet LocalScan(ScanRequestInterface FileToScan)
    {
      if (FileToScan.isScanFile())
      {
        VFS vfs = new VFS();
        string input_path = FileToScan.PathGet();
        // clamd receives this full path, so a relative path is resolved against this process's
        // working directory.
        input_path = Path.GetFullPath(input_path);

        // Paths holding '~', such as 8.3 short names, are scanned as any other.
        if (input_path.Length > 0 && vfs.FileExist(new Pelmevel.Base.MAC("scanner"), FileToScan.PathGet()).retVar == true)
        {
          // The trailing \0 ends the command as the z prefix requires; clamd's reply stays in ret
          // unparsed.
          string request = string.Format("{0} {1}\0", "zMULTISCAN", input_path);
          byte[] bytesToSend = Encoding.ASCII.GetBytes(request);
          byte[] bytesToRead = new byte[256];
          // Waits with no timeout until ClamdManager reports clamd active, polling every 200 ms.
          while (!OpenAVServiceMode.Antivirus.EngineManager.ClamdManager.isActive())
            Thread.Sleep(200);
          TcpClient client = new TcpClient();
          NetworkStream stream = null;
          try
          {
            lock (locker)
            {
              client.Connect(ClamIp, Module.PortClamd());
            }
            stream = client.GetStream();
            stream.Write(bytesToSend, 0, bytesToSend.Length);
            StringBuilder answerBuilder = new StringBuilder();
            byte[] answerBuffer = new byte[256];
            int bytesRead;
            // Reads until clamd closes the connection after its reply, so ret holds the whole
            // answer.
            while ((bytesRead = stream.Read(answerBuffer, 0, answerBuffer.Length)) > 0)
            {
              answerBuilder.Append(Encoding.ASCII.GetString(answerBuffer, 0, bytesRead));
            }
            // The whole reply of this scan.
            ret = answerBuilder.ToString();
          }

          catch (SocketException e)
          {
            // On a connect or read failure the client is closed before returning; ret stays empty
            // when called through Scan.
            client.Close();
            return new InfoRet(ClassName, "Scan", "Clamd socket connection problem: " + e.Message, false);
          }
          catch (IOException e)
          {
            client.Close();
            return new InfoRet(ClassName, "Scan", "Clamd IO connection problem: " + e.Message, false);
          }
          catch (Exception e)
          {
            client.Close();
            return new InfoRet(ClassName, "Scan", "Clamd connection problem: " + e.Message, false);
          }
          // Stream and client are closed in separate steps after a good read; a fault here is
          // returned even though ret already holds the reply.
          try
          {

            if (stream != null) stream.Close();
          }
          catch (SocketException e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd socket connection problem: " + e.Message, false);
          }
          catch (IOException e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd IO connection problem: " + e.Message, false);
          }
          catch (Exception e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd connection problem: " + e.Message, false);
          }
          try
          {
            client.Close();
            if (stream != null) stream.Dispose();
            client.Dispose();
          }
          catch (SocketException e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd socket connection problem: " + e.Message, false);
          }
          catch (IOException e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd IO connection problem: " + e.Message, false);
          }
          catch (Exception e)
          {
            return new InfoRet(ClassName, "Scan", "Clamd connection problem: " + e.Message, false);
          }
        }
      }
      else if (FileToScan.isScanString())
      {
        // Exceptions from this branch are not caught here and propagate to the caller, unlike the
        // file branch.
        ClamdClient c;
        lock (locker)
          c = new ClamdClient(ClamIp, Module.PortClamd());
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(FileToScan.StringGet())))
        {
          ClamdResult result = c.Instream(stream);
          if (result.HasVirus)
          {
            for (int i = 0; i < result.InfectedFiles.Count; i++)
            {
              ret += result.InfectedFiles[i].FileName + ": " + result.InfectedFiles[i].VirusName + " FOUND\n";
            }
          }
        }
      }
      // An empty path or a file that VFS reports missing also ends here, with ret empty, so
      // nothing is found.
      return new InfoRet();
    }

    public bool CanScanRegistry()
    {
      return false;
    }
    public bool CanScanString()
    {
      return true;
    }
    public bool CanScanFile()
    {
      return true;
    }
  }
}
