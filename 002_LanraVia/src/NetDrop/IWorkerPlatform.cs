/*
 * Platform side of NetDrop: it builds the send parameter and settings controls as untyped objects,
 * imports a DropPackage asynchronously, and holds the settings.
 */
using LanraVia.Db;
using System.Threading.Tasks;

namespace LanraVia.NetDrop
{
	public interface IWorkerPlatform
	{
		object CreateSendParameterControl(string info);
		Task<string> DoImport(DropPackage package); 
		string GetDestinationInfo(EnumsConsts.eDatatypes datatype);
		object SettingsControl();
		DropSettings SettingsInstance { get; set; }
	}
}
