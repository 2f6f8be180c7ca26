namespace LanraVia.Crypt
{
    /// <summary>
    /// The CRC-32 (as in zip and png) of the data added so far, computed by SharpZipLib.
    /// </summary>
    public class Crc32
    {
        private readonly ICSharpCode.SharpZipLib.Checksum.Crc32 _crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        public void AddData(byte[] data)
        {
            _crc.Update(data);
        }

        public uint Crc32Value => (uint)_crc.Value;
    }
}
