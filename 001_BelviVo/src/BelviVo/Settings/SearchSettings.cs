/*
 * Holds search preferences: the shared SearchParameter, where and what to search, the search
 * region and radius, how many typed characters start a search, and the search history. Each Create
 * method returns an Eto setting control bound by property name to this object or, for the result
 * limit, to Parameter. The enum group controls receive a list of values and a list of labels of
 * equal length.
 */
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia.Localization;
using LanraVia.Search;

using BelviVo.Settings.Controls;

using static LanraVia.Search.SearchParameter;

using Phx = LanraVia.Portal;
using LanraVia.Portal;

namespace BelviVo.Settings {
    public class SearchSettings {
        public bool UseAppSettings = false;

        public SearchParameter Parameter { get; set; } = new SearchParameter();

         /// <summary>
         /// These defaults are read from the static SearchParameter.AutoMap preset once, when this
         /// object is created.
         /// </summary>
         public eWhere AutoMapWhere { set; get; } = SearchParameter.AutoMap.Where;
        public eFilter AutoMapFilter { set; get; } = SearchParameter.AutoMap.Filter;

        public Phx.eSearchInWhichDbsMappage FindDbFilterMappage { get; set; } = Phx.eSearchInWhichDbsMappage.All;

        public Phx.eSearchInWhichDbs FindDbFilter { get; set; } = Phx.eSearchInWhichDbs.All;
        public Phx.eSearchDbFieldsFlags SearchDbFlags { get; set; } = Phx.eSearchDbFieldsFlags.Info | Phx.eSearchDbFieldsFlags.Name;
        public Phx.eSearchRegion FindRegionFilterMap { get; set; } = Phx.eSearchRegion.RadiusAroundMapCenter;
         public int FindRadiusMeter { get; set; } = 1000;
        public int AutoStartSearchCharacters { get; set; } = 3;

        /// <summary>
        /// Null until a history is set or loaded.
        /// </summary>
        public List<string> SearchHistory { get; set; } = null;

        /// <summary>
        /// Binds by the name "MaxResults" against Parameter, so the
        /// control looks the member up on SearchParameter.
        /// </summary>
        public Control CreateMaxResultsControl() {
            // The control keeps the Parameter instance it was given, so replacing Parameter
            // afterwards leaves the control editing the old object.
            return new NumericSettingControl<int>(AppResources.SettingMaxoutputitems, Parameter, nameof(Parameter.MaxResults));
        }

        public Control CreateAutoStartControl() {
            return new NumericStepperSettingControl(AppResources.SettingWaitBefore, this, nameof(AutoStartSearchCharacters), 0, 9999, 0, 1);
        }
        public Control CreateSearchFieldsControl() {
            // The third choice is the combined Name | Info flag, which matches the default value
            // of SearchDbFlags.
            return new EnumSettingGroupboxControl<eSearchDbFieldsFlags>(AppResources.FindWhichFields, this, nameof(SearchDbFlags), new List<eSearchDbFieldsFlags> { eSearchDbFieldsFlags.Name, eSearchDbFieldsFlags.Info, eSearchDbFieldsFlags.Name | eSearchDbFieldsFlags.Info }, new List<string> { AppResources.Names, AppResources.Properties, AppResources.Name+" + "+AppResources.Properties });
        }

        public Control CreateSearchWhereControl() {
            // Binds FindDbFilterMappage, not FindDbFilter, which no control in this class edits.
            return new EnumSettingGroupboxControl<eSearchInWhichDbsMappage>(AppResources.FindWhere, this, nameof(FindDbFilterMappage), new List<eSearchInWhichDbsMappage> { eSearchInWhichDbsMappage.All, eSearchInWhichDbsMappage.LocalDbs, eSearchInWhichDbsMappage.OnlinePortal, eSearchInWhichDbsMappage.CurrentMap },new List<string>{AppResources.TextAll, AppResources.DatabasesText, @"Internet / "+AppResources.Web, AppResources.CurrentMap });
        }

        public Control CreateSearchRegionControl() {
            // Its four regions include World and the default RadiusAroundMapCenter; the radius
            // itself, FindRadiusMeter, has no control here.
            return new EnumSettingGroupboxControl<eSearchRegion>(AppResources.FindRegion, this, nameof(FindRegionFilterMap), new List<eSearchRegion> { eSearchRegion.RadiusAroundMyLocation, eSearchRegion.RadiusAroundMapCenter, eSearchRegion.CurrentMapDetail, eSearchRegion.World },new List<string> { AppResources.FindAreaMapdetail, AppResources.FindAreaCursor, AppResources.FindAreaLocation, AppResources.FindAreaWorld });
        }
    }
}
