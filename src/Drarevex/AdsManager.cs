/*
 * Drives ad playback in a Unity app. AdsManager reads a JSON config, picks a strategy object,
 * subscribes to the SDK ads dispatcher and tracks which ad units are ready by their keys. The
 * standard strategy keeps its units sorted by weight, schedules preloads from Update with a
 * per-unit delay and retry budget, and picks the first ready unit that matches a type and place.
 * Dispatcher callbacks update the manager's ready set, raise onAdsAvailabilityChange and are
 * forwarded to the strategy so it can restart or park its timers. Initialize must run first,
 * because the strategy is created there.
 */
using System;
using System.Collections.Generic;
using Drarevex.PluginStructs;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Drarevex;

namespace Drarevex
{
    public class AdsManager : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Created by Initialize; every other member dereferences it.
        /// </summary>
        private IAdsStrategy                m_Strategy;
        /// <summary>
        /// Keys (GetKey) of units currently loaded and playable; the strategy consults this set
        /// through IsAdsReady.
        /// </summary>
        private HashSet<string>             m_AdsUnitsReady = new HashSet<string>();
        /// <summary>
        /// Maps a play context to its placement; PlayAdsForPlace fills it and OnAdsWatched reads it
        /// to report which place earned a reward.
        /// </summary>
        private Dictionary<string, string>  m_AdsPlaceMap = new Dictionary<string, string>();

        public AdsManager() { }

        /// <summary>
        /// Raised with the ad type and the new availability whenever a unit enters or leaves the
        /// ready set, including the removal made just before each play.
        /// </summary>
        public event Action<int, bool>       onAdsAvailabilityChange;
        /// <summary>
        /// Arguments are the placement and the play context.
        /// </summary>
        public event Action<string, string>  onAdsReward;

        public void Initialize(string jsonConfig)
        {

            // Only the base config is read here, to get className; the chosen strategy parses the
            // same JSON again in MergeConfig.
            var config = UnityEngine.JsonUtility.FromJson<AdsStrategyConfigBase<Drarevex.PluginStructs.AdsUnitDefine>>(jsonConfig);

            //remove current
            if (m_Strategy != null)
            {
                m_Strategy.Clear();
                m_Strategy = null;
            }

            // A null config falls back to the empty strategy, which never offers a unit, so
            // PlayAdsForPlace will return false.
            if (config == null)
            {
                SDK.FormatDebug("AdsManager.Initialize ----> json config is not valid:{0}, error will happen!", jsonConfig);

                config = new AdsStrategyConfigBase<Drarevex.PluginStructs.AdsUnitDefine>();
                config.className = "AdsEmptyStrategy";
                config.allUnits = new Drarevex.PluginStructs.AdsUnitDefine[0];
            }

            //new strategy
            switch (config.className)
            {
                case "AdsEmptyStrategy":
                    m_Strategy = new AdsEmptyStrategy();
                    break;

                case "AdsStandardStrategy":
                    m_Strategy = new AdsStandardStrategy();
                    break;

                // Unknown class names also get the standard strategy.
                default:
                    m_Strategy = new AdsStandardStrategy();
                    break;
            }

            SDK.FormatDebug("AdsManager.Initialize ----> init with json {0}", jsonConfig);

            // ClearCurrent makes the new strategy start from exactly the units in this JSON.
            MergeConfig(jsonConfig, AdsStrategyConfigConflictPolicy.ClearCurrent);

            // Unsubscribing first keeps repeated Initialize calls from attaching each handler
            // twice; removing a handler that is not attached does nothing.
            SDK.GetInstance().adsDispatcher.onAdsLoadFinish         -= OnAdsLoadFinish;
            SDK.GetInstance().adsDispatcher.onAdsPlayFinish         -= OnAdsPlayFinish;
            SDK.GetInstance().adsDispatcher.onAdsAvailabilityChanged -= OnAdsAvailabilityChanged;
            SDK.GetInstance().adsDispatcher.onAdsWatched            -= OnAdsWatched;
            SDK.GetInstance().adsDispatcher.onAdsLoadFinish         += OnAdsLoadFinish;
            SDK.GetInstance().adsDispatcher.onAdsPlayFinish         += OnAdsPlayFinish;
            SDK.GetInstance().adsDispatcher.onAdsAvailabilityChanged += OnAdsAvailabilityChanged;
            SDK.GetInstance().adsDispatcher.onAdsWatched            += OnAdsWatched;
        }

