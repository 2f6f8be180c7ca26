/*
 * Drives one export against an `IDestination` chosen by output format. `PrepareExportAsync` gives
 * the parameters a new `Preparation`, with limits taken from the map control's layers and with the
 * progress callback, and then lets the destination lay out the export. `ParameterExport` validates
 * and shows any error in an Eto message box. `CreateDocumentAsync` runs the actual export.
 * `ProduceDestination` maps each `MapExportFormat` to its destination class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.Export
{
    public class MapExportWorker
    {
        private readonly IMapControlQvx1 _mapControl;
        private readonly LanraVia.ReportProgressDelegate _progress;

        private static Dictionary<MapExportFormat, IDestination> _destCache = new Dictionary<MapExportFormat, IDestination>();

        public MapExportWorker(IMapControlQvx1 mapControl, LanraVia.ReportProgressDelegate progress)
        {
            _mapControl = mapControl;
            _progress = progress;
        }

        public async Task PrepareExportAsync(IDestination destination, MapExportParameter parameter)
        {
            // The preparation runs on a thread-pool task, and the outer task completes once the
            // destination's preparation finishes.
            await Task.Run(async () =>
            {
                parameter.Prepare = new Preparation();
                // Limits must be in place before `PrepareExport`, because page checks read
                // `Prepare.Limits`.
                parameter.Prepare.Limits = Limits.GetLimits(_mapControl.Layer.SaveList());
                parameter.ReportProgress = _progress;
                await destination.PrepareExport(parameter, _mapControl);
            });
        }

        public async Task CreateDocumentAsync(IDestination destination)
        {
            try
            {
                await destination.Export(_mapControl);
            }
            catch
            {
               // Exceptions from the export propagate to the caller unchanged.
               throw;
            }
        }

        public bool ParameterExport(IDestination destination, MapExportParameter parameter)
        {
            string error;
            if (!destination.ValidateParameter(out error))
            {
                // On failure the user sees the validation message and the method reports false.
                Eto.Forms.MessageBox.Show(error, Eto.Forms.MessageBoxType.Error);
                return false;
            }
            return true;
        }

        public static IDestination ProduceDestination(MapExportParameter parameter)
        {
            // The cache is emptied first, so each call builds a new destination for the requested
            // format.
            _destCache.Clear();
            if (!_destCache.ContainsKey(parameter.Format))
            {
                IDestination dest = null;
                switch (parameter.Format)
                {
                    case MapExportFormat.Raster_Png_32:
                    case MapExportFormat.Raster_Jpg:
                        dest = new ImageDest(parameter); break;
                    case MapExportFormat.Printer:
                        dest = new PrinterDest(parameter); break;
                    case MapExportFormat.Raster_Cyterix:
                        dest = new CyterixDest(parameter);break;
                    case MapExportFormat.Raster_Qmz:
                        dest = new QmzDest(parameter);break;
                }
                // A format without a case stores and returns null.
                _destCache.Add(parameter.Format, dest);                
            }
            return _destCache[parameter.Format];
        }
    }
}
