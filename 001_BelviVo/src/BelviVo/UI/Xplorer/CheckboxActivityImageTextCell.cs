/*
 * Builds the control for one list row: a horizontal strip with the item's image, then controls
 * chosen by the item's kind, then a word-wrapping label. Connection items get a check box and a
 * spinner, GPS device list items get only a spinner, and other items get just image and text.
 * Every binding is one way, so the cell shows item state but never writes it back. OnGetIdentifier
 * keys each cell by the item's UID because layouts differ between rows.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;

namespace BelviVo.UI.Xplorer
{
    public class CheckboxActivityImageTextCell : CustomCell
    {
        protected override Eto.Forms.Control OnCreateCell(CellEventArgs onCreateCell)
        {
            StackLayout stackLayout = new Eto.Forms.StackLayout { Orientation = Eto.Forms.Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Top, Padding = new Eto.Drawing.Padding(1, 1, 0, 0), Spacing = 3, AllowDrop=true };
            Eto.Forms.ImageView imageView = new Eto.Forms.ImageView { AllowDrop=true };
            imageView.BindDataContext<Eto.Drawing.Image>(ListPresenter.ImagePropertyName, ListPresenter.ItemImagePropertyName, DualBindingMode.OneWay);
            stackLayout.Items.Add(new StackLayoutItem(imageView, VerticalAlignment.Stretch, false));

            // MarkEx is null when the row item is not a ListPresenterItem, which skips both
            // branches and leaves only image and text.
            var mEx = (onCreateCell.Item as ListPresenterItem)?.MarkEx;
            if (mEx is LanraVia.Db.ConnectionEx cEx)
            {
                var chk = new CheckBox { };
                // A connection whose mark is a GPS device starts ticked and cannot be toggled by
                // the user.
                if (cEx.Mark is LanraVia.Db.GpsDevice)
                {
                    chk.Checked = true;
                    chk.Enabled = false;
                }
                chk.BindDataContext<bool>(ListPresenter.IsCheckedPropertyName, ListPresenter.ItemIsCheckedPropertyName, DualBindingMode.OneWay, false, false);
                stackLayout.Items.Add(new StackLayoutItem(chk, VerticalAlignment.Stretch, false));

                // The spinner is created hidden and stopped, and both its running state and its
                // visibility follow the same data-context property, so it appears only while it
                // spins.
                Eto.Forms.Spinner spn = new Eto.Forms.Spinner { Enabled = false, Visible = false,Height=20 };
                spn.BindDataContext<bool>(ListPresenter.IsRunningPropertyName, ListPresenter.IsBlinkingPropertyName, DualBindingMode.OneWay, false, false);
                spn.BindDataContext<bool>(ListPresenter.IsVisiblePropertyName, ListPresenter.IsBlinkingPropertyName, DualBindingMode.OneWay, false, false);
                stackLayout.Items.Add(new StackLayoutItem(spn, VerticalAlignment.Stretch, false));
            }
            else if (mEx is LanraVia.Gps.GpsDeviceListEx)
            {
                Eto.Forms.Spinner spn = new Eto.Forms.Spinner { Enabled = false, Visible = false, Height = 20 };
                spn.BindDataContext<bool>(ListPresenter.IsRunningPropertyName, ListPresenter.IsBlinkingPropertyName, DualBindingMode.OneWay, false, false);
                spn.BindDataContext<bool>(ListPresenter.IsVisiblePropertyName, ListPresenter.IsBlinkingPropertyName, DualBindingMode.OneWay, false, false);
                stackLayout.Items.Add(new StackLayoutItem(spn, VerticalAlignment.Stretch, false));
            }

            Eto.Forms.Label lbText = new Eto.Forms.Label { Wrap = Eto.Forms.WrapMode.Word, AllowDrop = true };
            lbText.BindDataContext<string>(ListPresenter.ColumnTextPropertyName, ListPresenter.ColumnTextPropertyName + "0", DualBindingMode.OneWay);
            // Only this item expands, which gives the label the width left after the fixed-size
            // controls.
            var panel = new Eto.Forms.Panel { Content = lbText, AllowDrop = true };
            stackLayout.Items.Add(new StackLayoutItem(panel, VerticalAlignment.Stretch, true));
            return stackLayout;
        }

        protected override string OnGetIdentifier(CellEventArgs cellArgs)
        {
            // Items that are not a ListPresenterItem, or that have no mark, return null and get no
            // per-item identifier.
            if (!(cellArgs.Item is ListPresenterItem listItem))
                return null;
            var mEx = listItem.MarkEx;
            if (mEx == null)
                return null;
            return mEx.UidString();
        }
    }
}
