using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Db
{
    /// <summary>
    /// The links of a mark, stored as xml in the mark's LinksXml.
    /// </summary>
    public class Links : List<Link>
    {
        public Links()
        {
        }

        public Links(IEnumerable<Link> links) : base(links)
        {
        }

        /// <summary>
        /// An empty or unreadable xml gives an empty list.
        /// </summary>
        public static Links Create(string xml)
        {
            Links links = null;
            if (!string.IsNullOrEmpty(xml))
            {
                Exception ex;
                links = HelperX.DeserialiseXmlString<Links>(xml, out ex);
            }
            return links ?? new Links();
        }

        /// <summary>
        /// A list of one link.
        /// </summary>
        public static Links Create(string text, string address)
        {
            return new Links { Link.Create(text, address) };
        }

        public static Links Create(IEnumerable<Link> links)
        {
            return new Links(links.Where(l => l != null));
        }

        /// <summary>
        /// An empty list is stored as null, like a mark that never had links.
        /// </summary>
        public string ToXml()
        {
            if (Count == 0) return null;
            Exception ex;
            return HelperX.SerialiseXmlString(this, out ex);
        }

        public bool HasJpg()
        {
            return this.Any(l => l.IsJpg);
        }

        /// <summary>
        /// Null counts as no links; the order of the links counts.
        /// </summary>
        public static bool IsSame(Links links1, Links links2)
        {
            int count1 = links1?.Count ?? 0;
            int count2 = links2?.Count ?? 0;
            if (count1 != count2) return false;
            for (int i = 0; i < count1; i++)
            {
                if (links1[i].Text != links2[i].Text || links1[i].Address != links2[i].Address) return false;
            }
            return true;
        }
    }
}
