/*
 * Builds the account dialog as a panel of lazily created tabs: account sign-in and verification,
 * the license list with deactivation, and, when the OEM configuration allows, either manual,
 * legacy and subscription import or an offline activation request. smn opens the dialog and stores
 * it in the static dialog field, so a second call only refocuses it. OnDialogClosing and
 * OnDialogClosed check for modules still waiting for activation, save the account if any page
 * called MarkChanged, and clear the field. Every page reads and writes account state through
 * BelviVo.QvxApp.AccountManager. Pages subscribe to its OnVerifying event and redraw their
 * controls on the UI thread. The static helpers lmQ, DmF and tmP prompt the user and then open a
 * shop page or this dialog.
 */
namespace kG
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The static fields are shared by every instance and by the static entry points. changed and
    /// dialog therefore describe one dialog session, not one panel.
    /// </summary>
    public class P7p : Eto.Forms.Panel
    {
        /// <summary>
        /// Set by MarkChanged from any page handler. OnDialogClosed saves the account only when it
        /// is true, and smn clears it only when it opens a new dialog.
        /// </summary>
        static bool changed;
        /// <summary>
        /// Non-null from the moment smn creates the dialog until OnDialogClosed runs. smn uses it
        /// to refocus the open dialog instead of building a second one.
        /// </summary>
        static BelviVo.UI.DialogEx dialog;
        /// <summary>
        /// Assigned in CreateAccountPage. The updateState and click lambdas read this static field
        /// rather than a local, so they act on whichever button was created last.
        /// </summary>
        static BelviVo.UI.Controls.ButtonWithProgress activateButton;
        static int DialogWidth;
        static int TextWidth;
        /// <summary>
        /// Count of waiting modules that tmP last prompted about. It stops the same count from
        /// prompting twice in a row.
        /// </summary>
        static int lastNewModuleCount;

        /// <summary>
        /// The account and licenses tabs are always added. The rest are added only when
        /// OemConfig.FullAccountDialog is set; wA1.Baf() then chooses between the three import and
        /// subscription tabs and the single activation request tab.
        /// </summary>
        public P7p()
        {
            // Each page is passed to LazyTabPage.LazyCreate as a factory method rather than as a
            // finished control.
            BelviVo.UI.LazyTabControl tabs = new BelviVo.UI.LazyTabControl();
            tabs.Pages.Add(CreateAccountTab());
            tabs.Pages.Add(CreateLicensesTab());
            if (BelviVo.QvxApp.OemConfig.FullAccountDialog)
            {
                if (!wA1.Baf())
                {
                    tabs.Pages.Add(CreateManualImportTab());
                    tabs.Pages.Add(CreateLegacyImportTab());
                    tabs.Pages.Add(CreateSubscriptionTab());
                }
                else
                {
                    tabs.Pages.Add(CreateActivationRequestTab());
                }
            }
            tabs.SelectTabIndex(0);
            this.Content = tabs;
            this.Padding = new Eto.Drawing.Padding(6);
        }

        /// <summary>
        /// Sets the layout widths and the prompt counter before any instance or static method uses
        /// them.
        /// </summary>
        static P7p()
        {
            DialogWidth = 700;
            TextWidth = 600;
            lastNewModuleCount = 0;
        }

        /// <summary>
        /// Writes the static flag, so a change made on any page of any instance counts toward the
        /// save in OnDialogClosed.
        /// </summary>
        private void MarkChanged()
        {
            changed = true;
        }

        private BelviVo.UI.LazyTabPage CreateAccountTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateAccountPage, LanraVia.Localization.AppResources.TextAccount, true);
        }

        /// <summary>
        /// The licenses tab is the only one created with false as the last LazyCreate argument.
        /// </summary>
        private BelviVo.UI.LazyTabPage CreateLicensesTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateLicensesPage, LanraVia.Localization.AppResources.AccountMyLicenses, false);
        }

        private BelviVo.UI.LazyTabPage CreateManualImportTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateManualImportPage, LanraVia.Localization.AppResources.AccountManualImport, true);
        }

        private BelviVo.UI.LazyTabPage CreateLegacyImportTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateLegacyImportPage, lyn.QeBC(135004), true);
        }

        private BelviVo.UI.LazyTabPage CreateSubscriptionTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateSubscriptionPage, lyn.QeBC(135028), true);
        }

        private BelviVo.UI.LazyTabPage CreateActivationRequestTab()
        {
            return BelviVo.UI.LazyTabPage.LazyCreate(CreateActivationRequestPage, lyn.QeBC(135052), true);
        }

        /// <summary>
        /// Builds the sign-in page. Email and password controls are bound to the DXG()
        /// authentication object, and it adds verify, demo and activate buttons. updateState
        /// recomputes their visibility and enabled state; it runs on every OnVerifying event and
        /// after a failed button action.
        /// </summary>
        private Eto.Forms.Control CreateAccountPage()
        {
            int labelWidth = 100;
            int inputWidth = 200;
            int buttonWidth = 170;
            // Both are declared as null first so the lambdas below can capture them before they
            // are assigned. updateState gets its value before the page is returned, so no click
            // can reach it while it is still null.
            BelviVo.UI.Controls.ButtonWithProgress verifyButton = null;
            Action<bool> updateState = null;
            // Runs on every edit of email or password: it marks the dialog changed and re-reads
            // DXG().IsOk to decide whether verification can be started.
            Action<object, object> onLoginChanged = (s, v) =>
            {
                MarkChanged();
                verifyButton.Enabled = BelviVo.QvxApp.AccountManager.DXG().IsOk;
            };
            LanraVia.User.Authentification login = BelviVo.QvxApp.AccountManager.DXG();
            // The email and password controls differ only in the property key and in the final
            // flag, which is true only for the password.
            BelviVo.Settings.Controls.NumericSettingControl<string> emailControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(LanraVia.Localization.AppResources.TextLoginEmail, login, lyn.QeBC(135092), 0, labelWidth, inputWidth, false) { ValueChangedAction = onLoginChanged };
            BelviVo.Settings.Controls.NumericSettingControl<string> passwordControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(LanraVia.Localization.AppResources.TextLoginPassword, login, lyn.QeBC(135112), 0, labelWidth, inputWidth, true) { ValueChangedAction = onLoginChanged };
            Eto.Forms.Label welcomeLabel = new Eto.Forms.Label { Text = BelviVo.QvxApp.OemConfig.ShopWelcome, Width = TextWidth };
            Eto.Forms.Label statusLabel = new Eto.Forms.Label() { Width = TextWidth };
            // An empty stored machine name is replaced by Environment.MachineName before the
            // device name box is built, so the box shows that default.
            if (string.IsNullOrEmpty(BelviVo.QvxApp.AccountManager.GXT().Mashinename))
            {
                BelviVo.QvxApp.AccountManager.GXT().Mashinename = System.Environment.MachineName;
            }
            BelviVo.UI.LabelTextbox deviceNameBox = new BelviVo.UI.LabelTextbox(LanraVia.Localization.AppResources.TextDeviceName, BelviVo.QvxApp.AccountManager.GXT().Mashinename, labelWidth, inputWidth, false, false, "");
            verifyButton = new BelviVo.UI.Controls.ButtonWithProgress(
                LanraVia.Localization.AppResources.AccountVerify, buttonWidth, true, false)
            {
                Enabled = BelviVo.QvxApp.AccountManager.DXG().IsOk
            };
            // Shows busy, awaits rX6, then marks the dialog changed and shows Ok. On failure the
            // exception text goes to a message box, the button shows the error text, and
            // updateState(false) restores the buttons.
            verifyButton.Click += async (s, e) =>
            {
                try
                {
                    verifyButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    await BelviVo.QvxApp.AccountManager.rX6();
                    MarkChanged();
                    verifyButton.ReportProgress.Invoke(lyn.QeBC(118874), LanraVia.eReportStatus.Ok, 0);
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ShowMessageBox(ex.Message, Eto.Forms.MessageBoxType.Warning);
                    verifyButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                    updateState(false);
                }
            };
            // Starts hidden. Only updateState shows it, when OemConfig.AllowDemo is set and
            // QvxApp.ActualVersion is a jJ8.
            BelviVo.UI.Controls.ButtonWithProgress demoButton = new BelviVo.UI.Controls.ButtonWithProgress(
                LanraVia.Localization.AppResources.AccountActivateDemo, buttonWidth, true, false)
            {
                Visible = false
            };
            // Same flow as verify, but with yXX. On failure it sends an error report first if the
            // SendBugReports setting is on, then hands the exception to ExceptionHandler instead
            // of a plain message box.
            demoButton.Click += async (s, e) =>
            {
                try
                {
                    demoButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    await BelviVo.QvxApp.AccountManager.yXX();
                    MarkChanged();
                    demoButton.ReportProgress.Invoke(lyn.QeBC(118874), LanraVia.eReportStatus.Ok, 0);
                }
                catch (Exception ex)
                {
                    if (BelviVo.QvxApp.Settings.General.SendBugReports)
                    {
                        ErrorReporter.SendErrorReport(LanraVia.HelperX.CreateExeptionMessage(ex, true, null), lyn.QeBC(190518), true);
                    }
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    demoButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                    updateState(false);
                }
            };
            activateButton = new BelviVo.UI.Controls.ButtonWithProgress(
                LanraVia.Localization.AppResources.ActivateAppTitle, buttonWidth, true, false)
            {
                Visible = false
            };
            // Unlike the other two buttons, it sets no Ok status on success. Its status text is
            // written by updateState when that runs with busy false.
            activateButton.Click += async (s, e) =>
            {
                try
                {
                    activateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    await BelviVo.QvxApp.AccountManager.eXU();
                    MarkChanged();
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    activateButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                    updateState(false);
                }
            };
            // All work is marshalled through Application.Instance.Invoke, so OnVerifying may call
            // this from any thread. Example: Em5() returns 2 and busy is false, so the activate
            // button is visible, enabled, and shows ActivateCountWaiting formatted with 2. If
            // Em5() returns 0, the button is hidden and its text is empty.
            updateState = busy =>
            {
                Eto.Forms.Application.Instance.Invoke(() =>
                {
                    int waitingCount = BelviVo.QvxApp.AccountManager.Em5();
                    activateButton.Visible = waitingCount > 0;
                    activateButton.Enabled = !busy;
                    if (!busy)
                    {
                        activateButton.ReportProgress.Invoke(waitingCount == 0 ? "" : string.Format(LanraVia.Localization.AppResources.ActivateCountWaiting, waitingCount), LanraVia.eReportStatus.Ok, 0);
                    }
                    // Uses & rather than &&, so DXG().IsOk is read even while busy; the outcome is
                    // the same false.
                    verifyButton.Enabled = !busy & BelviVo.QvxApp.AccountManager.DXG().IsOk;
                    demoButton.Visible = BelviVo.QvxApp.OemConfig.AllowDemo && BelviVo.QvxApp.ActualVersion is jJ8;
                    demoButton.Enabled = !busy;
                    statusLabel.Text = BelviVo.QvxApp.AccountManager.cXj();
                });
            };
            BelviVo.QvxApp.AccountManager.OnVerifying += busy => updateState(busy);
            // Draws the initial state from gXO() instead of waiting for the first OnVerifying
            // event.
            updateState(BelviVo.QvxApp.AccountManager.gXO());
            return BelviVo.UI.StandardLayouts.StdLayoutVLRStd(welcomeLabel, emailControl, passwordControl, verifyButton, statusLabel, deviceNameBox, demoButton, activateButton);
        }

        /// <summary>
        /// Builds the license list. One deactivate button serves as the progress indicator for
        /// every license action. Its click opens a menu to deactivate on this device or on all
        /// devices, and onModuleActivation is handed to ModulesPresenter for toggling single
        /// modules.
        /// </summary>
        private Eto.Forms.Control CreateLicensesPage()
        {
            BelviVo.UI.Controls.ButtonWithProgress deactivateButton = new BelviVo.UI.Controls.ButtonWithProgress(QvLoc.Resources.Resources7.r6130 + lyn.QeBC(120522), 0, true, false);
            deactivateButton.Click += (s, e) =>
            {
                // Asks first, with Cancel as the default. The list of modules to deactivate is
                // built at click time, so it reflects the current GXT() state.
                Eto.Forms.ButtonMenuItem thisDeviceItem = new Eto.Forms.ButtonMenuItem { Text = LanraVia.Localization.AppResources.LicDeactivateMenuThis };
                thisDeviceItem.Click += async (sender, args) =>
                {
                    if (BelviVo.Helper.AskYesNo(LanraVia.Localization.AppResources.LicDeactivateAllThisDevice, null, Eto.Forms.MessageBoxDefaultButton.Cancel))
                    {
                        try
                        {
                            deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                            // Keeps only modules whose status is Activated and for which uV5()
                            // returns false; modules with uV5() true are left as they are.
                            List<W7r> activeModules = BelviVo.QvxApp.AccountManager.GXT().Modules.Where(m => m.ActivationStatus == QvxUserShared.User.ModuleActivationStatus.Activated && !m.uV5()).ToList();
                            await BelviVo.QvxApp.AccountManager.VXJ(activeModules);
                            MarkChanged();
                            deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Ok, 0);
                        }
                        catch (Exception ex)
                        {
                            BelviVo.Helper.ExceptionHandler(ex, false, null);
                            deactivateButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                        }
                    }
                };
                // Asks first, then calls nXi without a module list, unlike the this-device item.
                Eto.Forms.ButtonMenuItem allDevicesItem = new Eto.Forms.ButtonMenuItem { Text = LanraVia.Localization.AppResources.LicDeactivateMenuAll };
                allDevicesItem.Click += async (sender, args) =>
                {
                    if (BelviVo.Helper.AskYesNo(LanraVia.Localization.AppResources.LicDeactivateAllDevices, null, Eto.Forms.MessageBoxDefaultButton.Cancel))
                    {
                        try
                        {
                            deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                            await BelviVo.QvxApp.AccountManager.nXi();
                            MarkChanged();
                            deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Ok, 0);
                        }
                        catch (Exception ex)
                        {
                            BelviVo.Helper.ExceptionHandler(ex, false, null);
                            deactivateButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                        }
                    }
                };
                // The menu is rebuilt on every click and shown anchored to the deactivate button.
                BelviVo.UI.ContextMenuEx menu = new BelviVo.UI.ContextMenuEx();
                menu.Items.Add(thisDeviceItem);
                menu.Items.Add(allDevicesItem);
                menu.Show(deactivateButton);
            };
            // An async lambda stored in an Action, so ModulesPresenter's call returns at the first
            // await. Failures are caught here and shown on the deactivate button.
            Action<W7r, bool> onModuleActivation = async (module, activate) =>
            {
                try
                {
                    deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    await BelviVo.QvxApp.AccountManager.hXc(module, activate);
                    MarkChanged();
                    deactivateButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Ok, 0);
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    deactivateButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                }
            };
            QvEx.ModulesPresenter licenses = new QvEx.ModulesPresenter(deactivateButton, onModuleActivation);
            // Fills the list before the page is returned.
            licenses.Refresh(null);
            return licenses;
        }

        /// <summary>
        /// Builds manual import: the user types an article number and a serial number. refresh
        /// resolves the article name with uAF.Fae and enables import only for a verified account
        /// with valid input. Text edits and the end of each verification trigger refresh.
        /// </summary>
        private Eto.Forms.Control CreateManualImportPage()
        {
            Eto.Forms.Label hintLabel = new Eto.Forms.Label
            {
                Text = LanraVia.Localization.AppResources.AccountManualImportHint1,
                Wrap = Eto.Forms.WrapMode.Word,
                Width = TextWidth
            };
            Eto.Forms.Label resultLabel = new Eto.Forms.Label { Text = "" };
            Eto.Forms.Label articleNameLabel = new Eto.Forms.Label { Text = "" };
            int labelWidth = 80;
            BelviVo.UI.Controls.ButtonWithProgress importButton = new BelviVo.UI.Controls.ButtonWithProgress(LanraVia.Localization.AppResources.AccountImportLic, 0, true, false);
            // The placeholders format CharSample with 6 and 35 and a sample string for the two
            // boxes.
            BelviVo.UI.LabelTextbox articleNoBox = new BelviVo.UI.LabelTextbox(LanraVia.Localization.AppResources.ArticleNo, "", labelWidth, 130, false, true, "")
            {
                Placeholder = string.Format(LanraVia.Localization.AppResources.CharSample, 6, lyn.QeBC(135132))
            };
            BelviVo.UI.LabelTextbox serialNoBox = new BelviVo.UI.LabelTextbox(LanraVia.Localization.AppResources.SerialNo, "", labelWidth, 320, false, true, "")
            {
                Placeholder = string.Format(LanraVia.Localization.AppResources.CharSample, 35, lyn.QeBC(135148))
            };
            Action refresh = () =>
            {
                // Looked up on every refresh; an empty result leaves the name label blank and
                // keeps import disabled.
                string articleName = uAF.Fae(articleNoBox.Text);
                articleNameLabel.Text = articleName;
                // Import needs three things: a verified account, an article number that uAF.Fae
                // resolves to a non-empty name, and a serial number accepted by RegionIds.IsRegionId.
                importButton.Enabled = BelviVo.QvxApp.AccountManager.GXT().Verified && !string.IsNullOrEmpty(articleName) && RegionIds.IsRegionId(serialNoBox.Text);
                // Every refresh rewrites this label, so on a verified account it also clears the
                // text left by the last import.
                resultLabel.Text = BelviVo.QvxApp.AccountManager.GXT().Verified ? "" : LanraVia.Localization.AppResources.AccountVerifyHint1;
            };
            // Any exception from Invoke or refresh is discarded, so a text edit or verification
            // event never raises an error here.
            Action updateState = () =>
            {
                try
                {
                    Eto.Forms.Application.Instance.Invoke(refresh);
                }
                catch (Exception)
                {
                }
            };
            articleNoBox.OnNewValue += s => updateState();
            serialNoBox.OnNewValue += s => updateState();
            BelviVo.QvxApp.AccountManager.OnVerifying += busy =>
            {
                if (!busy)
                {
                    updateState();
                }
            };
            updateState();
            importButton.Click += async (s, e) =>
            {
                try
                {
                    importButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    // One tuple in (serial, article number) order, the same order the legacy
                    // import page uses for TXo.
                    List<Tuple<string, string>> licenses = new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>(serialNoBox.Text, articleNoBox.Text)
                    };
                    // TXo returns a text that is shown as the import result.
                    string result = await BelviVo.QvxApp.AccountManager.TXo(licenses);
                    MarkChanged();
                    importButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Ok, 0);
                    resultLabel.Text = result;
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    importButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                }
            };
            return BelviVo.UI.StandardLayouts.StdLayoutVLRStd(hintLabel, BelviVo.UI.StandardLayouts.StdLayoutV(articleNoBox, articleNameLabel), serialNoBox, importButton, resultLabel);
        }

        /// <summary>
        /// Two-step legacy import. The read button loads a legacy account on a worker thread into
        /// the captured foundModules list. The import button then sends those modules through TXo.
        /// Both steps and the OnVerifying event refresh the import button through refreshOnUi.
        /// </summary>
        private Eto.Forms.Control CreateLegacyImportPage()
        {
            Eto.Forms.Label hintLabel = new Eto.Forms.Label
            {
                Text = LanraVia.Localization.AppResources.AccountImportLic7Hint1,
                Wrap = Eto.Forms.WrapMode.Word,
                Width = TextWidth
            };
            Eto.Forms.Label foundLabel = new Eto.Forms.Label();
            Eto.Forms.Label verifyLabel = new Eto.Forms.Label
            {
                Text = BelviVo.QvxApp.AccountManager.GXT().Verified ? "" : LanraVia.Localization.AppResources.AccountVerifyHint1
            };
            // Stays null until a read finds a verified legacy account. The null-conditional checks
            // below treat null as no modules.
            List<W7r> foundModules = null;
            BelviVo.UI.Controls.ButtonWithProgress importButton = new BelviVo.UI.Controls.ButtonWithProgress(LanraVia.Localization.AppResources.AccountImportLic, 150, false, false);
            importButton.Click += async (s, e) =>
            {
                try
                {
                    importButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    // Depends on foundModules being set; refreshOnUi enables this button only when
                    // the list has at least one entry.
                    List<Tuple<string, string>> licenses = foundModules.Select(m => new Tuple<string, string>(m.Serial, m.QvArticleNo)).ToList();
                    string result = await BelviVo.QvxApp.AccountManager.TXo(licenses);
                    MarkChanged();
                    importButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Ok, 0);
                    verifyLabel.Text = result;
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    importButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                }
            };
            // Example: with foundModules null, foundModules?.Count > 0 compares null with 0 and
            // yields false, so import stays disabled whether or not the account is verified.
            Action refreshOnUi = () =>
            {
                importButton.Enabled = foundModules?.Count > 0 && BelviVo.QvxApp.AccountManager.GXT().Verified;
                verifyLabel.Text = BelviVo.QvxApp.AccountManager.GXT().Verified ? "" : LanraVia.Localization.AppResources.AccountVerifyHint1;
            };
            Action refresh = () =>
            {
                Eto.Forms.Application.Instance.Invoke(refreshOnUi);
            };
            BelviVo.QvxApp.AccountManager.OnVerifying += busy =>
            {
                if (!busy)
                {
                    refresh();
                }
            };
            refresh();
            BelviVo.UI.Controls.ButtonWithProgress readButton = new BelviVo.UI.Controls.ButtonWithProgress(LanraVia.Localization.AppResources.AccountReadLic7, 150, true, false);
            readButton.Click += async (s, e) =>
            {
                try
                {
                    string message;
                    readButton.ReportProgress.Invoke("", LanraVia.eReportStatus.Busy, 0);
                    // IsAvailable decides whether a legacy installation can be read. If not, its message
                    // is shown as an error and nothing is changed.
                    if (BelviVo.HelperQv7.IsAvailable(out message))
                    {
                        // Disables both buttons and clears the labels before the background read.
                        // The read button is re-enabled after the await; import comes back only
                        // through refresh.
                        readButton.Enabled = false;
                        importButton.Enabled = false;
                        foundLabel.Text = "";
                        verifyLabel.Text = "";
                        // Cleared so that only text produced by yrk below is shown as the outcome
                        // of this read.
                        message = "";
                        // yrk runs on the thread pool and writes the captured foundModules and
                        // message. Both are read only after the await.
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            AAI legacyAccount = BelviVo.HelperQv7.yrk(out message);
                            // On a null result the lambda appends the lyn text to message and
                            // leaves foundModules as it was after any earlier read.
                            if (legacyAccount == null)
                            {
                                message += lyn.QeBC(178006);
                                return;
                            }

                            // Modules are taken only from a verified legacy account, filtered by
                            // uAF.Dax on the article number, and each gets the same fixed
                            // OrderStatus text. An unverified account leaves foundModules
                            // unchanged.
                            if (legacyAccount.Verified)
                            {
                                foundModules = legacyAccount.Modules.Where(m => uAF.Dax(m.QvArticleNo)).ToList();
                                foundModules.ForEach(m => m.OrderStatus = lyn.QeBC(136744));
                            }
                        });
                        readButton.Enabled = true;
                        // Lists each found module on its own line under the hint. Otherwise it
                        // shows the message from the read, or a fixed lyn text when that message
                        // is empty.
                        foundLabel.Text = foundModules?.Count > 0
                            ? LanraVia.Localization.AppResources.AccountImportHint1 + System.Environment.NewLine + string.Join(System.Environment.NewLine, foundModules.Select(m => m.ToString()))
                            : !string.IsNullOrEmpty(message) ? message : lyn.QeBC(190564);
                        refresh();
                        // Reported as Ok even when nothing was found; the outcome is carried by
                        // the label and the message.
                        readButton.ReportProgress.Invoke(message, LanraVia.eReportStatus.Ok, 0);
                    }
                    else
                    {
                        readButton.ReportProgress.Invoke(message, LanraVia.eReportStatus.Error, 0);
                    }
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    readButton.ReportProgress.Invoke(lyn.QeBC(162430), LanraVia.eReportStatus.Error, 0);
                }
            };
            return BelviVo.UI.StandardLayouts.StdLayoutVLRStd(hintLabel, new Eto.Forms.Label(), readButton, foundLabel, new Eto.Forms.Label(), importButton, verifyLabel);
        }

        /// <summary>
        /// Builds the subscription login. Its user and password controls are bound to the qXW()
        /// authentication object with the same property keys as the account page. A link opens a
        /// fixed target through OpenApp.
        /// </summary>
        private Eto.Forms.Control CreateSubscriptionPage()
        {
            Action<object, object> onChanged = new System.Action<object, object>(OnSubscriptionChanged);
            LanraVia.User.Authentification subscription = BelviVo.QvxApp.AccountManager.qXW();

            BelviVo.Settings.Controls.NumericSettingControl<string> userControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(LanraVia.Localization.AppResources.TextLoginUsername, subscription, lyn.QeBC(135092), 0, 100, 200, false) { ValueChangedAction = onChanged };
            BelviVo.Settings.Controls.NumericSettingControl<string> passwordControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(LanraVia.Localization.AppResources.TextLoginPassword, subscription, lyn.QeBC(135112), 0, 100, 200, true) { ValueChangedAction = onChanged };
            Eto.Forms.Label infoLabel = new Eto.Forms.Label {Text = lyn.QeBC(135222)
                                                    + System.Environment.NewLine + System.Environment.NewLine
                                                    + LanraVia.Localization.AppResources.BratetoAboInput
                                                    + System.Environment.NewLine, Width = TextWidth};
            Eto.Forms.LinkButton infoLink = new Eto.Forms.LinkButton();
            infoLink.Text = System.Environment.NewLine + lyn.QeBC(135278);
            infoLink.Click += new System.EventHandler<System.EventArgs>((object sender, System.EventArgs args) =>
            {
                BelviVo.Helper.OpenApp(lyn.QeBC(177960));
            });

            return BelviVo.UI.StandardLayouts.StdLayoutVLRStd(infoLabel, userControl, passwordControl, infoLink);
        }

        /// <summary>
        /// Marks the dialog changed, then reads qXW().IsOk and discards the value.
        /// </summary>
        private void OnSubscriptionChanged(object sender, object value)
        {
            MarkChanged();
            _ = BelviVo.QvxApp.AccountManager.qXW().IsOk;
        }

        /// <summary>
        /// Builds the offline activation flow. createRequestButton fills requestBox from wA1.pal(),
        /// copyButton puts it on the clipboard, the user pastes the answer into answerBox, and
        /// applyButton sends the name and answer to oXK.
        /// </summary>
        private Eto.Forms.Control CreateActivationRequestPage()
        {
            Action<object, object> onChanged = new System.Action<object, object>(OnSettingChanged);

            Eto.Forms.Label introLabel = new Eto.Forms.Label
            {
                Text = lyn.QeBC(135312) + System.Environment.NewLine + System.Environment.NewLine + lyn.QeBC(135402)
            };
            // The name control is bound to the GXT() object and the email control to DXG(), so the
            // two fields edit different objects.
            BelviVo.Settings.Controls.NumericSettingControl<string> nameControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(
                LanraVia.Localization.AppResources.Name, BelviVo.QvxApp.AccountManager.GXT(), lyn.QeBC(135598), 0,
                90, 350, false) { ValueChangedAction = onChanged };
            BelviVo.Settings.Controls.NumericSettingControl<string> emailControl = new BelviVo.Settings.Controls.NumericSettingControl<string>(LanraVia.Localization.AppResources.TextLoginEmail, BelviVo.QvxApp.AccountManager.DXG(), lyn.QeBC(135092), 0, 90, 350, false) { ValueChangedAction = onChanged };
            Eto.Forms.Button createRequestButton = new Eto.Forms.Button { Text = lyn.QeBC(135622) };
            Eto.Forms.Label requestLabel = new Eto.Forms.Label { Text = System.Environment.NewLine + lyn.QeBC(135664) };
            BelviVo.UI.LabelTextbox requestBox = new BelviVo.UI.LabelTextbox(lyn.QeBC(135816), "", 90, 400, true, false, "");
            Eto.Forms.Button copyButton = new Eto.Forms.Button { Text = lyn.QeBC(135844) };
            Eto.Forms.Label answerLabel = new Eto.Forms.Label { Text = System.Environment.NewLine + lyn.QeBC(135892) };
            BelviVo.UI.LabelTextbox answerBox = new BelviVo.UI.LabelTextbox(lyn.QeBC(136036), "", 90, 400, true, true, "");
            Eto.Forms.Button applyButton = new Eto.Forms.Button { Text = lyn.QeBC(136070) };
            Eto.Forms.Label resultLabel = new Eto.Forms.Label { Text = lyn.QeBC(15788) };

            createRequestButton.Click += (s, e) =>
            {
                requestBox.Text = wA1.pal();
            };
            copyButton.Click += (s, e) =>
            {
                Eto.Forms.Clipboard.Instance.Text = requestBox.Text;
                // The confirmation shows the text read back from the clipboard, not the box
                // contents.
                BelviVo.Helper.ShowMessageBox(lyn.QeBC(178272) + System.Environment.NewLine + System.Environment.NewLine + Eto.Forms.Clipboard.Instance.Text, Eto.Forms.MessageBoxType.Information);
            };
            applyButton.Click += async (s, e) =>
            {
                try
                {
                    resultLabel.Text = "";
                    // Sends the name control's current text and the pasted answer. The result text
                    // is shown, and only a successful call marks the dialog changed.
                    string result = await BelviVo.QvxApp.AccountManager.oXK(nameControl.GetText(), answerBox.Text);
                    resultLabel.Text = result;
                    MarkChanged();
                }
                catch (Exception ex)
                {
                    BelviVo.Helper.ExceptionHandler(ex, false, null);
                    resultLabel.Text = lyn.QeBC(162430);
                }
            };

            return BelviVo.UI.StandardLayouts.StdLayoutVLRStd(
                introLabel, nameControl, emailControl, createRequestButton, requestLabel, requestBox,
                copyButton, answerLabel, answerBox,
                BelviVo.UI.StandardLayouts.StdLayoutV(applyButton, resultLabel));
        }

        private void OnSettingChanged(object sender, object value)
        {
            MarkChanged();
        }

        /// <summary>
        /// The format template is built from resources and lyn texts first; string.Format then
        /// fills in articleNo, articleName, usage, and the variant name, which is empty for
        /// Feature.Navi. Confirming opens a lyn prefix followed by articleNo.
        /// </summary>
        internal static void lmQ(string articleNo, string articleName, QvxUserShared.User.ModuleUsageAllowed usage, Feature variant = Feature.Navi)
        {
            if (BelviVo.Helper.AskCancel(string.Format($"{LanraVia.Localization.AppResources.AccountArticleNoLicFound}{lyn.QeBC(134832)}{LanraVia.Localization.AppResources.AccountAskGotoShop}{lyn.QeBC(134862)}", articleNo, articleName, usage.ToString(), variant == Feature.Navi ? "" : variant.ToString()), null, Eto.Forms.MessageBoxDefaultButton.OK))
            {
                BelviVo.Helper.OpenApp($"{lyn.QeBC(134892)}{articleNo}");
            }
        }

        /// <summary>
        /// Same pattern as lmQ, but with the variant, article number and name as arguments. The
        /// variant is passed as the enum value itself, so Navi is not blanked here.
        /// </summary>
        internal static void DmF(string articleNo, string articleName, Feature variant = Feature.Navi)
        {
            if (BelviVo.Helper.AskCancel(string.Format($"{LanraVia.Localization.AppResources.AccountQvxVersionNeededForFunktion}{lyn.QeBC(13086)}{LanraVia.Localization.AppResources.AccountAskGotoShop}", variant, articleNo, articleName), null, Eto.Forms.MessageBoxDefaultButton.OK))
            {
                BelviVo.Helper.OpenApp($"{lyn.QeBC(134892)}{articleNo}");
            }
        }

        internal static async System.Threading.Tasks.Task smn()
        {
            // The flag is reset only for a new dialog; a call that only refocuses the open dialog
            // keeps it. OnDialogClosed saves the account only if a page handler set it since the
            // dialog was opened.
            if (dialog == null)
                changed = false;
            // Runs on every call, including calls that only refocus the open dialog.
            BelviVo.QvxApp.AccountManager.xXZ();

            if (dialog != null)
            {
                dialog.Focus();
                return;
            }

            P7p panel = new P7p();
            // A lyn prefix plus the executing assembly's version, appended to the title.
            string version = lyn.QeBC(6242) + LanraVia.HelperX.GetAssemblyVersion(System.Reflection.Assembly.GetExecutingAssembly());

            string title = LanraVia.Localization.AppResources.TextAccount + version;
            string header =
                string.Format(LanraVia.Localization.AppResources.AccountManage, BelviVo.QvxApp.OemConfig.ShopName);

            dialog = new BelviVo.UI.DialogEx(
                            title, header, panel,
                            lyn.QeBC(178488));
            dialog.ShowExtraLink(string.Format(LanraVia.Localization.AppResources.TextVisitQvShop, BelviVo.QvxApp.OemConfig.ShopName),
                    BelviVo.QvxApp.OemConfig.NBml(null));
            // Width comes from DialogWidth and height is fixed at 600.
            dialog.Size = new Eto.Drawing.Size(DialogWidth, 600);
            dialog.Resizable = true;
            dialog.HideKeepOpen();
            dialog.AbortButton.Text = LanraVia.Localization.AppResources.CloseButton;

            // Both handlers are static, so they work through the static fields rather than the
            // panel instance.
            dialog.Closed += new System.EventHandler<System.EventArgs>(OnDialogClosed);
            dialog.Closing += new System.EventHandler<System.ComponentModel.CancelEventArgs>(OnDialogClosing);

            // dialog stays set for as long as the modal dialog is open, so further smn calls
            // during this await only refocus it.
            await dialog.ShowModalAsync();
        }

        /// <summary>
        /// Runs smn on the UI thread. The returned task is discarded, so JmA does not wait for the
        /// dialog to close.
        /// </summary>
        public static void JmA()
        {
            Eto.Forms.Application.Instance.Invoke(() =>
            {
                smn();
            });
        }

        /// <summary>
        /// Does nothing unless AutomaticCheckForNewModules is set. It prompts only when the count
        /// from Em5() is positive and differs from the count last prompted about.
        /// </summary>
        internal static void tmP()
        {
            if (!BelviVo.QvxApp.Settings.General.AutomaticCheckForNewModules)
            {
                return;
            }

            int newCount = BelviVo.QvxApp.AccountManager.Em5();
            // Example: 0 does nothing and leaves lastNewModuleCount unchanged. 2 after 0 prompts
            // and stores 2, a second 2 does not prompt, and a later 1 prompts with the singular
            // text.
            if (newCount > 0 &&
                newCount != lastNewModuleCount)
            {
                lastNewModuleCount = newCount;

                string articlesText = newCount == 1 ? LanraVia.Localization.AppResources.AccountThisArticleIsNew :
                                                string.Format(LanraVia.Localization.AppResources.AccountTheseArticlesAreNew, newCount);

                // The message combines the article text with sXS(); confirming opens the dialog
                // through JmA.
                if (BelviVo.Helper.AskCancel(string.Format(LanraVia.Localization.AppResources.AccountNewArticleNotActivated, articlesText, BelviVo.QvxApp.AccountManager.sXS()), null, Eto.Forms.MessageBoxDefaultButton.OK))
                {
                    JmA();
                }
            }
        }

        /// <summary>
        /// Runs only while Em5() reports waiting modules. It calls EmH, ignores its result, then
        /// asks with the count read after that call. Answering No sets Cancel and keeps the dialog
        /// open.
        /// </summary>
        private static void OnDialogClosing(object s, System.ComponentModel.CancelEventArgs e)
        {
            if (BelviVo.QvxApp.AccountManager.Em5() > 0)
            {
                BelviVo.QvxApp.AccountManager.EmH();
                string message = string.Format(LanraVia.Localization.AppResources.AccountNotActivatedHint, BelviVo.QvxApp.AccountManager.Em5(),
                    LanraVia.Localization.AppResources.DialogCancel);
                e.Cancel = !BelviVo.Helper.AskYesNo(message, null, Eto.Forms.MessageBoxDefaultButton.OK);
            }
        }

        /// <summary>
        /// Saves only if some page marked a change. If EmH returns false, it offers to open an OEM
        /// page built by NBml. It then calls mXr and clears dialog so the next smn builds a new
        /// one.
        /// </summary>
        private static void OnDialogClosed(object s, System.EventArgs e)
        {
            if (changed)
            {
                BelviVo.QvxApp.AccountManager.Save();
            }

            if (!BelviVo.QvxApp.AccountManager.EmH())
            {
                string page = lyn.QeBC(134980);
                if (BelviVo.Helper.AskCancel(string.Format(LanraVia.Localization.AppResources.NoLicenceViewerHint, BelviVo.QvxApp.OemConfig.AppName, BelviVo.QvxApp.OemConfig.ShopName), null, Eto.Forms.MessageBoxDefaultButton.OK))
                {
                    BelviVo.Helper.OpenApp(BelviVo.QvxApp.OemConfig.NBml(page));
                }
            }

            BelviVo.QvxApp.AccountManager.mXr();

            // Cleared last, after the save and prompts, so an smn call made during those prompts
            // still finds the closing dialog.
            dialog = null;
        }
    }
}
