/*
 * A card-type external non-cash payment type. It creates Plastek payment items and converts their
 * card number to and from additional-data objects, in both the plain and V5 API forms. Every
 * creation path ends in the two-argument CreatePaymentItem. That method checks session
 * configuration and then plugin installation, and throws ExternalPaymentTypeConfigurationException
 * before any item is made. Returns without an order are reported as unsupported.
 */
using System;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Payment;
using Brarovo.CashServer.Services.Exceptions;
using Brarovo.Data;
using V5 = Brarovo.Front.Api.V5.PaymentTypes;
using Brarovo.Framework.Common;
using Brarovo.Front.Localization.Resources;

namespace Brarovo.CashServer.PaymentSystem.Plastek {

	internal sealed class PlastekPaymentType : IExternalNonCashPaymentType {
		public TransactionType TransactionType {
			get { return TransactionType.CARD; }
		}

		public IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType) {
			// Session validation runs first. Any non-empty message aborts creation, and the
			// installation check is then not reached.
			var configError = PlastekConfigurationManager.ValidateSession();
			if (!configError.IsNullOrEmpty()) {
				throw new ExternalPaymentTypeConfigurationException(configError);
			}
			var plastekInstalledError = PlastekConfigurationManager.Instance.PlastekInstalledErrorMessage;
			if (!plastekInstalledError.IsNullOrEmpty()) {
				throw new ExternalPaymentTypeConfigurationException(PlastekLocalResources.CannotPayUsingPlastek, plastekInstalledError);
			}
			
			// The item starts with a zero amount and no card. The overloads that take additional
			// data attach the card afterwards.
			return new PlastekPaymentItem(id, basePaymentType, decimal.Zero);
		}
		public IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType, IExternalPaymentItemAdditionalData additionalData) {
			// An explicit cast lets null through to the ArgumentNullException below. A different
			// additional-data type throws InvalidCastException instead.
			var plastekAdditionalData = (PlastekPaymentItemAdditionalData) additionalData;
			if (plastekAdditionalData == null) {
				throw new ArgumentNullException("additionalData");
			}

			// The configuration checks run before the card is attached, so a misconfigured session
			// fails without creating a card.
			var paymentItem = CreatePaymentItem(id, basePaymentType);
			((PlastekPaymentItem)paymentItem).Card = new PlastekCard(plastekAdditionalData.CardNumber);
			return paymentItem;
		}

		public IExternalPaymentItemAdditionalData GetAdditionalData(IPaymentItem paymentItem) {
			var plastekPaymentItem = (PlastekPaymentItem) paymentItem;
			// An item without a card yields null rather than additional data with an empty number.
			if (plastekPaymentItem.Card == null) {
				return null;
			}
			return new PlastekPaymentItemAdditionalData {CardNumber = plastekPaymentItem.Card.Number};
		}

		public bool CanProcessReturnWithoutOrder() {
			return false;
		}

		public void ProcessReturnWithoutOrder(INonCashPaymentType basePaymentType, decimal sum, ICashRegister cashRegister, IUser cashier, Action<string> changeProgressBarMessage) {
			throw new NotSupportedException();
		}


		public IPaymentItem CreatePaymentItemV5(IBaseOrder order, INonCashPaymentType basePaymentType, object additionalData) {
			var plastekAdditionalData = (V5.PlastekPaymentItemAdditionalData)additionalData;
			if (plastekAdditionalData == null) {
				throw new ArgumentNullException("additionalData");
			}
			// The V5 path makes a fresh Guid and maps PlastekCardNumber onto the internal
			// additional data. It then reuses the overload above, so the same checks apply.
			return CreatePaymentItem(Guid.NewGuid(), basePaymentType, new PlastekPaymentItemAdditionalData { CardNumber = plastekAdditionalData.PlastekCardNumber });
		}

		public object GetAdditionalDataV5(IPaymentItem paymentItem) {
			var plastekPaymentItem = (PlastekPaymentItem)paymentItem;
			if (plastekPaymentItem.Card == null) {
				return null;
			}
			// Mirrors GetAdditionalData but produces the V5 contract type.
			return new V5.PlastekPaymentItemAdditionalData { PlastekCardNumber = plastekPaymentItem.Card.Number };
		}
	}
}
