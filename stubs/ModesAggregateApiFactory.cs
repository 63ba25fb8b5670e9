// Stand-in for the Modes client library and its server: connects to the one in-memory
// ModesServer of the process and hands it out as each of the Modes API interfaces.
using System;
using System.Collections.Generic;

using Modes.Api;
using Modes.DataAccess;

namespace Modes
{
    public enum SyncZone
    {
        FIRST = 1,
        SECOND = 2
    }

    public enum TreeContent
    {
        ALL
    }

    public static class ModesAggregateApiFactory
    {
        public static event EventHandler OnClose;

        // The two flags belong to the real library; the stand-in does not read them.
        public static void Initialize(string serviceHost, bool flag1, bool flag2)
        {
            if (string.IsNullOrEmpty(serviceHost))
                throw new ArgumentException("No service host", "serviceHost");
        }

        public static void Initialize(string serviceHost, string userName, string password, bool flag1, bool flag2)
        {
            Initialize(serviceHost, flag1, flag2);

            string held;
            if (!ModesServer.Instance.Users.TryGetValue(userName, out held) || held != password)
                throw new UnauthorizedAccessException("Wrong user name or password");
        }

        public static IAggregateApi GetAggregateApi()
        {
            return ModesServer.Instance;
        }

        public static IApiMaket53500 GetApiMaket53500()
        {
            return ModesServer.Instance;
        }

        public static IApiPlan GetApiPlan()
        {
            return ModesServer.Instance;
        }

        public static void Disconnect()
        {
            if (OnClose != null)
                OnClose(null, EventArgs.Empty);
        }
    }
}

namespace Modes.Api
{
    using Modes.BusinessLogic;
    using Modes.Common;
    using Modes.DataAccess;
    using Modes.NetAccess;
    using Modes.Structure;

    public interface IAggregateApi
    {
        event EventHandler<EventRefreshData53500> OnData53500Modified;
        event EventHandler<EventUpdateNsi> OnUpdateNsi;
        event EventHandler<EventRefreshJournalMaket53500> OnMaketJournal53500Modified;
        event EventHandler<EventPlanDataChanged> OnPlanListDataChanged;
        event EventHandler<MEvent> OnServiceEvent;

        IModesTimeSlice GetGenObjectsForDay(DateTime dt, int syncZone, bool loadData, int treeContent);
        void RefreshGenObjects(IList<IGenObject> genObjs, int source, int layerOffset, DateTime dt, int syncZone);
        ModesLayer GetCurrentLayer(DateTime verifyDate, DateTime dayPlanning, int syncZone, LayerOffset offset);
        IList<ModesLayer> GetLayersByArea(int syncZone);
        IEventCategoryCollecton GetEventsDefinition();
    }

    public interface IApiMaket53500
    {
        IList<IMaketHeader> GetMaketHeaders(DateTime dt1, DateTime dt2);
        IList<IMaketHeader> GetMaketHeaders(Guid[] maketsUid);
        IList<IMaketEquipment> GetMaketEquipment(IList<Guid> mrid);
    }

    public interface IApiPlan
    {
        IList<PlanFactorItem> GetPlanFactors();
        IEnumerable<PlanInfoItem> GetPlanVersions(DateTime dt, int idInner);
        IList<PlanValueItem> GetPlanByDay(DateTime dt, IList<PlanType> pTypeList, IList<IGenObject> lstGenObjects);
        IList<PlanValueItem> GetPlanValuesActual(DateTime dtFrom, DateTime dtTo, HeaderEquipments equipment, ref PlanType pTypeStart, ref DateTime dtChange);
    }
}
