/*
 * Wraps a ProjParams record as an IMarkEx so it can be saved through the ViewModel and looked up
 * by EPSG code. Save and FindEpsg both go through Viewmodel, so it must be set before either is
 * called. Text and sort order come from the wrapped mark's Name.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    public class ProjParamsEx : IMarkEx
    {
        IMark _pp;
        public ProjParamsEx(ProjParams pp, ViewModel viewmodel)
        {
            this.Viewmodel = viewmodel;
            this.Mark = pp;
            // A null record gives a null Id, which is not 0, so no ID is assigned in that case.
            if (Mark?.Id == 0)
            {
                this.ID = DbExtensions.NewRandomID;
            }
        }
        #region Implementation of IMarkEx
        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.ProjParams;

        public async Task Save(bool full_save)
        {
            Viewmodel.SaveMark(Mark);
        }
        #endregion Implementation of IMarkEx

        public ProjParams FindEpsg(int epsg)
        {
            // Matches marks whose name is the code's decimal text and takes the first.
            var projparams = Viewmodel.GetMarks<ProjParams>(0, null, $"name='{epsg}'").FirstOrDefault();
            // The fallback is a new unsaved record whose Info names the code, e.g. 1234 gives
            // "(1234 unknown)".
            return projparams ?? new ProjParams() { Info = $"({epsg} unknown)" };
        }

        public IMark Mark { get => _pp; set => _pp = value; }

        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly
        {
            // With no view model the wrapper counts as editable.
            get => Viewmodel == null ? false : Viewmodel.IsReadOnly;
        }

        public Segments Track { get; set; }
        public LocationArea BoundingBox { get; }
        public Cyterix.VectorMap VectorMap { get; set; } = null;
        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }
        public LocationVector Vector { get; set; }

        public IMarkEx Clone => throw new NotSupportedException();
        public Coordinate Startpoint => throw new NotSupportedException();
        public MouseHit MouseHit { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public void SetVectorStart(Coordinate coo)
        {
        }

        public override string ToString() => Mark.Name;
        /// <summary>
        /// Orders by the wrapped names, so the other object must be an IMarkEx with a Mark.
        /// </summary>
        public int CompareTo(object obj) => Mark.Name.CompareTo((obj as IMarkEx).Mark.Name);
    }

}
