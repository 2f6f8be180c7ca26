/*
 * Declares a GoogleApi class in the navigation namespace that has no members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using LanraVia.Geo;
using LanraVia.Db;

using System.Net.Http;
using System.Net.Http.Headers;
using LanraVia.Localization;
using LanraVia.Db.Style;

namespace LanraVia.Navi
{
    public class GoogleApi
    {

    }
}
