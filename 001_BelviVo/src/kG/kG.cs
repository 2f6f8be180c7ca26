/*
 * Handles a program's outgoing reports and a few string checks. Usage events are serialised to
 * JSON and posted on a background task, but only when statistics are allowed and an account
 * exists. Error reports go out as SMTP mail with the settings and log files attached. A module
 * catalog in the app data folder is seeded from an embedded resource and replaced when a
 * downloaded copy carries a later timestamp. Id groups, region id checks and the offline
 * activation request work on device id strings, reading shared state from QvxApp's settings and
 * account manager.
 */
using Newtonsoft.Json;
using LanraVia;
using BelviVo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace kG
{
	public partial class UsageTracker
	{
		/// <summary>
		/// When statistics are off, every category is dropped except the forced-no-statistics one,
		/// which is rewritten to the forced-usage category and still sent. Without an account from
		/// GXT, nothing is sent at all.
		/// </summary>
		public static void Track(Category element, string info, int number = 0, string extraInfo = "")
		{
			if (!QvxApp.Settings.General.SendUsageStatistics)
			{
				if (element != Category._XX_MESSAGE_FORCED_NO_STATISTICS_)
				{
					return;
				}
				element = Category._XX_MESSAGE_FORCED_USAGE_;
			}
			if (QvxApp.AccountManager?.GXT() == null)
			{
				return;
			}
			// The post runs on a pool thread and is not awaited, so the caller never waits on the
			// network, and any failure in serialising or sending is swallowed.
			Task.Run(async () =>
			{
				try
				{
					// DefaultValueHandling.Ignore leaves fields at their defaults out of the JSON,
					// so the default number of 0 adds no Int1 key.
					string json = HelperX.SerialiseJsonString<UiEvent>(new UiEvent
					{
						DeviceId = QvxApp.AccountManager.GXT().DeviceId,
						UiElement = (int)element,
						Info1 = HelperX.Filter_09azAZ(info, false, false),
						Info2 = HelperX.Filter_09azAZ(extraInfo, false, false),
						Int1 = number
					}, false, Newtonsoft.Json.Formatting.Indented, DefaultValueHandling.Ignore);
					await h5G.W8S(lyn.QeBC(190646), json);
				}
				catch (Exception)
				{
				}
			});
		}
	}
	public class ErrorReporter
	{
		/// <summary>
		/// Stays null until SetCrashFolder runs; File.Exists returns false for null, so until then
		/// CrashLog reads as empty and DeleteCrashLog does nothing.
		/// </summary>
		private static string crashFile;
		public static void SendErrorReport(string text, string subjectSuffix, bool flag)
		{
			try
			{
				string attachment1 = null;
				string attachment2 = null;
				// The ?. on GXT() makes a missing account add nothing to the text rather than
				// throw there; any exception in building or sending the report is swallowed.
				string body = HelperAssemblies.AllAssemblyInfos + Environment.NewLine + Environment.NewLine + QvxApp.AboutInfo + Environment.NewLine + Environment.NewLine + lyn.QeBC(136090) + QvxApp.AccountManager.GXT()?.DeviceId + Environment.NewLine + lyn.QeBC(136112) + QvxApp.CommandManager._status + Environment.NewLine + Environment.NewLine + text;
				string str = HelperAssemblies.AssemblyName + lyn.QeBC(1304) + QvxApp.AccountManager.GXT()?.DeviceId + lyn.QeBC(1304) + HelperAssemblies.AssemblyVersionString;
				ErrorReporter.SendMail(body, lyn.QeBC(136142) + str + lyn.QeBC(6242) + subjectSuffix, attachment1, attachment2);
			}
			catch (Exception)
			{
			}
		}
		public static void ThrowTestException()
		{
			throw new Exception(lyn.QeBC(136184));
		}
		public static void SetCrashFolder(string folder)
		{
			ErrorReporter.crashFile = Path.Combine(folder, lyn.QeBC(136208));
		}
		public static void DeleteCrashLog()
		{
			if (File.Exists(ErrorReporter.crashFile))
			{
				File.Delete(ErrorReporter.crashFile);
			}
		}
		/// <summary>
		/// Yields an empty string both when the file is missing and when reading it fails.
		/// </summary>
		public static string CrashLog
		{
			get
			{
				try
				{
					return File.Exists(ErrorReporter.crashFile) ? File.ReadAllText(ErrorReporter.crashFile) : string.Empty;
				}
				catch (Exception)
				{
				}
				return string.Empty;
			}
			// Assigning appends rather than replaces: the current file text is read, the value is
			// added through AddToString with a text ending in a newline, and the file is rewritten
			// only if the result is non-empty.
			set
			{
				try
				{
					string text = File.Exists(ErrorReporter.crashFile) ? File.ReadAllText(ErrorReporter.crashFile) : string.Empty;
					HelperX.AddToString(ref text, lyn.QeBC(136246) + Environment.NewLine, value);
					if (!string.IsNullOrEmpty(text))
					{
						File.WriteAllText(ErrorReporter.crashFile, text);
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Returns true only when Send completes. Host, user name, password and recipient come from
		/// the four list entries by index, and the recipient is also used as the sender.
		/// </summary>
		public static bool SendMail(string body, string subject, string attachment1, string attachment2)
		{
			bool result;
			try
			{
				IList<string> list = new List<string>
				{
					lyn.QeBC(136322),
					lyn.QeBC(136350),
					lyn.QeBC(136384),
					lyn.QeBC(136412)
				};
				using (SmtpClient smtpClient = new SmtpClient())
				{
					using (MailMessage message = new MailMessage())
					{
						smtpClient.Host = list[0];
						// Port 587 with EnableSsl, and the synchronous Send gives up after 10000
						// ms, that is 10 seconds.
						smtpClient.Port = 587;
						smtpClient.EnableSsl = true;
						smtpClient.Timeout = 10000;
						smtpClient.UseDefaultCredentials = false;
						smtpClient.Credentials = new NetworkCredential(list[1], list[2]);
						// Skips null, empty and nonexistent paths, so the two null attachments
						// from SendErrorReport or a missing ini or log file never stop the mail.
						Action<string> action = delegate (string s)
						{
							if (!string.IsNullOrEmpty(s) && File.Exists(s))
							{
								message.Attachments.Add(new Attachment(s));
							}
						};
						message.To.Add(list[3]);
						message.From = new MailAddress(list[3]);
						message.Subject = subject;
						message.Body = body;
						action(attachment1);
						action(attachment2);
						action(QvxApp.QvxIni);
						action(QvxApp.Diagnose.LogFile);
						// Returning false from inside both using blocks still disposes the message
						// and the client.
						try
						{
							smtpClient.Send(message);
						}
						catch (Exception)
						{
							result = false;
							return result;
						}
					}
				}
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
		private static void OnSendCompleted(object sender, AsyncCompletedEventArgs e)
		{
		}
	}
	/// <summary>
	/// The JSON shape of the stored catalog; Datetime decides whether a download replaces it.
	/// </summary>
	public class ModuleCatalog
	{
		private List<W7r> allModules;
		private DateTime datetime;
		private string comment;
		[JsonProperty("AllModules")]
		public List<W7r> AllModules
		{
			get
			{
				return this.allModules;
			}
			set
			{
				this.allModules = value;
			}
		}
		[JsonProperty("Datetime")]
		public DateTime Datetime
		{
			get
			{
				return this.datetime;
			}
			set
			{
				this.datetime = value;
			}
		}
		[JsonProperty("Comment")]
		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}
	}
	public class ModuleCatalogStore
	{
		private static ModuleCatalog catalog;
		private static string fileName;
		private static string filePath;
		public static List<W7r> AllModules
		{
			get
			{
				return ModuleCatalogStore.catalog?.AllModules;
			}
		}
		/// <summary>
		/// Keeps the download only if its Datetime is strictly later: an equal timestamp keeps the
		/// current catalog. On success, the object in memory and the file are both replaced, the
		/// file with the downloaded text as it came.
		/// </summary>
		public static async Task UpdateAsync()
		{
			try
			{
				HelperWeb.DownloadResult result = await HelperWeb.DownloadAsyncResult(lyn.QeBC(178532), HelperWeb.eWhat.json);
				if (result.IsOk)
				{
					ModuleCatalog downloaded = HelperX.DeserialiseJsonString<ModuleCatalog>(result.ResultAsString, false);
					if (downloaded.Datetime > ModuleCatalogStore.catalog.Datetime)
					{
						ModuleCatalogStore.catalog = downloaded;
						File.WriteAllText(ModuleCatalogStore.filePath, result.ResultAsString);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// On first run, the embedded resource is copied into the app data folder, and later runs
		/// read that file, so a catalog saved by UpdateAsync survives restarts. If anything fails,
		/// catalog stays null and AllModules returns null.
		/// </summary>
		static ModuleCatalogStore()
		{
			ModuleCatalogStore.fileName = lyn.QeBC(136446);
			try
			{
				ModuleCatalogStore.filePath = Path.Combine(PlatformDependant.AppDataRootFolder, ModuleCatalogStore.fileName);
				if (!File.Exists(ModuleCatalogStore.filePath))
				{
					string content = HelperX.ReadTextFromResource(lyn.QeBC(136488) + ModuleCatalogStore.fileName, null);
					File.WriteAllText(ModuleCatalogStore.filePath, content);
				}
				ModuleCatalogStore.catalog = HelperX.DeserialiseJsonString<ModuleCatalog>(File.ReadAllText(ModuleCatalogStore.filePath), false);
			}
			catch (Exception)
			{
			}
		}
	}
	/// <summary>
	/// Both constructors filter out ids that start with any of eight prefixes, so Ids, Joined and
	/// the comparisons never see them.
	/// </summary>
	internal class IdGroup
	{
		internal static string Separator;
		internal string Name { get; private set; }
		internal string Description { get; private set; }
		internal List<string> Ids { get; private set; }
		internal string Joined
		{
			get
			{
				return string.Join(IdGroup.Separator, this.Ids);
			}
		}
		internal IdGroup(string text)
		{
			// RemoveEmptyEntries drops blanks: text with two separators in a row gives two ids,
			// not three, and Joined rejoins them with a single separator.
			string[] array = text.Split(new string[] { IdGroup.Separator }, StringSplitOptions.RemoveEmptyEntries);
			this.Ids = new List<string>(array);
			this.RemoveExcludedIds();
		}
		internal IdGroup(List<string> ids, string name, string description)
		{
			this.Ids = new List<string>(ids);
			this.RemoveExcludedIds();
			this.Name = name;
			this.Description = description;
		}
		/// <summary>
		/// Counts each of this group's ids that the other group holds, duplicates included: this
		/// {a, b, a} against other {a} counts 2. A minimum of 0 or less is always met.
		/// </summary>
		internal bool SharesAtLeast(IdGroup other, int minimum)
		{
			int num = 0;
			foreach (string id in this.Ids)
			{
				if (other.Contains(id))
				{
					num++;
				}
			}
			return num >= minimum;
		}
		internal bool Contains(string id)
		{
			return this.Ids.Contains(id);
		}
		private void RemoveExcludedIds()
		{
			this.Ids = this.Ids.Where(id =>
				!LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178662))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178678))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178694))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178710))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178726))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178742))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178766))
				&& !LanraVia.Extensions.StartsWithCaseInvariant(id, lyn.QeBC(178794))).ToList<string>();
		}
		static IdGroup()
		{
			IdGroup.Separator = lyn.QeBC(136510);
		}
	}
	internal class RegionIds
	{
		internal static bool IsRegionId(string regionId)
		{
			// An id with the excluded prefix is rejected before either form is tried.
			return !regionId.StartsWith(lyn.QeBC(136516)) && (RegionIds.IsSegmentedId(regionId) || RegionIds.IsCompactId(regionId));
		}
		internal static bool IsSegmentedId(string regionId)
		{
			// Needs exactly six dash-separated parts of five characters each, 35 characters in
			// all, for example AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF.
			List<string> list = regionId.Split('-', StringSplitOptions.None).ToList<string>();
			if (list.Count == 6)
			{
				if (list.TrueForAll(s => s.Length == 5))
				{
					return true;
				}
			}
			return false;
		}
		internal static bool IsCompactId(string regionId)
		{
			// The length test guarantees index 11 exists. ABCDE-FGHIJ_KLMNO, 17 characters,
			// passes, while a segmented id has '-' at index 11 and fails.
			return regionId.Length > 15 && regionId[5] == '-' && regionId[11] == '_';
		}
	}
	/// <summary>
	/// The activation of a device that has no network: the request the user sends on, from
	/// another device, to have licences issued for this one.
	/// </summary>
	internal static class wA1
	{
		/// <summary>
		/// Whether the account dialog offers the activation request in place of the online
		/// imports: when this device has no network.
		/// </summary>
		internal static bool Baf()
		{
			return !System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
		}
		/// <summary>
		/// The request: this device's ids, its system, its name and the login, one a line, in
		/// base64 so it is copied whole.
		/// </summary>
		internal static string pal()
		{
			AAI account = QvxApp.AccountManager.GXT();
			// Joined separates the ids with IdGroup.Separator, so all ids stay on the first line
			// while the four parts are split by "\n".
			string request = string.Join("\n", QvEx.DeviceIdentity.Identity.Joined, QvEx.DeviceIdentity.Identity.Name, account.Mashinename, QvxApp.AccountManager.DXG().Username);
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(request));
		}
		/// <summary>
		/// For the general settings: on a device without network, the activation request to copy
		/// and send on from another device; elsewhere nothing.
		/// </summary>
		internal static Eto.Forms.Control Cav()
		{
			if (!Baf())
			{
				return null;
			}
			return new Eto.Forms.GroupBox
			{
				Text = LanraVia.Localization.AppResources.TextAccount,
				Content = new BelviVo.UI.TextBoxReadonly { Text = pal(), Height = 60 }
			};
		}
	}
}
