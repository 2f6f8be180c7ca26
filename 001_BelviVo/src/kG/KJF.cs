/*
 * Turns a licence into the matching version object and compares versions. BE3 creates each of a
 * fixed list of version classes in turn and attaches the licence to the first whose article number
 * matches. USh and the fallback both come from QvxApp.OemConfig.
 */
namespace kG {
    using System.Collections.Generic;
    using System;
    using BelviVo;

    public class KJF {
        public delegate void Uez(gJ0 version);

        public static List<gJ0> USh() {
            return QvxApp.OemConfig.AllQvxVersions;
        }

        public static gJ0 BE3(W7r license) {
            if (license != null) {
                List<Type> availableVersions = new List<Type>();
                availableVersions.Add(typeof(VJM));
                availableVersions.Add(typeof(cJo));
                availableVersions.Add(typeof(VJV));
                availableVersions.Add(typeof(OJr));
                availableVersions.Add(typeof(aJO));
                availableVersions.Add(typeof(zJg));
                availableVersions.Add(typeof(nJS));
                availableVersions.Add(typeof(nJc));
                availableVersions.Add(typeof(uJ4));

                // The first type that matches wins, so the order of this list decides between
                // candidates.
                foreach (Type t in availableVersions) {
                    gJ0 version = (gJ0)Activator.CreateInstance(t);
                    if (uAF.BVj(version.QvArticleNo, license.QvArticleNo)) {
                        version.iBxy(license);
                        return version;
                    }
                }
            }
            // A null licence, or one that no listed type matches, gives the OEM configuration's
            // None version.
            return QvxApp.OemConfig.None;
        }

        public static bool eEz(gJ0 version1, gJ0 version2) {
            if (version1 == null || version2 == null) {
                return false;
            }
            // Compares by text, so two objects of one tier are unequal when their ToString appends
            // different licence identities.
            return version1.ToString() == version2.ToString();
        }
    }
}
