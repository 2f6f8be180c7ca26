/*
 * Row type and SQLite statements for a tiles table that stores one image blob per x, y and z.
 */
namespace SylaNor.Maps.Source.Sqlite
{
	public class OruxmapsTile
	{
		public int x { get; set; }

		public int y { get; set; }

		public int z { get; set; }

		public byte[] image { get; set; }

		public static string CreateTableCommand => "CREATE TABLE [tiles] (\"x\" INTEGER NOT NULL, \"y\" INTEGER NOT NULL, \"z\" INTEGER NOT NULL, \"image\" BLOB NOT NULL, PRIMARY KEY (\"x\", \"y\", \"z\"));";

		/// <summary>
		/// Unique index over the same columns as the primary key.
		/// </summary>
		public static string CreateIndexCommand => "CREATE UNIQUE INDEX [tilesIND] ON [tiles]([x] ASC, [y] ASC, [z] ASC)";
	}
}
