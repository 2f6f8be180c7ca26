using System;
using System.Collections.Generic;
using Coordinate = LanraVia.Geo.Coordinate;
using Coordinatesystems = LanraVia.Geo.Coordinatesystems;
using DbHelper = LanraVia.Db.DbHelper;
using eDatatypes = LanraVia.Db.EnumsConsts.eDatatypes;
using Eto.Drawing;
using Eto.Forms;
using HelperX = LanraVia.HelperX;
using Resources = LanraVia.Localization.AppResources;
using Resources7 = QvLoc.Resources.Resources7;
using StandardLayouts = BelviVo.UI.StandardLayouts;
using Units = LanraVia.Geo.Units;
using GlobalConst = LanraVia.Db.GlobalConst;
using Extensions = LanraVia.Extensions;

namespace BelviVo.UI
{
  /// <summary>
  /// A checkbox followed by a textbox, which is only enabled while the checkbox is checked.
  /// </summary>
  public class CheckboxTextbox<T> : StackLayout
  {
    public TextBox Textbox { get; private set; }

    public CheckBox Checkbox { get; private set; }

    /// <summary>
    /// Data attached to this entry
    /// </summary>
    public T Data { get; set; }

    /// <summary>
    /// The textbox starts disabled because the checkbox starts unchecked.
    /// </summary>
    public CheckboxTextbox(T data, string label, string text = "", int widthLabel = 0, int width = 0)
    {
      Data = data;

      Checkbox = new CheckBox() { Text = label, Checked = false };
      if (widthLabel > 0)
        Checkbox.Width = widthLabel;
      Checkbox.CheckedChanged += Checkbox_CheckedChanged;

      Textbox = new TextBox() { Text = text, Enabled = false };
      if (width > 0)
        Textbox.Width = width;

      Padding = new Padding(0);
      Spacing = 6;
      Orientation = Orientation.Horizontal;
      VerticalContentAlignment = VerticalAlignment.Center;

      Items.Add(Checkbox);
      Items.Add(Textbox);
    }

    private void Checkbox_CheckedChanged(object sender, EventArgs e)
    {
      // Checked is a nullable bool; this assumes a two-state checkbox, so Value is never null.
      Textbox.Enabled = Checkbox.Checked.Value;
    }
  }

  /// <summary>
  /// A labeled text box for a coordinate with a preview of the parsed value.<br/>
  /// <br/>
  /// 
  /// The value/position is parsed based on the input string.
  /// </summary>
  public class CoordinateBox : TableLayout
  {
    private Label lblLabel;
    private Label lblPreview;
    private TextBox textboxCoo;
    private Action<bool> _coordinateCheckAction;

    /// <summary>
    /// Creates the coordinate textbox.
    /// </summary>
    /// <param name="label"></param>
    /// <param name="coordinate"></param>
    /// <param name="coordinateCheckAction">Called when the coordinate has been successfully validated.</param>
    /// <param name="width"></param>
    public CoordinateBox(string label, Coordinate coordinate, Action<bool> coordinateCheckAction, int widthLabel = 0, int width = 0) : base(2, 2)
    {
      _coordinateCheckAction = coordinateCheckAction;

      // Init controls
      lblLabel = StandardLayouts.Label(label);
      if (widthLabel > 0)
        lblLabel.Width = widthLabel;

      lblPreview = StandardLayouts.Label(string.Empty);

      textboxCoo = new TextBox();
      // The handler is attached before Text is set, so the initial value is already parsed,
      // Coordinate is filled and the callback runs inside the constructor.
      textboxCoo.TextChanged += TextboxCoo_TextChanged;
      if(width>0)
        textboxCoo.Width = width;
      textboxCoo.Text = Units.ToStringCoo(coordinate);
      textboxCoo.ToolTip = Resources.HelpCoordinateUnexpected;

      Padding = new Padding(0);
      Spacing = new Size(3, 3);
      Add(lblLabel, 0, 0);
      Add(textboxCoo, 1, 0);
      Add(lblPreview, 1, 1);
    }

    /// <summary>
    /// Get the coordinate. Is always valid.
    /// </summary>
    public Coordinate Coordinate { get; set; }

