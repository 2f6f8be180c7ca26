#region Using directives

using System.Collections.Generic;
using System.Net;
using System.Text;
using LanraVia.Db;
using Newtonsoft.Json;

#endregion

namespace LanraVia.NetDrop
{
    /// <summary>
    /// What two devices send each other: a scan asking who listens, the answer to it, or a
    /// selection of marks and files.
    /// </summary>
    public class DropPackage
    {
        public enum ePackageType
        {
            Scan,
            Answer,
            Selection
        }

        #region Properties

        public ePackageType PackageType { get; set; }

        /// <summary>
        /// Name of the sending device.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The answer's description of where received data goes.
        /// </summary>
        public string Info { get; set; }

        /// <summary>
        /// The data type a scan is made for.
        /// </summary>
        public EnumsConsts.eDatatypes Datatype { get; set; }

        /// <summary>
        /// Address of the sending device, as it sees itself.
        /// </summary>
        public string Ip { get; set; }

        public string SelectionJson { get; set; }

        [JsonIgnore]
        public IPAddress IpAddress
        {
            get => IPAddress.TryParse(Ip, out var ip) ? ip : IPAddress.None;
            set => Ip = value?.ToString();
        }

        [JsonIgnore]
        public Selection Selection => Selection.FromJson(SelectionJson);

        #endregion

        #region Construction

        /// <summary>
        /// A package from this device.
        /// </summary>
        public static DropPackage Create(ePackageType packagetype)
        {
            return new DropPackage
            {
                PackageType = packagetype,
                Name = Tools.GeOwnName(),
                IpAddress = Tools.GetOwnIp(out var _)
            };
        }

        public static DropPackage CreateSendSelection(List<IMarkEx> marks)
        {
            var package = Create(ePackageType.Selection);
            package.SelectionJson = new Selection(marks).ToJson();
            return package;
        }

        #endregion

        #region Methods

        public byte[] Serialze()
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Null when the data is no package.
        /// </summary>
        public static DropPackage Deserialize(byte[] data)
        {
            try
            {
                return JsonConvert.DeserializeObject<DropPackage>(Encoding.UTF8.GetString(data));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #endregion
    }
}
