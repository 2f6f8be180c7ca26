/*
 * Edits a copy of one map's calibration in an Eto form. GetLayout builds the projection picker,
 * the point grid and the add and delete buttons, and LoadMapEx swaps in a fresh copy of a map's
 * calibration. A picker change, an added or removed point and a typed grid cell each write into
 * CalibrationInfo and then call Changed, which redraws the grid and status and raises
 * OnCalibrationChanged. LoadMapEx may come before GetLayout: it then only stores the copy, and
 * GetLayout shows it once the controls exist.
 */
using System;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Maps.Projection;

namespace BelviVo.UI.Calibration
{
	/// <summary>
	/// Edits the calibration of one map: its projection parameters and its calibration points
	/// (geographic latitude/longitude against map pixel x/y). Every edit raises
	/// OnCalibrationChanged with the edited calibration.
	/// </summary>
	public class CalibrationControl
	{
		private ParamsControl _params;
		private GridView _points;
		private Label _status;
		private Button _addPoint;
		private Button _deletePoint;
		/// <summary>
		/// True only while ShowCalibration pushes values into the picker, so the picker's
		/// OnNewValue from loading is not taken as a user edit.
		/// </summary>
		private bool _loading;

		public event CalibrationChangedDelegate OnCalibrationChanged;

		/// <summary>
		/// The edited calibration; null while no map is loaded.
		/// </summary>
		public CalibrationInfo CalibrationInfo { get; private set; }

		public Control GetLayout(bool readOnly)
		{
			_params = new ParamsControl(ParameterMode.All);
			_params.OnNewValue += p =>
			{
				// Ignores picker values during loading, with no map loaded, or when the picker
				// gives no parameters.
				if (_loading || CalibrationInfo == null || p == null)
					return;
				CalibrationInfo.SetProjParams(p);
				Changed();
			};

			_points = new GridView { Height = 150, AllowMultipleSelection = false, Enabled = !readOnly };
			// Latitude is bound to the geographic Y and longitude to X.
			_points.Columns.Add(PointColumn(AppResources.ParameterLat, p => p.GeoPoint.Y, (p, v) => p.GeoPoint.Y = v));
			_points.Columns.Add(PointColumn(AppResources.ParameterLon, p => p.GeoPoint.X, (p, v) => p.GeoPoint.X = v));
			_points.Columns.Add(PointColumn("X", p => p.MapPoint.X, (p, v) => p.MapPoint.X = v));
			_points.Columns.Add(PointColumn("Y", p => p.MapPoint.Y, (p, v) => p.MapPoint.Y = v));
			// Delete is enabled only when a row is selected and the control is not read-only.
			_points.SelectionChanged += (s, e) => _deletePoint.Enabled = !readOnly && _points.SelectedItem != null;

			_addPoint = new Button { Text = AppResources.CaliAddpointEnterCoo, Enabled = !readOnly };
			_addPoint.Click += (s, e) =>
			{
				if (CalibrationInfo == null)
					return;
				CalibrationInfo.CalibrationPoints.Add(new CalibrationInfo.CalibrationPoint
				{
					GeoPoint = new CalibrationInfo.Point(),
					MapPoint = new CalibrationInfo.Point()
				});
				ShowPoints();
				Changed();
			};

			_deletePoint = new Button { Text = AppResources.CaliDeletePoint, Enabled = false };
			_deletePoint.Click += (s, e) =>
			{
				if (CalibrationInfo == null || !(_points.SelectedItem is CalibrationInfo.CalibrationPoint point))
					return;
				CalibrationInfo.CalibrationPoints.Remove(point);
				ShowPoints();
				Changed();
			};

			_status = new Label { Wrap = WrapMode.Word };

			var layout = new DynamicLayout { Spacing = new Eto.Drawing.Size(6, 6) };
			layout.Add(_params.PickerControl);
			layout.Add(_points);
			layout.AddSeparateRow(_addPoint, _deletePoint, null);
			layout.Add(_status);
			_params.PickerControl.Enabled = !readOnly;
			ShowCalibration();
			return layout;
		}

