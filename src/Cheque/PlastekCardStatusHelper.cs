/*
 * Maps the integer status from a host reply to one of the PlastekCardStatus values and gives each
 * status a localized name for receipts.
 */
using Brarovo.Data;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Cheque
{
    internal static class PlastekCardStatusHelper
    {
        /// <summary>
        /// Scans PlastekCardStatus.VALUES in order and returns the first status whose Value equals
        /// the argument, or null when none does.
        /// </summary>
        public static PlastekCardStatus FindByValue(int value)
        {
            foreach (var status in PlastekCardStatus.VALUES)
            {
                if (status.Value == value)
                    return status;
            }
            return null;
        }

        /// <summary>
        /// An extension method, called on the looked-up status. It compares the status against
        /// eight known statuses in turn, and any other status falls through to the unknown-status
        /// text.
        /// </summary>
        public static string GetLocalizedFriendlyName(this PlastekCardStatus status)
        {
            if (status == PlastekCardStatus.STATUS_NOT_REGISTERED)
                return PlastekLocalResources.CardStatusNotRegistered;
            if (status == PlastekCardStatus.STATUS_ACTIVE)
                return PlastekLocalResources.CardStatusActive;
            if (status == PlastekCardStatus.STATUS_STOPPED)
                return PlastekLocalResources.CardStatusStopped;
            if (status == PlastekCardStatus.STATUS_CANCELED)
                return PlastekLocalResources.CardStatusCanceled;
            if (status == PlastekCardStatus.STATUS_REPLACED)
                return PlastekLocalResources.CardStatusReplaced;
            if (status == PlastekCardStatus.STATUS_OBSOLETE)
                return PlastekLocalResources.CardStatusObsolete;
            if (status == PlastekCardStatus.STATUS_BLOCKED)
                return PlastekLocalResources.CardStatusBlocked;
            if (status == PlastekCardStatus.STATUS_AUTHORIZED)
                return PlastekLocalResources.CardStatusAuthorized;

            return PlastekLocalResources.CardStatusUnknown;
        }
    }
}
