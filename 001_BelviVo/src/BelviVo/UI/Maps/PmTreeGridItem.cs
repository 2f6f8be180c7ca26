/*
 * Provides the base tree-grid row for a mark in the map project tree. It shows a check box, and it
 * derives its label and child state from its Children collection. Checking or unchecking the row
 * sets the mark's Hidden flag. That change can cascade to child rows before the active map control
 * redraws. Subclasses such as category rows override the icon, label and visibility.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo;
using SylaNor.Maps;
using BelviVo.UI.Xplorer;
using System.Collections.ObjectModel;

namespace BelviVo.UI.Maps
{
    public class PmTreeGridItem : ListPresenterTreeItem
    {
        public PmTreeGridItem(IMarkEx markEx) : base(markEx)
        {
            CheckBoxVisible = true;
        }

        protected override Image Icon
        {
            get => GridImages.GetDefaultImageIfNoIconOrExt(MarkEx.Mark);
        }

        public override bool CanHaveTreeChildren
        {
            // If Children is not a Collection, the null-conditional makes the comparison false.
            // The setter is ignored, so this value always follows the child count.
            get => (Children as Collection<ITreeGridItem>)?.Count > 0;
            set { }
        }

        public override string NameStatus
        {
            get
            {
                // Unlike CanHaveTreeChildren, this assumes Children is a Collection. A mark named
                // "Roads" with 3 children shows "Roads (3)". Otherwise a new, non-internal mark
                // gets the localized new-text prefix in parentheses, with no space before the
                // name.
                if ((Children as Collection<ITreeGridItem>).Count > 0)
                    return Mark.Name + " (" + (Children as Collection<ITreeGridItem>).Count + ")";

                return (!StandardMaps.IsInternal(Mark) && DbHelper.IsNewMark(Mark) ? "(" + AppResources.AppBarNewText + ")" : string.Empty) + Mark.Name;
            }
        }

        public int MapcontrolId { get; set; }

        public bool CheckBoxVisible { get; set; }

        public string SortName
        {
            get
            {
                // The internal mark yields an empty sort key, which places it ahead of named marks
                // under ordinary string comparison.
                if (!(Mark.Name == ProjectManagerControl._internal))
                    return Mark.Name;

                return string.Empty;
            }
        }
                   
        public virtual bool Visible
        {
            get => !MarkEx.Hidden;
            set
            {
                MarkEx.Hidden = !value;

                var selection = new Selection();

                // Children are cascaded only when there are some and the mark is not a POI source.
                // Child marks are added to the selection only if Selection is a List<IMarkEx>.
                if ((Children as Collection<ITreeGridItem>)?.Count > 0 && !DbExtensions.IsPoiSource(MarkEx))
                {
                    foreach (PmTreeGridItem mNode in (Children as Collection<ITreeGridItem>))
                    {
                        (selection as System.Collections.Generic.List<IMarkEx>)?.Add(mNode.MarkEx);
                        mNode.MarkEx.Hidden = !value;
                    }
                    // Persists the hidden flags after the child marks were changed.
                    ProjectManagerControl.Instance.StoreMarkHiddenFlag();
                }
                else
                {
                    // make sure we redraw that layer
                    selection = new Selection(MarkEx);
                }
                // Only the active map control is updated, and it always receives SURFACIALTIES,
                // unlike the category override.
                QvxApp.MapsManager.Active.UpdateAfterChange(selection, null, WhatsChanging.SURFACIALTIES);
            }
        }
    }
}
