/*
 * Connects to a Dropbox account through an OAuth login and manages the files in one folder,
 * /easyroutes, through the Dropbox HTTP API: listing, uploading, downloading and deleting. Connect
 * must succeed before any other call, because every request builds its HttpClient from the token
 * of the account that Connect stores. Connect also creates the folder, so later listings and
 * uploads have a target. Failures in Connect, GetAccountInfo and GetFiles are turned into Status
 * and StatusText, while Download, Upload and Delete rethrow to their caller. The
 * IExternalDataProvider members route marked file items to Upload and Delete, and the nested
 * classes are the JSON shapes these requests send and read.
 */
using Eto.Drawing;
using Eto.Forms;
using SimpleAuth;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LanraVia;
using System.IO;
using LanraVia.Live.Cloud;
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Declares;

namespace ZensaLix.Cloud
{
    public class DropBoxProvider: ICloudServices, IExternalDataProvider
    {
        /// <summary>
        /// OAuth client made once per instance; Connect authenticates through it and Disconnect
        /// logs out of it.
        /// </summary>
        private OAuthApi _provider;
        /// <summary>
        /// Set by Connect and null until then; its Token authorizes every API request below.
        /// </summary>
        private OAuthAccount _account;

        /// <summary>
        /// source is the connection's source, shown as its name.
        /// </summary>
        public DropBoxProvider(string source)
        {
            Name = source;
            _provider = new OAuthApi();
        }
        /// <summary>
        /// Connected after Connect succeeds, Disconnected after a cancelled login or Disconnect,
        /// and Error whenever a caught failure is recorded.
        /// </summary>
        public ConnectionStatus Status { get; private set; }
        public string StatusText { get; private set; }
        public string Name { get; set; }
        public string Info { get; }
        /// <summary>
        /// This provider offers no parameter control for sending, so null is returned.
        /// </summary>
        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            return null;
        }
        public async Task<bool> Connect()
        {
            try
            {
                // If the user abandons the login, the resulting TaskCanceledException lands in the
                // first catch, and Connect reports Disconnected rather than Error.
                var account = await _provider.Authenticate();
                _account = account as OAuthAccount;
                // The folder is created before the status turns Connected, so a failure here
                // (other than the folder already existing) leaves the provider in Error with false
                // returned.
                await CreateRoot();
                Status = ConnectionStatus.Connected;
                StatusText = "";
                return true;
            }
            catch (TaskCanceledException)
            {
                Status = ConnectionStatus.Disconnected;
                StatusText = "User stopped login";
                return false;
            }
            catch (Exception e)
            {
                Status = ConnectionStatus.Error;
                // The message built from the exception becomes StatusText, so callers can show why
                // the login or folder creation failed.
                StatusText = HelperX.CreateExeptionMessage(e);
                return false;
            }
        }
        /// <summary>
        /// Marks the provider disconnected, blanks the stored account's refresh token and logs out
        /// of the OAuth client; the account object itself stays in _account.
        /// </summary>
        public void Disconnect()
        {
            Status = ConnectionStatus.Disconnected;
            _account.RefreshToken = string.Empty;
            _provider.Logout();
        }
        /// <summary>
        /// Ensures /easyroutes exists by asking Dropbox to create it. Either a success status or
        /// HTTP 409 (the path is already taken) counts as done, and any other status is thrown with
        /// the response body as its message.
        /// </summary>
        async Task CreateRoot()
        {
            await System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    HttpClient httpclient = HttpClientWithToken.GetWithToken(_account.Token);
                    StringContent content = new StringContent(JsonConvert.SerializeObject(new create_folder_v2_request
                    {
                        path = "/easyroutes",
                    }), Encoding.UTF8, "application/json");
                    string url = "https://api.dropboxapi.com/2/files/create_folder_v2";
                    HttpResponseMessage answer = await httpclient.PostAsync(url, content);
                    if (answer.IsSuccessStatusCode)
                    {
                        return;
                    }
                    else
                    {
                        if ((int)answer.StatusCode == 409)
                        {
                            //already exists
                            return;
                        }
                        // The body text becomes the message, so Connect's StatusText carries the
                        // API's own error description.
                        throw new Exception(await answer.Content.ReadAsStringAsync());
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

            });
        }

        #region IExternalDataProvider
        Capabilities IExternalDataProvider.Capabilities { get; }
        /// <summary>
        /// Uploads each mark's file in list order, awaiting one before the next, so the first
        /// failure stops the rest. Each mark is expected to wrap a FileItem whose Source is a local
        /// path.
        /// </summary>
        async Task IExternalDataProvider.Send(List<IMarkEx> marks)
        {
            foreach (IMarkEx mark in marks)
            {
                await Upload((mark.Mark as FileItem).Source);
            }
        }
        /// <summary>
        /// The FileItem's Properties must carry, as ForeignSource, the list entry that GetFiles
        /// attached, because Delete reads the remote path from it.
        /// </summary>
        async Task IExternalDataProvider.Remove(IMarkEx markex)
        {
            await Delete((markex.Mark as FileItem).Properties);
        }
        /// <summary>
        /// Pulling marks from Dropbox is not offered.
        /// </summary>
        Task<List<IMarkEx>> IExternalDataProvider.Receive()
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Returns the account's display name and email joined by ", ". On any failure it returns
        /// an empty string and records the error in Status and StatusText instead of throwing.
        /// </summary>
        public async Task<string> GetAccountInfo()
        {
            string accountinfo = string.Empty;
            await Task.Run( async () =>
            {
                try
                {
                    HttpClient httpclient = HttpClientWithToken.GetWithToken(_account.Token);
                    string url = "https://api.dropboxapi.com/2/users/get_current_account";
                    // This endpoint takes no arguments, so no body is posted.
                    HttpResponseMessage answer = await httpclient.PostAsync(url, null);
                    if (answer.IsSuccessStatusCode)
                    {
                        get_current_account_answer info = JsonConvert.DeserializeObject<get_current_account_answer>(await answer.Content.ReadAsStringAsync());
                        accountinfo = info.name.display_name + ", " + info.email;
                    }
                    else
                    {
                        // The response's text form (status and headers) becomes the message and is
                        // caught just below.
                        throw new Exception(answer.ToString());
                    }
                }
                catch (Exception e)
                {
                    this.Status = ConnectionStatus.Error;
                    this.StatusText = HelperX.CreateExeptionMessage(e);
                }
            });
            // accountinfo is assigned inside the awaited task, so it holds its final value here.
            return accountinfo;
        }
        /// <summary>
        /// Lists /easyroutes and keeps the entries whose lowercase path Filetypes.MatchContent
        /// accepts for subtype. On failure, the list gathered so far is returned and the error goes
        /// to Status and StatusText.
        /// </summary>
        public async Task<List<FileProperties>> GetFiles(Subtype subtype)
        {
            List<FileProperties> files = new List<FileProperties>();
            try
            {
                HttpClient httpClient = HttpClientWithToken.GetWithToken(_account.Token);
                StringContent stringContent = new StringContent(JsonConvert.SerializeObject(new list_folder_request
                {
                    path = "/easyroutes",
                }), Encoding.UTF8, "application/json");
                string url = "https://api.dropboxapi.com/2/files/list_folder";
                HttpResponseMessage answer = await httpClient.PostAsync(url, stringContent);
                if (answer.IsSuccessStatusCode)
                {
                    string resultString = await answer.Content.ReadAsStringAsync();
                    list_folder_answer response = JsonConvert.DeserializeObject<list_folder_answer>(resultString);
                    foreach (var file in response?.entries)
                    {
                        if (Filetypes.MatchContent(file.path_lower, subtype))
                        {
                            // The raw entry is passed as the foreign source, so Download and
                            // Delete can read its path_display back later; name, server time and
                            // size fill the displayed properties.
                            FileProperties properties = new FileProperties(file, file.name, file.server_modified, file.size, false);
                            files.Add(properties);
                        }
                    }
                }
                else
                {
                    throw new Exception(answer.ToString());
                }
            }
            catch (Exception e)
            {
                Status = ConnectionStatus.Error;
                StatusText = HelperX.CreateExeptionMessage(e);
            }
            return files;
        }
        /// <summary>
        /// Fetches one file by the path_display of the entry that GetFiles stored and writes it as
        /// entry.name inside localpath. It then marks the FileProperties as downloaded at that
        /// path. Returns true on success, and HTTP or file errors are thrown.
        /// </summary>
        public async Task<bool> Download(FileProperties file, string localpath)
        {
            try
            {
                list_folder_answer.Entry entry = file.ForeignSource as list_folder_answer.Entry;
                HttpClient httpClient = HttpClientWithToken.GetWithToken(_account.Token);
                string args = JsonConvert.SerializeObject(new list_folder_request { path = entry.path_display });
                // The content endpoint takes its argument as JSON in the Dropbox-API-Arg header
                // rather than in the body, so the request is posted with no content.
                httpClient.DefaultRequestHeaders.Add("Dropbox-API-Arg", args);
                string url = "https://content.dropboxapi.com/2/files/download";
                HttpResponseMessage answer = await httpClient.PostAsync(url, null);

                if (answer.IsSuccessStatusCode)
                {
                    using (Stream source = await answer.Content.ReadAsStreamAsync())
                    {
                        string destfile = CombineInFolder(localpath, entry.name);
                        // The old file is deleted first because File.OpenWrite does not truncate;
                        // writing a shorter file over a longer one would keep the old tail.
                        if (File.Exists(destfile))
                        {
                            File.Delete(destfile);
                        }
                        using (var dest = File.OpenWrite(destfile))
                        {
                            await source.CopyToAsync(dest);
                        }
                        // Recorded only after the copy has finished, so the path never points at a
                        // partial file.
                        file.SetDownloaded(destfile);
                    }
                    return true;
                }
                else
                {
                    throw new Exception(answer.ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Joins folder and a server-supplied name, refusing any name that resolves outside folder.
        /// For example, with folder "dl" resolving to C:\app\dl\, the name "..\x.gpx" resolves to
        /// C:\app\x.gpx, which fails the prefix test and throws IOException. An empty folder is
        /// checked against the current directory, and the comparison ignores case. The returned
        /// path joins the folder as given, not its full form.
        /// </summary>
        private static string CombineInFolder(string folder, string name)
        {
            // The trailing separator is forced so that a sibling such as "dl2" cannot pass the
            // prefix test meant for "dl".
            string basefull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(basefull, name));
            if (!full.StartsWith(basefull, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("File name points outside the download folder: " + name);
            }
            return Path.Combine(folder, name);
        }
        /// <summary>
        /// Sends a local file to /easyroutes under its bare file name with mode overwrite,
        /// replacing any existing file of that name. On success, StatusText takes the name Dropbox
        /// reports back, and errors are thrown to the caller.
        /// </summary>
        public async Task<bool> Upload(string localpathfile)
        {
            try
            {
                // Cleared first so that a name left from an earlier upload is not read as this
                // upload's result.
                StatusText = "";
                HttpClient httpclient = HttpClientWithToken.GetWithToken(_account.Token);
                string args = JsonConvert.SerializeObject(new upload_file_request
                {
                    path = "/easyroutes/" + Path.GetFileName(localpathfile),
                    mode = "overwrite",
                });
                // The target path goes in the Dropbox-API-Arg header because the body carries the
                // raw file bytes.
                httpclient.DefaultRequestHeaders.Add("Dropbox-API-Arg", args);

                using (FileStream source = File.OpenRead(localpathfile))
                {
                    using (StreamContent content = new StreamContent(source))
                    {
                        content.Headers.Add("Content-Type", "application/octet-stream");
                        string url = "https://content.dropboxapi.com/2/files/upload";
                        HttpResponseMessage answer = await httpclient.PostAsync(url, content);
                        if (answer.IsSuccessStatusCode)
                        {
                            upload_file_answer info = JsonConvert.DeserializeObject<upload_file_answer>(await answer.Content.ReadAsStringAsync());
                            StatusText = info.name;
                            return true;
                        }
                        else
                        {
                            throw new Exception(answer.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Removes the file at the path_display of the entry that GetFiles attached to file.
        /// Returns true on success and throws otherwise; the request reuses list_folder_request
        /// because it also needs only a path.
        /// </summary>
        public async Task<bool> Delete(FileProperties file)
        {
            try
            {
                var properties = file.ForeignSource as list_folder_answer.Entry;
                HttpClient httpclient = HttpClientWithToken.GetWithToken(_account.Token);
                StringContent content = new StringContent(JsonConvert.SerializeObject(new list_folder_request
                {
                    path = properties.path_display,
                }), Encoding.UTF8, "application/json");
                string url = "https://api.dropboxapi.com/2/files/delete_v2";
                HttpResponseMessage answer = await httpclient.PostAsync(url, content);
                if (answer.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    throw new Exception(answer.ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Init, CheckLoginSuccess, Provider and RefreshToken all throw NotSupportedException;
        /// logging in happens through Connect instead.
        /// </summary>
        public Task<bool> Init(Clouds.eExport which_cloud, ReportProgressDelegate reportprogress)
        {
            throw new NotSupportedException();
        }

        public LoginStatus CheckLoginSuccess(string received)
        {
            throw new NotSupportedException();
        }

        public Providers Provider => throw new NotSupportedException();

        public string RefreshToken => throw new NotSupportedException();

        #region subclasses
        /// <summary>
        /// JSON reply of users/get_current_account; GetAccountInfo reads only name.display_name and
        /// email.
        /// </summary>
        public class get_current_account_answer
        {
            public string account_id { get; set; }
            public Name name { get; set; }
            public string email { get; set; }
            public bool email_verified { get; set; }
            public bool disabled { get; set; }
            public string country { get; set; }
            public string locale { get; set; }
            public string referral_link { get; set; }
            public bool is_paired { get; set; }
            public Account_Type account_type { get; set; }
            public Root_Info root_info { get; set; }

            public class Name
            {
                public string given_name { get; set; }
                public string surname { get; set; }
                public string familiar_name { get; set; }
                public string display_name { get; set; }
                public string abbreviated_name { get; set; }
            }

            public class Account_Type
            {
                public string tag { get; set; }
            }

            public class Root_Info
            {
                public string tag { get; set; }
                public string root_namespace_id { get; set; }
                public string home_namespace_id { get; set; }
            }
        }
        /// <summary>
        /// Body for files/create_folder_v2; CreateRoot sets only path, so autorename is sent as
        /// false.
        /// </summary>
        public class create_folder_v2_request
        {
            public string path { get; set; }
            public bool autorename { get; set; }
        }

        /// <summary>
        /// Single-path argument shared by the list_folder, download and delete_v2 requests.
        /// </summary>
        public class list_folder_request
        {
            public string path { get; set; }
        }
        /// <summary>
        /// Reply of files/list_folder; each Entry becomes the ForeignSource of a FileProperties.
        /// </summary>
        public class list_folder_answer
        {
            public Entry[] entries { get; set; }
            public string cursor { get; set; }
            public bool has_more { get; set; }

            public class Entry
            {
                public string tag { get; set; }
                public string name { get; set; }
                public string path_lower { get; set; }
                public string path_display { get; set; }
                public string id { get; set; }
                public DateTime client_modified { get; set; }
                public DateTime server_modified { get; set; }
                public string rev { get; set; }
                public long size { get; set; }
                public string content_hash { get; set; }
            }
        }
        /// <summary>
        /// Dropbox-API-Arg for files/upload; Upload sets path and mode, so autorename and mute are
        /// sent as false.
        /// </summary>
        public class upload_file_request
        {
            public string path { get; set; }
            public string mode { get; set; }
            public bool autorename { get; set; }
            public bool mute { get; set; }
        }

        /// <summary>
        /// Reply of files/upload; only name is read, into StatusText.
        /// </summary>
        public class upload_file_answer
        {
            public string name { get; set; }
            public string path_lower { get; set; }
            public string path_display { get; set; }
            public string id { get; set; }
            public DateTime client_modified { get; set; }
            public DateTime server_modified { get; set; }
            public string rev { get; set; }
            public long size { get; set; }
            public string content_hash { get; set; }
        }
        #endregion
    }
}
