using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Security.Permissions;
using System.Text;

namespace ToolkitLib
{
    public static class WebToolkit
    {
        /// <summary>
        /// Отправка файла на FTP
        /// </summary>
        public static void SendFileToFtp(string ftpFilePath, string inputFilePath, string ftpHost, string ftpLogin, string ftpPass)
        {
            string hostUri = "ftp://" + ftpHost + ftpFilePath;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(hostUri);
            request.Credentials = new NetworkCredential(ftpLogin, ftpPass);
            request.KeepAlive = true;
            request.UseBinary = true;
            request.Proxy = null;
            request.Method = WebRequestMethods.Ftp.UploadFile;
            FileStream stream = File.OpenRead(inputFilePath);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Close();
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(buffer, 0, buffer.Length);
            reqStream.Close();
        }

        public static bool IsValidUrl(string url)
        {
            string pattern = @"^(http|https|ftp)\://[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$#\=~])*[^\.\,\)\(\s]$";
            Regex reg = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            return reg.IsMatch(url);
        }
        public static bool IsLocalConnected()
        {
           int flags = 0;
           return WinAPI.InternetGetConnectedState(out flags, 0);
        }

        public static bool IsInternetConnected()
        {
            var p = new Ping();
            var options = new PingOptions();
            options.DontFragment = true;
            string data = new string('a', 32);
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            int timeout = 120;
            try
            {
                var reply = p.Send("google.com", timeout, buffer, options);
                return reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }
       
    }
}
