/*
 * Static entry point that connects to the Modes aggregate API and hands out the single ApiExternal
 * instance. Initialize connects first. On the first successful call it creates ApiExternal and
 * subscribes that instance's handlers to the upstream events, then sets IsInitilized. Any
 * exception during Initialize is swallowed and leaves the flag false. GetModesApi returns the
 * instance only while the flag is true. CloseConnection clears the flag and disconnects, but keeps
 * the instance and its subscriptions, so a later Initialize reuses them without subscribing again.
 */
using System;
using Modes;
using ModesApiExternal;
using Modes.BusinessLogic;

namespace ModesApiExternal
{
    /// <summary>
    /// Фабрика создания ModesApi
    /// </summary>
    public class ModesApiFactory
    {
        /// <summary>
        /// True only after an Initialize call finished without an exception and before
        /// CloseConnection.
        /// </summary>
        public static bool IsInitilized { get; private set; }

        /// <summary>
        /// Created at most once, by the first Initialize that gets past the connect call, and never
        /// cleared.
        /// </summary>
        private static ApiExternal apiExternal_;

        /// <summary>
        /// Returns null before a successful Initialize, after a failed one and after
        /// CloseConnection, so callers must check for null.
        /// </summary>
        public static IApiExternal GetModesApi()
        {
            if (apiExternal_ != null && IsInitilized)
                return apiExternal_;
            else
                return null;
        }

        /// <summary>
        /// Инициализация Aggregate Api
        /// </summary>
        public static void Initialize(string serviceHost)
        {
            try
            {
                // If connecting throws, control jumps to the catch block before the instance is
                // created or any handler is subscribed.
                ModesAggregateApiFactory.Initialize(serviceHost, true, false);


                // This guard stops a second Initialize from creating another instance or
                // subscribing every handler twice.
                if (apiExternal_ == null)
                {
                    apiExternal_ = new ApiExternal();

                    #region Данные Интервалик и Разгрузка Газа
                    // Each upstream event is tied to its matching ApiExternal relay method, which
                    // re-raises it to external subscribers.
                    ModesAggregateApiFactory.GetAggregateApi().OnData53500Modified += new EventHandler<Modes.NetAccess.EventRefreshData53500>(apiExternal_.ModesApiFactory_OnData53500Modified);
                    #endregion

                    #region Работа с НСИ
                    ModesAggregateApiFactory.GetAggregateApi().OnUpdateNsi += new EventHandler<Modes.NetAccess.EventUpdateNsi>(apiExternal_.ModesApiFactory_OnUpdateNsi);
                    #endregion

                    #region Журнал Измнений
                    ModesAggregateApiFactory.GetAggregateApi().OnMaketJournal53500Modified += new EventHandler<Modes.NetAccess.EventRefreshJournalMaket53500>(apiExternal_.ModesApiFactory_OnMaketJournal53500Modified);
                    #endregion

                    #region обновление плана
                    ModesAggregateApiFactory.GetAggregateApi().OnPlanListDataChanged += new EventHandler<Modes.NetAccess.EventPlanDataChanged>(apiExternal_.ModesApiFactory_OnPlanListDataChanged);
                    #endregion

                    #region Общие события  
                    ModesAggregateApiFactory.GetAggregateApi().OnServiceEvent += new EventHandler<Modes.NetAccess.MEvent>(apiExternal_.ModesApiFactory_OnServiceEvent);
                    // OnClose is a static event on the factory itself, not on the aggregate API
                    // instance.
                    ModesAggregateApiFactory.OnClose += new EventHandler(apiExternal_.ModesAggregateApiFactory_OnClose);
                    #endregion
                }

            // Reached only when every step above succeeded.
            IsInitilized = true;
            }
            catch
            {
                // The exception is discarded. Callers learn of the failure only through
                // IsInitilized or a null from GetModesApi.
                IsInitilized = false;
            }
        }

        /// <summary>
        /// Same sequence as the single-argument overload, but it connects with the given user name
        /// and password.
        /// </summary>
        public static void Initialize(string serviceHost, string modesUserName, string modesUserPassword)
        {
            try
            {
                ModesAggregateApiFactory.Initialize(serviceHost, modesUserName, modesUserPassword, true, false);

                if (apiExternal_ == null)
                {
                    apiExternal_ = new ApiExternal();

                    #region Данные Интервалик и Разгрузка Газа
                    ModesAggregateApiFactory.GetAggregateApi().OnData53500Modified += new EventHandler<Modes.NetAccess.EventRefreshData53500>(apiExternal_.ModesApiFactory_OnData53500Modified);
                    #endregion

                    #region Работа с НСИ
                    ModesAggregateApiFactory.GetAggregateApi().OnUpdateNsi += new EventHandler<Modes.NetAccess.EventUpdateNsi>(apiExternal_.ModesApiFactory_OnUpdateNsi);
                    #endregion

                    #region Журнал Измнений
                    ModesAggregateApiFactory.GetAggregateApi().OnMaketJournal53500Modified += new EventHandler<Modes.NetAccess.EventRefreshJournalMaket53500>(apiExternal_.ModesApiFactory_OnMaketJournal53500Modified);
                    #endregion
                    
                    #region обновление плана
                    ModesAggregateApiFactory.GetAggregateApi().OnPlanListDataChanged += new EventHandler<Modes.NetAccess.EventPlanDataChanged>(apiExternal_.ModesApiFactory_OnPlanListDataChanged);
                    #endregion

                    #region Общие события
                    ModesAggregateApiFactory.GetAggregateApi().OnServiceEvent += new EventHandler<Modes.NetAccess.MEvent>(apiExternal_.ModesApiFactory_OnServiceEvent);
                    ModesAggregateApiFactory.OnClose += new EventHandler(apiExternal_.ModesAggregateApiFactory_OnClose);
                    #endregion
                }

                IsInitilized = true;
            }
            catch
            {
                IsInitilized = false;
            }
        }
        /// <summary>
        /// Отключение от Aggregate Api
        /// </summary>
        public static void CloseConnection()
        {
            // The flag is cleared before disconnecting, so GetModesApi returns null even if
            // Disconnect throws. That exception is ignored.
            IsInitilized = false;
            try
            {
                ModesAggregateApiFactory.Disconnect();
            }
            catch { }
        }


        
    }
}
