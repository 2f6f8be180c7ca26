using System;

using SimpleAuth;
using QvxUserShared;
using QvxUserShared.User;
using SylaNor.Maps.Source;
using LanraVia.Maps;

namespace QvxUserShared.User
{
	/// <summary>
	/// Overall status
	/// </summary>
	public enum ModuleActivationStatus
	{
		/// <summary>
		/// Non-negative values are states; negative values are errors, so value &lt; 0 tests for
		/// any error.
		/// </summary>
		NotActivated,
		Activated,
		Available,
		NotAvailable,
		Waiting,
		Useless,
		Unused,
		ActiviationRunning,

		/// <summary>
		/// Error values are explicit so they stay fixed when states are added.
		/// </summary>
		Error = -1,
		ErrorDb = -2,
		ErrorUnknownSerialNo = -3,
		ErrorArticleNoMismatch = -4,
		ErrorOtherClient = -5,
	}

	/// <summary>
	/// All conditions met?
	/// </summary>
	internal enum ModuleUsageAllowed
	{
		/// <summary>
		/// Yes is the only value that allows use; every other value names why not.
		/// </summary>
		Yes,
		NoQvxLicense,
		NoLicenseFound,
		NoLicenseForModuleFound, // Besitzt diese Lizenz das Modul
		ModuleNotActivated,
		ModuleNotReadyToUse, // on demand module not ready jet
		DeniedByActualVersion, // Ist mit der aktuellen Version in Konflikt
		ModuleIsExpired
	}
}
