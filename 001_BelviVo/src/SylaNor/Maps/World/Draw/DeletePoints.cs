using System.Collections.Generic;
using LanraVia.Db;
using System.Threading.Tasks;

namespace SylaNor.Maps.World.Draw
{
    public class DeletePoints : IDrawInMap
    {
        private BelviVo.UI.StatusButton _button;
        private DrawManager _manager;
        private string _defaultCursor;
        private string? cursor;
        public string? CursorName 
        { 
            get => cursor;
            private set 
            {
                cursor = value;
                _manager.CursorChanged();
            } 
        }
        private bool _isActive;
        private LanraVia.Db.IMarkEx? _deletableObject;
        private bool _drawOnce;

        public DeletePoints(BelviVo.UI.StatusButton a, DrawManager b)
        {
            _defaultCursor = "DeleteArrow";
            KeyForActivation = 'D';
            _manager = b;
            _button = a;
        }

        public string UsePointCommandLabel => LanraVia.Localization.AppResources.DrawDeletePoints;
        public bool CanUsePoint { get; }
        public char KeyForActivation { get; }
        public bool IsActive
        {
            get { return _isActive; }
            set 
            {
                _deletableObject = null;
                _drawOnce = false;
                _isActive = value;
                Eto.Forms.Application.Instance.Invoke(() =>
                {
                    _button.Status = _isActive ? BelviVo.UI.StatusButton.eStatus.Active : BelviVo.UI.StatusButton.eStatus.NotActive;
                    return _button.Status;
                });
            }
        }

        public bool IsPossibleNextPoint(List<LanraVia.Db.IMarkEx>? objects)
        {
            if (objects == null)
                return false;

            _deletableObject = objects.Find(o => o.IsEditable() && o.Mark is LanraVia.Db.IMarkPoint && BelviVo.UI.Maps.ProjectManagerControl.SelectableInPmUi(o, o.Parent()));

            return _deletableObject != null;
        }

        public async Task Mousemove(List<LanraVia.Db.IMarkEx> objects, Rubberband? rubberband, Magnet magnet, LanraVia.Geo.Coordinate coo)
        {
            _drawOnce = true;
            var mouse = new LanraVia.Maps.CurrentMouseKeysStatus { state = LanraVia.Maps.eMouseStatus.Up };
            _ = await Mousedown(mouse, coo, objects, rubberband, magnet);
        }

        public async Task<bool> Mousedown(LanraVia.Maps.CurrentMouseKeysStatus mouse, LanraVia.Geo.Coordinate coo, List<LanraVia.Db.IMarkEx>? objects, Rubberband? rubberband, Magnet magnet)
        {
            if (IsActive == false)
                return false;

            if (mouse.state == LanraVia.Maps.eMouseStatus.Move)
            {
                if (IsPossibleNextPoint(objects))
                {
#if !WINDOWS
                    CursorName = "DeleteCursor.cur";
#endif
                    magnet.ShowHighlight(_deletableObject!.Coordinate());
                    return false;
                }
                else
                {
                    CursorName = _defaultCursor;
                    return false;
                }
            }
            else if (mouse.state == LanraVia.Maps.eMouseStatus.Up)
            {
                if (_deletableObject != null)
                {
#if !WINDOWS
                    CursorName = "HandCursor.cur";
#endif
                    if (_deletableObject is LanraVia.Db.RouteWaypointEx)
                        await BelviVo.QvxApp.CommandManager.RemoveRouteWaypoints(new LanraVia.Db.Selection(_deletableObject));
                    else if (_deletableObject is LanraVia.Db.TrackpointEx)
                        BelviVo.QvxApp.CommandManager.RemovePoints(new LanraVia.Db.Selection(_deletableObject));
                    else if (_deletableObject is LanraVia.Db.DrawingEntityEx)
                        await BelviVo.QvxApp.CommandManager.RemovePointsAsync(new LanraVia.Db.Selection(_deletableObject));
                    else if (_deletableObject is LanraVia.Db.WaypointEx)
                    {
                        var w = _deletableObject;
                        BelviVo.QvxApp.UndoManager.AddHistory(w, LanraVia.Db.WhatsChanging.Deleted);
                        _ = await BelviVo.UI.Xplorer.Dialogs.Delete.EditX(w, LanraVia.Db.DeleteMode.Delete); 
                    }
                    else if (_deletableObject is LanraVia.Db.CalpointEx  calpoint)
                    {
                        calpoint.DeletePoint();
                        await Eto.Forms.Application.Instance.Invoke(async () => await BelviVo.QvxApp.CommandManager.UpdateAfterChange(new LanraVia.Db.Selection(calpoint.ParentMap), null, LanraVia.Db.WhatsChanging.Calibration));
                    }
                    else
                        BelviVo.Helper.Todo("Object deleting unknown: " + _deletableObject);

                    _deletableObject = null;
                    if (_drawOnce)
                        IsActive = false;
                    CursorName = _defaultCursor;
                    return true;
                }
                return false;
            }
            CursorName = _defaultCursor;

            return false;
        }
    }
}
