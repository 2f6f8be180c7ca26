/*
 * Looks up user-interface strings from a small fixed table, choosing German or English. The
 * language is read once, when the type is first used, so a later change to HelperX.IsGerman has no
 * effect.
 */
using LanraVia;
using System;
using System.Collections.Generic;

namespace SylaNor.Maps.Source.Covid19
{
    internal class Localization
    {
        private static bool _isGerman;

        /// <summary>
        /// Each entry holds a key, the German text and the English text.
        /// </summary>
        private static List<Tuple<string, string, string>> _table;

        static Localization()
        {
            _isGerman = HelperX.IsGerman;
            _table = new List<Tuple<string, string, string>>();
            // The InfoText format uses placeholders {0} to {7}, so callers formatting it must pass
            // eight arguments.
            _table.Add(new Tuple<string, string, string>(
                "InfoText",
                "Erste Infektion: {0}\nInfektionen insgesamt: {1} ({2}) \nGenesene: {3} ({4})\nToten: {5} ({6}) \nStand {7}" + System.Environment.NewLine + System.Environment.NewLine + "Überlappende, einzelne Datenpunkte öffnen sich mit einem einzelnen Fingertipp." + System.Environment.NewLine + "Die kleine Legende unten links lässt sich einklappen (einmal klicken) und verschieben.",
                "First infection: {0}\nTotal infections: {1} ({2}) \nRecovered: {3} ({4})\nDeaths: {5} ({6}) \nAs of {7}" + System.Environment.NewLine + System.Environment.NewLine + "Overlapping, single data points open with a single tap." + System.Environment.NewLine + "The small legend at the bottom left can be collapsed (click once) and moved."
                ));
            _table.Add(new Tuple<string, string, string>(
                "File"
                ,"Die Daten stammen aus den folgenden Quellen:"
                ,"The data is gleaned from the following sources:"
                ));
            _table.Add(new Tuple<string, string, string>(
                "Confirmed"
                , "Bestätigte Infektionen"
                , "Confirmed cases"
                ));
            _table.Add(new Tuple<string, string, string>(
                "All"
                , "alle"
                , "all"
                ));
            _table.Add(new Tuple<string, string, string>(
                "Recovered"
                , "Genesene"
                , "Recovered"
                ));
            _table.Add(new Tuple<string, string, string>(
                "Deaths"
                , "Todesfälle"
                , "Deaths"
                ));
            _table.Add(new Tuple<string, string, string>(
                 "Cases"
                 , "Infektionen"
                 , "Cases"
                 ));
        }

        /// <summary>
        /// Matches the key with EqualCaseInvariant and takes the first match. An unknown key is
        /// returned unchanged, so missing entries show their key text.
        /// </summary>
        internal static string Text(string key)
        {
            Tuple<string, string, string> tuple = _table.Find((Tuple<string, string, string> t) => t.Item1.EqualCaseInvariant(key));
            if (tuple == null)
            {
                return key;
            }
            if (_isGerman)
            {
                return tuple.Item2;
            }
            return tuple.Item3;
        }
    }
}
