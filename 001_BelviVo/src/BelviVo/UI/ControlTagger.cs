using kG;

namespace BelviVo.UI
{
    /// <summary>
    /// Puts the program's commands and menu entries under the licence tier: qJp hands every new
    /// tier to the ones tagged here.
    /// </summary>
    public static class ControlTagger
    {
        public static void AddTag(IFeatureFlags item)
        {
            qJp.nEs(new Tagged(item));
        }

        class Tagged : kJm
        {
            readonly IFeatureFlags _item;

            public Tagged(IFeatureFlags item)
            {
                _item = item;
            }

            public Feature Allowed => _item.Allowed;

            public void SetAllowed(gJ0 version)
            {
                _item.SetAllowed(version);
            }
        }
    }
}
