/*
 * Shows a modal dialog in which the user picks one of three kinds of new map, then builds the
 * matching map items and returns them as a Selection. The choice is bound to a static settings
 * object, so it carries over between calls. All the work happens inside the OK callback. The file
 * import option hands off to the active explorer's import command and adds nothing to the result.
 * The other two options each wrap one new map with DbHelper.NewMarkEx and attach it to the
 * destination.
 */
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Tiles;
using BelviVo.Settings.Controls;
using ZensaLix.Cloud;
using SylaNor.Maps;
using SylaNor.Maps.Source;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class AddMap
    {
        #region create new maps

        private enum NewMapOtion
        {
            ImportSingleMapFromFile = 1,
            WebTileMapLocalFolder = 2,
            WebTileMapOnline = 3
        }

        private class AddMapSettings
        {
            public NewMapOtion Option { get; set; }
        }

        /// <summary>
        /// Static, so the last chosen option is kept for the next call within the process. Its
        /// Option starts at 0, which matches none of the branches in Dialog.
        /// </summary>
        static AddMapSettings settings = new AddMapSettings();

        public async static Task<Selection> Dialog(Selection destination)
        {
            var newmaps = new Selection();

            // Binds by the property name "Option", so renaming that property breaks the binding;
            // the value list and the label list are paired by position.
            var p = new EnumSettingGroupboxControl<NewMapOtion>(AppResources.TypeOfMap, settings, "Option",
                new List<NewMapOtion>{NewMapOtion.ImportSingleMapFromFile, NewMapOtion.WebTileMapLocalFolder, NewMapOtion.WebTileMapOnline},
    new List<string> { AppResources.enum_NewMapOtion_ImportSingleMapFromFile, AppResources.enum_NewMapOtion_WebTileMapLocalFolder, AppResources.enum_NewMapOtion_WebTileMapOnline });

            var chk = new Eto.Forms.CheckBox { Text = "Direct to mbtiles", Checked = false, ToolTip = "if you want to create mbtiles database, Please ensure that the folder contains the tilemapresource.xml file!" };
            var cont = StandardLayouts.StdLayoutVLRStd(p, chk);

            await new DialogEx(AppResources.CreateNewMap, AppResources.SelectTypeOfMap, cont, AppResources.Ok, () =>
            {
                try
                {
                    if (settings.Option == NewMapOtion.ImportSingleMapFromFile)
                    {
                        QvxApp.XplorerManager.Active.ImportCommand.Execute();
                    }
                    else if (settings.Option == NewMapOtion.WebTileMapLocalFolder)
                    {
                        var folder = SelectFolderDialogEx.Show(FileDialogPurpose.ImportWebTilesLocal, AppResources.SelectRootTiles, null, QvxApp.MainWindow);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            // The checkbox state is passed to Import; a null result leaves newmaps
                            // empty.
                            var map = new LocalWebTileManager(null).Import(folder, chk.Checked.Value);
                            if (map != null)
                            {
                                newmaps.Add(DbHelper.NewMarkEx(map, destination.DestViewmodel));
                            }
                        }

                    }
                    else if (settings.Option == NewMapOtion.WebTileMapOnline)
                    {
                        var map = new MercatorTileMapSource().CreateTemplateMapItem();
                        if (map != null)
                        {
                            newmaps.Add(DbHelper.NewMarkEx(map, destination.DestViewmodel));
                        }
                    }

                    foreach (var mapitem in newmaps)
                    {
                        // Files every new mark under the destination's first item by copying that
                        // item's Id into IdCat.
                        mapitem.Mark.IdCat = destination.MarkFirstItem.Id;
                    }
                }
                catch (Exception ex)
                {
                    Helper.ExceptionHandler(ex);
                }
            }).ShowModalAsync();

            return newmaps;
        }


        #endregion

    }
}
