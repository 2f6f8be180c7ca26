/*
 * Provides the extra-information panels for the details view. `MoreInfoNone` is the base, with no
 * content and no-op `IDetails` members. The subclasses fill a `TableLayout` for database files,
 * folders and drawing entities. Each subclass reads the shared `_details._selection` in `Refresh`.
 * Only the database panel keeps state between calls: a flag set when the read-only box changes,
 * which `SaveChanges` consumes.
 */
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;

namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Used directly when the selection has nothing extra to show. Subclasses override only what
    /// they need.
    /// </summary>
    public class MoreInfoNone : Panel, IDetails
    {
        public virtual List<Command> ToolbarCommands => new List<Command>();

        public virtual void Refresh()
        {
        }
        public virtual void SaveChanges(ref WhatsChanging change)
        {
        }
    }

    public class MoreInfoDb : MoreInfoNone
    {
        LinkButton _btnShowOnDisc;
        LabelCheckbox _chkReadonly;
        DetailsControl _details;
        Label _error;

        /// <summary>
        /// Set only by a user change to the check box, so `SaveChanges` leaves file attributes
        /// untouched when the box was never used.
        /// </summary>
        bool _readonlyChanged =false;

        public MoreInfoDb(DetailsControl a)
        {
            _details = a;

            _chkReadonly = new LabelCheckbox(QvLoc.Resources.Resources7.r3012);
            _chkReadonly.OnNewValue += ChangedReadonly;

            _btnShowOnDisc = new LinkButton { Text = AppResources.TextShowOnDisc };
            _btnShowOnDisc.Click += (s, e) =>
            {
                var item = _details._selection.MarkExFirstItem.Mark as FileItem;
                var source = item.Source;
                QvxApp.CommandManager.ShowOnDisk(source);
            };

            _error = new Label();
           
            var layout = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 12),
                Spacing = new Size(3, 3),
            };

            layout.Rows.Add(_chkReadonly);
            layout.Rows.Add(_btnShowOnDisc);
            layout.Rows.Add(_error);
            base.Content = layout;
        }

        public override void Refresh()
        {
            _btnShowOnDisc.Enabled = _details._selection.IsSingleDatabase;

            // Distinct read-only states of all selected sources go to the check box. One value
            // gives a plain checked or unchecked box, and both values give a mixed state.
            var readonlyvalues = _details._selection.Select(s =>
            {
                var m = s.Mark as FileItem;
                return QvxApp.FileOperations.IsReadonly(m.Source);
            }).ToList().Distinct().ToList();

            _chkReadonly.SetState(readonlyvalues);

            // The warning text comes from the destination view model when it reports it cannot be
            // used. Otherwise the label is cleared so an earlier warning does not remain.
            var vm = _details._selection.DestViewmodel;
            if (vm != null && vm.CantUse)
            {
                _error.Text = "⚠️ " + vm.CantUseReason;
            }
            else
            {
                _error.Text = string.Empty;
            }
        }

        public override void SaveChanges(ref WhatsChanging change)
        {
            if (_readonlyChanged)
            {
                foreach (FileEx m in _details._selection)
                {
                    // Applies the check box's value to every selected file. The flag is then reset
                    // so a second save does not repeat the change.
                    m.SetReadonly(_chkReadonly.Value.Value);
                }
                _readonlyChanged = false;
            }
        }
        void ChangedReadonly(Control ctrl)
        {
            _readonlyChanged = true;
            // Marks the selection writable before notifying the details control, presumably so the
            // change is taken up for saving.
            _details._selection.ForceWritable = true;
            _details.afterChange(true);
        }

    }

    public class MoreInfoFolders : MoreInfoNone
    {
        LinkButton _btnShowOnDisc;
        DetailsControl _details;


        public MoreInfoFolders(DetailsControl a)
        {

            _details = a;

            _btnShowOnDisc = new LinkButton { Text = AppResources.TextShowOnDisc };
            _btnShowOnDisc.Click += (s, e) =>
            {
                var item = _details._selection.MarkExFirstItem.Mark as FolderItem;
                var source = (item as FileItem).Source;
                QvxApp.CommandManager.ShowOnDisk(source);
            };

            var layout = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 12),
                Spacing = new Size(3, 3),
			};

            layout.Rows.Add(_btnShowOnDisc);
            base.Content = layout;
        }

        public override void Refresh()
        {
            // Opening a folder location is possible only when exactly one folder is selected. The
            // click handler then uses the first marked item.
            _btnShowOnDisc.Enabled = _details._selection.IsSingleFolder;
        }
    }

    public class MoreInfoDrawingEntities : MoreInfoNone
    {
        Label _label;

        DetailsControl _details;

        public MoreInfoDrawingEntities(DetailsControl a)
        {

            _details = a;
            _label = new Label();
            var layout = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 12),
                Spacing = new Size(3, 3),
            };
            layout.Rows.Add(_label);
            base.Content = layout;
        }

        public override void Refresh()
        {
            // Each entity type is listed once. For example, three lines and a circle show as
            // "Line, Circle" in order of first appearance.
            var types = _details._selection.Select(s => (s.Mark as DrawingEntity).EntityType).Distinct().ToList();
            _label.Text = string.Join(", ", types);
        }
    }
}
