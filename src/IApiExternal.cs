/*
 * Declares the public contract an outside program uses to reach the Modes system. It covers
 * loading and refreshing generation objects for a day, looking up layers by sync zone, reading
 * 53500 maket headers and equipment, and reading plan factors, versions and values. A set of
 * events carries change, close and server notifications back to the caller. Callers obtain an
 * implementation through ModesApiFactory.GetModesApi.
 */
using System;
using System.Collections.Generic;

using Modes;
using Modes.Api;
using Modes.BusinessLogic;
using Modes.Common;
using Modes.NetAccess;
using Modes.Structure;

namespace ModesApiExternal
{
    public interface IApiExternal
    {
        #region Данные Интервалик и Разгрузка Газа
        /// <summary>
        /// Raised after data for 53500 changes upstream; the implementation passes a null sender.
        /// </summary>
        event EventHandler<EventRefreshData53500> OnData53500Modified;

        /// <summary>
        /// loadData is passed through to the aggregate API as its load flag; syncZone and
        /// treeContent travel as their integer enum values.
        /// </summary>
        IModesTimeSlice GetModesTimeSlice(DateTime dt, Modes.SyncZone syncZone, Modes.TreeContent treeContent, bool loadData);
        void RefreshGenObjects(IList<IGenObject> genObjs, DateTime dt, Modes.SyncZone syncZone);
        /// <summary>
        /// source 1 selects real values; any other number selects virtual values. layerOffset is
        /// the starting layer for the value reset.
        /// </summary>
        void RefreshGenObjects(IList<IGenObject> genObjs, DateTime dt, int source, int layerOffset, ModesTaskType task, Modes.SyncZone syncZone);

        #endregion

        #region Работа с НСИ
        event EventHandler<EventUpdateNsi> OnNsiModified;
        #endregion

        #region Наланы
        /// <summary>
        /// The implementation always asks for the client-side layer offset.
        /// </summary>
        ModesLayer GetCurrentLayer(DateTime verifyDate, DateTime dayPlanning, Modes.SyncZone syncZone);
        IList<ModesLayer> GetLayersBySyncZone(Modes.SyncZone syncZone);
        #endregion

        event EventHandler<EventRefreshJournalMaket53500> OnMaket53500Changed;

        IList<IMaketHeader> GetMaketHeaders53500(DateTime dt1, DateTime dt2);
        /// <summary>
        /// Same headers as the date-range overload, but selected by maket identifiers.
        /// </summary>
        IList<IMaketHeader> GetMaketHeaders53500(Guid[] maketsUid);
        IList<IMaketEquipment> GetMaket53500Equipment(IList<Guid> mrid);

        #region План
        event EventHandler<EventPlanDataChanged> OnPlanDataChanged;

        IList<PlanFactorItem> GetPlanFactors();
        IList<PlanInfoItem> GetPlanVersionsByDay(DateTime dt, IGenObject Eq);

        IList<PlanValueItem> GetPlanByDay(DateTime dt, IList<PlanType> pTypeList, IList<IGenObject> lstGenObjects);

        /// <summary>
        /// Получить планы и фактические значения за период
        /// </summary>
        /// <param name="dtFrom">Начало периода</param>
        /// <param name="dtTo">Конец периода</param>
        /// <param name="genObject">Параметры</param>
        /// <returns></returns>
        IList<PlanValueItem> GetPlanValuesActual(DateTime dtFrom, DateTime dtTo, IGenObject genObject);
        #endregion

        #region Общие события

        /// <summary>
        /// Forwarded when the underlying aggregate API factory reports that it is closing.
        /// </summary>
        event EventHandler OnClose;

        #endregion

        #region События от сервера

        event EventHandler<MEvent> OnModesEvent;

        IEventCategoryCollecton GetEventsDefinition();
        #endregion

    }
}
