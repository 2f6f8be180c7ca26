// Stand-in for macOS's CoreLocation: CLAuthorizationStatus, whether the app may use the location service.
namespace CoreLocation
{
    public enum CLAuthorizationStatus
    {
        NotDetermined = 0,
        Denied = 2
    }
}
