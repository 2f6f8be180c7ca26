using System;
using System.Linq;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Cyterix;


namespace LanraVia.Navlog
{
    /// <summary>
    /// Tools to use the Navlog with Poi
    /// </summary>
    public class NavlogTools
    {
        #region NAVLOG 

      /*   2 Structures
             A poi type has 2 info fields.
                • As soon as the poi has a „TYPE“ flag, it is a real navlog poi.
                • If not, but it has an „OBJGROUP“ it is an obj-navlog poi.
                • In all other cases it is a „normal“  cyterix poi. (even if it has an info string).

            • TYPE: reserved_word_for_type_of_poi
            • OBJGROUP: reserved_word_for_group_of_obj_navlog
            • NAME: string_with_obj_info
            • VALUE1:int_OR_double
            • VALUE2:int_OR_double
    */



        /* A ) Navlog 
         * 
         * 1 Brücke:--------<--------------<--------------------<-------------<--------------< 
         * TYP: Brücke 
         * VALUE1: int (3;99) [Breite in m] [0=unbekannt] [-1=gefahrlos befahrbar] 
         * VALUE2: int (15;40;99) [Tonnage in t] [0=unbekannt] [-1=gefahrlos befahrbar] 
         * 
         * 2 Kurve:---------<-------------<--------------------<-------------<---------------< 
         * TYP: Kurve 
         * VALUE1: int (10; 99) [Radius in Meter] [0=unbekannt] [-1=gefahrlos befahrbar] 
         * VALUE2: int (0) [0=keine Schleppkurve]  
      
         * 3 Durchfahrt:----<-------------<-------------------<------------<---------------< 
         * TYP: Durchfahrt 
         * VALUE1: int (2,3,4) [Breite in m] [0=unbekannt] 
         * VALUE2: int (0) [0=keine Schleppkurve]  
         * 
         * 4 Unterführung:--<-------------<-------------------<--------------<--------------< 
         * TYP: Unterfuehrung 
         * VALUE1: int (2,3,4) [Breite in m] [0=unbekannt] 
         * VALUE2: int (2,3,4) [Höhe in m] [0=unbekannt] 
         * 
         * 5 Wendemöglichkeit:--<-------------<-------------------<------------<---------------< 
         * TYP: Wendemoeglickeit 
         * VALUE1: int 
         * VALUE2: int (0) [0=keine Schleppkurve]  
         * 
         * Werte für die VALUE 1: 
         * 0: unbestimmt 
         * 1: Wendeplatte, unbeladenes Solofahrzeug: Mindestdurchmesser 12 m 
         * 2: Wendeplatte, unbeladener Gliederzug: Mindestdurchmesser 20 m 
         * 3: Wendehammer, unbeladenes Solofahrzeug: Gesamttiefe min 12 m (einschließlich vorgelagerter 
         *    Wegebreite), Breite min 5 m, Mündungsradius min 5 m nach beiden Seiten 
         * 4: Wendehammer, unbeladener Gliederzug: Gesamttiefe min 25 m (einschließlich vorgelagerter 
         *    Wegebreite), Breite min 5 m, Mündungsradius min 5 m nach beiden Seiten 
         * 5: keine Wendemöglichkeit 
         * 6: Weg Ende 
         * 
         * 6 Schranke:------<-------------<--------------------<-------------<--------------< 
         * TYP: Schranke 
         * VALUE1: int (1,2) 
         * VALUE2: int (1,2) 
         * 
         * Bemerkungen zur VALUE 1: 
         * 1: nicht verschlossen 
         * 2: verschlossen, Hinweise analog den Bemerkungen zu VALUE 2 
         * 
         * Bemerkungen zur VALUE 2 
         * 1: Sonstiger Schlüssel zu Lasten des Verwendungsnachweises 
         * 2: Dreikantschlüssel, mit Schlüsselnummer unter	00700 wird die weitere Verwendung im Rahmen des 
         *       Verwendungsnachweises gewährleistet. 
         * 
         * 7 Platz:---------<-------------<--------------------<-------------<--------------< 
         * TYP: Platz 
         * VALUE1: int bzw. float 
         * VALUE2: int bzw. float 
         * Hinweis zu Breite und Breite:Vorgabe des Radius im Direcionsmodul, nicht hier! 
         * Rad-Wendeanlage: 20,00 m 
         * Seiten-Wendeanlage: 40,00 m 
         * 
         * 8 Verkehrszeichen:-<-------------<-------------------<------------<--------------< 
         * TYP: Verkehrszeichen 
         * VALUE1: int (1, 2, 3) 
         * VALUE2: int (1, 2) 
         * 
         * Bemerkungen zur Value1: 
         * 1: Sackgasse, keine Wendemöglichkeit 
         * 2: Wendeverbot 
         * 3: Abbiegen nach rechts verboten 
         * 4: Abbiegen nach links verboten 
         * 5: Durchfahrt verboten 
         * 6: Rechtsabbiegen verboten, Abbiegeverbot beide nächsten Wege 
         * 7: Linksabbiegen verboten, Abbiegeverbotbeide nächsten Wege 
         * 8: Abbiegen nach rechts und nach links verboten 
         * 9: Einbiegerestriktion von rechts 
         * 10: Einbiegerestriktion von links 
         * 
         * Bemerkungen zur Value2: 
         * 1: Real, es ist ein Schild vorhanden 
         * 2: Virtuell, es ist kein Schild vorhanden
         * 
         * 9 Verbindungsobjekt:-<-------------<-------------------<-------------<-------------< 
         * TYP: Verbindungsobjekt 
         * VALUE1: int 
         * VALUE2: int (0) [0=keine Schleppkurve]  
         * 
         * Bemerkungen zur Value1: 
         * 1: Anbindung an öffentlichen Weg (auf kürzestem Weg) 
         * 2: Anbindung an öffentlichen Weg (auf nächste Kreuzung) 
         * 3: Anbindung an Forstweg außerhalb eigener Zuständigkeit (auf kürzestem Weg) 
         * 4: Anbindung an Forstweg außerhalb eigener Zuständigkeit (auf nächste Kreuzung) 
         * 
         * 10 Keine Kreuzung:------<-------------<-------------------<------------<-----------< 
         * TYP: Keine_Kreuzung 
         * VALUE1: int (0) 
         * VALUE2: int (0) [0=keine Schleppkurve]  
         * 
         * 11 Furt---------<------------<--------------------<--------------<--------------< 
         * TYP: Furt 
         * VALUE1: int (10;21;99) [Breite in m; 10 wie Kurve @50%] [0=unbekannt]  
         * VALUE2: int (10;99) [Radius in Meter] [0=unbekannt] [-1=gefahrlos befahrbar] 
         * VALUE3: int (0) [0=keine Schleppkurve]  
         * 
         * 
         * B) Obj-Navlog 
         * 
         * 1 Objektname / Typ 
         * 
         * TYP: OBJ_NAVLOG 
         * Einträge in NAME: string text 
         * Einträge in VALUE1 sind Zahlen (1;2;3;4;5;6;7;8;9;99) 
         *   1: Forst
         *   2: Holzindustrie
         *   3: Rettungspunkt
         *   4: Holzlagerplatz
         *   5: Verladen
         *   6: Transportbetrieb
         *   7: Lohnunternehmer
         *   8: Reserviert
         *   9: Sonstiges
         * Beschreibung in VALUE2 (string)
         
         */

