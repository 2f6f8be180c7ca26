/*
 * Builds a list cell with an image, a check box and a word-wrapping label in one horizontal row,
 * all bound to the row's data context. The check box holds the only two-way binding, so ticking it
 * writes back to the item, while the image and text are display only. There is no identifier
 * override, so every row shares this one layout.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
    public class CheckboxImageTextCell : CustomCell
    {
        protected override Eto.Forms.Control OnCreateCell(CellEventArgs onCreateCell)
        {
            var chk = new CheckBox { };
            // The checked state binds to the visibility property name rather than the checked one,
            // both ways, so a tick shows or hides the row's layer.
            chk.BindDataContext<bool>(ListPresenter.IsCheckedPropertyName, ListPresenter.IsVisiblePropertyName, DualBindingMode.TwoWay, false, false);
            chk.BindDataContext<bool>(ListPresenter.IsVisiblePropertyName, ListPresenter.DescriptionPropertyName, DualBindingMode.OneWay, false, false);

            Eto.Forms.ImageView iv = new Eto.Forms.ImageView();
            iv.BindDataContext<Eto.Drawing.Image>(ListPresenter.ImagePropertyName, ListPresenter.ItemImagePropertyName, DualBindingMode.OneWay);
            Eto.Forms.Label lbText = new Eto.Forms.Label { Wrap = Eto.Forms.WrapMode.Word };
            lbText.BindDataContext<string>(ListPresenter.ColumnTextPropertyName, ListPresenter.ColumnTextPropertyName+"0", DualBindingMode.OneWay);

            // The strip settings match CheckboxActivityImageTextCell, but nothing here accepts
            // drops.
            var sl = new Eto.Forms.StackLayout { Orientation = Eto.Forms.Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Top, Padding = new Eto.Drawing.Padding(1, 1, 0, 0), Spacing = 3 };
            sl.Items.Add(new StackLayoutItem(iv, VerticalAlignment.Stretch, false));
            sl.Items.Add(new StackLayoutItem(chk, VerticalAlignment.Stretch, false));
            // Only the label expands, taking the width left after the image and check box.
            sl.Items.Add(new StackLayoutItem(lbText, VerticalAlignment.Stretch, true));
            return sl;
        }
    }
}
