/*
 * Builds a details panel whose picker switches the cases layer between cases, recovered and
 * deaths. A new choice is written to GlobalCasesLayer.Mode, and a style update for the layer's
 * features follows.
 */
using LanraVia.Db;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;

namespace SylaNor.Maps.Source.Covid19
{
	public class MoreInfoCovid : BelviVo.UI.Xplorer.MoreInfoNone
	{
		public MoreInfoCovid(object dummy)
		{
			// The argument must be a DetailsControl or null, or this cast throws.
			_ = (BelviVo.UI.Xplorer.DetailsControl)dummy;

			// "Visualisation" and "Mode" have no table entries, so these labels show the keys
			// themselves.
			Label headline = new Label() { Text = Localization.Text("Visualisation") };
			
			BelviVo.UI.OptionPicker<eMode> optionsPicker = new BelviVo.UI.OptionPicker<eMode>(Localization.Text("Mode"), 0)
			{
				ValueLabels = new List<string>() {
					Localization.Text("Cases"), Localization.Text("Recovered"), Localization.Text("Deaths")
				},
				Values = new List<eMode>() { eMode.Cases, eMode.Recovered, eMode.Deaths },

			};
			optionsPicker.SelectedItem = GlobalCasesLayer.Mode;
			// Setting the mode alone does not redraw anything. The UpdateAfterChange call applies
			// the new style to the selected features.
			optionsPicker.OnNewValue += async (eMode v) =>
			{
				GlobalCasesLayer.Mode = v;
				await BelviVo.QvxApp.CommandManager.UpdateAfterChange(new LanraVia.Db.Selection(GlobalCasesLayer.MarkexForUpdate), null, WhatsChanging.Style);
			};

			BelviVo.UI.WikiHelpButton wikiButton = new BelviVo.UI.WikiHelpButton("Berliner_Altstadt");

			TableLayout layout = new TableLayout()
			{
				Padding = new Padding(0, 0, 0, 12),
				Spacing = new Size(3, 3),
			};


			layout.Rows.Add(BelviVo.UI.StandardLayouts.StdLayoutV(new Padding(0), optionsPicker, wikiButton));

			layout.Rows.Add(headline);

			this.Content = layout;
		}
	}
}
