using LanraVia.Navi.Profiles;

namespace BelviVo.UI.Routing
{
	/// <summary>
	/// The routing profile parameters have been changed
	/// </summary>
	public delegate void ParameterChangedDelegate(Profile profile);

	/// <summary>
	/// The route waypoints have been changed
	/// </summary>
	public delegate void RwpsChangedDelegate();
}
