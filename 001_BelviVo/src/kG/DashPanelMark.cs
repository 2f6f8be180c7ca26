/*
 * Wraps a dashboard panel as a mark entry so it can sit in lists beside other map entries. The
 * constructor stores the panel and builds a Waypoint named after the panel's element, and that
 * name is what CompareTo orders by. Most other members are plain get/set pairs over private
 * fields, while Clone and Startpoint throw NotSupportedException when read.
 */
namespace kG {
    using System;
    using LanraVia.Db;
    using LanraVia.Geo;
    using LanraVia.Localization;
    using LanraVia.Maps;
    using LanraVia.Cyterix;
    using SylaNor.Maps.Dashboard;

    public class DashPanelMark : IMarkEx {


        private readonly EnumsConsts.eDatatypes _datatype;
        public IDashPanel GetPanel() {
            return _panel;
        }
        public void SetPanel(IDashPanel a) {
            this._panel = a;
        }

        /// <summary>
        /// SetPanel runs before the Waypoint is built, and pan must be non-null with a non-null
        /// Element, since Element.ToString() becomes the waypoint's Name.
        /// </summary>
        public DashPanelMark(IDashPanel pan)
        {
            this.SetPanel(pan);
            this.Mark = new Waypoint()
            {
                Name = pan.Element.ToString()
            };

        }
        public EnumsConsts.eDatatypes Datatype => this._datatype;

        public IMark Mark { get; set; }
        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly { get; }
        public Segments Track { get; set; }

        public LocationArea BoundingBox { get; }
        public VectorMap GetOrientation() {
            return this._orientation;
        }

        public void SetOrientation(VectorMap xot) {
            this._orientation = xot;
        }

        public bool Hidden { get; set; }
        public string Name2 {
            get => this._name2;
            set => this._name2 = value;
        }

        public bool NeedRecalc { get; set; }
        public long ID {
            get => this._id;
            set => this._id = value;
        }

        public LocationVector Vector {
            get => this._vector;
            set => this._vector = value;
        }

        /// <summary>
        /// Reading either member throws NotSupportedException, so callers must not clone this entry
        /// or ask it for a start point.
        /// </summary>
        public IMarkEx Clone => throw new NotSupportedException();

        public Coordinate Startpoint => throw new NotSupportedException();

        public MouseHit MouseHit {
            get => this._mouseHit;
            set => this._mouseHit = value;
        }


        public void SetVectorStart(Coordinate startpoint) {
            

        }

        /// <summary>
        /// Compares by mark name with any other mark entry.
        /// </summary>
        public int CompareTo(object a) {
            // The argument must be an IMarkEx whose Mark and Mark.Name are set; the order is that
            // of string.CompareTo on the two names, which compares by the current culture.
            return this.Mark.Name.CompareTo((a as IMarkEx).Mark.Name);
        }

        public async System.Threading.Tasks.Task Save(bool full_save) {
        }

        IDashPanel _panel;

        VectorMap _orientation; // orientation data

        string _name2;
        long _id;
        LocationVector _vector;
        MouseHit _mouseHit;
    }
}
