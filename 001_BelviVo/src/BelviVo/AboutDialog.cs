/*
 * Shows a borderless about box owned by the main window: a version icon on top, a wrapping
 * read-only text box in the middle and, below, an option picker beside the close button. Picking
 * an option replaces the text with the about text, the diagnose log, the licence or the release
 * notes, each fetched again at the moment of the pick. The constructor must create DefaultButton
 * before it calls CreateContentControl, because the control row at the bottom places that button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using LanraVia;
using LanraVia.Localization;


namespace BelviVo
{
    /// <summary>
    /// the information dialog about easyQlik
    /// </summary>
    public class AboutDialog : Dialog
    {
        /// <summary>
        /// Rebuilt on every read from the impressum, the assembly infos, the about info, the
        /// account messages and the credits, in that order; the first three pieces carry an extra
        /// line break that sets them apart from the next one.
        /// </summary>
        string AboutText
        {
            get
            {
                string txt = "";
                HelperX.AddLine(ref txt, QvxApp.OemConfig.Impressum + Environment.NewLine);
                HelperX.AddLine(ref txt, HelperAssemblies.AllAssemblyInfos + Environment.NewLine);

                HelperX.AddLine(ref txt, QvxApp.AboutInfo + Environment.NewLine);
                HelperX.AddLine(ref txt, QvxApp.AccountManager.GetAllMessages());

                HelperX.AddLine(ref txt, Credits.CreditList());
                return txt;
            }
        }


        #region UI

        /// <summary>
        /// about dialog shows icon, Info and credits abut easyQlik.
        /// but more important is for all user questions the support info shown
        /// some additional debug information on demand
        /// </summary>
        /// <returns></returns>
        Control CreateContentControl()
        {
            var bitmap = BelviVo.UI.Icons.IconFactory.BitmapFromVersion(QvxApp.ActualVersion);
            var iconView = new ImageView { Image = bitmap };
            var txt = new TextBoxReadonly() { Wrap = true };

#pragma warning disable BCL0010 // Boolean constants Wert Optional

            var viewoption = new OptionPicker<ViewOption>("", 0, 0, 0);

            // Attached before SetValues, so a value change raised while the options are being set
            // already reaches this handler.
            viewoption.OnNewValue += delegate (ViewOption v)
            {
                switch (v)
                {
                    case ViewOption.About:
                        txt.Text = AboutText;
                        break;

                    case ViewOption.Diagnose:
                        txt.Text = QvxApp.Diagnose.GetAllMessages(LanraVia.Diagnose.EventType.All, "");
                        break;

                    case ViewOption.License:
                        txt.Text = Helper.LicenseText;
                        break;

                    case ViewOption.ReleaseNotes:
                        txt.Text = Helper.ReleaseNotes;
                        break;
                }
                // Resets the caret so each newly loaded text is shown from its start rather than
                // where the previous text left off.
                txt.CaretIndex = 0;
            };

            // The list gives the options in this order, which differs from the order of the enum
            // values, and selects About first.
            viewoption.SetValues(new List<AboutDialog.ViewOption>() { ViewOption.About, 
                                                                    ViewOption.Diagnose, 
                                                                    ViewOption.License,
                                                                    ViewOption.ReleaseNotes}, ViewOption.About);
    
            var controlbox = StandardLayouts.StdLayoutV(viewoption, null, DefaultButton);

            var layout = new TableLayout();
            layout.Padding = 6;
            layout.Spacing = new Size(5, 5);
            layout.Rows.Add(iconView);
            layout.Rows.Add(new TableRow(txt) { ScaleHeight = true });
            layout.Rows.Add(controlbox);

            return layout;
        }
       #endregion


        public AboutDialog()
        {
            Width = 360;
            Height = 450;
            BackgroundColor = Colors.LightGrey;
            WindowStyle = WindowStyle.None;
            Owner = QvxApp.MainWindow;
            DefaultButton = new ButtonEx { Text = AppResources.CloseButton, Width=100 };
#pragma warning restore BCL0010 // Boolean constants Wert Optional
            DefaultButton.Click += delegate (object sender, EventArgs e)
            {
                Close();
            };

            Content = CreateContentControl();
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Done in OnLoad after the base call rather than in the constructor, so the 360 by 450
            // dialog is placed over the main window once it loads.
            this.CenterDialog(QvxApp.MainWindow);
        }


        enum ViewOption
        {
            About = 0,
            Diagnose = 1,
            ReleaseNotes = 2,
            License = 3,
        }
    }
}
