/*
 * Implements the external API as a thin layer over three upstream services taken from
 * ModesAggregateApiFactory when the object is built. Most methods turn SyncZone and TreeContent
 * enums into integers and pass the call through unchanged. The ModesApiFactory_* handlers re-raise
 * upstream events on this object's own events with a null sender; ModesApiFactory subscribes them
 * after construction. The extended RefreshGenObjects reloads objects, then moves their values to a
 * chosen layer, using GetFirstStationLayer to search back through the zone's layers for entered
 * real data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Modes;
using Modes.Api;
using Modes.BusinessLogic;
using Modes.Common;
using Modes.NetAccess;
using Modes.Structure;
using Modes.DataAccess;

namespace ModesApiExternal
{
    internal class ApiExternal : IApiExternal
    {
        /// <summary>
        /// Assigned once in the constructor. ModesApiFactory builds this object right after
        /// ModesAggregateApiFactory.Initialize, so these calls see an initialized factory.
        /// </summary>
        private IAggregateApi aggregateApi_;
        private IApiMaket53500 apiMaket53500_;
        private IApiPlan apiPlan_;

        internal ApiExternal() 
        {
            aggregateApi_ = ModesAggregateApiFactory.GetAggregateApi();
            apiMaket53500_ = ModesAggregateApiFactory.GetApiMaket53500();
            apiPlan_ = ModesAggregateApiFactory.GetApiPlan();
        
        }


        #region Данные Интервалик и Разгрузка Газа
        public event EventHandler<EventRefreshData53500> OnData53500Modified;

        /// <summary>
        /// The null check skips raising the event when nobody is subscribed. The sender is replaced
        /// with null, so handlers cannot use it.
        /// </summary>
        public void ModesApiFactory_OnData53500Modified(object self, EventRefreshData53500 e)
        {
            if (OnData53500Modified != null)
                OnData53500Modified(null, e);
        }

        public IModesTimeSlice GetModesTimeSlice(DateTime dt, Modes.SyncZone syncZone, Modes.TreeContent treeContent, bool loadData)
        {
            // The upstream argument order differs from this method's: loadData comes before
            // treeContent.
            return aggregateApi_.GetGenObjectsForDay(dt,
                Convert.ToInt32(syncZone),
                loadData,
                Convert.ToInt32(treeContent));
        }

        public void RefreshGenObjects(IList<IGenObject> genObjs, DateTime dt, Modes.SyncZone syncZone)
        {
            // Only the first object is checked, so an empty list throws here. The refresh runs
            // only when that object's slice is OPERTIME_DATA; otherwise the objects are left as
            // they are.
            if (genObjs[0].TimeSlice.SliceModelType == ModelType.OPERTIME_DATA)
            aggregateApi_.RefreshGenObjects(genObjs, 0, 0, dt,
                Convert.ToInt32(syncZone));
        }

        /// <summary>
        /// Refreshes first, then gets the zone's layers. For each object it sets the task and value
        /// source. Real mode resets values to the found layer, or clears edit values when no layer
        /// has real points. Virtual mode resets straight to layerOffset.
        /// </summary>
        public void RefreshGenObjects(IList<IGenObject> genObjs, DateTime dt, int source, int layerOffset, ModesTaskType task, Modes.SyncZone syncZone) 
        {
            RefreshGenObjects(genObjs, dt, syncZone);

            IList<ModesLayer> listLayers = GetLayersBySyncZone(syncZone);

            foreach (IGenObject genObject in genObjs)
            {
                genObject.SetVarParametersToTask(task, source == 1 ? ValueSource.VALUE_SOURCE_REAL : ValueSource.VALUE_SOURCE_VIRTUAL);

                if (source == 1)
                {
                    // Example: layers with OffsetLocal 0, 2, 5 in that list order and layerOffset
                    // 4. The search skips 5, then checks 2, and falls back to 0 only if layer 2
                    // has no real point.
                    int? offset = GetFirstStationLayer(genObject, layerOffset, listLayers);

                    if (offset.HasValue)
                    {
                        genObject.ResetValuesToLayer(offset.Value, ValueSource.VALUE_SOURCE_REAL);
                    } 
                    else
                    {
                        foreach (IVarParam varParam in genObject.VarParams)
                        {
                            varParam.ClearEditValues();
                        }
                    }
                }
                else
                {
                    genObject.ResetValuesToLayer(layerOffset, ValueSource.VALUE_SOURCE_VIRTUAL);
                }

            }
 
        }

        /// <summary> 
        /// <para>Получить первый слой с ненулевыми введенными значениями начиная с указанного</para> 
        /// </summary> 
        /// <param name="iGenObject">IGenObject для которого выполняется поиск</param> 
        /// <param name="startLayerOffset">Стартовый слой</param> 
        /// <returns></returns> 
        private int? GetFirstStationLayer(IGenObject iGenObject, int startLayerOffset, IList<ModesLayer> listLayers)
        {
            int? layerIndex = null;

            // Walks the list from its last entry backwards and stops at the first qualifying
            // layer, so the list order decides which layer wins.
            for (int index = listLayers.Count - 1; index >= 0; index--)
            {
                if (listLayers[index].OffsetLocal <= startLayerOffset)
                {
                    int layerOffset = listLayers[index].OffsetLocal;

                    foreach (IVarParam param in iGenObject.VarParams)
                    {
                        for (int pointNum = 0; pointNum < param.PointCount; pointNum++)
                        {
                            var pointInfo = param.GetPointInfo(pointNum, ValueSource.VALUE_SOURCE_REAL, layerOffset);
                            // A point counts only if it is flagged real, was reported for exactly
                            // this layer and comes from the real source.
                            if (pointInfo.IsRealPoint && pointInfo.LayerOffset == layerOffset && pointInfo.PointSource == ValueSource.VALUE_SOURCE_REAL)
                            {
                                layerIndex = index;
                                // These three breaks leave the point loop, then the parameter
                                // loop, then the layer loop once a match is found.
                                break;
                            }
                        }

                        if (layerIndex.HasValue)
                            break;
                    }

                    if (layerIndex.HasValue)
                        break;
                }
            }

            // Returns the layer's OffsetLocal, not its list index. Null means no layer at or below
            // the start offset holds real entered points.
            if (layerIndex.HasValue)
                return listLayers[layerIndex.Value].OffsetLocal;
            else
                return null;

        }

        #endregion

        #region Работа с НСИ
        public event EventHandler<EventUpdateNsi> OnNsiModified;

        public void ModesApiFactory_OnUpdateNsi(object self, EventUpdateNsi e)
        {
            if (OnNsiModified != null)
                OnNsiModified(null, e);
        }
        #endregion


        #region Наланы

        public ModesLayer GetCurrentLayer(DateTime verifyDate, DateTime dayPlanning, Modes.SyncZone syncZone)
        {
            // The layer offset mode is fixed to CLIENT.
            return aggregateApi_.GetCurrentLayer(verifyDate, dayPlanning, Convert.ToInt32(syncZone), LayerOffset.CLIENT);
        }

        public IList<ModesLayer> GetLayersBySyncZone(Modes.SyncZone syncZone)
        {
            // The sync zone's integer value is used as the area key.
            return aggregateApi_.GetLayersByArea(Convert.ToInt32(syncZone));
        }

        #endregion

        #region Журнал измненения 53500

        public event EventHandler<EventRefreshJournalMaket53500> OnMaket53500Changed;

        public void ModesApiFactory_OnMaketJournal53500Modified(object self, EventRefreshJournalMaket53500 e)
        {
            if (OnMaket53500Changed != null)
                OnMaket53500Changed(null, e);

        }

        public IList<IMaketHeader> GetMaketHeaders53500(DateTime dt1, DateTime dt2)
        {
            return apiMaket53500_.GetMaketHeaders(dt1, dt2);
        }

        public IList<IMaketHeader> GetMaketHeaders53500(Guid[] maketsUid)
        {
            return apiMaket53500_.GetMaketHeaders(maketsUid);
        }

        public IList<IMaketEquipment> GetMaket53500Equipment(IList<Guid> mrid)
        {
            return apiMaket53500_.GetMaketEquipment(mrid);
        }
        #endregion

        #region План

        public event EventHandler<EventPlanDataChanged> OnPlanDataChanged;

        public void ModesApiFactory_OnPlanListDataChanged(object self, EventPlanDataChanged e)
        {
            if (OnPlanDataChanged != null)
                OnPlanDataChanged(null, e);
        }

        public IList<PlanFactorItem> GetPlanFactors()
        {
            return apiPlan_.GetPlanFactors();
        }

        public IList<PlanInfoItem> GetPlanVersionsByDay(DateTime dt, IGenObject Eq)
        {
            // Climbs the Owner chain from Eq until it reaches an object whose type Id is 1. If no
            // ancestor matches, the plan versions are taken for Eq itself. A null Eq leaves gt
            // null, so reading IdInner throws.
            IGenObject gt = Eq;

            while (gt != null && gt.GenObjType.Id != 1)
                gt = gt.Owner;

            if (gt == null)
                gt = Eq;


            // ToList turns the upstream result into a list to match the declared return type.
            return apiPlan_.GetPlanVersions(dt, gt.IdInner).ToList();
        }

        public IList<PlanValueItem> GetPlanByDay(DateTime dt, IList<PlanType> pTypeList, IList<IGenObject> lstGenObjects)
        {
            return apiPlan_.GetPlanByDay(dt, pTypeList, lstGenObjects);
        }

        /// <summary>
        /// Получить планы и фактические значения за период
        /// </summary>
        /// <param name="dtFrom">Начало периода</param>
        /// <param name="dtTo">Конец периода</param>
        /// <param name="genObject">Параметры</param>
        /// <returns></returns>
        public IList<PlanValueItem> GetPlanValuesActual(DateTime dtFrom, DateTime dtTo, IGenObject genObject)
        {
            // Initial values for the two ref arguments. The values the upstream call writes back
            // are not returned to the caller.
            DateTime dtChange = DateTime.MinValue;
            PlanType pTypeStart = PlanType.FACT;

            // The single object is wrapped in an array for the conversion helper, and only the
            // first converted entry is used.
            return apiPlan_.GetPlanValuesActual(dtFrom, dtTo, HeaderEquipments.ConvertFromIGO(new IGenObject[] { genObject })[0], ref pTypeStart, ref dtChange);
        }

        #endregion

        #region Общие события

        public event EventHandler OnClose;

        /// <summary>
        /// Relays the static ModesAggregateApiFactory.OnClose as this instance's OnClose, with a
        /// null sender.
        /// </summary>
        public void ModesAggregateApiFactory_OnClose(object self, EventArgs e)
        {
            if (OnClose != null)
                OnClose(null, e);
        }
        #endregion

        #region События от сервера

        public event EventHandler<MEvent> OnModesEvent;

        public void ModesApiFactory_OnServiceEvent(object self, MEvent e)
        {
            // Relays server events unchanged except for the sender, which becomes null.
            if (OnModesEvent != null)
                OnModesEvent(null, e);
        }

        public IEventCategoryCollecton GetEventsDefinition()
        {
            return aggregateApi_.GetEventsDefinition();
        }
        #endregion
    }
}
