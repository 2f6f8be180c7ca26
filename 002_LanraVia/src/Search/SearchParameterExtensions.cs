namespace LanraVia.Search
{
    public static class SearchParameterExtensions
    {
        /// <summary>
        /// The key under which the account holds the access to a search source: the source's
        /// name, for a combination the names of its sources joined by commas.
        /// </summary>
        public static string ToAccountKey(this SearchParameter.eWhere where)
        {
            return where.ToString();
        }
    }
}
