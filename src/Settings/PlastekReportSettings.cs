/*
 * Settings for an interval report on a Plastek card. Besides the interval from the base class, it
 * holds a Plastek card, an authorization card, an operation number, an amount and a card number,
 * all marked Transient. Three of these values are passed into the report template.
 */
using Brarovo.CashServer.Services.Data.CardParsers;
using Brarovo.CashServer.Services.Data.ReportSettings;
using Brarovo.CashServer.Services.Data.Settings;
using Brarovo.CashServer.Services.RmsEntityRazorWrappers;
using Brarovo.Framework.Data;

namespace Brarovo.CashServer.PaymentSystem.Plastek.Settings
{
    /// <summary>
    /// Настройки отчета за интервал по карте Plastek.
    /// </summary>
    public sealed class PlastekReportSettings : IntervalReportSettings, 
        IPlastekCardSettings, 
        IAuthCardSettings, 
        IOperationNumberSettings,
        IMoneySettings,
        ICardNumberSettings
    {
        [Transient] private PlastekCard plastekCard;
        [Transient] private AuthCard authCard;

        [Transient] private int operationNumber;
        [Transient] private decimal amount;

        [Transient] private string cardNumber;

        public PlastekCard PlastekCard
        {
            get { return plastekCard; }
            set { plastekCard = value; }
        }

        public AuthCard AuthCard
        {
            get { return authCard; }
            set { authCard = value; }
        }

        public int OperationNumber
        {
            get { return operationNumber; }
            set { operationNumber = value; }
        }

        public decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

        /// <summary>
        /// Adds entries to the base template settings under fixed keys. The operation number is
        /// cast to decimal, so 42 becomes 42m. PlastekCard and AuthCard are not added, and
        /// CardNumber is added whatever its value.
        /// </summary>
        public override ReportTemplateSettings ConvertToReportTemplateSettings(WrapContext context)
        {
            ReportTemplateSettings result = base.ConvertToReportTemplateSettings(context);

            result.Add("OperationNumber", (decimal)OperationNumber);
            result.Add("Amount", Amount);
            result.Add("CardNumber", CardNumber);

            return result;
        }
    }
}
