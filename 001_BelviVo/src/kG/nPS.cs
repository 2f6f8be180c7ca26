/*
 * Defines product editions that implement gJ0. Each reports a name, an article number, the licence
 * attached through iBxy and three count limits (MaxCountDbs, OBxi, LBx1). Through the two tBxI
 * overloads, each also answers whether a plugin name or a Feature is allowed. Most editions deny
 * the features in a private list and allow the rest, and subclasses widen a tier by overriding
 * tBxI to return true. NJ1 builds on oJI, which builds on iJn, and VJM, uJ4, cJo, aJO and zJg
 * build on VJV, some through OJr or nJc, so only members declared virtual in a base can be
 * replaced. nJi is separate and owns an AppKit OpenGL context.
 */
namespace kG {
    using System.Collections.Generic;
    using System.Runtime;
    using System.Runtime.Versioning;
    using System;
    using System.Security;

    /// <summary>
    /// Inherits oJI's limits of 99, 9 and 9 and its allow-everything checks, and changes only the
    /// name and the literal article number.
    /// </summary>
    public class NJ1 : oJI {
        private string _Name = "Ultimate QV+NZ";
        private string _QvArticleNo = "136672";
        public override string Name {
            get {
                return this._Name;
            }
        }
        public override string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        public override string ToString() {
            // The null-conditional call makes a missing licence format as an empty argument
            // instead of throwing.
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// Raises iJn's limits and lifts every restriction by overriding its virtual members. Its
    /// private fields do not replace iJn's fields of the same names; the new values take effect
    /// only because the getters that read them are overrides.
    /// </summary>
    public class oJI : iJn {
        private int _MaxCountDbs = 99;
        private int _MaxCountRts = 9;
        private int _MaxCountTrs = 9;
        private string _Name = lyn.QeBC(138402);
        /// <summary>
        /// Field initialisers run on each construction, so uS7's platform check is made once per
        /// instance.
        /// </summary>
        private string _QvArticleNo = oJI.uS7();
        /// <summary>
        /// Picks one article number on Android and another on every other platform.
        /// </summary>
        public static string uS7() {
            return (!LanraVia.PlatformDependant.IsAndroid ? lyn.QeBC(138370) : lyn.QeBC(138386));
        }
        public override int MaxCountDbs {
            get {
                return this._MaxCountDbs;
            }
        }
        public override int OBxi() {
            return this._MaxCountRts;
        }
        public override int LBx1() {
            return this._MaxCountTrs;
        }
        public override string Name {
            get {
                return this._Name;
            }
        }
        public override string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        /// <summary>
        /// Replaces iJn's deny lists: every plugin name and every Feature is allowed, Feature.None
        /// included.
        /// </summary>
        public override bool tBxI(string pluginName) {
            return true;
        }
        public override bool tBxI(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// Holds only VSR, which chooses between two strings by the same Android check that uS7 and DSf
    /// use.
    /// </summary>
    public class AJ3 {
        public static string VSR() {
            return (!LanraVia.PlatformDependant.IsAndroid ? lyn.QeBC(138460) : lyn.QeBC(138476));
        }
    }
    /// <summary>
    /// Base tier with limits of 3, 3 and 3 that denies the fifteen features in _ModulesNotAllowed.
    /// Its getters and tBxI overloads are virtual so that oJI and NJ1 can replace them.
    /// </summary>
    public class iJn : gJ0 {
        private int _MaxCountDbs = 3;
        private int _MaxCountRts = 3;
        private int _MaxCountTrs = 3;
        private string _Name = lyn.QeBC(138524);
        private string _QvArticleNo = iJn.DSf();
        private string _Edition;
        private W7r _License;
        /// <summary>
        /// Starts empty and nothing in this class adds to it, so tBxI(string) returns true for
        /// every plugin name.
        /// </summary>
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>(new Feature[] {
            Feature.WeatherYRNO,
            Feature.RoadSurface,
            Feature.OfflineElevations,
            Feature.Projects,
            Feature.PoisAlongRoute,
            Feature.TravelExpenses,
            Feature.QvPhoto,
            Feature.RouteOptimization,
            Feature.Max99,
            Feature.Trip,
            Feature.ExtentedTrackEditing,
            Feature.EditDefaultStyle,
            Feature.Stau,
            Feature.Petrolprices,
            Feature.CloudSync
        });
        public static string DSf() {
            return (!LanraVia.PlatformDependant.IsAndroid ? lyn.QeBC(138492) : lyn.QeBC(138508));
        }
        public virtual int MaxCountDbs {
            get {
                return this._MaxCountDbs;
            }
        }
        public virtual int OBxi() {
            return this._MaxCountRts;
        }
        public virtual int LBx1() {
            return this._MaxCountTrs;
        }
        public virtual string Name {
            get {
                return this._Name;
            }
        }
        public virtual string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        public string rBxV() {
            return this._Edition;
        }
        public W7r DBxr() {
            return this._License;
        }
        /// <summary>
        /// Stores the value as given. After a null, DBxr returns null, which this class's ToString
        /// tolerates.
        /// </summary>
        public void iBxy(W7r value) {
            this._License = value;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public virtual bool tBxI(string pluginName) {
            return !this.GetPluginsNotAllowed().Contains(pluginName);
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        /// <summary>
        /// A lookup in the deny list: Feature.Projects gives false, while an unlisted feature such
        /// as Feature.Basic gives true.
        /// </summary>
        public virtual bool tBxI(Feature module) {
            return !this.GetModulesNotAllowed().Contains(module);
        }
        /// <summary>
        /// Every edition class here answers true. qJp.SEj calls this to decide whether a menu
        /// command stays visible.
        /// </summary>
        public bool fBxf(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// Tier that sets OBxi and LBx1 to 1 and denies 36 features, Max99 and Max3 among them. None of
    /// its members are virtual, so a subclass could only hide them, not override them.
    /// </summary>
    public class eJ6 : gJ0 {
        private string _QvArticleNo;
        private string _Edition;
        private W7r _License;
        private int _MaxCountDbs;
        private int _MaxCountRts = 1;
        private int _MaxCountTrs = 1;
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>(new Feature[] {
            Feature.PlanningRts,
            Feature.Tracknavigation,
            Feature.RoutingOptionsFull,
            Feature.RouteOptimization,
            Feature.Traffic,
            Feature.OfflineMaps,
            Feature.OfflineRouting,
            Feature.ShareData,
            Feature.ShareLocation,
            Feature.Weather,
            Feature.WeatherYRNO,
            Feature.PM,
            Feature.RoundTrips,
            Feature.RouteOptionCurvy,
            Feature.RoadSurface,
            Feature.AlternativeRoutes,
            Feature.Tracklogs,
            Feature.Max99,
            Feature.Max3,
            Feature.ImportGpx,
            Feature.ImportOther,
            Feature.ExportGpx,
            Feature.ExportOther,
            Feature.SearchFull,
            Feature.Projects,
            Feature.QvPhoto,
            Feature.Trip,
            Feature.ExtentedTrackEditing,
            Feature.EditDefaultStyle,
            Feature.GoogleMaps,
            Feature.TravelExpenses,
            Feature.PoisAlongRoute,
            Feature.OfflineElevations,
            Feature.Stau,
            Feature.Petrolprices,
            Feature.CloudSync
        });
        /// <summary>
        /// The name is returned fixed rather than stored, and ToString returns it alone, with no
        /// licence identity.
        /// </summary>
        public string Name {
            get {
                return lyn.QeBC(138580);
            }
        }
        public string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        public string rBxV() {
            return this._Edition;
        }
        public W7r DBxr() {
            return this._License;
        }
        public void iBxy(W7r value) {
            this._License = value;
        }
        public int MaxCountDbs {
            get {
                return this._MaxCountDbs;
            }
        }
        public int OBxi() {
            return this._MaxCountRts;
        }
        public int LBx1() {
            return this._MaxCountTrs;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public bool tBxI(string pluginName) {
            return !this.GetPluginsNotAllowed().Contains(pluginName);
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        public bool tBxI(Feature module) {
            return !this.GetModulesNotAllowed().Contains(module);
        }
        public bool fBxf(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name;
        }
    }
    /// <summary>
    /// Sets no count limits, since all three return int.MaxValue, but denies 34 features, among
    /// them Search, Routing, Print and WriteableDbs. Its rBxV returns the same fixed string as jJ8,
    /// nJS and VJV.
    /// </summary>
    public class uJu : gJ0 {
        private string _QvArticleNo;
        private W7r _License;
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>(new Feature[] {
            Feature.ExportOther,
            Feature.OnlinePoiLayer,
            Feature.WriteableDbs,
            Feature.EditInMap,
            Feature.EditInMap2,
            Feature.PM,
            Feature.Search,
            Feature.Print,
            Feature.PlanningRts,
            Feature.Routing,
            Feature.GpsSendReceive,
            Feature.ImportGpx,
            Feature.ImportOther,
            Feature.MapExport,
            Feature.PlanningTrsWps,
            Feature.DownloadTours,
            Feature.DownloadMaps,
            Feature.GpsOnline,
            Feature.Navi,
            Feature.Live,
            Feature.Connections,
            Feature.Projects,
            Feature.MultiMapwindows,
            Feature.NetDrop,
            Feature.CalibrateMaps,
            Feature.QmvrCompiler,
            Feature.Multitracking,
            Feature.Roadbookeditor,
            Feature.ShapeFormat,
            Feature.Drawings,
            Feature.RouteOptimization,
            Feature.Traffic,
            Feature.DemShader,
            Feature.QvPhoto
        });
        public string Name {
            get {
                return lyn.QeBC(138630);
            }
        }
        public string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        public string rBxV() {
            return lyn.QeBC(138668);
        }
        public W7r DBxr() {
            return this._License;
        }
        public void iBxy(W7r value) {
            this._License = value;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public bool tBxI(string pluginName) {
            return !this.GetPluginsNotAllowed().Contains(pluginName);
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        public int MaxCountDbs {
            get {
                return int.MaxValue;
            }
        }
        public int OBxi() {
            return int.MaxValue;
        }
        public int LBx1() {
            return int.MaxValue;
        }
        public bool tBxI(Feature module) {
            return !this.GetModulesNotAllowed().Contains(module);
        }
        public bool fBxf(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name;
        }
    }
    /// <summary>
    /// Inherits from OJr, so it allows every plugin and feature and has no count limits. The static
    /// helpers build a short-term licence for it.
    /// </summary>
    public class VJM : OJr {
        /// <summary>
        /// Builds a single-use licence valid for 25 days and throws if that window is already over.
        /// The check adds one spare day: a licence created 20 days ago passes, because created plus
        /// 26 days is still ahead. One created 30 days ago throws, because created plus 26 days
        /// lies 4 days in the past.
        /// </summary>
        public static W7r zS4(int number, DateTime created) {
            W7r result = new W7r();
            result.QvArticleNo = lyn.QeBC(136672);
            // The serial puts the given number between two fixed strings, so different numbers
            // give different serials.
            result.Serial = lyn.QeBC(138710) + number.ToString() + lyn.QeBC(138738);
            result.Created = created;
            result.MaxUsage = 1;
            result.UsageDays = 25;
            if (created.AddDays((double)(result.UsageDays + 1)) < DateTime.Now) {
                throw new Exception(lyn.QeBC(138746));
            }
            return result;
        }
        /// <summary>
        /// Builds a VJM whose licence carries number 123, is created today, is already marked
        /// activated and holds a DeviceModule dated today. Because creation is today, zS4's expiry
        /// check cannot throw here.
        /// </summary>
        public static VJM OSG() {
            W7r license = VJM.zS4(123, DateTime.Today);
            license.ActivationStatus = QvxUserShared.User.ModuleActivationStatus.Activated;
            license.Activation = new DeviceModule {
                Created = DateTime.Today
            };
            VJM result = new VJM();
            result.iBxy(license);
            return result;
        }
        public override string Name {
            get {
                return lyn.QeBC(138902);
            }
        }
        public override string QvArticleNo {
            get {
                return lyn.QeBC(136672);
            }
        }
        public override string ToString() {
            // Reads DBxr() without a null check, so a licence must be attached first. OSG and
            // KJF.BE3 both attach one before returning the object.
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr().ToIdentString());
        }
    }
    /// <summary>
    /// Allows only Feature.Basic and no plugin, yet sets no count limits. Unlike the other editions
    /// it starts with a newly constructed W7r instead of null, so DBxr returns an object until iBxy
    /// is given null.
    /// </summary>
    public class jJ8 : gJ0 {
        private string _QvArticleNo;
        private W7r _License = new W7r();
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>();
        public string Name {
            get {
                return lyn.QeBC(138950);
            }
        }
        public string QvArticleNo {
            get {
                return this._QvArticleNo;
            }
        }
        public string rBxV() {
            return lyn.QeBC(138668);
        }
        public W7r DBxr() {
            return this._License;
        }
        public void iBxy(W7r value) {
            this._License = value;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public virtual bool tBxI(string pluginName) {
            // Returns false for every name without consulting the list.
            return false;
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        public bool tBxI(Feature module) {
            // An equality test, not a list lookup: Feature.Basic gives true, while Feature.None
            // and every other feature give false.
            return module == Feature.Basic;
        }
        public bool fBxf(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name;
        }
        public int MaxCountDbs {
            get {
                return int.MaxValue;
            }
        }
        public int OBxi() {
            return int.MaxValue;
        }
        public int LBx1() {
            return int.MaxValue;
        }
    }
    /// <summary>
    /// Builds on nJc but lifts its restrictions by overriding both tBxI overloads to return true.
    /// </summary>
    public class uJ4 : nJc {
        public override string Name {
            get {
                return lyn.QeBC(138996);
            }
        }
        public override string QvArticleNo {
            get {
                return lyn.QeBC(136578);
            }
        }
        public override bool tBxI(string pluginName) {
            return true;
        }
        public override bool tBxI(Feature module) {
            return true;
        }
        public override string ToString() {
            // Needs a licence attached first, since DBxr() is dereferenced directly.
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr().ToIdentString());
        }
    }
    /// <summary>
    /// Like uJ4, it keeps nJc's base but allows everything, and it reports its own name and article
    /// number.
    /// </summary>
    public class cJo : nJc {
        public override string Name {
            get {
                return lyn.QeBC(139040);
            }
        }
        public override string QvArticleNo {
            get {
                return lyn.QeBC(136640);
            }
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr().ToIdentString());
        }
        public override bool tBxI(string pluginName) {
            return true;
        }
        public override bool tBxI(Feature module) {
            return true;
        }
    }
    /// <summary>
    /// Opens every plugin and feature that VJV's five-item list would deny. VJM inherits this.
    /// </summary>
    public class OJr : VJV {
        public override string Name {
            get {
                return lyn.QeBC(138996);
            }
        }
        public override string QvArticleNo {
            get {
                return lyn.QeBC(137106);
            }
        }
        public override bool tBxI(string pluginName) {
            return true;
        }
        public override bool tBxI(Feature module) {
            return true;
        }
    }
    /// <summary>
    /// A licensed tier that KJF.BE3 picks only for a licence of its article number, which comes from the
    /// licence server alone; it allows what VJV allows. The article number holds its place until such a licence names it.
    /// </summary>
    public class aJO : VJV {
        public override string Name {
            get {
                return nameof(aJO);
            }
        }
        /// <summary>
        /// Name and article number are both the literal class name, so KJF.BE3 selects this class
        /// only when uAF.BVj accepts that text against the licence's number.
        /// </summary>
        public override string QvArticleNo {
            get {
                return nameof(aJO);
            }
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// A licensed tier that KJF.BE3 picks only for a licence of its article number, which comes from the
    /// licence server alone; it allows what VJV allows. The article number holds its place until such a licence names it.
    /// </summary>
    public class zJg : VJV {
        public override string Name {
            get {
                return nameof(zJg);
            }
        }
        /// <summary>
        /// As with aJO, the article number is the literal class name that KJF.BE3 compares.
        /// </summary>
        public override string QvArticleNo {
            get {
                return nameof(zJg);
            }
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// Stand-alone tier with no count limits that denies 23 features, from ImportOther through
    /// QvPhoto. Its ToString needs a licence attached, because it reads DBxr() directly.
    /// </summary>
    public class nJS : gJ0 {
        private W7r _License;
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>(new Feature[] {
            Feature.ImportOther,
            Feature.MapExport,
            Feature.OnlinePoiLayer,
            Feature.PlanningTrsWps,
            Feature.DownloadTours,
            Feature.DownloadMaps,
            Feature.GpsOnline,
            Feature.Navi,
            Feature.Live,
            Feature.Connections,
            Feature.Projects,
            Feature.MultiMapwindows,
            Feature.NetDrop,
            Feature.CalibrateMaps,
            Feature.QmvrCompiler,
            Feature.Multitracking,
            Feature.Roadbookeditor,
            Feature.ShapeFormat,
            Feature.Drawings,
            Feature.RouteOptimization,
            Feature.Traffic,
            Feature.DemShader,
            Feature.QvPhoto
        });
        public string Name {
            get {
                return lyn.QeBC(139114);
            }
        }
        public string QvArticleNo {
            get {
                return lyn.QeBC(136546);
            }
        }
        public string rBxV() {
            return lyn.QeBC(138668);
        }
        public W7r DBxr() {
            return this._License;
        }
        public void iBxy(W7r value) {
            this._License = value;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public bool tBxI(string pluginName) {
            return !this.GetPluginsNotAllowed().Contains(pluginName);
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        public bool tBxI(Feature module) {
            return !this.GetModulesNotAllowed().Contains(module);
        }
        public bool fBxf(Feature module) {
            return true;
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr().ToIdentString());
        }
        public int MaxCountDbs {
            get {
                return int.MaxValue;
            }
        }
        public int OBxi() {
            return int.MaxValue;
        }
        public int LBx1() {
            return int.MaxValue;
        }
    }
    /// <summary>
    /// Keeps VJV's deny list and name text but reports its own article number. Its ToString appends
    /// the licence identity. uJ4 and cJo build on it.
    /// </summary>
    public class nJc : VJV {
        public override string Name {
            get {
                return lyn.QeBC(139150);
            }
        }
        public override string QvArticleNo {
            get {
                return lyn.QeBC(136562);
            }
        }
        public override string ToString() {
            return this.Name + string.Format(lyn.QeBC(138138), this.DBxr()?.ToIdentString());
        }
    }
    /// <summary>
    /// Base for most licensed tiers: no count limits and five denied features (Multitracking,
    /// Roadbookeditor, ShapeFormat, Drawings, RouteOptimization). Name, QvArticleNo and the tBxI
    /// overloads are virtual, while the limits, rBxV and the licence accessors are shared unchanged
    /// by every subclass.
    /// </summary>
    public class VJV : gJ0 {
        private W7r _License;
        private List<string> _PluginsNotAllowed = new List<string>();
        private List<Feature> _ModulesNotAllowed = new List<Feature>(new Feature[] {
            Feature.Multitracking,
            Feature.Roadbookeditor,
            Feature.ShapeFormat,
            Feature.Drawings,
            Feature.RouteOptimization
        });
        public virtual string Name {
            get {
                return lyn.QeBC(139150);
            }
        }
        public virtual string QvArticleNo {
            get {
                return lyn.QeBC(136962);
            }
        }
        public string rBxV() {
            return lyn.QeBC(138668);
        }
        public W7r DBxr() {
            return this._License;
        }
        public void iBxy(W7r value) {
            this._License = value;
        }
        private List<string> GetPluginsNotAllowed() {
            return this._PluginsNotAllowed;
        }
        public virtual bool tBxI(string pluginName) {
            return !this.GetPluginsNotAllowed().Contains(pluginName);
        }
        private List<Feature> GetModulesNotAllowed() {
            return this._ModulesNotAllowed;
        }
        public virtual bool tBxI(Feature module) {
            return !this.GetModulesNotAllowed().Contains(module);
        }
        public bool fBxf(Feature module) {
            return true;
        }
        /// <summary>
        /// Returns the name only. Subclasses that need the licence in the text override this.
        /// </summary>
        public override string ToString() {
            return this.Name;
        }
        public int MaxCountDbs {
            get {
                return int.MaxValue;
            }
        }
        public int OBxi() {
            return int.MaxValue;
        }
        public int LBx1() {
            return int.MaxValue;
        }
    }
    /// <summary>
    /// Wraps one AppKit OpenGL context. Callers make it current with frB before drawing, present a
    /// frame with FrR and release it with Dispose.
    /// </summary>
    public class nJi : IDisposable {
        private AppKit.NSOpenGLContext context;
        public nJi() {
            // Requests a hardware-accelerated, double-buffered format with 32-bit colour, 24-bit
            // depth, 8-bit stencil and a 3.2 core profile. Each number follows the attribute it
            // sizes.
            AppKit.NSOpenGLPixelFormat nSOpenGLPixelFormat = new AppKit.NSOpenGLPixelFormat(new object[] {
                AppKit.NSOpenGLPixelFormatAttribute.Accelerated,
                AppKit.NSOpenGLPixelFormatAttribute.DoubleBuffer,
                AppKit.NSOpenGLPixelFormatAttribute.ColorSize,
                32,
                AppKit.NSOpenGLPixelFormatAttribute.DepthSize,
                24,
                AppKit.NSOpenGLPixelFormatAttribute.StencilSize,
                8,
                AppKit.NSOpenGLPixelFormatAttribute.OpenGLProfile,
                AppKit.NSOpenGLProfile.Version3_2Core
            });
            if (nSOpenGLPixelFormat == null) {
                Console.WriteLine(lyn.QeBC(139192));
            }
            this.context = new AppKit.NSOpenGLContext(nSOpenGLPixelFormat, null);
            // Syncs buffer swaps to the display's refresh.
            this.context.SwapInterval = true;
        }
        public void Dispose() {
            this.context.Dispose();
        }
        public void frB() {
            this.context.MakeCurrentContext();
        }
        public void FrR() {
            // With the double-buffered format, flushing presents the back buffer.
            this.context.FlushBuffer();
        }
    }
}
