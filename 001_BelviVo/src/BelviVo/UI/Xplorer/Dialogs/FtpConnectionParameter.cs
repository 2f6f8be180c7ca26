/*
 * A panel for entering an FTP host and port, with a button that tries a connection and shows the
 * outcome in a progress control. Edits to either field, and each finished test, raise OnNewValue
 * so a parent can read IpPort and CheckOk.
 */
using LanraVia.Localization;
using ZensaLix.Cloud;
using System;
using System.Linq;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class FtpConnectionParameter : Eto.Forms.Panel
    {
        public delegate void ValueChangedDelegate(FtpConnectionParameter sender);
        /// <summary>
        /// Backing field for OnNewValue, invoked from both ChangedValue and the test button
        /// handler.
        /// </summary>
        private ValueChangedDelegate _valuechanged;

        public event ValueChangedDelegate OnNewValue
        {
            add { _valuechanged += value; }
            remove { _valuechanged -= value; }
        }

        LabelTextbox textboxIp;
        LabelTextbox textboxPort;

        public FtpConnectionParameter()
        {
            int labelwidth = 60, textwidth = 160;

            textboxIp = new LabelTextbox(LanraVia.Localization.AppResources.FtpServer, "10.10.20.104", labelwidth, textwidth, false, true);
            textboxIp.OnNewValue += ChangedValue;
            textboxPort = new LabelTextbox(LanraVia.Localization.AppResources.FtpPort, "2121", labelwidth, textwidth, false, true);
            textboxPort.OnNewValue += ChangedValue;

            var report = new ReportProgressControl();

            var testconnection = new Eto.Forms.Button { Text = LanraVia.Localization.AppResources.Test };
            testconnection.Click += async (s, e) =>
            {
                report.ReportProgress(LanraVia.Localization.AppResources.TextConnecting + ": " + IpPort, LanraVia.eReportStatus.Started);
                {
                    var client = new FtpClient(IpPort);
                    // CheckOk is set before listeners are notified below, so they see the result
                    // of this test.
                    CheckOk = await client.Connect();
                    if (CheckOk)
                    {
                        report.ReportProgress(LanraVia.Localization.AppResources.Connected, LanraVia.eReportStatus.Finished);
                    }
                    else
                    {
                        report.ReportProgress(client.StatusText, LanraVia.eReportStatus.Error);
                    }
                }
                // Raised whether the test succeeded or failed.
                _valuechanged?.Invoke(this);
            };

            var content = StandardLayouts.StdLayoutVLRStd(textboxIp, textboxPort, Eto.Drawing.Padding.Empty, StandardLayouts.StdLayoutV(testconnection, report));

            Content = content;
        }

        /// <summary>
        /// False until a test connection succeeds; a later failed test sets it back to false.
        /// </summary>
        public bool CheckOk { get; private set; }

        public string IpPort
        {
            get
            {
                // Trimmed texts joined by a colon, the form passed to FtpClient.
                return textboxIp.Text.Trim() + ":" + textboxPort.Text.Trim();
            }
            set
            {
                // Splits on every colon: "host:21" gives host "host" and port "21", and with no
                // colon both fields get the whole string. The NoEvent setters keep OnNewValue from
                // firing.
                var h = value.Split(':');
                textboxIp.SetSelectedValueNoEvent(h.FirstOrDefault());
                textboxPort.SetSelectedValueNoEvent(h.LastOrDefault());
            }
        }

        private void ChangedValue(Eto.Forms.TextControl sender)
        {
            _valuechanged?.Invoke(this);
        }
    }
}