    private void TextboxCoo_TextChanged(object sender, EventArgs e)
    {
      var coo = Coordinate.Empty;
      var valid = Coordinatesystems.TryParse(textboxCoo.Text, out coo);

      if (valid)
      {
        textboxCoo.BackgroundColor = SystemColors.ControlBackground;
        lblPreview.Text = Units.ToStringCoo(coo);
        // Coordinate only changes on a successful parse; invalid input keeps the last valid value.
        Coordinate = coo;
      }
      else
      {
        textboxCoo.BackgroundColor = Colors.Orange;
        lblPreview.Text = Resources7.r1413;
      }

      // Called on every edit with the result, false included, so callers can enable or disable
      // actions.
      _coordinateCheckAction(valid);
    }
  }

  /// <summary>
  /// Selected which tables to create and what names to give them:<br/>
  /// <br/>
  /// Points<br/>
  /// Lines<br/>
  /// Polygons<br/>
  /// Places (Named areas)<br/>
  /// Map polygons<br/>
  /// </summary>
  public class LayoutCreateTables : StackLayout
  {
    List<CheckboxTextbox<eDatatypes>> chkTables;
    /// <summary>
    /// Requested structure, actual will be modified inside this dialog
    /// </summary>
    /// <param name="current"></param>
    public LayoutCreateTables(eDatatypes current)
    {
      // The list order here is the order the rows are shown on screen.
      chkTables = new List<CheckboxTextbox<eDatatypes>>();
      chkTables.Add(NewDatatable(eDatatypes.Point));
      chkTables.Add(NewDatatable(eDatatypes.Places));
      chkTables.Add(NewDatatable(eDatatypes.Line));
      chkTables.Add(NewDatatable(eDatatypes.Polygon));
      chkTables.Add(NewDatatable(eDatatypes.LocationPoints));
      chkTables.Add(NewDatatable(eDatatypes.MapPolygons));
      chkTables.Add(NewDatatable(eDatatypes.MapPartitioning));
      

      // Must run after chkTables is filled, since the setter checks each row's flag.
      Selected = current;

      Spacing = 6;
      Orientation = Orientation.Vertical;

      foreach (var checkboxTextbox in chkTables)
        Items.Add(checkboxTextbox);
    }

    /// <summary>
    /// Create the layout to select table names and to tell which of them use new or existing names
    /// </summary>
    /// <param name="eDatatypes"></param>
    /// <returns></returns>
    private CheckboxTextbox<eDatatypes> NewDatatable(eDatatypes eDatatypes)
    {
      int widthLabel = 100;
      int width = 200;

      var chk = new CheckboxTextbox<eDatatypes>(eDatatypes, DbHelper.DatatypesToString(eDatatypes), DbHelper.NewTableName(eDatatypes), widthLabel, width);
      // If there already is a table of that type disable the option to create it.
      if (!Helper.IsDatatypeType(eDatatypes))
      {
        chk.Enabled = false;
        chk.Checkbox.Text = Extensions.TogglePrefix(chk.Checkbox.Text, GlobalConst.MultibleValues, true);
      }

      return chk;
    }

    /// <summary>
    /// Name of table to be created.
    /// </summary>
    public Dictionary<eDatatypes, string> NewTableNames
    {
      get
      {
        var ret = new Dictionary<eDatatypes, string>();
        foreach (var checkboxTextbox in chkTables)
        {
          if (checkboxTextbox.Checkbox.Checked.Value)
            ret.Add(checkboxTextbox.Data, checkboxTextbox.Textbox.Text);
        }

        return ret;
      }
    }

    /// <summary>
    /// Tables selected to be created
    /// </summary>
    public eDatatypes Selected
    {
      get
      {
        // eDatatypes is used as a bit-flag set; 0 means no table is selected.
        eDatatypes ret = 0;
        foreach (var checkboxTextbox in chkTables)
        {
          if (checkboxTextbox.Checkbox.Checked.Value)
            ret = ret | checkboxTextbox.Data;
        }
        return ret;
      }
      set
      {
        foreach (var checkboxTextbox in chkTables)
          checkboxTextbox.Checkbox.Checked = checkboxTextbox.Enabled && (HelperX.IsFlagSet((int) value, (int) checkboxTextbox.Data));
      }
    }
  }
}
