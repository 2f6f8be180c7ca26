using LanraVia;
using System;
using System.Collections.Generic;

namespace SylaNor.Maps.Source.Covid19
{
    internal class Localiztion
    {
        private static bool _isGerman;

        private static List<Tuple<string, string, string>> _table;

        static Localiztion()
        {
            _isGerman = HelperX.IsGerman;
            _table = new List<Tuple<string, string, string>>();
            _table.Add(new Tuple<string, string, string>(
                "InfoText",
                "Erste Infektion: {0}\nInfektionen insgesamt: {1} ({2}) \nGenesene: {3} ({4})\nToten: {5} ({6}) \nStand {7}" + System.Environment.NewLine + System.Environment.NewLine + "Überlappende, einzelne Datenpunkte öffnen sich mit einem einzelnen Fingertipp." + System.Environment.NewLine + "Die kleine Legende unten links lässt sich einklappen (einmal klicken) und verschieben.",
                "Die Daten wurden von folgenden Quellen bezogen:\n- Johns Hopkins University \n- Humanitarian Data Exchange (HDX)\n- Robert Koch Institut / Terrastat\n- Beni Hosptial, Kongo/HDX\nNicht genutzt:\n- K. Lindqvist: Open source implementation for covid-19 visualization. GitHub, 2020\n- M. Okafor: Corona response - Geocoding data from the JHU dataset. GitHub, 2020\n- Varela, et al.: Double sigmoidal curve approximation to COVID-19 cases in China. GitHub, 2020"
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
