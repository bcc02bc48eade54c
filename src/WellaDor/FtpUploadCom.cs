using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;



namespace WellaDor
{
    /// <summary>
    /// Derives from Component so it can sit in a designer container; only the constructor that
    /// takes connection settings fills in the server, credentials and SSL flag that the FTP methods
    /// use.
    /// </summary>
    public class FtpUploadCom : Component
    {
        private string filename;
        private string FtpServerIP;
        private string FtpUsername;
        private string FtpPassword;
        private bool FtpSSL;
        /// <summary>
        /// Holds the request of the most recent operation. Each public method replaces it and then
        /// calls InitialiseFTP, which configures whatever it holds at that moment, so Create must
        /// come before InitialiseFTP.
        /// </summary>
        private FtpWebRequest reqFTP;
        private System.ComponentModel.IContainer components;

        public delegate void FtpStatusEventHandlerUpload(System.Object sender, SendingProgressEventArgs e);
        public event FtpStatusEventHandlerUpload FtpProgress;

        public delegate void FtpStatusEventHandlerDownload(System.Object sender, GettingProgressEventArgs e);
        public event FtpStatusEventHandlerDownload FtpProgressDownload;

        public delegate void DownloadThreadDelegate(string url);
        /// <summary>
        /// Static, so a handler attached here receives completions from every instance, not just
        /// one.
        /// </summary>
        public static event DownloadThreadDelegate DownloadThreadEvent;

        public delegate void UploadThreadDelegate(string url);
        public static event UploadThreadDelegate UploadThreadEvent;

        /// <summary>
        /// Progress payload for uploads. The public fields and the properties share the same
        /// storage, and Upload sets the name through the field directly.
        /// </summary>
        public class SendingProgressEventArgs : EventArgs
        {
            public int _percent = 0;
            public int ActualPercentage
            {
                get
                {
                    return _percent;
                }
                set
                {
                    _percent = value;
                }
            }

            public string _fileName;
            public string actualFileName
            {
                get
                {
                    return _fileName;
                }
                set
                {
                    _fileName = value;
                }
            }
        }

        public class GettingProgressEventArgs : EventArgs
        {
            public int _percent = 0;
            public int ActualPercentage
            {
                get
                {
                    return _percent;
                }
                set
                {
                    _percent = value;
                }
            }

            public string _fileName;
            public string actualFileName
            {
                get
                {
                    return _fileName;
                }
                set
                {
                    _fileName = value;
                }
            }
        }



        /// <summary>
        /// Designer path: it registers with the container but sets no server, credentials or SSL
        /// flag, so those keep their default values of null and false.
        /// </summary>
        public FtpUploadCom(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }


        /// <summary>
        /// This constructor does not add the component to any container, so nothing disposes it
        /// automatically.
        /// </summary>
        public FtpUploadCom(string filename_, string FtpServerIP_, string FtpUsername_, string FtpPassword_, bool _FtpSSL)
        {
            InitializeComponent();
            this.filename = filename_;
            this.FtpServerIP = FtpServerIP_;
            this.FtpUsername = FtpUsername_;
            this.FtpPassword = FtpPassword_;
            this.FtpSSL = _FtpSSL;
        }

        /*Delete FTP File
       @filename Name of the file without path
       @IsFile If IsFile is true, then it will delete it as a file, Else it will delete it as a directory*/
        public string DeleteFtpFile(string fileName, bool IsFile)
        {
            string result = string.Empty;
            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/" + fileName));
                InitialiseFTP();
                if (IsFile == true)
                {
                    reqFTP.Method = WebRequestMethods.Ftp.DeleteFile;
                }
                else
                {
                    reqFTP.Method = WebRequestMethods.Ftp.RemoveDirectory;
                }

                // GetResponse sends the command and throws on an FTP error reply; the catch below
                // turns that into the returned error string.
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                long size = response.ContentLength;
                Stream datastream = response.GetResponseStream();
                StreamReader sr = new StreamReader(datastream);
                sr.ReadToEnd();
                sr.Close();
                datastream.Close();
                response.Close();

                return "file deleted";
            }
            catch (Exception ex)
            {
                return "Error tt6:" + ex.Message;
            }
        }


