/*
 * Exposes one search result as a tree grid row, deriving every column from the wrapped mark and
 * its vector; non-map marks give empty scale text and zero scale.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI.Xplorer;
using System;
using Eto.Drawing;

namespace BelviVo.Search
{
    /*
     * Represents a single row in the search tree.
     * */
    public class SearchTreeGridItem : ListPresenterItem
    {
        public SearchTreeGridItem(IMarkEx a) : base(a)
        {
        }
        protected override Image Icon => GridImages.GetDefaultImageIfNoIconOrExt(MarkEx.Mark);
        // marks items that are new:
        public override string NameStatus => (DbHelper.IsNewMark(Mark) ? $"*{AppResources.AppBarNewText} " : string.Empty) + Mark.Name;
        // database info:
        public string MapScaleFormatted => MarkEx.Mark is MapItem mi ? mi.Scale.ToString("1/0") : string.Empty;
        public int MapScale => MarkEx.Mark is MapItem mi ? mi.Scale : 0;
        /// <summary>
        /// Marks with a positive id take their source name from the database helper; others use
        /// their own source text, or empty when it is null or empty.
        /// </summary>
        public string Source => MarkEx.Mark.Id > 0 ? DbHelper.GetDatabaseName(MarkEx, true) : (!string.IsNullOrEmpty(MarkEx.Mark.Source) ? MarkEx.Mark.Source : string.Empty);

        /// <summary>
        /// Carriage returns become spaces, so "a\r\nb" becomes "a \nb".
        /// </summary>
        public string Info => !string.IsNullOrEmpty(MarkEx.Mark.Info) ? MarkEx.Mark.Info.Replace("\r", " ") : string.Empty;

        // mark or location info:
        public string Location => MarkEx.Mark is IMarkPoint imp ? Units.ToStringCoo(imp.Coordinate) : string.Empty;
        public string Distance => MarkEx.Vector != null ? MarkEx.Vector.Info : string.Empty;
        /// <summary>
        /// Yields 0 when the mark has no vector.
        /// </summary>
        public double DistanceMeter => MarkEx.Vector?.Distance ?? 0;
    }
}
