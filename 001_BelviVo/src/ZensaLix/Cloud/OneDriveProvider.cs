/*
 * Connects the app to a OneDrive account through Microsoft Graph and moves files between local
 * paths and one fixed folder at the drive root. Connect authenticates through the OAuth helper,
 * then CreateRoot finds that folder by name, paging through the listing and creating it if absent,
 * and stores its item id in _idQvmdata. GetFiles and Upload, and Send through Upload, build their
 * URLs from that id, so they depend on a successful Connect. Each request uses an HttpClient
 * carrying the account token. Listed items keep their Value object as the FileProperties foreign
 * source, which Download and Delete read back for the item id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Declares.Clouds;
using LanraVia.Files;
using LanraVia.Live.Cloud;
using ZensaLix.Cloud.OneDriveJson;
using SimpleAuth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;

namespace ZensaLix.Cloud
{
    public class OneDriveProvider : ICloudServices, IExternalDataProvider
    {
        /// <summary>
        /// OAuth helper created in the constructor. Connect authenticates through it and Disconnect
        /// logs out through it.
        /// </summary>
        private OAuthApi _provider;
        /// <summary>
        /// Set by Connect. Every request method and Disconnect read it, so Connect must have run
        /// first.
        /// </summary>
        private OAuthAccount _account;

        /// <summary>
        /// source is the connection's source, shown as its name.
        /// </summary>
        public OneDriveProvider(string source)
        {
            Name = source;
            _provider = new OAuthApi();
        }
        public ConnectionStatus Status { get; private set; }
        public string StatusText { get; private set; }
        public string Name { get; set; }
        public string Info { get; }
        /// <summary>
        /// Item id of the root-level folder found or created by CreateRoot. Disconnect resets it to
        /// empty.
        /// </summary>
        private string _idQvmdata;
        /// <summary>
        /// Returns null; neither the selection nor the progress callback is read.
        /// </summary>
        public object SendParameterControl(LanraVia.Db.Selection selection, ReportProgressDelegate progress)
        {
            return null;
        }
        /// <summary>
        /// Sets Connected only after both authentication and CreateRoot succeed, so a Connected
        /// status means the folder id is known. Cancellation gives Disconnected with the cancelled
        /// text. Any other failure gives Error with a message built from the exception, including a
        /// null account when Authenticate returns something that is not an OAuthAccount. The method
        /// reports every failure through its false return rather than throwing.
        /// </summary>
        public async Task<bool> Connect()
        {
            try
            {
                var acc = await _provider.Authenticate() as OAuthAccount;
                _account = acc as OAuthAccount;
                await CreateRoot();
                Status = ConnectionStatus.Connected;
                StatusText = "";
                return true;
            }
            catch (TaskCanceledException ex)
            {
                Status = ConnectionStatus.Disconnected;
                StatusText = LanraVia.Localization.AppResources.TextCancelled;
                return false;
            }
            catch (Exception e)
            {
                Status = ConnectionStatus.Error;
                StatusText =  HelperX.CreateExeptionMessage(e, true, null) ;
                return false;
            }
        }

        /// <summary>
        /// Clears the refresh token and the folder id, then logs out. The _account object itself is
        /// kept.
        /// </summary>
        public void Disconnect()
        {
            Status = ConnectionStatus.Disconnected;
            _account.RefreshToken = string.Empty;
            _idQvmdata = string.Empty;
            _provider.Logout();
        }

        /// <summary>
        /// Lists the drive root and looks for a child whose name equals OemConfig.RootFolder
        /// exactly, using case-sensitive ==. While no match is found and the page has a nextLink,
        /// it fetches the next page; a folder on the third page costs two extra GETs. Any
        /// non-success response throws, and the exception reaches Connect.
        /// </summary>
        private async Task CreateRoot()
        {
            await Task.Run(async () =>
            {
                try
                {
                    var client = HttpClientWithToken.GetWithToken(_account.Token);
                    //https://docs.microsoft.com/en-US/onedrive/developer/rest-api/api/drive_list_children?view=odsp-graph-online
                    string requestUri = "https://graph.microsoft.com/v1.0/me/drive/root/children";
                    var htresponse = await client.GetAsync(requestUri);
                    if (htresponse.IsSuccessStatusCode)
                    {
                        var qvmroot = BelviVo.QvxApp.OemConfig.RootFolder;
                        var body = await htresponse.Content.ReadAsStringAsync();
                        var drivelist = JsonConvert.DeserializeObject<Rootobject>(body);
                        var qvmdata = drivelist.value.FirstOrDefault(f => f.name == qvmroot);
                        string nextLink = (string)JObject.Parse(body)["@odata.nextLink"];
                        while (qvmdata == null && !string.IsNullOrEmpty(nextLink))
                        {
                            htresponse = await client.GetAsync(nextLink);
                            if (!htresponse.IsSuccessStatusCode)
                                throw new Exception(htresponse.ToString());
                            body = await htresponse.Content.ReadAsStringAsync();
                            drivelist = JsonConvert.DeserializeObject<Rootobject>(body);
                            qvmdata = drivelist.value.FirstOrDefault(f => f.name == qvmroot);
                            nextLink = (string)JObject.Parse(body)["@odata.nextLink"];
                        }
                        //folder needs to be created
                        if (qvmdata == null)
                        {
                            // The empty "folder" object makes Graph create a folder rather than a
                            // file.
                            var content = new StringContent("{\"name\": \"" + qvmroot + "\", \"folder\": {}}", Encoding.UTF8, "application/json");
                            requestUri = "https://graph.microsoft.com/v1.0/me/drive/root/children";
                            htresponse = await client.PostAsync(requestUri, content);
                            if (htresponse.IsSuccessStatusCode)
                            {
                                // Runs the whole lookup again, so the new folder's id is read from
                                // a fresh listing rather than from the POST reply.
                                await CreateRoot();
                                return;
                            }
                            else
                                throw new Exception(htresponse.ToString());
                        }
                        else
                            _idQvmdata = qvmdata.id;
                    }
                    else
                        throw new Exception(htresponse.ToString());
                }
                catch (Exception e)
                {
                    // Passes the failure out of the task so that Connect records it as an Error
                    // status.
                    throw e;
                }
            });
        }

        /// <summary>
        /// Reply shape read by GetAccountInfo, which uses only name.
        /// </summary>
        public class Rootobject_me
        {
            public string id { get; set; }
            public string name { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public object gender { get; set; }
            public string locale { get; set; }
        }

        public class Rootobject_files
        {
            public Datum[] data { get; set; }

            public class Datum
            {
                public string id { get; set; }
                public From from { get; set; }
                public string name { get; set; }
                public string description { get; set; }
                public string parent_id { get; set; }
                public long size { get; set; }
                public string upload_location { get; set; }
                public int comments_count { get; set; }
                public bool comments_enabled { get; set; }
                public bool is_embeddable { get; set; }
                public int count { get; set; }
                public string link { get; set; }
                public string type { get; set; }
                public Shared_With shared_with { get; set; }
                public DateTime created_time { get; set; }
                public DateTime updated_time { get; set; }
                public DateTime client_updated_time { get; set; }
                public string source { get; set; }
            }

            public class From
            {
                public string name { get; set; }
                public string id { get; set; }
            }

            public class Shared_With
            {
                public string access { get; set; }
            }
        }

        /// <summary>
        /// Get-only with no initializer, so it always returns the type's default value.
        /// </summary>
        LanraVia.Db.Capabilities LanraVia.Db.IExternalDataProvider.Capabilities
        {
            get;
        }

        /// <summary>
        /// Reconnects first if needed. If that fails, nothing is uploaded and nothing is thrown;
        /// the reason is left in Status and StatusText. Marks are uploaded one at a time in list
        /// order, and the first failing Upload throws out of the loop, so later marks are not sent.
        /// </summary>
        async Task LanraVia.Db.IExternalDataProvider.Send(List<LanraVia.Db.IMarkEx> marks)
        {
            if (Status != ConnectionStatus.Connected)
                await Connect();

            if (Status == ConnectionStatus.Connected)
                foreach (IMarkEx imex in marks)
                    await Upload((imex.Mark as FileItem).Source);
        }

        /// <summary>
        /// Unlike Send, this does not check the connection before calling Delete.
        /// </summary>
        async Task LanraVia.Db.IExternalDataProvider.Remove(LanraVia.Db.IMarkEx markex)
        {
            await Delete((markex.Mark as LanraVia.Db.FileItem).Properties);
        }

        Task<List<LanraVia.Db.IMarkEx>> LanraVia.Db.IExternalDataProvider.Receive()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns "..." unless the /me request succeeds, in which case it returns the name from
        /// the Rootobject_me reply. Failures set Error status and text instead of throwing.
        /// </summary>
        public async Task<string> GetAccountInfo()
        {
            string accountinfo = "...";
            await Task.Run(async () =>
            {
                try
                {
                    var client = HttpClientWithToken.GetWithToken(_account.Token);
                    //https://developers.facebook.com/docs/graph-api/understanding_graph_api
                    string requestUri = "https://graph.facebook.com/me";
                    var htresponse = await client.GetAsync(requestUri);
                    if (htresponse.IsSuccessStatusCode)
                    {
                        var account = JsonConvert.DeserializeObject<Rootobject_me>(await htresponse.Content.ReadAsStringAsync());
                        accountinfo = account.name;
                    }
                    else
                        throw new Exception(htresponse.ToString());
                }
                catch (Exception e)
                {
                    Status = ConnectionStatus.Error;
                    StatusText = HelperX.CreateExeptionMessage(e, true, null);
                }
            });
            return accountinfo;
        }

        /// <summary>
        /// Lists the children of the root folder, asking for only the fields that FileProperties
        /// needs. It keeps entries whose name passes Filetypes.MatchContent for the subtype. Errors
        /// set Error status and return the list built so far, which is empty when the request
        /// itself failed.
        /// </summary>
        public async Task<List<FileProperties>> GetFiles(Subtype subtype)
        {
            List<FileProperties> files = new List<FileProperties>();
            try
            {
                var client = HttpClientWithToken.GetWithToken(_account.Token);
                //https://docs.microsoft.com/en-US/onedrive/developer/rest-api/api/driveitem_list_children?view=odsp-graph-online
                string requestUri = "https://graph.microsoft.com/v1.0/me/drive/items/"+ _idQvmdata + "/children?select=name,size,lastModifiedDateTime,id,parentReference";
                var htresponse = await client.GetAsync(requestUri);
                if (htresponse.IsSuccessStatusCode)
                {
                    var drivelist = JsonConvert.DeserializeObject<ZensaLix.Cloud.OneDriveJson.Rootobject> (await htresponse.Content.ReadAsStringAsync());

                    foreach (var entry in drivelist?.value)
                    {
                        if (Filetypes.MatchContent(entry.name, subtype))
                        {
                            // The Value entry is stored as the foreign source so that Download and
                            // Delete can recover its id.
                            FileProperties fileProp = new FileProperties(entry, entry.name, entry.lastModifiedDateTime, entry.size,false);
                            files.Add(fileProp);
                        }
                    }
                }
                else
                    throw new Exception(htresponse.ToString());
            }
            catch (Exception e)
            {
                Status = ConnectionStatus.Error;
                StatusText = HelperX.CreateExeptionMessage(e, true, null);
            }
            return files;
        }

        /// <summary>
        /// Streams the item content to localpath joined with the item name and returns true. Any
        /// failure is thrown, unlike GetFiles, which reports failures through its status.
        /// </summary>
        public async Task<bool> Download(FileProperties file, string localpath)
        {
            try
            {
                var entry = file.ForeignSource as ZensaLix.Cloud.OneDriveJson.Value;
                var client = HttpClientWithToken.GetWithToken(_account.Token);
                //https://docs.microsoft.com/en-US/onedrive/developer/rest-api/api/driveitem_get_content?view=odsp-graph-online
                string requestUri = "https://graph.microsoft.com/v1.0/me/drive/items/" + entry.id + "/content";
                var htresponse = await client.GetAsync(requestUri);
                if (htresponse.IsSuccessStatusCode)
                {
                    //return the content without encoding it to string
                    using (var source = await htresponse.Content.ReadAsStreamAsync())
                    {
                        var destfile = System.IO.Path.Combine(localpath, entry.name);
                        // File.OpenWrite does not truncate an existing file, so a longer old file
                        // would leave stale bytes after the new content. Deleting it first
                        // prevents that.
                        if (System.IO.File.Exists(destfile))
                            System.IO.File.Delete(destfile);
                        using (var dest = System.IO.File.OpenWrite(destfile))
                        {
                            await source.CopyToAsync(dest);
                        }
                        // Called only after the copy has finished writing the file.
                        file.SetDownloaded(destfile);
                    }

                    return true;
                }
                else
                    throw new Exception(htresponse.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        // https://docs.microsoft.com/en-US/onedrive/developer/rest-api/concepts/upload-chunked
        public async Task<bool> Upload(string localpathfile)
        {
            try
            {
                var client = HttpClientWithToken.GetWithToken(_account.Token);
                var localname = System.IO.Path.GetFileName(localpathfile);
                //1. create upload session
                var json = "{ \"@microsoft.graph.conflictBehavior\": \"rename\" }";
                string requestUri = "https://graph.microsoft.com/v1.0/me/drive/items/" + _idQvmdata + "/children/"+localname+ "/createUploadSession";
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var htresponse = await client.PostAsync(requestUri, content);
                if (!htresponse.IsSuccessStatusCode)
                {
                    throw new Exception(htresponse.ToString());
                }
                var uploadFileAnswer = JsonConvert.DeserializeObject<createuploadsession_answer>(await htresponse.Content.ReadAsStringAsync());

                //2. upload the whole file in one range
                using (var source = System.IO.File.OpenRead(localpathfile))
                using (var content2 = new StreamContent(source))
                {
                    // The range covers every byte. For a 1000-byte file the header reads "bytes
                    // 0-999/1000", which tells the service the upload is complete in this single
                    // request.
                    content2.Headers.ContentRange = new ContentRangeHeaderValue(0, source.Length- 1, source.Length);
                    var response = await client.PutAsync(uploadFileAnswer.uploadUrl, content2);
                    var respContent= await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        var driveanser= JsonConvert.DeserializeObject<ZensaLix.Cloud.OneDriveJson.Value>(respContent);
                        // The stored name can differ from the local name when the rename conflict
                        // behavior applied.
                        StatusText = driveanser.name;
                        return true;
                    }
                    else
                    {
                        throw new Exception(response.ToString() + "\n" + respContent);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public class create_folder_request
        {
            public string name { get; set; }
        }

        public class upload_file_answer
        {
            public string id { get; set; }
            public string name { get; set; }
            public string source { get; set; }
        }

        /// <summary>
        /// Deletes the item whose id comes from the Value foreign source and returns true on
        /// success. Any failure is thrown.
        /// </summary>
        public async Task<bool> Delete(FileProperties file)
        {
            try
            {
                var entry = file.ForeignSource as ZensaLix.Cloud.OneDriveJson.Value;
                var client = HttpClientWithToken.GetWithToken(_account.Token);
                //https://docs.microsoft.com/en-US/onedrive/developer/rest-api/api/driveitem_delete?view=odsp-graph-online
                string requestUri = "https://graph.microsoft.com/v1.0/me/drive/items/" + entry.id;
                var htresponse = await client.DeleteAsync(requestUri);
                if (htresponse.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                    throw new Exception(htresponse.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The Init overloads, CheckLoginSuccess, RefreshToken and Provider all throw
        /// NotSupportedException when called.
        /// </summary>
        public Task<bool> Init(Providers which_cloud, ReportProgressDelegate reportprogress)
        {
            throw new NotSupportedException();
        }

        public Task<bool> Init(eExport which_cloud, ReportProgressDelegate reportprogress)
        {
            throw new NotSupportedException();
        }

        public LoginStatus CheckLoginSuccess(string received)
        {
            throw new NotSupportedException();
        }

        public string RefreshToken { get => throw new NotSupportedException(); }
        public Providers Provider { get => throw new NotSupportedException(); }
    }
}