        /*SSL To validate remote Certificate*/
        public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // A broken or untrusted certificate chain is rejected, whatever other flags are set.
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                return false;
            }
            else if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                Zone z = new Zone(System.Security.SecurityZone.Trusted);
                if ((z.SecurityZone == System.Security.SecurityZone.Intranet) || (z.SecurityZone == System.Security.SecurityZone.MyComputer))
                {
                    return true;
                }
                return false;
            }
            // Any other combination is accepted only when no error flag is set at all.
            return sslPolicyErrors == SslPolicyErrors.None;
        }


        void InitialiseFTP()
        {
            try
            {
                // Username and password are sent with every request that InitialiseFTP configures.
                reqFTP.Credentials = new NetworkCredential(FtpUsername, FtpPassword);
                reqFTP.KeepAlive = true;
                reqFTP.EnableSsl = FtpSSL;
                reqFTP.UseBinary = true;
                if (FtpSSL == true)
                {

                    // ServicePointManager's callback is process-wide, so this setting also applies
                    // to every other request in the application, and the most recent InitialiseFTP
                    // call decides it.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);
                }
                else
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
                }
            }
            catch (Exception ex)
            {
                // Failures here are shown in a dialog instead of thrown, so the calling method
                // goes on with a partly configured request.
                MessageBox.Show(ex.ToString(), "Error f49:");
            }


        }

        /*To list out all the files and directories*/
        public string[] GetFilesDetailList(bool IsDetails)

        {

            try
            {
                StringBuilder result = new StringBuilder();
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/"));
                InitialiseFTP();
                // NLST returns bare names; with IsDetails the method is switched to LIST, which
                // returns the server's full detail lines.
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                if (IsDetails == true)
                {
                    reqFTP.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                }

                WebResponse response = reqFTP.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // to remove the trailing '\n'

                if (result.Length > 0)
                    result.Remove(result.ToString().LastIndexOf('\n'), 1);

                reader.Close();
                response.Close();

                // An empty listing still yields one element, an empty string, because splitting an
                // empty string returns an array that holds it.
                return result.ToString().Split('\n');
            }
            catch (Exception ex)
            {
                // Errors come back in the same shape as a listing: a single entry with the
                // lowercased exception text, so callers cannot tell them apart by the array's
                // length.
                string[] downloadFiles = { "" };
                downloadFiles[0] = ex.ToString().ToLower();
                return downloadFiles;
            }


        }

        /*UpLoad Function*/
        public string Upload(string fileName)
        {
            try
            {
                // The local file opened is the one given here; the remote name is that file's name
                // without its directory.
                FileInfo fileInf = new FileInfo(fileName);
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP +
                                              "/" + fileInf.Name));
                InitialiseFTP();
                reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
                reqFTP.UseBinary = true;
                // Tells the request the exact number of bytes that will be written to its stream.
                reqFTP.ContentLength = fileInf.Length;
                int buffLength = 2048;
                byte[] buff = new byte[buffLength];
                int contentLen;
                FileStream fs = fileInf.OpenRead();
                Stream strm = reqFTP.GetRequestStream();
                contentLen = fs.Read(buff, 0, buffLength);


                double partial = 0;

                // The loop ends when Read returns 0, so an empty file sends nothing and never
                // divides by its zero length.
                while (contentLen != 0)
                {
                    strm.Write(buff, 0, contentLen);
                    partial = partial + contentLen;
                    contentLen = fs.Read(buff, 0, buffLength);
                    // For a 5000-byte file, the chunks bring partial to 2048, 4096 and 5000, so
                    // the reports are 40, 81 and 100 after the cast drops the fraction.
                    double percent = (partial / fileInf.Length) * 100;
                    if (FtpProgress != null)
                    {
                        SendingProgressEventArgs args = new SendingProgressEventArgs();
                        args.ActualPercentage = (int)percent;
                        args._fileName = fileName;
                        FtpProgress(this, args);
                    }
                }


                // Closing the request stream completes the upload.
                strm.Close();
                fs.Close();

                if (UploadThreadEvent != null)
                {
                    // Completion handlers, like progress events, receive the name passed to this
                    // method.
                    UploadThreadEvent(fileName);
                }

                return "uploaded ok:" + fileName;
            }
            catch (Exception ex)
            {
                return (fileName + "<---Error tt5: " + ex.ToString());
            }
        }//upload funct


        /*Download file*/
        public string Download(string filePath, string fileName)
        {
            // Declared here so that a failed download still closes them.
            FileStream outputStream = null;
            FtpWebResponse response = null;
            try
            {
                // GetFileSize runs first because it replaces reqFTP; the download request is
                // created after it. A failed size lookup returns 0, and the download still goes
                // ahead.
                long size = GetFileSize(fileName);
                // FileMode.Create overwrites an existing local file. The directory and name are
                // joined with a backslash, so filePath is expected without a trailing one.
                outputStream = new FileStream(filePath + "\\" + fileName, FileMode.Create);
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/" + fileName));
                InitialiseFTP();
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;

                response = (FtpWebResponse)reqFTP.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];

                double totalRead = 0;
                double percent = 0;
                readCount = ftpStream.Read(buffer, 0, bufferSize);
                while (readCount > 0)
                {
                    outputStream.Write(buffer, 0, readCount);
                    totalRead = totalRead + readCount;
                    readCount = ftpStream.Read(buffer, 0, bufferSize);

                    // With size 10000 and 2048 bytes counted, this gives 20.48, which is reported
                    // as 20. An unknown size (0) reports 0.
                    percent = size > 0 ? (totalRead / size) * 100 : 0;


                    if (FtpProgressDownload != null)
                    {
                        FtpUploadCom.GettingProgressEventArgs args = new FtpUploadCom.GettingProgressEventArgs();
                        args.ActualPercentage = (int)percent;
                        args._fileName = filename;
                        FtpProgressDownload(this, args);
                    }

                }

                ftpStream.Close();
                outputStream.Close();
                response.Close();

                // The completion event fires only after the local file and the response are
                // closed.
                if (DownloadThreadEvent != null)
                {
                    DownloadThreadEvent(fileName);
                }

                return "downloaded ok:" + fileName;
            }
            catch (Exception ex)
            {
                // The null-conditional calls cover a failure before either object exists, for
                // example when the size lookup or the local file open throws.
                outputStream?.Close();
                response?.Close();
                return (fileName + "<---Error ttr:" + ex.ToString());
            }
        }//downloadFi



        /*To get the Size of the file*/
        public long GetFileSize(string filename)
        {
            // Stays 0 if any step throws, because the empty catch swallows the error; callers
            // cannot tell an empty remote file from a failed lookup.
            long fileSize = 0;

            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/" + filename));
                InitialiseFTP();
                reqFTP.Method = WebRequestMethods.Ftp.GetFileSize;

                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream datastream = response.GetResponseStream();
                // For the SIZE command the size arrives in ContentLength, not in the body.
                fileSize = response.ContentLength;

                datastream.Close();
                response.Close();

            }
            catch (Exception)
            {
            }
            return fileSize;
        }

        /*Rename File Name*/
        public string Rename(string currentFilename, string newFilename)
        {
            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/" + currentFilename));
                InitialiseFTP();
                reqFTP.Method = WebRequestMethods.Ftp.Rename;
                // RenameTo carries the new name; the current name comes from the request URI.
                reqFTP.RenameTo = newFilename;
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                ftpStream.Close();
                response.Close();
                return "rename made";
            }
            catch (Exception ex)
            {
                return "Error kk9:" + ex.Message;
            }
        }

        /* To create a directory in FTP.
           @dirName = Name of directory
           If the directory already exist then the function returns an Error */
        public string MakeDir(string dirName)
        {
            try
            {
                // A nested path such as a/b is sent as a single MKD, so its parent directories are
                // expected to exist already.
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + FtpServerIP + "/" + dirName));
                InitialiseFTP();
                reqFTP.Method = WebRequestMethods.Ftp.MakeDirectory;
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                ftpStream.Close();
                response.Close();
                return "directory made";
            }
            catch (Exception ex)
            {
                return "Error ddf: " + ex.Message;
            }
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base class releases the
        /// component itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose later releases; both constructors call this.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
