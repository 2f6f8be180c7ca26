/*
 * File system access: copy or move with an overwrite choice, delete to the trash bin, file
 * listings with optional info and recursion, property and size lookups, and the read-only state.
 * The caller owns the Stream returned by OpenRead and disposes it.
 */
using System.Collections.Generic;
using System.IO;

namespace LanraVia.Files
{
	public interface IFileOperations
	{
		string CopyFile(string sourcepathfile, string destpathfile, bool movefile, bool overwrite_if_exists);
		void DeleteToTrashbin(string pathorfile);
		List<FileProperties> GetFiles(string path, string searchPattern, bool includefileinfo, bool recursivesubdirectories);

		FileProperties GetFileProperties(string filename);
		Stream OpenRead(string filename);

		bool FileExists(string filename);
		bool DirectoryExists(string path);
		long GetSize(string path);
		bool IsReadonly(string file);
		void SetReadonly(string file, bool read_only);
	}
}
