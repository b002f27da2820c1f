/*
 * Uploads files and creates directories on an FTP server through FtpWebRequest, relative to a
 * remote directory held in this object. GotoDirectory only changes that stored path, and
 * CurrentUri builds each request's address from it, so the call order decides where MakeDir and
 * Upload act. Each request logs in with the stored credentials and closes its connection
 * afterwards. WebException, and for Upload also IOException, are rethrown as FTPException with the
 * operation and name in the message.
 */
using System;
using System.IO;
using System.Net;
using Hex.Common.FtpLib;

namespace Hex.Common
{
    /// <summary>
    /// FTP上传帮助类，失败时抛出FTPException
    /// </summary>
    public class FTPHelper
    {
        private string m_Host;
        private string m_RemotePath;
        private string m_User;
        private string m_Password;

        /// <summary>
        /// 构造FTP帮助类
        /// </summary>
        /// <param name="host">服务器，如 host:21</param>
        /// <param name="remotePath">服务器上的当前目录</param>
        /// <param name="user">用户名</param>
        /// <param name="password">密码</param>
        public FTPHelper(string host, string remotePath, string user, string password)
        {
            m_Host = host;
            m_RemotePath = remotePath;
            m_User = user;
            m_Password = password;
        }

        /// <summary>
        /// 当前目录的地址
        /// </summary>
        private string CurrentUri
        {
            get
            {
                string path = m_RemotePath.Trim('/');
                return "ftp://" + m_Host + "/" + (path.Length > 0 ? path + "/" : "");
            }
        }

        private FtpWebRequest CreateRequest(string uri, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(m_User, m_Password);
            // Binary mode sends file bytes unchanged, with no line-ending conversion.
            request.UseBinary = true;
            // Without keep-alive each request opens and closes its own control connection.
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// 在当前目录下创建目录
        /// </summary>
        /// <param name="dirName">目录名</param>
        public void MakeDir(string dirName)
        {
            try
            {
                // The request is only sent when GetResponse is called; the empty using block
                // disposes the response and closes the connection.
                FtpWebRequest request = CreateRequest(CurrentUri + dirName, WebRequestMethods.Ftp.MakeDirectory);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                }
            }
            catch (WebException ex)
            {
                throw new FTPException("MakeDir " + dirName + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 切换当前目录
        /// </summary>
        /// <param name="dirName">目录名</param>
        /// <param name="isRoot">true: 从根目录开始; false: 当前目录的子目录</param>
        public void GotoDirectory(string dirName, bool isRoot)
        {
            if (isRoot)
            {
                // The server is not contacted here, so a directory that does not exist only shows
                // up as an error on the next MakeDir or Upload.
                m_RemotePath = dirName;
            }
            else
            {
                // Appends one level: "a/" plus "b" gives "a/b"; from an empty path it gives "/b",
                // which CurrentUri trims to "b".
                m_RemotePath = m_RemotePath.TrimEnd('/') + "/" + dirName;
            }
        }

        /// <summary>
        /// 上传文件到当前目录
        /// </summary>
        /// <param name="filename">本地文件</param>
        public void Upload(string filename)
        {
            // Built before the try, so an invalid path fails with its own exception instead of
            // FTPException.
            FileInfo file = new FileInfo(filename);
            try
            {
                // The remote file takes the local file's name without its directory.
                FtpWebRequest request = CreateRequest(CurrentUri + file.Name, WebRequestMethods.Ftp.UploadFile);
                request.ContentLength = file.Length;
                using (FileStream fs = file.OpenRead())
                using (Stream stream = request.GetRequestStream())
                {
                    // The upload body is finished when the request stream is disposed; GetResponse
                    // after that completes the transfer.
                    fs.CopyTo(stream);
                }
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                }
            }
            catch (WebException ex)
            {
                throw new FTPException("Upload " + filename + ": " + ex.Message, ex);
            }
            catch (IOException ex)
            {
                throw new FTPException("Upload " + filename + ": " + ex.Message, ex);
            }
        }
    }
}
