/*
 * Owns the network-drop worker and ties its life to the settings. The constructor hooks the
 * settings' change callback and runs CheckWorker once, and each later change to Listening or Port
 * runs it again. While no worker exists, the public members fall back: status shows the not-active
 * message, the device list is empty, Scan logs and returns false, and CanNetDrop answers false.
 * Status events from the worker are forwarded through OnWorkerStatusChanged.
 */
#region Using directives

using System;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Localization;

#endregion

namespace LanraVia.NetDrop
{
    /// <summary>
    /// Verwaltung und Zugriff
    /// - Settings
    /// - Service ggf. mit GUI
    /// - Logik übernehmen
    /// </summary>
    public class DropManager
    {
        #region Fields

        private DropWorker _worker;

        private IDiagnose _diagnose;
        private IWorkerPlatform _workerPlatform;
        public event StatusChangedDelegate OnWorkerStatusChanged;

        #endregion

        #region Construction

        public DropManager(IWorkerPlatform workerplatform, IDiagnose diagnose = null)
        {
            // Without a given diagnose sink, events go to a ConsoleDiagnose.
            _diagnose = diagnose != null ? diagnose : new ConsoleDiagnose();
            _workerPlatform = workerplatform;
            // Assigning replaces any callback set on this settings object before, so only the
            // latest manager is told of changes.
            _workerPlatform.SettingsInstance.ValueChangedAction = OnSettingsChanged;
            CheckWorker();
        }

        #endregion

        #region Properties

        

        public object SettingsControl => _workerPlatform.SettingsControl();

        public string WorkerStatus => _worker != null ? _worker.Status : AppResources.NetdropNotActiveMessage;

        public bool WorkerActive => _worker != null;

        #endregion

        #region Collections

        /// <summary>
        /// Without a worker, or when its list is null, a fresh empty list is returned. Callers
        /// never see null, and changes to that empty list reach no worker.
        /// </summary>
        public System.Collections.Generic.List<LanraVia.Db.IExternalDataProvider> AvailableDevices =>
            _worker?.Devices ?? new System.Collections.Generic.List<IExternalDataProvider>();


        #endregion

        #region Methods

        /// <summary>
        /// Suche nach Geräten
        /// </summary>
        public async Task<bool> Scan(EnumsConsts.eDatatypes datatype)
        {
            if (_worker != null)
            {
                return await _worker.SendBroadcast(datatype);
            }
            _diagnose.AddEvent("DropManager", EventType.Info, AppResources.NetdropCantscan, false);
            return false;
        }

        private void MakeSureItIsOn()
        {
            // Turning Listening on fires the settings callback, which runs CheckWorker and creates
            // the worker. Nothing happens if a worker already exists or Listening is already on.
            if (_worker == null && !_workerPlatform.SettingsInstance.Listening)
            {
                _workerPlatform.SettingsInstance.Listening = true;
            }
        }


        public void CheckStillSameIP()
        {
            // Does nothing while no worker exists.
            _worker?.UpdateIfIpHasChanged();
        }


        /// <summary>
        /// Keeps the worker in step with Listening and Port: creates it when on, disposes it when
        /// off, starts it again when the port changes, and otherwise only logs. Unhooking the
        /// handler before disposal stops status events from a stopped worker.
        /// </summary>
        private void CheckWorker()
        {
            if (_worker == null && _workerPlatform.SettingsInstance.Listening)
            {

                _worker = new DropWorker(_workerPlatform.SettingsInstance, _workerPlatform, _diagnose);
                _worker.OnStatusChanged += _worker_OnStatusChanged;

            }
            else if (_worker != null && !_workerPlatform.SettingsInstance.Listening)
            {
                _worker.OnStatusChanged -= _worker_OnStatusChanged;
                _worker.Dispose();
                _worker = null;
                OnWorkerStatusChanged?.Invoke(AppResources.Stopped);
            }
            else if (_worker != null)
            {
                // Still listening, so the port has changed: the worker starts again on it.
                _worker.Stop();
                _worker.Start();
            }
            else
            {
            // Reached only when there is no worker and Listening is off, so the logged value is
            // always the off state.
            _diagnose.AddEvent("DropManager", EventType.Info,
                AppResources.NetdropNotActiveMessage + ": " + _workerPlatform.SettingsInstance.Listening.ToString(),
                false);
                                
            }

        }

        private void _worker_OnStatusChanged(string status)
        {
            OnWorkerStatusChanged?.Invoke(status);
        }

        public bool CanNetDrop(Selection select)
        {
            if (_worker == null)
                return false;
            // Database selections qualify even when CanExportSend is false; every other datatype
            // needs CanExportSend.
            return select.CanExportSend || select.Datatype == EnumsConsts.eDatatypes.Database;
        }

        #endregion

        #region Private Eventhandling

        private void OnSettingsChanged()
        {
            CheckWorker();
        }

        #endregion
    }
}
