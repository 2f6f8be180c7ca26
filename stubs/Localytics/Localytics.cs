// Plain stand-in for the Localytics usage-analytics SDK (not served by a registry). No analytics
// service is reachable here: a tagged event goes to the debug trace and nowhere else.
using System.Diagnostics;

public static class Localytics
{
    public enum eCustomEvent
    {
        AskDialogAnswer,
    }

    public static void TagEvent(eCustomEvent customEvent, string name, int value, string info)
    {
        Debug.WriteLine($"{customEvent}: {name} = {value} {info}");
    }
}
