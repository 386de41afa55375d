/*
 * Central singleton that builds the plugin layer. Initialize configures and initializes each
 * plugin manager, then sorts every service provider it reports into one group per service kind,
 * which the game reaches through the public properties. The result dispatchers are created at the
 * same time. Clear and DisposePlugin tear plugins down by id and drop managers left without
 * providers. Initialize must run before any property, Clear or DisposePlugin is used, because the
 * fields stay null until then.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;
using UnityEngine;

namespace Drarevex
{
    public class SDK
    {
        /// <summary>
        /// Created lazily on the first GetInstance call. The private constructor keeps other code
        /// from making more instances.
        /// </summary>
        private static SDK s_Instance = null;
        /// <summary>
        /// Every PluginDefine reported by any general service provider, kept so Clear can dispose
        /// each plugin by id.
        /// </summary>
        private List<PluginDefine> m_AllPlugins;
        private List<IPluginManager> m_AllPluginManager;
        /// <summary>
        /// Staging list that holds managers until they are configured, after which they move to
        /// m_AllPluginManager and this list is emptied.
        /// </summary>
        private List<IConfigurablePluginManager> m_AllPluginManagerWaitingConfigure;


        private MBPluginMessageListener m_MessageListener;

        private SDK()
        {}

        public static SDK GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new SDK();
            }

            return s_Instance;
        }

        /// <summary>
        /// The same configure string goes to every plugin manager. Each call builds fresh services
        /// and dispatchers, so handlers attached to the dispatchers of an earlier call are no
        /// longer reachable through these properties. Attach handlers after Initialize.
        /// </summary>
        public void Initialize(string configure)
        {
            FormatDebug("Drarevex.Initialize ----> init with configure:{0}", configure);
            loginService = new GroupUserLogin();
            iapService = new GroupPayChannel();
            osService = new GroupOSUtility();
            adsService = new GroupAdsProvider();
            dataStatService = new GroupDataStatProvider();
            logService = new GroupLogProvider();
            generalService = new GroupServiceProvider();

            osDispatcher = new OSEventDispatcher();
            iapDispatcher = new IAPEventDispatcher();
            loginDispatcher = new UserLoginDispatcher();
            adsDispatcher = new AdsEventDispatcher();

            m_AllPlugins = new List<PluginDefine>();
            m_AllPluginManager = new List<IPluginManager>();
            m_AllPluginManagerWaitingConfigure = new List<IConfigurablePluginManager>();
            m_MessageListener = MBPluginMessageListener.Create();

            // Managed plugins are configured and initialized before Android ones, and their
            // providers are added to each group first.
            m_AllPluginManagerWaitingConfigure.Add(new ManagedPluginManager());
            m_AllPluginManagerWaitingConfigure.Add(new AndroidPluginManager());

            // Configure all of the IPluginManager instance
            for (int index = 0; index < m_AllPluginManagerWaitingConfigure.Count; ++index)
            {
                // Every manager is configured before any manager is initialized.
                m_AllPluginManagerWaitingConfigure[index].Configure(configure);
                m_AllPluginManager.Add(m_AllPluginManagerWaitingConfigure[index]);
            }
            m_AllPluginManagerWaitingConfigure.Clear();

            // Initialzie all of the IPluginManager instance, and get all ServiceProviders from each IPluginManager
            for(int index = 0; index < m_AllPluginManager.Count; ++index)
            {
                IPluginManager pluginMgr = m_AllPluginManager[index];
                // A non-empty string means an error. It is only logged as a warning, and the
                // manager's providers are still collected.
                string error = pluginMgr.Initialize();
                if (!string.IsNullOrEmpty(error))
                {
                    FormatWarning("Drarevex.Initialize ----> plugin manager has error:{0}", error);
                }

                // A null result means the manager offers no providers of this kind, and the block
                // is skipped. The same pattern repeats for each service kind below.
                IEnumerable<IServiceProvider> allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.GeneralService);
                if (null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();

                    while (serviceEnumerator.MoveNext())
                    {
                        // Duplicates are not filtered, so a plugin listed by two general providers
                        // is added twice.
                        IEnumerable<PluginDefine> allPlugin = serviceEnumerator.Current.GetAllPlugin();
                        IEnumerator<PluginDefine> pluginEnumerator = allPlugin.GetEnumerator();
                        while(pluginEnumerator.MoveNext())
                        {
                            m_AllPlugins.Add(pluginEnumerator.Current);
                        }

                        // The provider itself also joins generalService, after its plugins are
                        // recorded.
                        generalService.AddService(serviceEnumerator.Current);
                    }
                }
                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.PayChannelService);

                if (null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while (serviceEnumerator.MoveNext())
                    {
                        // The as cast yields null for a provider that is not an IPayChannel, and
                        // AddService receives that null.
                        iapService.AddService(serviceEnumerator.Current as IPayChannel);
                    }
                }

                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.OSService);
                if (null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while (serviceEnumerator.MoveNext())
                    {
                        osService.AddService(serviceEnumerator.Current as IOSUtility);
                    }
                }

                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.UserLoginService);
                if(null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while(serviceEnumerator.MoveNext())
                    {
                        loginService.AddService(serviceEnumerator.Current as IUserLogin);
                    }
                }

                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.AdsService);
                if(null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while(serviceEnumerator.MoveNext())
                    {
                        adsService.AddService(serviceEnumerator.Current as IAdsProvider);
                    }
                }

                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.DataStatService);
                if (null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while(serviceEnumerator.MoveNext())
                    {
                        dataStatService.AddService(serviceEnumerator.Current as IDataStatProvider);
                    }
                }

                allServiceProviders = pluginMgr.GetServiceProviders((int)ServiceProviderOrder.LogService);
                if (null != allServiceProviders)
                {
                    IEnumerator<IServiceProvider> serviceEnumerator = allServiceProviders.GetEnumerator();
                    while (serviceEnumerator.MoveNext())
                    {
                        logService.AddService(serviceEnumerator.Current as ILogProvider);
                    }
                }
            }

            // These lines rely on each group's ToString to list its contents.
            FormatDebug("Drarevex.Initialize ----> os utility plugin contains:{0}",
                osService.ToString());
            FormatDebug("Drarevex.Initialize ----> iap plugin contains:{0}",
                iapService.ToString());
            FormatDebug("Drarevex.Initialize ----> user login plugin contains:{0}",
                loginService.ToString());
            FormatDebug("Drarevex.Initialize ----> ads plugin contains:{0}",
                adsService.ToString());
            FormatDebug("Drarevex.Initialize ----> data tracking plugin contains:{0}",
                dataStatService.ToString());
            FormatDebug("Drarevex.Initialize ----> log plugin contains:{0}",
                logService.ToString());
        }

        /// <summary>
        /// Destroys the message listener's GameObject immediately, then disposes every recorded
        /// plugin. m_AllPlugins is not emptied, so its ids remain after Clear.
        /// </summary>
        public void Clear()
        {
            Object.DestroyImmediate(m_MessageListener.gameObject);
            for(int index = 0; index < m_AllPlugins.Count; ++index)
            {
                DisposePlugin(m_AllPlugins[index].pluginId);
            }
        }

        /// <summary>
        /// Tells every manager to dispose the plugin and drops each manager whose general provider
        /// list has become empty. It then removes the plugin from every group except
        /// generalService.
        /// </summary>
        public void DisposePlugin(string pluginId)
        {
            for(int index = 0; index < m_AllPluginManager.Count; ++index)
            {
                m_AllPluginManager[index].Dispose(pluginId);
                IEnumerable<IServiceProvider> generalProviders = m_AllPluginManager[index].GetServiceProviders((int)ServiceProviderOrder.GeneralService);
                IEnumerator<IServiceProvider> enumerator = null == generalProviders ? null : generalProviders.GetEnumerator();
                // A manager with no general providers left is removed. The index is stepped back
                // so the element shifted into this slot is not skipped. For example, removing
                // index 0 of [M0, M1] moves M1 to 0, and --index makes the loop visit it next.
                if (null == enumerator || !enumerator.MoveNext())
                {
                    m_AllPluginManager.RemoveAt(index);
                    --index;
                }
            }
            iapService.DisposePlugin(pluginId);
            osService.DisposePlugin(pluginId);
            loginService.DisposePlugin(pluginId);
            adsService.DisposePlugin(pluginId);
            dataStatService.DisposePlugin(pluginId);
            logService.DisposePlugin(pluginId);
            FormatDebug("Drarevex.DisposePlugin ----> {0} is disposed!", pluginId);
        }
        /// <summary>
        /// Functions which fit different situation
        /// </summary>
        public GroupServiceProvider generalService { get; private set; }
        /// <summary>
        /// The setters are private, so only Initialize assigns these properties.
        /// </summary>
        public IAPEventDispatcher iapDispatcher { get; private set; }
        public GroupPayChannel iapService { get; private set; }
        public OSEventDispatcher osDispatcher { get; private set; }
        public GroupOSUtility osService { get; private set; }
        public UserLoginDispatcher loginDispatcher { get; private set; }
        public GroupUserLogin loginService { get; private set; }
        public AdsEventDispatcher adsDispatcher { get; private set; }
        public GroupAdsProvider adsService { get; private set; }
        public GroupDataStatProvider dataStatService { get; private set; }
        public GroupLogProvider logService { get; private set; }

        /// <summary>
        /// Joins a tag to the front of the format before formatting, so FormatDebug("x:{0}", 5)
        /// logs "[LibNewSDK log]x:5".
        /// </summary>
        internal static void FormatDebug(string format, params object[] objs)
        {
            Debug.LogFormat("[LibNewSDK log]" + format, objs);
        }
        /// <summary>
        /// Applies the same tagging as FormatDebug, at warning and error level.
        /// </summary>
        internal static void FormatWarning(string format, params object[] objs)
        {
            Debug.LogWarningFormat("[LibNewSDK warning]" + format, objs);
        }
        internal static void FormatError(string format, params object[] objs)
        {
            Debug.LogErrorFormat("[LibNewSDK error]" + format, objs);
        }
    }
}
