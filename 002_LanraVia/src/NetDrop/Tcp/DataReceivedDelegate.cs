/*
 * Handler for received bytes, with the sender string and an IPAddress to reply to.
 */
using System.Net;

namespace LanraVia.NetDrop.Tcp
{
	public delegate void DataReceivedDelegate(byte[] data, string sender, IPAddress returnaddress);
}
