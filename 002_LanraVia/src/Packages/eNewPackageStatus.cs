namespace LanraVia.Packages
{
    /// <summary>
    /// Where a file of a download server stands on this computer.
    /// </summary>
    public enum eNewPackageStatus
    {
        /// <summary>
        /// Only a note of the server: nothing to download.
        /// </summary>
        info,
        /// <summary>
        /// Offered on a web page, which the browser opens; the program cannot install it.
        /// </summary>
        downloadable,
        notinstalled,
        /// <summary>
        /// Installed, and the server has a newer version.
        /// </summary>
        newer,
        /// <summary>
        /// Installed and up to date.
        /// </summary>
        mydevice,
    }
}