        /// <summary>
        /// Requires Initialize to have created m_Strategy. The policy decides what happens to units
        /// whose key already exists; see AdsStandardStrategy.MergeConfigure.
        /// </summary>
        public void MergeConfig(string jsonConfig, AdsStrategyConfigConflictPolicy policy)
        {
            m_Strategy.MergeConfigure(jsonConfig, policy);
        }

        /// <summary>
        /// Empties the strategy's units and detaches the dispatcher handlers; the ready set and the
        /// place map are kept.
        /// </summary>
        public void Clear()
        {
            m_Strategy.Clear();

            SDK.GetInstance().adsDispatcher.onAdsLoadFinish         -= OnAdsLoadFinish;
            SDK.GetInstance().adsDispatcher.onAdsPlayFinish         -= OnAdsPlayFinish;
            SDK.GetInstance().adsDispatcher.onAdsAvailabilityChanged -= OnAdsAvailabilityChanged;
            SDK.GetInstance().adsDispatcher.onAdsWatched            -= OnAdsWatched;
        }

        public bool IsAdsReady(string adsKey)
        {
            return m_AdsUnitsReady.Contains(adsKey);
        }

        /// <summary>
        /// Only a query: nothing is removed from the ready set and nothing is played.
        /// </summary>
        public bool CanPlayAdsForPlace(int type, string place)
        {
            var target = m_Strategy.GetAdsForPlay(type, place, this);
            return target != null && IsAdsReady(target.GetKey());
        }

        /// <summary>
        /// Returns false when the strategy has no ready unit for this type and place; otherwise
        /// returns the ads service's PlayAds result.
        /// </summary>
        public bool PlayAdsForPlace(int type, string place, string context = null)
        {
            SDK.FormatDebug("AdsManager.PlayAdsForPlace ----> play at place:{0} for type:{1} for context {2}", place, type, context);

            var target = m_Strategy.GetAdsForPlay(type, place, this);

            if (target != null)
            {
                m_AdsUnitsReady.Remove(target.GetKey()); //after play (ignore the result), ads will not ready, will trigger onAvalbilityChange callback once it ready

                if (onAdsAvailabilityChange != null)
                    onAdsAvailabilityChange(type, false);

                SDK.FormatDebug("AdsManager.PlayAdsForPlace ----> strategy recommended unit id:{0}, plugin id:{1}, now playing...", target.unitId, target.pluginId);

                var args = new PARAMPlayAds();
                args.placement = place;
                args.adsUnit = target;

                // A fresh GUID gives each play its own key in the place map when the caller
                // supplies no context.
                if (context == null)
                    context = Guid.NewGuid().ToString();

                m_AdsPlaceMap[context] = place;

                return SDK.GetInstance().adsService.PlayAds(args, context);
            }
            else
            {
                SDK.FormatWarning("AdsManager.PlayAdsForPlace ----> strategy recommended no adsunit, we cann't play ads now");
                return false;
            }
        }


        /// <summary>
        /// Unscaled time keeps the preload timers running even when Time.timeScale is zero, for
        /// example while the game is paused.
        /// </summary>
        protected void Update()
        {
            m_Strategy.Update(UnityEngine.Time.unscaledDeltaTime);
        }

        private void OnAdsLoadFinish(AdsUnitDefine unit, SDKError error)
        {
            SDK.FormatDebug("AdsManager.OnAdsLoadFinish ----> ads load finished for id:{0}, error is {1}", unit.unitId, error == null ? "null" : error.ToString());
            // A null error, Succeed or Pending all count as a loaded unit; any other code hands
            // the unit back to the strategy so it retries after its delay.
            if (error != null && error.err != Drarevex.PluginStructs.ERR.Succeed && error.err != Drarevex.PluginStructs.ERR.Pending)
            {
                m_Strategy.OnCacheFail(unit.GetKey());
            }
            else
            {
                m_AdsUnitsReady.Add(unit.GetKey());

                if (onAdsAvailabilityChange != null)
                    onAdsAvailabilityChange(unit.type, true);
                // The strategy then parks this unit's timer, so no further preload is sent until a
                // play or availability change restarts it.
                m_Strategy.OnCacheSuccess(unit.GetKey());
            }
        }