		/// <summary>
		/// Shows the calibration of the map to edit; null clears the editor. The map's own
		/// calibration is not touched: the edits go to a copy until the caller stores it.
		/// </summary>
		public void LoadMapEx(MapEx mapex)
		{
			var calibration = (mapex?.Mark as MapItem)?.Calibration;
			// Edits go to a copy, so the map's own CalibrationInfo changes only if a listener
			// stores what OnCalibrationChanged hands it.
			CalibrationInfo = calibration == null ? null : Copy(calibration);
			ShowCalibration();
		}

		static CalibrationInfo Copy(CalibrationInfo c)
		{
			var copy = new CalibrationInfo
			{
				CalMode = c.CalMode,
				PixelWidth = c.PixelWidth,
				PixelHeight = c.PixelHeight,
				// The points of a plain latitude/longitude calibration are geographic, as typed here.
				CalPointsAreLatLon = c.CalPointsAreLatLon || c.CalMode == CalMode.SimpleLatLon,
				DontNeedThis = c.DontNeedThis,
				Useless = c.Useless,
				BoundingPolygon = c.BoundingPolygon,
			};
			copy.SetProjParams(c.ToProjParams());
			// Each point gets new Point objects, so grid edits never reach the map's points; a
			// missing GeoPoint or MapPoint becomes a point with null X and Y.
			copy.CalibrationPoints = c.CalibrationPoints.Select(p => new CalibrationInfo.CalibrationPoint
			{
				GeoPoint = new CalibrationInfo.Point { X = p.GeoPoint?.X, Y = p.GeoPoint?.Y },
				MapPoint = new CalibrationInfo.Point { X = p.MapPoint?.X, Y = p.MapPoint?.Y },
			}).ToList();
			return copy;
		}

		void ShowCalibration()
		{
			// Before GetLayout there are no controls to fill.
			if (_points == null)
				return;
			_loading = true;
			try
			{
				if (CalibrationInfo != null)
					_params.Value = CalibrationInfo.ToProjParams();
				ShowPoints();
			}
			finally
			{
				// Reset in finally so a throwing picker cannot leave all later parameter edits
				// ignored.
				_loading = false;
			}
		}

		void ShowPoints()
		{
			// A new list each time makes the grid reload after points are added or removed; a null
			// calibration empties it.
			_points.DataStore = CalibrationInfo?.CalibrationPoints.ToList();
			// Add follows the grid's read-only state and needs a loaded calibration.
			_addPoint.Enabled = _points.Enabled && CalibrationInfo != null;
			_status.Text = CalibrationInfo == null ? AppResources.CaliNot
				: CalibrationInfo.IsCalibrated ? CalibrationInfo.ToString() : CalibrationInfo.ReasonIfCaliNotOk;
		}

		void Changed()
		{
			ShowPoints();
			OnCalibrationChanged?.Invoke(CalibrationInfo);
		}

		GridColumn PointColumn(string header, Func<CalibrationInfo.CalibrationPoint, double?> get, Action<CalibrationInfo.CalibrationPoint, double?> set)
		{
			return new GridColumn
			{
				HeaderText = header,
				Editable = true,
				DataCell = new TextBoxCell
				{
					TextAlignment = TextAlignment.Right,
					Binding = Binding.Delegate<CalibrationInfo.CalibrationPoint, string>(
						p => get(p)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
						(p, text) =>
						{
							// Blank text clears the value to null, and a comma counts as the
							// decimal point, so "12,5" sets 12.5; text that still fails to parse
							// returns before Changed, so no event is raised.
							if (string.IsNullOrWhiteSpace(text))
								set(p, null);
							else if (double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
								set(p, v);
							else
								return;
							Changed();
						})
				}
			};
		}
	}
}
