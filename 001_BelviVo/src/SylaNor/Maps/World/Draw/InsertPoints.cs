using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using BelviVo.UI.Maps;

namespace SylaNor.Maps.World.Draw
{
    public class InsertPoints : IDrawInMap
    {
        private BelviVo.UI.StatusButton _button;
        private DrawManager _manager;
        private string? cursor;
        public string? CursorName { 
            get => cursor;
            private set 
            {
                cursor = value;
                _manager.CursorChanged();
            } 
        }

        private string _defaultCursor;
        private bool _isActive;
        private LanraVia.Db.IMarkEx? _insertableObject;
        private LanraVia.Db.IMarkEx? _movingObject;
        private int _insertIdx;
        private bool _drawOnce;

        public InsertPoints(BelviVo.UI.StatusButton a, DrawManager b)
        {
            _defaultCursor = "InsertCursor";
            KeyForActivation = 'I';
            _manager = b;
            _button = a;
        }

        public string UsePointCommandLabel => LanraVia.Localization.AppResources.DrawInsert;
        public bool CanUsePoint => _movingObject != null;
        public char KeyForActivation { get; }
        public bool IsActive
        {
            get { return _isActive; }
            set {
                _movingObject = null;
                _insertableObject = null;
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

            if (_movingObject != null)
                return false;

            _insertableObject = objects.Find(o => o.IsEditable() && LanraVia.Maps.MouseHit.HasLineIdx(o.MouseHit) && BelviVo.UI.Maps.ProjectManagerControl.SelectableInPmUi(o, o.Parent() ));

            return _insertableObject != null;
        }

        public async Task Mousemove(List<LanraVia.Db.IMarkEx> objects, Rubberband? rubberband, Magnet magnet, LanraVia.Geo.Coordinate coo)
        {
            _drawOnce = true;
            coo = objects[0].Coordinate();
            var mouse = new LanraVia.Maps.CurrentMouseKeysStatus { state = LanraVia.Maps.eMouseStatus.Up};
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
                    magnet.ShowHighlight(coo);
#if !WINDOWS
                    CursorName = "InsertCursor.cur";
#endif
                    return false;
                }
                else if (_movingObject != null)
                {
                    if (mouse.Key(27))
                    {
                        _movingObject = null;
                        rubberband?.Hide();
                        if (_drawOnce)
                            IsActive = false;
                    }
                    else
                    {
                        var trackCoo = magnet.Snap(coo, objects);
                        rubberband?.Update(trackCoo, LanraVia.Db.WhatsChanging.Changed);
                        ((LanraVia.Db.IMarkPoint)_movingObject.Mark).Coordinate = trackCoo;
                    }
                    return true;
                }
                else
                    CursorName = _defaultCursor;
            }
            else if (mouse.state == LanraVia.Maps.eMouseStatus.Up)
            {
                // new pt selected
                if (IsPossibleNextPoint(objects))
                {
                    _insertIdx = _insertableObject!.MouseHit.LineIdx!.Value + 1;

                    if (_insertableObject is LanraVia.Db.RouteEx)
                    {
                        _movingObject = new LanraVia.Db.RouteWaypointEx(new LanraVia.Db.RouteWaypoint { Pos = _insertIdx + 1 }, _insertableObject as LanraVia.Db.RouteEx);
                    }
                    else if (_insertableObject is TrackEx)
                    {
                        _movingObject = new LanraVia.Db.TrackpointEx(new LanraVia.Db.Trackpoint() { Pos = _insertIdx + 1 }, _insertableObject as LanraVia.Db.TrackEx);
                    }

                    rubberband!.StartMoving(_movingObject, true, null);
                    CursorName = _defaultCursor;
                    return true;
                }
                if(_movingObject != null)
                {
#if !WINDOWS
                    CursorName = "HandCursor.cur";
#endif
                    magnet.ApplySnappedPoint(_movingObject.Mark);
                    await LanraVia.Dems.DemTools.GetElevationIfZero(_movingObject.Mark);

                    if(_insertableObject is LanraVia.Db.RouteEx route)
                    {
                        BelviVo.QvxApp.UndoManager.AddHistory(route, LanraVia.Db.WhatsChanging.Changed);
                        route.InsertNewStation((_movingObject.Mark as LanraVia.Db.RouteWaypoint)!, _insertIdx, true);
                        await BelviVo.QvxApp.CommandManager.CalculateRouteCmd(route, _manager.ReportProgress, true);
                    }
                    else if (_insertableObject is LanraVia.Db.TrackEx track)
                    {
                        BelviVo.QvxApp.UndoManager.AddHistory(track, LanraVia.Db.WhatsChanging.Changed);
                        track.InsertPoint(_movingObject.Mark as LanraVia.Db.Trackpoint, _insertIdx);
                        BelviVo.QvxApp.CommandManager.SaveTrackAndUpdate(track, false, false); 
                    }

                    CursorName = _defaultCursor;
                    _movingObject = null;
                    rubberband?.Hide();
                    if(_drawOnce)
                        IsActive = false;
                    return true;
                }
            }
            else
            {
                CursorName = _defaultCursor;
            }

            return false;
        }
    }
}
