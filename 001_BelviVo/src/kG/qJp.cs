/*
 * Applies the active version's permissions to commands and menus. Commands register once in a
 * shared static list through nEs, and SET later hands a newly activated version to each so it can
 * update itself. CEb and SEj instead ask QvxApp.ActualVersion directly.
 */
namespace kG {
    using static LanraVia.Db.EnumsConsts;
    using BelviVo;
    using System.Collections.Generic;
    using LanraVia.Db;
    using System;
    using System.Runtime.Versioning;
    using LanraVia;
    using Eto.Forms;
	
    public class qJp {

        private static List<kJm> VersionControlledCommands = new List<kJm>();

        public static void nEs(kJm command) {
            if (!qJp.VersionControlledCommands.Contains(command)) {
                qJp.VersionControlledCommands.Add(command);
            }
        }

        public static void SET(gJ0 activatedVersion) {
            if (qJp.VersionControlledCommands != null) {
                foreach (kJm current in qJp.VersionControlledCommands) {
                    current.SetAllowed(activatedVersion);
                }
            }
        }

        /// <summary>
        /// Only Project and Drawing map to a feature. Every other datatype maps to Feature.None,
        /// which CEb checks like any feature, so under VJV it gives true.
        /// </summary>
        public static Feature DEN(eDatatypes datatype) {
            switch (datatype) {
                case eDatatypes.Project:
                    return Feature.Projects;
				
                case eDatatypes.Drawing:
                    return Feature.Drawings;
            }
            return Feature.None;
        }

        public static bool CEb(eDatatypes datatype) {
            Feature module = qJp.DEN(datatype);
            return QvxApp.ActualVersion.tBxI(module);
        }

        public static void SEj(MenuItemCollection items) {
            if (!QvxApp.OemConfig.ShowControlsNotAllowed) {
                try {
                    // Walks backwards so that RemoveAt does not shift items not yet visited.
                    for (int i = items.Count - 1; i >= 0; i--) {
                        bool flag = true;
                        kJm cmdK = items[i].Command as kJm;
                        if (cmdK != null) {
                            flag = QvxApp.ActualVersion.fBxf(cmdK.Allowed);
                        }
                        else {
                            ButtonMenuItem bmi = items[i] as ButtonMenuItem;
                            if (bmi != null) {
                                // An item without a kJm command is removed only when it is a
                                // ButtonMenuItem whose text starts with this mark.
                                flag = !bmi.Text.StartsWith("⚝");
                            }
                        }
                        if (!flag) {
                            items.RemoveAt(i);
                        }
                    }
                }
                catch (Exception) {
                }
            }
        }
    }
}
