/*
 * Defines the object tree that XmlSerializer fills from a map calibration file. Each class maps
 * one element, and every class uses the same XML namespace. Properties without attributes become
 * child elements, and those marked XmlAttribute become attributes of their element. The root holds
 * an outer MapCalibration, which repeats OruxTracker elements. Each of these carries an inner
 * MapCalibration with the name, chunk layout, pixel dimensions, bounds and corner points.
 * OruxmapsTileReader reads the last inner calibration for its name, layer level, bounds and
 * dimensions.
 */
using System.Xml.Serialization;

namespace SylaNor.Maps.Source.Sqlite;

/// <summary>
/// Root element of the document. IsNullable = false means a null root is not written with an
/// xsi:nil marker.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://oruxtracker.com/app/res/calibration", IsNullable = false)]
public class OruxTracker
{
    private OruxTrackerMapCalibration mapCalibrationField;

    /// <summary>
    /// Parsed as decimal, so a non-numeric versionCode attribute makes deserialisation fail.
    /// </summary>
    private decimal versionCodeField;

    public OruxTrackerMapCalibration MapCalibration
    {
        get => this.mapCalibrationField;
        set => this.mapCalibrationField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal versionCode
    {
        get => this.versionCodeField;
        set => this.versionCodeField = value;
    }
}

/// <summary>
/// Outer calibration level. OruxmapsTileReader takes only the OruxTracker array from here; the map
/// geometry lives in the nested entries.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibration
{
    private string mapNameField;

    private OruxTrackerMapCalibrationOruxTracker[] oruxTrackerField;

    private bool layersField;

    private int layerLevelField;

    public string MapName
    {
        get => this.mapNameField;
        set => this.mapNameField = value;
    }

    /// <summary>
    /// Because XmlElement is given a name, each OruxTracker child becomes one array item directly,
    /// with no wrapping element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("OruxTracker")]
    public OruxTrackerMapCalibrationOruxTracker[] OruxTracker
    {
        get => this.oruxTrackerField;
        set => this.oruxTrackerField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool layers
    {
        get => this.layersField;
        set => this.layersField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int layerLevel
    {
        get => this.layerLevelField;
        set => this.layerLevelField = value;
    }
}

/// <summary>
/// One entry in the repeated list. It wraps an inner MapCalibration that holds the map geometry.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTracker
{
    private OruxTrackerMapCalibrationOruxTrackerMapCalibration mapCalibrationField;

    private decimal versionCodeField;

    public OruxTrackerMapCalibrationOruxTrackerMapCalibration MapCalibration
    {
        get => this.mapCalibrationField;
        set => this.mapCalibrationField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal versionCode
    {
        get => this.versionCodeField;
        set => this.versionCodeField = value;
    }
}

/// <summary>
/// Inner calibration with the geometry the reader uses: MapDimensions gives the pixel size,
/// MapBounds the area, and layerLevel a first zoom value.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTrackerMapCalibration
{
    private string mapNameField;

    private OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapChunks mapChunksField;

    private OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapDimensions mapDimensionsField;

    private OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapBounds mapBoundsField;

    private OruxTrackerMapCalibrationOruxTrackerMapCalibrationCalibrationPoint[] calibrationPointsField;

    private bool layersField;

    private int layerLevelField;

    public string MapName
    {
        get => this.mapNameField;
        set => this.mapNameField = value;
    }

    public OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapChunks MapChunks
    {
        get => this.mapChunksField;
        set => this.mapChunksField = value;
    }

    public OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapDimensions MapDimensions
    {
        get => this.mapDimensionsField;
        set => this.mapDimensionsField = value;
    }

    public OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapBounds MapBounds
    {
        get => this.mapBoundsField;
        set => this.mapBoundsField = value;
    }

    /// <summary>
    /// XmlArrayItem means the points sit inside a CalibrationPoints wrapper element, each one a
    /// CalibrationPoint child. IsNullable = false means no nil entries are expected.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("CalibrationPoint", IsNullable = false)]
    public OruxTrackerMapCalibrationOruxTrackerMapCalibrationCalibrationPoint[] CalibrationPoints
    {
        get => this.calibrationPointsField;
        set => this.calibrationPointsField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool layers
    {
        get => this.layersField;
        set => this.layersField = value;
    }

    /// <summary>
    /// OruxmapsTileReader copies this into both zoom bounds, then replaces them with the range
    /// found in the tiles table.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int layerLevel
    {
        get => this.layerLevelField;
        set => this.layerLevelField = value;
    }
}

/// <summary>
/// Chunk layout attributes, copied from the XML as plain ints and strings with no further checks.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapChunks
{
    private int xMaxField;

    private int yMaxField;

    private string datumField;

    private string projectionField;

    private int img_heightField;

    private int img_widthField;

    private string file_nameField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int xMax
    {
        get => this.xMaxField;
        set => this.xMaxField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int yMax
    {
        get => this.yMaxField;
        set => this.yMaxField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string datum
    {
        get => this.datumField;
        set => this.datumField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string projection
    {
        get => this.projectionField;
        set => this.projectionField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int img_height
    {
        get => this.img_heightField;
        set => this.img_heightField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int img_width
    {
        get => this.img_widthField;
        set => this.img_widthField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string file_name
    {
        get => this.file_nameField;
        set => this.file_nameField = value;
    }
}

/// <summary>
/// Full map size in pixels. The reader uses width and height as the calibration's pixel size and to
/// place the four corner calibration points.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapDimensions
{
    private int heightField;

    private int widthField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int height
    {
        get => this.heightField;
        set => this.heightField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int width
    {
        get => this.widthField;
        set => this.widthField = value;
    }
}

/// <summary>
/// Bounds are held as decimal for exact parsing of the text. The reader casts them to double for
/// AreaEast (maxLon), AreaWest (minLon), AreaNorth (maxLat) and AreaSouth (minLat).
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTrackerMapCalibrationMapBounds
{
    private decimal minLatField;

    private decimal maxLatField;

    private decimal minLonField;

    private decimal maxLonField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal minLat
    {
        get => this.minLatField;
        set => this.minLatField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal maxLat
    {
        get => this.maxLatField;
        set => this.maxLatField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal minLon
    {
        get => this.minLonField;
        set => this.minLonField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal maxLon
    {
        get => this.maxLonField;
        set => this.maxLonField = value;
    }
}

/// <summary>
/// One calibration point; corner is a free string that the model does not validate.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://oruxtracker.com/app/res/calibration")]
public class OruxTrackerMapCalibrationOruxTrackerMapCalibrationCalibrationPoint
{
    private string cornerField;

    private decimal lonField;

    private decimal latField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string corner
    {
        get => this.cornerField;
        set => this.cornerField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal lon
    {
        get => this.lonField;
        set => this.lonField = value;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public decimal lat
    {
        get => this.latField;
        set => this.latField = value;
    }
}
