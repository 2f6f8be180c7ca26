/*
 * Parses and queries map feature tags. TagsList splits a comma-separated "key=value" string once
 * into parallel key and value arrays that every lookup scans for the first match, and ToInfo
 * renders the pairs as text or a small HTML page. StyleTags keeps its tags as one string searched
 * on each call, next to an id, a count and two zoom values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanraVia.Cyterix
{
    public class TagsList
    {
        int m_count;
        public int Count { [MethodImpl(MethodImplOptions.NoInlining)] get => m_count; [MethodImpl(MethodImplOptions.NoInlining)] private set => m_count = value; }

        string m_ref;
        public string AllKeyValues { [MethodImpl(MethodImplOptions.NoInlining)] get => m_ref; [MethodImpl(MethodImplOptions.NoInlining)] set => m_ref = value; }

        string[] m_keys;
        public string[] K { [MethodImpl(MethodImplOptions.NoInlining)] get => m_keys; [MethodImpl(MethodImplOptions.NoInlining)] set => m_keys = value; }
        string[] m_values;
        public string[] V { [MethodImpl(MethodImplOptions.NoInlining)] get => m_values; [MethodImpl(MethodImplOptions.NoInlining)] set => m_values = value; }

        string _all;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TagsList(string all_kvs) { Init(all_kvs); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Init(string all_kvs)
        {
            AllKeyValues = all_kvs;

            var lk = new List<string>();
            var lv = new List<string>();
            foreach (var X in all_kvs.Split(','))
            {
                if (string.IsNullOrEmpty(X)) continue;
                var kv = X.Trim().Split(new char[] { '=' }, 2);
                if (kv.Length==2 && !string.IsNullOrEmpty(kv[0]) && !string.IsNullOrEmpty(kv[1]))
                {
                    lk.Add(kv[0]); lv.Add(kv[1]);
                }
            }
            Count = lk.Count;
            K = lk.ToArray();
            V = lv.ToArray();
            // Kept for the ToInfo fallback even if AllKeyValues is reassigned.
            _all = all_kvs;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValueString(string k)
        {
            // Case-sensitive; since Init never stores an empty value, an empty result means the
            // key is absent.
            for (int i = 0; i < Count; i++) { if (K[i] == k) { return V[i]; } }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetValueInt(string k) // return 0 if nothing found
        {
            int value = 0;
            for (int i = 0; i < Count; i++) 
            { 
                if (K[i] == k)
                { 
                    int.TryParse(V[i], out value);
                    break;
                } 
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetValueFloat(string k) // return 0 if nothing found
        {
            float value = 0;
            for (int i = 0; i < Count; i++) 
            { 
                if (K[i] == k)
                { 
                    float.TryParse(V[i], out value);
                    break;
                }
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToInfo(string info_header)
        {
            List<string> urls = new List<string>();
            string s = "";
            // info_header is passed by ref, so these calls may rewrite it before it becomes the
            // first link.
            HelperX.ReplaceLinkHtml(ref info_header, "website=");
            HelperX.ReplaceLinkHtml(ref info_header, "email=");
            HelperX.ReplaceLinkHtml(ref info_header, "GoogleMaps=");

            for (int i = 0; i < Count; i++)
            {
                // if it starts with a http:// or www. make it a link

                var link = HelperX.HtmlLink(V[i], K[i] + "=" + V[i], false);
                // Pairs HtmlLink turns into a link go to urls; the rest join s, one per line.
                if (link != null)
                    urls.Add(link);
                else
                    HelperX.AddToString(ref s, Environment.NewLine, K[i] + "=" + V[i]);
            }
            if (!string.IsNullOrEmpty(info_header))
            {
                // The link text depends on whether the header contains lowercase "africa".
                urls.Insert(0, HelperX.HtmlLink(info_header, info_header.Contains("africa") ? "Tracks4Africa" : "OpenStreetMap", false));
            }
            if (urls.Count > 0)
            {
                string urlstring = string.Join("<p>", urls.ToArray());
                // Example result: "<html>a=1<br>b=2<p>link1<p>link2</html>".
                s = string.Format("<html>{0}<p>{1}</html>", s.Replace(Environment.NewLine, "<br>"), urlstring); // and make it valid html
            }

            // With no tags and no header the original string is returned.
            if (string.IsNullOrEmpty(s)) { s = _all; }
            return s;
        }
    }  // end of class

    public class StyleTags
    {
        int m_id;
        int m_count;
        float m_z0;
        float m_z1;
        string m_tagsString;

        public int Id { [MethodImpl(MethodImplOptions.NoInlining)] get => m_id; [MethodImpl(MethodImplOptions.NoInlining)] set => m_id = value; }
        public int Count { [MethodImpl(MethodImplOptions.NoInlining)] get => m_count; [MethodImpl(MethodImplOptions.NoInlining)] set => m_count = value; }
        public float Z0 { [MethodImpl(MethodImplOptions.NoInlining)] get => m_z0; [MethodImpl(MethodImplOptions.NoInlining)] set => m_z0 = value; }
        public float Z1 { [MethodImpl(MethodImplOptions.NoInlining)] get => m_z1; [MethodImpl(MethodImplOptions.NoInlining)] set => m_z1 = value; }

        public string Tags { [MethodImpl(MethodImplOptions.NoInlining)] get => m_tagsString; [MethodImpl(MethodImplOptions.NoInlining)] set => m_tagsString = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(params string[] keys)
        {
            foreach (var k in keys)
                if (Tags.IndexOf(k, 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return true;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValue(string key)
        {
            foreach (var tag in Tags.Split(' ', ','))
            {
                var kv = tag.Split('=');
                if (kv.Length == 2 && kv[0] == key)
                    return kv[1];
            }
            return string.Empty;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Tab-separated columns, each followed by a space before the tab.
            return string.Format("{0} \t{1} \t{2} \t{3} \t{4}", Id.ToString(), Count.ToString(), Z0.ToString(), Z1.ToString(), Tags);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToStringShort()
        {
            return Id.ToString() + ", " + Tags;
        }
    }
}