        public static IMarkEx ToInfoWaypointEx(Poi poi, RenderThemeEx renderthemeex)
        {
            // A poi with neither TYPE nor OBJGROUP keeps both strings empty and only gets its icon
            // and position.
            string description = "";
            string title = "";

            // Info is read as comma-separated "KEY:VALUE" pairs. A part without exactly one colon
            // is dropped, so a value holding a colon or comma is lost. A repeated key makes
            // ToDictionary throw.
            var napa = poi.Info.Split(',')
                .Select(part => part.Split(':'))
                .Where(part => part.Length == 2)
                .ToDictionary(sp => sp[0]?.Trim(), sp => sp[1]?.Trim());

            // Navlog-Typ vorhanden -----------------------------
            if (napa.ContainsKey("TYPE"))
            {
                Navlog_Type type = Navlog_Type.none;
                // An unknown TYPE leaves the type at none, so the title becomes "none" and no
                // branch below adds a description.
                Enum.TryParse<Navlog_Type>(napa["TYPE"], out type);

                // The indexer throws KeyNotFoundException when a TYPE poi lacks VALUE1 or VALUE2,
                // even for types that never read these values.
                var val1 = napa["VALUE1"];
                var val2 = napa["VALUE2"];
                title = type.ToString();

                if (type == Navlog_Type.Bruecke)
                {
                    // Zero means unknown and -1 means passable without danger, so only positive
                    // values are shown. Example: "VALUE1:3, VALUE2:40" gives "Breite 3m, Tonnage
                    // 40t".
                    if (double.TryParse(val1, out var number) && number > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Breite " + number + "m");
                    }

                    if (double.TryParse(val2, out var number2) && number2 > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Tonnage " + number2 + "t");
                    }

                }
                else if (type == Navlog_Type.Kurve)
                {
                    if (double.TryParse(val1, out var number) && number > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Kurvenradius " + number + "m");
                    }

                    // VALUE2 is only shown as a flag; its size is not printed.
                    if (double.TryParse(val2, out var number2) && number2 > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Fahrbahnverbreiterung vorhanden");
                    }

                }
                else if (type == Navlog_Type.Durchfahrt)
                {
                    if (double.TryParse(val1, out var number) && number > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Breite " + number + "m");
                    }

                }
                else if (type == Navlog_Type.Unterfuehrung)
                {
                    if (double.TryParse(val1, out var number) && number > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Breite " + number + "m");
                    }

                    if (double.TryParse(val2, out var number2) && number2 > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Höhe " + number2 + "m");
                    }

                }
                else if (type == Navlog_Type.Wendemoeglickeit)
                {

                    // For turning places the description text also becomes the title. A code
                    // outside 0 to 6 gives an empty title.
                    if (Int32.TryParse(val1, out var number))
                    {
                        if (number == 0) { HelperX.AddToString(ref description, ", ", "Wendemöglickeit unbestimmt"); }
                        if (number == 1) { HelperX.AddToString(ref description, ", ", "WPS: Wendeplatte, unbeladenes Solofahrzeug, Mindestdurchmesser 12m"); }
                        if (number == 2) { HelperX.AddToString(ref description, ", ", "WPG: Wendeplatte, unbeladener Gliederzug, Mindestdurchmesser 20m"); }
                        if (number == 3) { HelperX.AddToString(ref description, ", ", "WHS: Wendehammer, unbeladenes Solofahrzeug, Gesamttiefe mind. 12m (einschließlich vorgelagerter Wegebreite), Breite mind. 5m, Mündungsradius mind. 5m nach beiden Seiten"); }
                        if (number == 4) { HelperX.AddToString(ref description, ", ", "WHG: Wendehammer, unbeladener Gliederzug, Gesamttiefe mind. 25m (einschließlich vorgelagerter Wegebreite), Breite mind. 5m, Mündungsradius mind. 5m nach beiden Seiten"); }
                        if (number == 5) { HelperX.AddToString(ref description, ", ", "Keine Wendemöglickeit"); }
                        if (number == 6) { HelperX.AddToString(ref description, ", ", "Weg Ende"); }
                        title = description;
                    }

                }
                else if (type == Navlog_Type.Schranke)
                {
                    // val1
                    if (Int32.TryParse(val1, out var number1))
                    {
                        if (number1 == 1) { HelperX.AddToString(ref description, ", ", "Nicht verschlossen"); }
                        if (number1 == 2) { HelperX.AddToString(ref description, ", ", "Verschlossen"); }
                    }

                    // val2
                    if (Int32.TryParse(val2, out var number2))
                    {
                        if (number2 == 1) { HelperX.AddToString(ref description, ", ", "Sonstiger Schlüssel"); }
                        if (number2 == 2) { HelperX.AddToString(ref description, ", ", "Dreikantschlüssel"); }
                    }

                }
                else if (type == Navlog_Type.Platz)
                {
                    if (double.TryParse(val1, out var number1) && number1 > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Breite " + number1 + "m");
                    }

                    if (double.TryParse(val2, out var number2) && number2 > 0)
                    {
                        HelperX.AddToString(ref description, ", ", "Länge " + number2 + "m");
                    }

                }
                else if (type == Navlog_Type.Verkehrszeichen)
                {
                    // val1
                    if (Int32.TryParse(val1, out var number1))
                    {
                        // A negative code is read as its absolute value, so -3 shows the same text
                        // as 3.
                        number1 = Math.Abs(number1);    //Allow negative
                        if (number1 == 1) { HelperX.AddToString(ref description, ", ", "Sackgasse, keine Wendemöglichkeit"); }
                        if (number1 == 2) { HelperX.AddToString(ref description, ", ", "Wendeverbot"); }
                        if (number1 == 3) { HelperX.AddToString(ref description, ", ", "Abbiegeverbot nach rechts"); }
                        if (number1 == 4) { HelperX.AddToString(ref description, ", ", "Abbiegeverbot nach links"); }
                        if (number1 == 5) { HelperX.AddToString(ref description, ", ", "Durchfahrt verboten"); }
                        if (number1 == 6) { HelperX.AddToString(ref description, ", ", "Rechtsabbiegen verboten, Abbiegeverbot beide nächsten Wege"); }
                        if (number1 == 7) { HelperX.AddToString(ref description, ", ", "Linksabbiegen verboten, Abbiegeverbotbeide nächsten Wege"); }
                        if (number1 == 8) { HelperX.AddToString(ref description, ", ", "Abbiegen nach rechts und nach links verboten"); }
                        if (number1 == 9) { HelperX.AddToString(ref description, ", ", "Einbiegerestriktion von rechts"); }
                        if (number1 == 10) { HelperX.AddToString(ref description, ", ", "Einbiegerestriktion von links"); }

                        // The title is set before VALUE2 is added, so the sign or no-sign note
                        // appears only in the description.
                        title = description;
                    }

                    // val2
                    if (Int32.TryParse(val2, out var number2))
                    {
                        // Joined with ". " rather than ", " so that it reads as a separate
                        // sentence after the sign text.
                        if (number2 == 1) { HelperX.AddToString(ref description, ". ", "Real, es ist ein Schild vorhanden"); }
                        if (number2 == 2) { HelperX.AddToString(ref description, ". ", "Virtuell, es ist kein Schild vorhanden"); }
                    }

                }
                else if (type == Navlog_Type.Verbindungsobjekt)
                {
                    if (Int32.TryParse(val1, out var number1))
                    {
                        if (number1 == 1) { HelperX.AddToString(ref description, ", ", "Anbindung an öffentlichen Weg (auf kürzestem Weg)"); }
                        if (number1 == 2) { HelperX.AddToString(ref description, ", ", "Anbindung an öffentlichen Weg (auf nächste Kreuzung)"); }
                        if (number1 == 3) { HelperX.AddToString(ref description, ", ", "Anbindung an Forstweg außerhalb eigener Zuständigkeit (auf kürzestem Weg)"); }
                        if (number1 == 4) { HelperX.AddToString(ref description, ", ", "Anbindung an Forstweg außerhalb eigener Zuständigkeit (auf nächste Kreuzung)"); }
                    }

                }
                else if (type == Navlog_Type.Keine_Kreuzung)
                {
                }
                else if (type == Navlog_Type.Furt)
                {
                }

            }
            // Obj-Navlog vorhanden
            else if (napa.ContainsKey("OBJGROUP"))
            {
                // An unknown OBJGROUP leaves the type at none. A missing NAME gives null, and the
                // title then starts with a space.
                Navlog_Objtype type = Navlog_Objtype.none;
                Enum.TryParse<Navlog_Objtype>(napa["OBJGROUP"], out type);

                napa.TryGetValue("NAME", out var name);
                title = name + " " + type.ToString();

                // For object pois the whole raw info string is shown as the description.
                description = poi.Info;
            }

            var rules = renderthemeex.GetStyleRender(poi);
            var renderlst = rules.Styles.Where(s => s.IsPoi).ToList();
            // The first poi style in the matched rule gives the icon; it is null when no poi style
            // matches.
            var markicon = renderlst.FirstOrDefault();

            return new InfoWaypointEx(new Coordinate(poi.Lat, poi.Lon), title, description, markicon);
        }

