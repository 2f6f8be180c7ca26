/*
 * Extends FileItem with a Connection reference that sqlite-net ignores, so the connection is not
 * stored with the item's columns and is not restored when a row is loaded.
 */
using SQLite;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class FolderItem : FileItem
    {
        private Connection _connection;

        [Ignore]
        public Connection Connection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _connection;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _connection = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderItem()
        {
        }
    }
}
