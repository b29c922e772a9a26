using System.Configuration;
using System.IO;
using System.Net;

namespace WpfOrderAgent
{
    /// <summary>
    /// Lädt Dateien vom Update-Server (FTP, passiv). Adresse, Benutzer und Passwort stehen in der
    /// App.config (appSettings FtpServer, FtpUser, FtpPassword).
    /// </summary>
    public class FTP
    {
        /// <summary>
        /// Holt remoteFolder/remoteFile nach localFolder\remoteFile (localFolder mit oder ohne
        /// abschließenden Backslash). true bei Erfolg; sonst false, und keine halbe Datei bleibt
        /// liegen.
        /// </summary>
        public bool Download(string localFolder, string remoteFile, string remoteFolder)
        {
            string localFile = localFolder.TrimEnd('\\') + "\\" + remoteFile;
            string server = ConfigurationManager.AppSettings["FtpServer"].TrimEnd('/');
            if (remoteFolder != "") server = server + "/" + remoteFolder.Trim('/');
            bool dateiAngelegt = false;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(server + "/" + remoteFile);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.UsePassive = true;
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["FtpUser"], ConfigurationManager.AppSettings["FtpPassword"]);
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    dateiAngelegt = true;
                    using (FileStream file = File.Create(localFile)) stream.CopyTo(file);
                }
                return true;
            }
            catch
            {
                if (dateiAngelegt && File.Exists(localFile)) File.Delete(localFile);
                return false;
            }
        }
    }
}
