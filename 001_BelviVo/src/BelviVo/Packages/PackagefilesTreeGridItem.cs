using System;
using LanraVia;
using LanraVia.Packages;
using BelviVo.UI.Xplorer;

namespace BelviVo.Packages
{
	/// <summary>
	/// Row of the package download's list for one file of a server: name, date, categories and
	/// size, and what the server tells about it; checked while the package is installed.
	/// </summary>
	public class PackagefilesTreeGridItem : ListPresenterItem
	{
		/// <summary>
		/// Pixels of one line of the list's text.
		/// </summary>
		const int LineHeight = 16;

		private readonly ListPresenter _list;

		public PackagefilesTreeGridItem(QvFiles.File file, ListPresenter list) : base(null)
		{
			File = file;
			_list = list;
		}

		public QvFiles.File File { get; private set; }

		public string Name => File.Name;

		public string DateCatSize => File.DateCatSize;

		/// <summary>
		/// As many lines of the server's text as the row has room for below name and date.
		/// </summary>
		public string Info => HelperX.TruncMaxLines(File.Info, Math.Max(1, _list.RowHeight / LineHeight - 2));

		public override bool ItemIsChecked => File.VersionInfo == eNewPackageStatus.mydevice || File.VersionInfo == eNewPackageStatus.newer;
	}
}
