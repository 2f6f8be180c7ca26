/*
 * Models one drawn map shape (polygon, polyline, rectangle, circle, ellipse, corridor) as a SQLite
 * row. Its geometry lives in a Segment that is persisted only as the Points byte blob, while Links
 * and MarkStyleEx round-trip through XML string columns. Properties marked [Ignore] are computed
 * or in-memory only and are never stored. Renderers get their colour, size and flag settings
 * through GetStyles or SingleStyle, and several setters raise PropertyChanged only when the value
 * really changes.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using LanraVia.Db.Style;
using LanraVia.Geo;
using SQLite;

namespace LanraVia.Db
{
    public class DrawingEntity : IMark, IMarkPoint, IMarkStyle, System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties

        public int Color1
        {
            
            get;
            
            set;
        }

        public int Color2
        {
            
            get;
            
            set;
        }

        public int Size1
        {
            
            get;
            
            set;
        }

        public int Size2
        {
            
            get;
            
            set;
        }

        public string Symbol
        {
            
            get;
            
            set;
        }

        public int Flagstyle { get; set; }

        [Ignore]
        public MarkStyleEx MarkStyleEx
        {
            // The getter hands the stored XML and the backing field by reference to
            // DbHelper.GetFromDbXml before returning the field. The setter writes both the object
            // and its XML, so assigning a new style is what updates the persisted column.
            get { DbHelper.GetFromDbXml (MarkStyleExXml, ref _markstyleex); return _markstyleex; }
            set { _markstyleex = value; MarkStyleExXml = DbHelper.WriteToDbXml (_markstyleex); }
        }
        private MarkStyleEx _markstyleex;

        /// <summary>
        /// This string is the column SQLite stores, because MarkStyleEx itself is ignored by the
        /// mapper.
        /// </summary>
        public string MarkStyleExXml { get; set; }

        #endregion 
                  
        #region Properties IMark

        /// <summary>
        /// Auto-increment key; Clone resets it to 0 so the copy can be inserted as a new row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        [Indexed]
        public string Name
        {
            get => _name;
            set
            {
                // String equality compares by value, so assigning an identical name raises no
                // PropertyChanged event.
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        private string _name;
        /// <summary>
        /// Info
        /// </summary>
        public string Info
        {
            get => _info;
            set
            {
                if (value != _info)
                {
                    _info = value;
                    NotifyPropertyChanged("Info");
                }
            }

        }

        private string _info;
        /// <summary>
        /// Show
        /// </summary>
        [Indexed]
        public bool Visible
        {
            get => _visible;
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        private bool _visible;
        /// <summary>
        /// Selection is UI state only and is never written to the database.
        /// </summary>
        [Ignore]
        public bool Selected
        {
            get => _selected;
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }

        }
        private bool _selected;

        /// <summary>
        /// Short information
        /// </summary>
        public string Summary
        {
            get => _summary;
            set
            {
                if (value != _summary)
                {
                    _summary = value;
                    NotifyPropertyChanged("Summary");
                }
            }
        }
        private string _summary;
        /// <summary>
        /// Source of the data
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// Flags
        /// </summary>
        public int Flags { get; set; }
        /// <summary>
        /// Rating
        /// </summary>
        public int Rating { get; set; }
        /// <summary>
        /// Layer
        /// </summary>
        public int Layer { get; set; }

        public System.DateTime Datetime { get; set; }

        public System.DateTime Created { get; set; }

        public System.DateTime Modified { get; set; }

        #endregion

        #region Ignore IMark        
        /// <summary>
        /// Always returns default(DateTime) and does not look at Datetime.
        /// </summary>
        [Ignore]
        public System.DateTime DatetimeLocal
        { get { return default(System.DateTime); } }

        
        /// <summary>
        /// Returns a copy of the current 
        /// </summary>
        [Ignore]
        public IMark Clone
        {
            get
            {
                // MemberwiseClone is shallow, so the copy shares the same Segment, style and other
                // reference-type objects with the original. It also keeps the same WaysId and
                // PropertyChanged subscribers.
                IMark gvicloned =(IMark) MemberwiseClone();
                gvicloned.Id = 0;
                gvicloned.IdCat = 0;
                return gvicloned;
            }
        }   


        
        /// <summary>
        /// Get links and attachments collection
        /// </summary>
        [Ignore]
        public Links Links
        {
            // Each read builds a fresh Links object from LinksXml. Changes to the returned object
            // are not persisted until it is assigned back, and assigning null clears LinksXml.
            get => Links.Create(LinksXml);
            set => LinksXml = value?.ToXml();
        }

        public string LinksXml { get; set; }

        #endregion

        #region Properties IMarkPoint
        [Indexed]
        public int Pos { get; set; }
        /// <summary>
        /// Id of a parent
        /// </summary>
        [Indexed]
        public int IdParent { get; set; }
        /// <summary>
        /// Latitude
        /// </summary>
        [Indexed]
        public double Lat { get; set; }
        /// <summary>
        /// Longitude
        /// </summary>
        [Indexed]
        public double Lon { get; set; }
        /// <summary>
        /// Altitude
        /// </summary>
        public double Alt { get; set; }
        /// <summary>
        /// Depth
        /// </summary>
        public double Depth { get; set; }
        /// <summary>
        /// Course
        /// </summary>
        public double Course { get; set; }
        /// <summary>
        /// Speed
        /// </summary>
        public double Speed { get; set; }
        public double TotalMeters
        {
            get => _totalMeters;
            set
            {
                // Changes of 0.1 m or less are discarded entirely, not just left unannounced. For
                // example, from 100.0 a new value of 100.05 leaves the field at 100.0, while 100.2
                // is stored and raises the event.
                if (System.Math.Abs(value - _totalMeters) > 0.1)
                {
                    _totalMeters = value;
                    NotifyPropertyChanged("TotalMeters");
                }
            }
        }
        private double _totalMeters;
        public double TotalSeconds { get; set; }
        #endregion

        #region Ignore IMarkPoint
        /// <summary>
        /// Converts to and from coordinates
        /// </summary>
        [Ignore]
        public Coordinate Coordinate
        {
            // The first point of the segment stands for the whole shape. The result is null when
            // there is no Segment or it has no points.
            get => Segment?.FirstOrDefault()?.Coordinate;
            set
            {
                // Setting moves the entire shape rather than one point. With a first point of
                // 10,20 and a new value of 11,19, Move is called with 1,-1. Without a segment the
                // assignment does nothing.
                var c = Segment?.FirstOrDefault()?.Coordinate;
                if (c == null)
                    return;
                double latDif = value.Latitude - c.Latitude;
                double lonDif = value.Longitude - c.Longitude;
                Segment.Move(latDif, lonDif);
            }
        }
        #endregion

        #region Properties DrawingEntity
        /// <summary>
        /// Persisted form of the geometry. The getter serializes Segment on every read. A null blob
        /// is ignored, so an existing Segment survives; any other blob replaces the Segment, which
        /// is how a loaded row gets its geometry.
        /// </summary>
        public byte[] Points
        {
            get => Segment?.ToBlob();
            set
            {
                if (value == null)
                    return; 
                Segment = new Segment(value);
            }
        }

        public DrawingEntityType EntityType { get; set; }
        #endregion

        #region Property DrawingEntity

        /// <summary>
        /// A new random value is assigned per instance and is not tied to Id. A clone keeps the
        /// original's value because fields are copied.
        /// </summary>
        public long WaysId { get; } = Db.DbExtensions.NewRandomID; 
        #endregion


        public Segment SegmentFullGeometrie() 
        {
            // Null or single-point geometry is returned as is, so the caller may receive null.
            if (Segment == null || Segment.Count < 2)
                return Segment;

            switch (EntityType)
            {
                case DrawingEntityType.Polygon:
                    // se is the entity's own Segment, not a copy. Closing the ring therefore
                    // changes the stored geometry, and the next Points read includes the extra
                    // point. A later call adds nothing once the first and last coordinates are
                    // equal.
                    var se = Segment;
                    // Close it
                    if (!se.First().Coordinate.Equals(se.Last().Coordinate))
                        se.Add(se.First());
                    return se;

                case DrawingEntityType.Polyline:
                    return Segment;

                // Rectangle, circle, ellipse and corridor shapes are returned unchanged, just like
                // polylines.
                default:
                    return Segment;
            }
        }



        [Ignore]
        public Segment Segment
        {
            get => _segment;
            set => _segment = value;
        }

        private Segment _segment;


        [Ignore]
        public Cyterix.SingleStyle SingleStyle
        {
            // Only the first colour and size are used, and Flagstyle is always 0 regardless of
            // EntityType, unlike GetStyles.
            get
            {
                return new Cyterix.SingleStyle
                {
                    Color = Color1,
                    Size = Size1.StyleSizeToLinePixel(),
                    Flagstyle = 0

                };
            }
        }
        private bool IsAreaType =>
            EntityType == DrawingEntityType.Polygon || 
            EntityType == DrawingEntityType.Rectangle || 
            EntityType == DrawingEntityType.Circle || 
            EntityType == DrawingEntityType.Ellipse ||
            EntityType == DrawingEntityType.Corridor;

        /// <summary>
        /// style1 always comes from Color1 and Size1, with Flagstyle 11 for area types and 0
        /// otherwise. style2 exists only when Color2 is nonzero and uses flag 1 for areas. For
        /// example, a polyline with Color2 of 0 gets style2 = null.
        /// </summary>
        public void GetStyles(out Cyterix.SingleStyle style1, out Cyterix.SingleStyle style2)
        {
            style1 = new Cyterix.SingleStyle
            {
                Color = Color1,
                Size = Size1.StyleSizeToLinePixel(),
                Flagstyle = IsAreaType ? 11 : 0
            };
            if (Color2 != 0)
                style2 = new Cyterix.SingleStyle
                {
                    Color = Color2,
                    Size = Size2.StyleSizeToLinePixel(),
                    Flagstyle = IsAreaType ? 1: 0
                };
            else
                style2 = null;
        }

        #region Create static

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DrawingEntity CreatePrintPage(LocationArea area, string name)
        {
            DrawingEntity o = new DrawingEntity();
            o.Name = name;
            o.EntityType = DrawingEntityType.Polygon;
            // The corners run NW, SW, SE, NE and then NW again, so the ring is already closed when
            // it is created.
            o.Segment = new Segment(new []
                {
                    area.Northwest,
                    area.Southwest,
                    area.Southeast,
                    area.Northeast,
                    area.Northwest
                });
            // Size1 is a style size that is converted to pixels only when styles are built.
            o.Color1 = HelperX.Rgb2Color(90, 90, 90);
            o.Size1 = 40;
            return o;
        }
        #endregion



        #region Observer pattern notify when property changed

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only Name, Info, Visible, Selected, Summary and TotalMeters call this method. Every
        /// other property changes silently, and nothing is raised when there are no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
