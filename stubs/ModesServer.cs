// Stand-in for the Modes client library and its server: the server holds in memory what the
// caller puts in and answers the Modes API calls from it; Publish raises the event of that type.
using System;
using System.Collections.Generic;
using System.Linq;

using Modes.Api;
using Modes.BusinessLogic;
using Modes.Common;
using Modes.NetAccess;
using Modes.Structure;

namespace Modes.DataAccess
{
    public class HeaderEquipments
    {
        public int IdInner { get; set; }

        public static HeaderEquipments[] ConvertFromIGO(IList<IGenObject> genObjs)
        {
            return genObjs.Select(o => new HeaderEquipments { IdInner = o.IdInner }).ToArray();
        }
    }

    public class ModesServer : IAggregateApi, IApiMaket53500, IApiPlan
    {
        public static readonly ModesServer Instance = new ModesServer();

        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();
        public List<ModesTimeSlice> TimeSlices { get; } = new List<ModesTimeSlice>();
        public List<ModesLayer> Layers { get; } = new List<ModesLayer>();
        public List<MaketHeader> MaketHeaders { get; } = new List<MaketHeader>();
        public List<MaketEquipment> MaketEquipment { get; } = new List<MaketEquipment>();
        public List<PlanFactorItem> PlanFactors { get; } = new List<PlanFactorItem>();
        public List<PlanInfoItem> PlanVersions { get; } = new List<PlanInfoItem>();
        public List<PlanValueItem> PlanValues { get; } = new List<PlanValueItem>();
        public EventCategoryCollection EventCategories { get; } = new EventCategoryCollection();

        #region События
        public event EventHandler<EventRefreshData53500> OnData53500Modified;
        public event EventHandler<EventUpdateNsi> OnUpdateNsi;
        public event EventHandler<EventRefreshJournalMaket53500> OnMaketJournal53500Modified;
        public event EventHandler<EventPlanDataChanged> OnPlanListDataChanged;
        public event EventHandler<MEvent> OnServiceEvent;

        public void Publish(EventArgs e)
        {
            if (e is EventRefreshData53500 data)
                OnData53500Modified?.Invoke(this, data);
            if (e is EventUpdateNsi nsi)
                OnUpdateNsi?.Invoke(this, nsi);
            if (e is EventRefreshJournalMaket53500 journal)
                OnMaketJournal53500Modified?.Invoke(this, journal);
            if (e is EventPlanDataChanged plan)
                OnPlanListDataChanged?.Invoke(this, plan);
            if (e is MEvent service)
                OnServiceEvent?.Invoke(this, service);
        }
        #endregion

        #region IAggregateApi
        public IModesTimeSlice GetGenObjectsForDay(DateTime dt, int syncZone, bool loadData, int treeContent)
        {
            return TimeSlices.FirstOrDefault(s => s.Day.Date == dt.Date && (int)s.SyncZone == syncZone);
        }

        public void RefreshGenObjects(IList<IGenObject> genObjs, int source, int layerOffset, DateTime dt, int syncZone)
        {
            foreach (IGenObject genObject in genObjs)
                foreach (IVarParam param in genObject.VarParams)
                    param.ClearEditValues();
        }

        public IList<ModesLayer> GetLayersByArea(int syncZone)
        {
            return Layers.Where(l => (int)l.SyncZone == syncZone).OrderBy(l => l.OffsetLocal).ToList();
        }

        public ModesLayer GetCurrentLayer(DateTime verifyDate, DateTime dayPlanning, int syncZone, LayerOffset offset)
        {
            return GetLayersByArea(syncZone).LastOrDefault(l => dayPlanning.Date.AddHours(l.OffsetLocal) <= verifyDate);
        }

        public IEventCategoryCollecton GetEventsDefinition()
        {
            return EventCategories;
        }
        #endregion

        #region IApiMaket53500
        public IList<IMaketHeader> GetMaketHeaders(DateTime dt1, DateTime dt2)
        {
            return MaketHeaders.Where(h => h.Date >= dt1 && h.Date <= dt2).ToList<IMaketHeader>();
        }

        public IList<IMaketHeader> GetMaketHeaders(Guid[] maketsUid)
        {
            return MaketHeaders.Where(h => maketsUid.Contains(h.Uid)).ToList<IMaketHeader>();
        }

        public IList<IMaketEquipment> GetMaketEquipment(IList<Guid> mrid)
        {
            return MaketEquipment.Where(e => mrid.Contains(e.Mrid)).ToList<IMaketEquipment>();
        }
        #endregion

        #region IApiPlan
        public IList<PlanFactorItem> GetPlanFactors()
        {
            return PlanFactors.ToList();
        }

        public IEnumerable<PlanInfoItem> GetPlanVersions(DateTime dt, int idInner)
        {
            return PlanVersions.Where(v => v.Day.Date == dt.Date && v.IdInner == idInner);
        }

        public IList<PlanValueItem> GetPlanByDay(DateTime dt, IList<PlanType> pTypeList, IList<IGenObject> lstGenObjects)
        {
            return PlanValues.Where(v => v.Time.Date == dt.Date && pTypeList.Contains(v.Type)
                && lstGenObjects.Any(o => o.IdInner == v.IdInner)).ToList();
        }

        public IList<PlanValueItem> GetPlanValuesActual(DateTime dtFrom, DateTime dtTo, HeaderEquipments equipment, ref PlanType pTypeStart, ref DateTime dtChange)
        {
            return PlanValues.Where(v => v.IdInner == equipment.IdInner && v.Time >= dtFrom && v.Time <= dtTo)
                .OrderBy(v => v.Time).ToList();
        }
        #endregion
    }
}