        private void OnAdsWatched(AdsUnitDefine define, string context)
        {
            SDK.FormatDebug("AdsManager.OnAdsWatched");
            string place = null;
            // Only plays started through PlayAdsForPlace have an entry here, so a watch with an
            // unknown context raises no reward.
            if (m_AdsPlaceMap.TryGetValue(context, out place))
            {
                SDK.FormatDebug("AdsManager.OnAdsWatched for place ----> {0}", place);

                if (onAdsReward != null)
                    onAdsReward(place, context);
            }
        }

        private void OnAdsAvailabilityChanged(AdsUnitDefine unit, bool newState)
        {
            SDK.FormatDebug("AdsManager.OnAdsAvailabilityChanged ----> ads availablility changed for id:{0}, new state is {1}", unit.unitId, newState);
            if (newState)
            {
                m_AdsUnitsReady.Add(unit.GetKey());

                if (onAdsAvailabilityChange != null)
                    onAdsAvailabilityChange(unit.type, true);
            }
            else
            {
                m_AdsUnitsReady.Remove(unit.GetKey());

                if (onAdsAvailabilityChange != null)
                    onAdsAvailabilityChange(unit.type, false);
            }
            // The strategy restarts this unit's preload delay whichever state arrived.
            m_Strategy.OnAvailabilityChanged(unit.GetKey(), newState);
        }

        private void OnAdsPlayFinish(AdsUnitDefine unit, string context, SDKError error)
        {
            SDK.FormatDebug("AdsManager.OnAdsPlayFinish ----> ads play finished for id:{0}, context:{1}, error is {2}", unit.unitId, context, error == null ? "null" : error.ToString());


            // Readiness after a play is asked from the service rather than assumed, because
            // PlayAdsForPlace already removed the key.
            var ready = SDK.GetInstance().adsService.IsAdsReady(unit);
            if (ready)
            {
                m_AdsUnitsReady.Add(unit.GetKey());

                if (onAdsAvailabilityChange != null)
                    onAdsAvailabilityChange(unit.type, true);
            }
            // Lets the strategy refill the retry budget of every unit of the same type.
            m_Strategy.OnPlayAds(unit.GetKey());
        }

