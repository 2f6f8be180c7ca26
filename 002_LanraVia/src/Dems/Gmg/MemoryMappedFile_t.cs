/*
 * Reads values at absolute byte offsets from a wrapped stream, which this object owns and
 * disposes. Raw bytes, UTF-8 strings, little-endian 16-bit values and marshaled structs all go
 * through seeks and reads on that one stream, so every read moves its position.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LanraVia.Dems.Gmg
{
    class MemoryMappedFile_t : IDisposable
    {
        private Stream stream;
        public int gFileOffset;

        private static UInt32 lastoffset_ushort = 0;

        public MemoryMappedFile_t(Stream filestream)
        {
            stream = filestream;
            gFileOffset = 0;
        }
        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// Seeks to the absolute offset and reads up to the buffer's length into it.
        /// </summary>
        public void ReadBytes(UInt32 offset, byte[] buffer)
        {
            stream.Seek(offset, SeekOrigin.Begin);
            stream.Read(buffer, 0, buffer.Length);
        }

        public string ReadString(UInt32 offset, UInt32 size)
        {
            byte[] buffer = new byte[size];
            ReadBytes(offset, buffer);
            Encoding encoding = Encoding.GetEncoding("utf-8");
            return encoding.GetString(buffer, 0, buffer.Length);
        }

        public UInt16 ReadUShort(UInt32 offset)
        {
            // Seeks only when the stream is not already at the offset, so sequential
            // reads rely on the stream position.
            if (stream.Position != offset) { stream.Seek(offset, SeekOrigin.Begin); }
            lastoffset_ushort = offset;
            byte[] buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            // Little-endian: bytes 0x34 then 0x12 give 0x1234.
            return (UInt16)(buffer[0] + (buffer[1] << 8));
        }

        public T ReadStruct<T>(UInt32 offset, int size) where T: struct
        {
            int sizeofT = Marshal.SizeOf(typeof(T));
            // A size of 0 means the marshaled size of T. A larger size reads more bytes, but the
            // conversion uses only the struct's layout.
            if (size == 0) { size = sizeofT; }
            byte[] buffer = new byte[size];
            ReadBytes(offset, buffer);
            return ByteArrayToStructure<T>(buffer);
        }

        private unsafe T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            // Pins the buffer so its address stays fixed while PtrToStructure copies from it. The
            // buffer needs at least one byte for the first-element address.
            fixed (byte* ptr = &bytes[0])
                return (T)Marshal.PtrToStructure((IntPtr)ptr, typeof(T));
        }
    }
}
