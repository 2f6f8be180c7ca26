/*
 * Works with an FTP server at a given address as an anonymous user: it lists, uploads, downloads
 * and deletes files by name in the folder that "./" addresses. Every operation builds a fresh
 * passive-mode request with a 5-second timeout through CreateFtpWebRequest.
 * SendCommandAndGetAnswers reads listing and delete replies line by line, and Convert turns
 * listing lines into FileProperties using fixed column offsets. Connect only tests that a listing
 * can be fetched, and no session stays open. Upload and Download treat certain server errors as
 * success.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using LanraVia;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Live.Cloud;
using LanraVia.Declares;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ZensaLix.Cloud
{
    public class FtpClient : ICloudServices, IExternalDataProvider
    {
        /*********** INTERFACE ICLOUDSERVICES ******************/
        public ConnectionStatus Status { get; private set; }
        public string StatusText { get; private set; }
        public string Name { get; set; }
        public string Info { get; }

        string _ip_port;
        /// <summary>
        /// Text set by Connect and handed out as account info; null until a Connect succeeds.
        /// </summary>
        string _account;

        /// <summary>
        /// ip_port is the server's address and port, as the connection's source holds it.
        /// </summary>
        public FtpClient(string ip_port)
        {
            _ip_port = ip_port;
        }

        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            return null;
        }

        /// <summary>
        /// Connected means a directory listing came back without throwing. Any exception sets Error
        /// with a message naming the connection and its address, and false is returned.
        /// </summary>
        public async Task<bool> Connect()
        {
            try
            {
                FtpWebRequest request = CreateFtpWebRequest("./", WebRequestMethods.Ftp.ListDirectoryDetails);
                var answer = await SendCommandAndGetAnswers(request);
                //success?
                answer.Find(a => a.EndsWith("Operation successful")); //콯er ein vern³nftiger FTP-Server
                Status = ConnectionStatus.Connected;
                _account = _ip_port + " connected";
                return true;
            }
            catch (Exception e)
            {
                Status = ConnectionStatus.Error;
                StatusText = HelperX.CreateExeptionMessage(e, false, Name + " " + _ip_port); //sende keine exception sondern erzeuge neie mit nur der message
            }
            return false;
        }
        /// <summary>
        /// Each request is sent with KeepAlive off, so no connection is held between calls and
        /// there is nothing to close.
        /// </summary>
        public void Disconnect()
        {
        }
        /// <summary>
        /// Returns the "&lt;address&gt; connected" text from the last successful Connect, or null
        /// before one.
        /// </summary>
        public async Task<string> GetAccountInfo()
        {
            return _account;
        }
        Capabilities IExternalDataProvider.Capabilities { get; }
        /// <summary>
        /// Uploads the marks one after another; the first upload that throws stops the loop and its
        /// exception reaches the caller.
        /// </summary>
        public async Task Send(List<IMarkEx> marks)
        {
            foreach (IMarkEx mark in marks)
            {
                await Upload((mark.Mark as FileItem).Source);
            }
        }
        /// <summary>
        /// Deletes the remote file named by the FileItem's Properties.
        /// </summary>
        public async Task Remove(IMarkEx markex)
        {
            await Delete((markex.Mark as FileItem).Properties);
        }
        public Task<List<IMarkEx>> Receive()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Each non-empty listing line goes through Convert; lines it cannot read give null and are
        /// skipped, as are names that MatchContent rejects for subtype. Errors are rethrown rather
        /// than stored in Status.
        /// </summary>
        public async Task<List<FileProperties>> GetFiles(Subtype subtype)
        {
            List<FileProperties> files = new System.Collections.Generic.List<FileProperties>();
            try
            {
                FtpWebRequest request = CreateFtpWebRequest("./", WebRequestMethods.Ftp.ListDirectoryDetails);
                var answers = await SendCommandAndGetAnswers(request);
                foreach (var line in answers)
                {
                    var properties = Convert(line);
                    if (properties != null && Filetypes.MatchContent(properties.Name, subtype))
                    {
                        files.Add(properties);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return files;
        }
        /// <summary>
        /// Copies the local file into the request stream under its bare file name. A 550 reply
        /// saying the file already exists, in German or English wording, counts as success, so the
        /// existing remote file is kept rather than replaced.
        /// </summary>
        public async Task<bool> Upload(string localpathfile)
        {
            try
            {
                using (Stream dest = await CreateFtpWebRequest("./" + Path.GetFileName(localpathfile), WebRequestMethods.Ftp.UploadFile).GetRequestStreamAsync())
                using (var source = File.OpenRead(localpathfile))
                {
                    await source.CopyToAsync(dest);
                }
                return true;
            }
            catch (Exception e)
            {
                if (e.Message.ContainsCaseInvariant("550 Datei existiert bereits") || e.Message.ContainsCaseInvariant("550 File already exists")) //콯er ein vern³nftiger FTP-Server
                {
                    return true;
                }
                throw e;
            }
        }
        /// <summary>
        /// The reply lines are read only to complete the command; any failure is thrown.
        /// </summary>
        async Task<bool> Delete(FileProperties file)
        {
            try
            {
                FtpWebRequest request = CreateFtpWebRequest("./" + file.Name, WebRequestMethods.Ftp.DeleteFile);
                var answer = await SendCommandAndGetAnswers(request);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Fetches file.Name into localpath through CombineInFolder, replacing any local file of
        /// that name, and marks file as downloaded there. If an exception occurs but the written
        /// file already has the size the listing reported, true is still returned, because some
        /// servers send an error after all the data has arrived.
        /// </summary>
        public async Task<bool> Download(FileProperties file, string localpath)
        {
            // Declared outside the try so the catch can inspect the written file; it stays empty
            // if the error came before the path was built, and then File.Exists is false.
            string destfile = "";
            try
            {
                WebRequest request = CreateFtpWebRequest("./" + file.Name, WebRequestMethods.Ftp.DownloadFile);
                WebResponse response = await request.GetResponseAsync();
                using (Stream source = response.GetResponseStream())
                {
                    destfile = CombineInFolder(localpath, file.Name);
                    // Deleted first because File.OpenWrite keeps the old length, so a shorter new
                    // file would otherwise keep the old file's tail.
                    if (File.Exists(destfile))
                    {
                        File.Delete(destfile);
                    }
                    using (var dest = File.OpenWrite(destfile))
                    {
                        await source.CopyToAsync(dest);
                    }
                    file.SetDownloaded(destfile);
                }
                response.Close();
                return true;
            }
            catch (Exception e)
            {
                if (File.Exists(destfile) && new FileInfo(destfile).Length == file.SizeBytes)
                {
                    return true; //unbedingt gerekli für manche ftp server, die im aterr seltsame dinge senden
                }
                throw e;
            }
        }
        /// <summary>
        /// Accepts name only if folder plus name resolves inside folder, with a trailing separator
        /// added so a sibling folder sharing the prefix fails. A name such as "..\x" is rejected
        /// with an IOException, and the returned path is the plain join of folder and name.
        /// </summary>
        private static string CombineInFolder(string folder, string name)
        {
            string basefull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(basefull, name));
            if (!full.StartsWith(basefull, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("File name points outside the download folder: " + name);
            }
            return Path.Combine(folder, name);
        }
        FtpWebRequest CreateFtpWebRequest(string withfolder, string webrequestmethods_ftp)
        {
            FtpWebRequest reqFTP;
            reqFTP = (FtpWebRequest)WebRequest.Create("ftp://" + _ip_port + "/" + withfolder);
            reqFTP.Credentials = new NetworkCredential("anonymous", "");
            reqFTP.UsePassive = true;
            reqFTP.Method = webrequestmethods_ftp;
            reqFTP.KeepAlive = false;
            reqFTP.Timeout = 5000;
            return reqFTP;
        }
        /// <summary>
        /// Runs the blocking GetResponse on a worker thread and collects every non-empty line of
        /// the reply; exceptions pass through to the awaiting caller.
        /// </summary>
        async Task<List<string>> SendCommandAndGetAnswers(FtpWebRequest ftprequest)
        {
            List<string> answer = new List<string>();
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    using (StreamReader reader = new StreamReader(ftprequest.GetResponse().GetResponseStream()))
                    {
                        while (!reader.EndOfStream)
                        {
                            var line = reader.ReadLine();
                            if (!string.IsNullOrEmpty(line))
                            {
                                answer.Add(line);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //eig nix try catch, aber breakpoint ist schöner so
                    throw;
                }

            });
            return answer;
        }
        /// <summary>
        /// Reads one listing line by fixed columns: characters 29 to 41 are the size, 43 to 55 the
        /// date, and 56 onward the name. Lines of 57 characters or fewer give null, as does any
        /// other error. A size that will not parse stays 0, and a date that will not parse stays
        /// the current time.
        /// </summary>
        FileProperties Convert(string line)
        {
            FileProperties properties = null;
            try
            {
                //12-14-18  12:53PM                23874486 Standard-2018-12-13T12_54_14.0891.qvdx
                //192.168.178.53          21                  Operation successful
                //rw-r--r--    1 root     root       23874486 Dec 14 11:54 Standard-2018-12-13T12_54_14.0891.qvdx
                if (line.Length > 57)
                {
                    string sizeS = line.Substring(29, 13).Trim();
                    string dateS = line.Substring(43, 13).Trim();
                    string pathfile = line.Substring(56).Trim();
                    long.TryParse(sizeS, out long size);
                    DateTime date = DateTime.Now;
                    try
                    {
                        if (dateS.Contains(":"))
                        {
                            // A date with a colon, such as "Dec 14 11:54", carries no year, so the
                            // current year is prefixed; otherwise it must read like "Dec 14 2018".
                            date = DateTime.ParseExact(DateTime.Now.Year + " " + dateS, "yyyy MMM dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            date = DateTime.ParseExact(dateS, "MMM dd yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // No foreign source is attached, so Download and Delete address the file by
                    // this name alone.
                    properties = new FileProperties(null, pathfile, date, size, false);
                }
            }
            catch (Exception)
            {
                //eig nix try catch, aber breakpoint ist scöner so
            }
            return properties;
        }

        /// <summary>
        /// Init and CheckLoginSuccess are not offered here and throw NotSupportedException.
        /// </summary>
        public Task<bool> Init(Clouds.eExport which_cloud, ReportProgressDelegate reportprogress)
        {
            throw new NotSupportedException();
        }

        public LoginStatus CheckLoginSuccess(string received)
        {
            throw new NotSupportedException();
        }
    }
}
