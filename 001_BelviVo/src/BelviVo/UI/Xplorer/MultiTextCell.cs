/*
 * Shows three text fields of one item as stacked labels, with the first in bold. The three
 * data-context property names passed to the constructor decide which fields each cell displays.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
    public class MultiTextCell : CustomCell
    {
        private string _binding1, _binding2, _binding3;

        /// <summary>
        /// The names are stored as given, and each cell created later binds its labels to them one
        /// way.
        /// </summary>
        public MultiTextCell(string binding1, string binding2, string binding3)
        {
            _binding1 = binding1;
            _binding2 = binding2;
            _binding3 = binding3;
        }

        protected override Control OnCreateCell(CellEventArgs a)
        {
            // The font is bold at the default size plus one, so the first field reads as a heading
            // above the other two.
            Eto.Forms.Label label1 = new Eto.Forms.Label { Font = SystemFonts.Bold(SystemFonts.Default().Size + 1) };
            label1.BindDataContext<string>(ListPresenter.ColumnTextPropertyName, _binding1, DualBindingMode.OneWay);

            Eto.Forms.Label label2 = new Eto.Forms.Label();
            label2.BindDataContext<string>(ListPresenter.ColumnTextPropertyName, _binding2, DualBindingMode.OneWay);

            Eto.Forms.Label label3 = new Eto.Forms.Label();
            label3.BindDataContext<string>(ListPresenter.ColumnTextPropertyName, _binding3, DualBindingMode.OneWay);

            return StandardLayouts.StdLayoutVLRStd( label1, label2, label3, 1, new Eto.Drawing.Padding(0, 0, 0, 0) );
        }
    }
}
