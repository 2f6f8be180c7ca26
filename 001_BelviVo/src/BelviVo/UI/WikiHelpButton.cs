/*
 * Shows a "?" link that opens the given wiki page through Helper.WikiPageBrowse, with a tooltip
 * naming AppResources.HelpPageTitle.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Localization;
using BelviVo.Gps;

namespace BelviVo.UI
{
    public class WikiHelpButton : LinkButton
    {
        public WikiHelpButton(string wikilink)
        {
            Text = "?";
            Click += (s, e) => 
            {
                Helper.WikiPageBrowse(wikilink);
            };
            ToolTip = "Open Info-Webpage to " + AppResources.HelpPageTitle;
        }
    }
}
