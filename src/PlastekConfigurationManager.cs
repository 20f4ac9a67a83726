using System.Linq;
using log4net;
using Brarovo.CashServer.Data.Entities.CashServerEntities;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.CashServer.Services;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek
{
    public sealed class PlastekConfigurationManager
    {
        //The driver settings for current user's point of sale
        private CardProcessingDevice device;
        //The terminal settings for current user's point of sale
        private PlastekTerminalSettings settings;

        private static PlastekConfigurationManager instance;

        private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof(PlastekConfigurationManager));

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static PlastekConfigurationManager Instance
        {
            get
            {
                if (!PlastekPluginContext.EntitiesLoaded)
                {
                    Log.Warn("Tried to get PlastekConfigurationManager before loading entities.");
                    return null;
                }
                lock (syncObj)
                {
                    if (instance == null)
                    {
                        instance = new PlastekConfigurationManager();
                        instance.UpdateDriverAndSettings();
                    }
                }
                return instance;
            }
        }

        private static readonly object syncObj = new object();

        /// <summary>
        /// Gets the error message to show to customers in case Plastek is not installed. If returns empty string - everything is OK.
        /// </summary>
        /// <value>
        /// The plastek installed error message.
        /// </value>
        public string PlastekInstalledErrorMessage
        {
            get
            {
                if (device == null || settings == null)
                {
                    return PlastekLocalResources.PlastekNotInstalled;
                }
                if (device.Deleted)
                {
                    return PlastekLocalResources.PlastekDeviceDelited;
                }
                if (!settings.Standalone)
                {
                    return PlastekLocalResources.PlastekNotStandalone;
                }
                var plastekNonCashPaymentTypes = ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<NonCashPaymentType>()
                    .Where(type => type.IsPlastek()).ToList();
                if (!plastekNonCashPaymentTypes.Any())
                {
                    return PlastekLocalResources.PlastekNoPaymentType;
                }
                
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Plastek is installed.
        /// </summary>
        /// <value>
        /// <c>true</c> if Plastek is installed; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlastekInstalled
        {
            get { return PlastekInstalledErrorMessage.IsNullOrEmpty(); }
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public CardProcessingDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public PlastekTerminalSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Updates the driver and settings for the current point of sale.
        /// </summary>
        public void UpdateDriverAndSettings()
        {
            Log.Debug("Update device settings for PlastekSessionManager");
            IPointOfSale currentPos;
            PlastekMapping mapping;
            try
            {
                currentPos = ServiceFactory.Instance.LocalDevices.DefaultPointOfSale;
                mapping = PlastekMapping.Instance;
            }
            catch (BrarovoException ex)
            {
                Log.Error("Failed to update driver and settings", ex);
                return;
            }
            if (currentPos != null)
            {
                mapping.PointToDevice.TryGetValue(currentPos, out device);
                mapping.PointToSettings.TryGetValue(currentPos, out settings);
            }
            else
            {
                device = null;
                settings = null;
            }
            Log.Debug(device != null
                ? string.Format("Plastek Device: \"{0}\" {1}", device.FriendlyName, device.Id)
                : "Plastek device not set for current point of sale");
            Log.Debug(settings != null
                ? string.Format("Plastek settings: Standalone = {0}, TerminalID = {1}", settings.Standalone, settings.TerminalId)
                : "Plastek settings not set for current point of sale");
        }

        /// <summary>
        /// Checks whether there is an opened Plastek session.
        /// </summary>
        /// <returns>An empty string if there is an opened session, an error message otherwise.</returns>
        public static string ValidateSession()
        {
            PlastekSessionManager sessionManager = PlastekSessionManager.Instance;
            if (sessionManager.CurrentSession == null || !sessionManager.CurrentSession.IsOpened)
            {
                return PlastekLocalResources.ClosePlastekSessionError;
            }
            return string.Empty;
        }
    }
}
