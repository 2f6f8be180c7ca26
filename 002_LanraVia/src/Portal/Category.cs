/*
 * Describes one point-of-interest category offered by a portal: a key, a display label, an icon
 * and whether it is visible by default. It also carries four flags that mark the key as one of the
 * special PoiGroup values. Only the two parameterized constructors compute these flags, so an
 * instance built empty and filled through setters keeps all four false.
 */
using System;
using Newtonsoft.Json;
using LanraVia.Navi;

namespace LanraVia.Portal {
    public class Category {
        public string Key { get; set; }

        [Obsolete]
        public string Hint { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public bool DefaultVsisible { get; set; }

        public Category() {
        }

        public Category(string key, string label, string icon, bool defaultsilible = false) {
            Key = key;
            Label = label;
            Icon = icon;
            DefaultVsisible = defaultsilible;
            // The key is compared with the exact enum member name, case included, so a key of
            // "Places" sets IsPlace.
            IsPlace = Key == Cyterix.PoiGroup.Places.ToString();
            IsQVWP = Key == Cyterix.PoiGroup.QVWP.ToString();
            IsSurface = Key == Cyterix.PoiGroup.Road_Surface.ToString();
            IsPetrol = Key == Cyterix.PoiGroup.Petrol.ToString();
        }

        public bool IsPetrol { get; private set; }

        public bool IsPlace { get; private set; }

        public bool IsQVWP { get; private set; }

        public bool IsSurface { get; private set; }

        public Category(Cyterix.PoiGroup poigroup, string icon, bool defaultsilible = false) {
            Key = poigroup.ToString();
            Label = Localization.LocalizedStrings.LocalizeEnum(poigroup);
            Icon = icon;
            DefaultVsisible = defaultsilible;
            IsPlace = Key == Cyterix.PoiGroup.Places.ToString();
            IsQVWP = Key == Cyterix.PoiGroup.QVWP.ToString();
            IsSurface = Key == Cyterix.PoiGroup.Road_Surface.ToString();
            IsPetrol = Key == Cyterix.PoiGroup.Petrol.ToString();
        }

        /// <summary>
        /// Falls back to Key when Label is null or empty. For example, Label "" with Key "Petrol"
        /// displays "Petrol".
        /// </summary>
        public override string ToString() {
            if (!string.IsNullOrEmpty(Label)) {
                return Label;
            }

            return Key;
        }

        /// <summary>
        /// Equality depends only on Key. A non-Category argument yields a null Key, so it matches a
        /// category whose Key is null.
        /// </summary>
        public override bool Equals(object obj) {
            return Key == (obj as Category)?.Key;
        }
    }
}
