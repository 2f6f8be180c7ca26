/*
 * Hosts the planner for a new drawing. Activation creates an unsaved drawing with the configured
 * drawing type and its default style, makes this object its planner and shows its details.
 * Deactivation clears the details, lets the tour planning code remove the drawing if it stayed
 * empty, and detaches the planner. Both paths then switch the drawing magnet of the active map
 * window on or off to match the new state.
 */
namespace BelviVo.Planning
{
    using System;
    using System.Threading.Tasks;
    using Eto.Drawing;
    using Eto.Forms;
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Localization;
    using BelviVo.UI;
    using BelviVo.UI.Xplorer;


    public class DrawingPlanningControl : TableLayout, IControl, ITourPlanner
    {
        private DetailsControl _details;

        /// <summary>
        /// The planning panel: the details of the mark being planned.
        /// </summary>
        public DrawingPlanningControl()
        {
            Title = AppResources.TextNewDrawing;
            // The details panel starts with no content and is filled only when SetActive(true)
            // runs.
            _details = new DetailsControl(null, null, null);
            Rows.Add(new TableRow(_details) { ScaleHeight = true });
        }

        /// <summary>
        /// Planner of an existing drawing, as the drawings toolbox uses it.
        /// </summary>
        public DrawingPlanningControl(IMarkEx drawing) : this()
        {
            // The parameterless constructor runs first, so the title and details panel exist
            // before MarkEx is set.
            MarkEx = drawing;
        }

        /// <summary>
        /// Shared by all instances, so each activation gives the default name a rising suffix; the
        /// first activation appends 1 and the third appends 3.
        /// </summary>
        static int _newDrawingCount;
        private static DrawingPlanningControl _instance { get; set; }
        public static DrawingPlanningControl Instance => _instance = _instance == null ? new DrawingPlanningControl() : _instance;
        public IMarkEx MarkEx { get; private set; }



        public string AddCommandText => AppResources.AddToDrawing;
        public string AddCommandIcon => "";
        async public Task AddPoint(IMarkPoint point, Action<Selection> afterundoaction, ReportProgressDelegate progress)
        {
        }
    
        async public Task SetActive(bool active)
        {
            if (active)
            {
				Drawing drawing = new LanraVia.Db.Drawing { Name = AppResources.TextNewDrawing + ++_newDrawingCount } ;
				MarkEx = new DrawingEx(drawing, null) { 
					TourPlanner = this,
					NewEntityType = QvxApp.Settings.Maps.NewDrawingType,
					NewEntityStyle = LanraVia.Db.Style.DefaultStyles.GetDefaultStyle(QvxApp.Settings.Maps.NewDrawingType)
				};
                // The selection built from the new mark is shown with the drawing details editor
                // as the control type.
                Selection s = await TourPlanning.CreateTourSelection(MarkEx);
                await _details.ShowDetails(s, typeof(DrawingDetailsControl));
            }
            else
            {
                await _details.ClearDetails();
                // Cleanup runs only after the details are cleared. The planner link is removed
                // before MarkEx is reset, so the mark no longer refers back to this planner.
                await TourPlanning.DeleteIfEmpty(MarkEx);
                (MarkEx as IMarkWithPointsEx).TourPlanner = null;
                MarkEx = null;
            }
            (
                QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1)
                    as SylaNor.Maps.IMapControlQvx1
            )
            ?.DrawInMap?.SetMagnetActive(active, this);
        }

        public int UniqueId { get; private set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public UID Content { get; }

        public void Close()
        {
        }

        public void ActiveChanged(bool active)
        {
        }

        public Task Init(UID uid)
        {
            return Task.CompletedTask;
        }

        public void SetFocus()
        {

        }
    }
}
