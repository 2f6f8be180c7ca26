using System.Runtime.CompilerServices;

namespace Tests.BelviVo
{
    // The program's Eto controls run on the headless Mac platform from stubs/EtoMac.
    static class EtoPlatformSetup
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            Eto.Platform.Initialize(new Eto.Mac.Platform());
        }
    }
}
