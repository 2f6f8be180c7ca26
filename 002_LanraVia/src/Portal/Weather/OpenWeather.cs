using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Portal.Weather
{
    /// <summary>
    /// The weather at a place (OpenWeatherMap's forecast through OpenWeatherQVM) as a search
    /// portal: a search around a point finds one waypoint there, named after the place, with the
    /// next forecast as its info and the forecast's icon as its symbol.
    /// </summary>
    public class OpenWeather : IOnlinePortal
    {
        private static OpenWeather _instance;

        public static OpenWeather Instance()
        {
            if (_instance == null)
                _instance = new OpenWeather();
            return _instance;
        }

        public string Description => "OpenWeatherMap.org";

        public List<Category> Categories => new List<Category>()
        {
            new Category() { Key = "weather", Label = "Weather", Icon = "weather" },
        };

        public List<Category> Categories2 => null;

        public string Label2 => "";

        public async Task<SearchResults> Search(SearchJob search)
        {
            if (!Coordinate.IsCoordinateOk(search.Center))
                return new SearchResults() { ErrorMessage = Localization.AppResources.SarchErrorNoArea, Tag = search.Tag };

            var weather = await new OpenWeatherQVM().GetWeather(search.Center, eMode.Today_at_mapcursor, true);
            var forecast = weather.forecasts.FirstOrDefault();
            if (!string.IsNullOrEmpty(weather.error) || forecast == null)
                return new SearchResults() { ErrorMessage = weather.error ?? "no forecast", Tag = search.Tag };

            var wp = new Waypoint
            {
                Name = weather.place,
                Info = forecast.ToString(),
                Symbol = forecast.iconname,
                Coordinate = search.Center
            };
            return new SearchResults() { Marks = new List<IMarkEx> { new WaypointEx(wp, null) }, Tag = search.Tag };
        }
    }
}