        /// <summary>
        /// Check rendertheme for poi ref
        /// </summary>
        public static bool RenderThemeRuleMatch(string values, string value)
        {
            // A value of "a;b" fills d1 and d2, while a single number fills dwert. Unparsable
            // parts stay 0, and a value without a second part after ";" throws on sp[1].
            double d1 = 0;      //Breite 
            double d2 = 0;      //Tonnage
            double dwert = 0;   //Generic value

            if (value.Contains(";"))
            {
                var sp = value.Split(';');
                double.TryParse(sp[0], out d1);
                double.TryParse(sp[1], out d2);
            }
            else
            {
                double.TryParse(value, out dwert);
            }

            if (values.Contains("navlog_steigung_bis_15"))
            {
                // Slope and gradient classes use dwert. A "width;tonnage" value leaves dwert at 0,
                // so those classes never match it.
                return dwert > 0 && dwert < 15;
            }

            if (values.Contains("navlog_steigung_ueber_15"))
            {
                // 99 and -99 are checked on their own, but they already meet the 15 bounds.
                return dwert >= 15 || dwert == 99;
            }
            
            if (values.Contains("navlog_gefaelle_bis_15"))
            {
                return dwert < 0 && dwert > -15;
            }
            
            if (values.Contains("navlog_gefaelle_ueber_15"))
            {
                return dwert <= -15 || dwert == -99;
            }


            // Bridge classes use d1 as width in metres and d2 as tonnage. Example: "3;40" matches
            // keine (no restriction), "4;20" matches geringe (slight), and "2;40" matches starke
            // (strong).
            if (values.Contains("navlog_bruecke"))
            {
                // Unknown (0) and safely passable (-1) values count as keine; geringe matches only
                // when neither b1 nor b2 is true.
                bool b1 = (d1 > 0 && d1 < 3) || d1 == 99 || (d2 > 0 && d2 < 15) || d2 == 99;
                bool b2 = (d1 >= 3 && d1 != 99 || d1 == 0 || d1 == -1) && (d2 == 0 || d2 == -1 || d2 >= 40 && d2 != 99);
                bool b3 = !b1 && !b2;

                // The more specific names are tested in a fixed order; a values string with no
                // bridge subtype returns false.
                if (values.Contains("navlog_bruecke_keine"))
                    return b2;

                if (values.Contains("navlog_bruecke_geringe"))
                    return b3;

                if (values.Contains("navlog_bruecke_starke"))
                    return b1;
            }
            return false;
        }

        enum Navlog_Type
        {
            none,
            Bruecke,
            Kurve,
            Durchfahrt,
            Unterfuehrung,
            Wendemoeglickeit,
            Schranke,
            Platz,
            Verkehrszeichen,
            Verbindungsobjekt,
            Keine_Kreuzung,
            Furt,
        }

        enum Navlog_Objtype
        {
            none,
            Forst,
            Holzindustrie,
            Rettungspunkt,
            Holzlagerplatz,
            Verladen,
            Transportbetrieb,
            Lohnunternehmer,
            Reserviert,
            Sonstiges,
        }

        #endregion
    }
}