        /// <summary>
        /// Unity destroy hook; detaches the dispatcher handlers so the dispatcher stops calling
        /// into the destroyed component.
        /// </summary>
        void OnDestroy()
        {
            Clear();
        }

    }



    /// <summary>
    /// Layout shared by all strategy configs for JsonUtility: className picks the strategy and
    /// allUnits lists the unit definitions.
    /// </summary>
    [Serializable]
    public class AdsStrategyConfigBase<T> where T : AdsUnitDefine
    {
        public string   className;
        public T[]      allUnits;
    }



    //Empty Strategy
    public class AdsEmptyStrategy : IAdsStrategy
    {
        /// <summary>
        /// No-op strategy used for invalid configs; GetAdsForPlay always returns null, so nothing
        /// is ever played.
        /// </summary>
        public void MergeConfigure(string jsonConfig, AdsStrategyConfigConflictPolicy conflictPolicy) { }

        public void Clear() { }

        public void Update(float dt) { }

        public void OnCacheFail(string unitKey) { }

        public void OnAvailabilityChanged(string unitKey, bool a) { }

        public void OnCacheSuccess(string unitKey) { }

        public void OnPlayAds(string unitKey) { }

        public AdsUnitDefine GetAdsForPlay(int type, string place, AdsManager manager) { return null; }

    }


    //Standard Strategy
    public class AdsStandardStrategy : IAdsStrategy
    {
        /// <summary>
        /// Timer value meaning no preload is scheduled; Update only counts it down by dt, so in
        /// practice a unit waits for a callback to reset its timer.
        /// </summary>
        const float kForever = 9999999f;

        /// <summary>
        /// Per-unit config. tryCacheTimes is the number of preload attempts before a reset,
        /// delayToNextCache is the seconds before each attempt, weight sets the order, and places
        /// limits where the unit may play (null or empty means anywhere).
        /// </summary>
        [Serializable]
        class AdsUnitDefineInStandardStrategy : AdsUnitDefine
        {
            public int              tryCacheTimes;
            public float            delayToNextCache;

            public int              weight;
            public string[]         places;

            public override string ToString()
            {
                return string.Format("[AdsStandardStrategyConfig id:{0} pluginId:{1} type:{2} tryCacheTImes:{3} delayToNextCache:{4} weight:{5} places:{6}]",
                    unitId,
                    pluginId,
                    type,
                    tryCacheTimes,
                    delayToNextCache,
                    weight,
                    places == null ? "null" : places.ToStringEx("places"));
            }
        }

        [Serializable]
        class AdsStandardStrategyConfig : AdsStrategyConfigBase<AdsUnitDefineInStandardStrategy> {}

        /// <summary>
        /// Runtime state per unit: the current definition, a preload request reused for every
        /// attempt, the countdown and the attempts still left.
        /// </summary>
        class AdsUnitInnerObject
        {
            public AdsUnitDefineInStandardStrategy    unit;
            public PARAMPreloadAds                    preloadCommand;
            public float                              tickTillNextCache;
            public int                                tryCacheTimesLeft;

            public override string ToString()
            {
                return unit.ToString();
            }
        }

        /// <summary>
        /// Sorted by descending weight after every merge, so the first match in GetAdsForPlay is
        /// the highest-weighted unit; units with equal weight have no guaranteed order.
        /// </summary>
        List<AdsUnitInnerObject>    m_AllAdsUnitOrdered = new List<AdsUnitInnerObject>();

        public AdsStandardStrategy()
        {
        }

        public void Clear()
        {
            m_AllAdsUnitOrdered.Clear();
        }

        public void    MergeConfigure(string jsonConfig, AdsStrategyConfigConflictPolicy conflictPolicy)
        {
            // Under ClearCurrent all units are dropped first, so every unit in the JSON is added
            // fresh.
            if (conflictPolicy == AdsStrategyConfigConflictPolicy.ClearCurrent)
            {
                SDK.FormatDebug("AdsStandardStrategy.MergeConfigure ----> remove all adsunit config");
                Clear();
            }

            var config = UnityEngine.JsonUtility.FromJson<AdsStandardStrategyConfig>(jsonConfig);

            if (config != null && config.allUnits != null)
            {
                foreach (var unit in config.allUnits)
                {
                    var existing = GetAdsInnerObject(unit.GetKey());

                    if (existing != null)
                    {
                        // Under UseNewConfig a duplicate key swaps in the new definition but keeps
                        // its countdown and attempts left; under any other policy the existing
                        // entry is left unchanged.
                        if (conflictPolicy == AdsStrategyConfigConflictPolicy.UseNewConfig)
                        {
                            SDK.FormatDebug("AdsStandardStrategy.MergeConfigure ----> replace unit {0} with {1}", existing.unit, unit);
                            existing.unit = unit;
                            existing.preloadCommand.adsUnit = unit;
                        }
                    }
                    else
                    {
                        SDK.FormatDebug("AdsStandardStrategy.MergeConfigure ----> add unit {0}", unit);

                        AdsUnitInnerObject newUnit      = new AdsUnitInnerObject();
                        newUnit.preloadCommand          = new PARAMPreloadAds() { adsUnit = unit };
                        // A new unit sends its first preload after delayToNextCache seconds and
                        // gets tryCacheTimes attempts in total.
                        newUnit.tickTillNextCache       = unit.delayToNextCache;
                        newUnit.tryCacheTimesLeft       = unit.tryCacheTimes;
                        newUnit.unit                    = unit;

                        m_AllAdsUnitOrdered.Add(newUnit);
                    }
                }

                //sort by weight, in desc order
                m_AllAdsUnitOrdered.Sort((a, b) => b.unit.weight - a.unit.weight);
                SDK.FormatDebug("AdsStandardStrategy.MergeConfigure ----> after sort, we get all ads unit:{0}", m_AllAdsUnitOrdered.ToStringEx("adsUnits"));
            }
        }

        /// <summary>
        /// Example: with delayToNextCache 5 and tryCacheTimes 3, the first preload goes out once 5
        /// seconds of dt have passed, leaving 2 tries with the timer parked at kForever. Each
        /// OnCacheFail sets the timer back to 5, so at most 3 loads are tried before OnPlayAds
        /// refills the budget.
        /// </summary>
        public void Update(float dt)
        {
            //check cache first
            for (int i = 0; i < m_AllAdsUnitOrdered.Count; i++)
            {
                var adsObj = m_AllAdsUnitOrdered[i];
                if (adsObj.tryCacheTimesLeft > 0)
                {
                    adsObj.tickTillNextCache -= dt;

                    if (adsObj.tickTillNextCache <= 0)
                    {
                        SDK.FormatDebug("AdsStandardStrategy.Update ----> try load ads {0}", adsObj.unit.unitId);
                        SDK.GetInstance().adsService.PreloadAds(adsObj.preloadCommand);
                        adsObj.tryCacheTimesLeft--;

                        // Parking the timer stops repeat requests while the load is in flight; the
                        // load callbacks decide the next delay.
                        adsObj.tickTillNextCache = kForever;
                    }
                }
            }
        }

        /// <summary>
        /// A failed load schedules the next attempt after the configured delay, if attempts remain.
        /// </summary>
        public void OnCacheFail(string unitKey)
        {
            var adsObj = GetAdsInnerObject(unitKey);

            if (adsObj != null)
                adsObj.tickTillNextCache = adsObj.unit.delayToNextCache;
        }

        public void OnAvailabilityChanged(string unitKey, bool a)
        {
            var adsObj = GetAdsInnerObject(unitKey);

            if (adsObj != null)
                adsObj.tickTillNextCache = adsObj.unit.delayToNextCache;
        }

        /// <summary>
        /// A loaded unit needs no more preloads, so its timer is parked.
        /// </summary>
        public void OnCacheSuccess(string unitKey)
        {
            var adsObj = GetAdsInnerObject(unitKey);

            if (adsObj != null)
                adsObj.tickTillNextCache = kForever;
        }

        /// <summary>
        /// Any play of a type refills the attempts and restarts the delays of all units of that
        /// type, including units already loaded.
        /// </summary>
        public void OnPlayAds(string unitKey)
        {
            var adsObj = GetAdsInnerObject(unitKey);

            //reset all same type ads
            if (adsObj != null)
            {
                for (int i = 0; i < m_AllAdsUnitOrdered.Count; i++)
                {
                    var same = m_AllAdsUnitOrdered[i];
                    if (same.unit.type == adsObj.unit.type)
                    {
                        same.tryCacheTimesLeft = same.unit.tryCacheTimes;
                        same.tickTillNextCache = same.unit.delayToNextCache;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the units in weight order and returns the first one of the given type that the
        /// manager reports ready and whose places list is null, empty or contains place. Example:
        /// with weights 10 (places [shop]) and 5 (no places), both ready, place shop gets the
        /// weight-10 unit and place menu gets the weight-5 unit.
        /// </summary>
        public AdsUnitDefine GetAdsForPlay(int type, string place, AdsManager manager)
        {
            for (int i = 0; i < m_AllAdsUnitOrdered.Count; i++)
            {
                var adsObj = m_AllAdsUnitOrdered[i];
                if (adsObj.unit.type == type)
                {
                    if (manager.IsAdsReady(adsObj.unit.GetKey()))
                    {
                        if (adsObj.unit.places == null || adsObj.unit.places.Length <= 0 || adsObj.unit.places.IndexOfEx(place) >= 0)
                            return adsObj.unit;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search by GetKey; returns null for an unknown key, and every caller then does
        /// nothing.
        /// </summary>
        AdsUnitInnerObject GetAdsInnerObject(string unitKey)
        {
            for (int i = 0; i < m_AllAdsUnitOrdered.Count; i++)
            {
                if (m_AllAdsUnitOrdered[i].unit.GetKey() == unitKey)
                {
                    return m_AllAdsUnitOrdered[i];
                }
            }

            return null;
        }
    }
}
