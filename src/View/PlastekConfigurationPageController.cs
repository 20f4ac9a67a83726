/*
 * Drives the Plastek card page. Each instance command first checks the session and finds the
 * Plastek payment system through EnsureSystem, then shows a settings dialog and stops quietly if
 * the dialog returns null. Activation and replenishment build a one-item service order and hand it
 * to ProcessOperation, which adds a guest, starts cooking, bills the order and opens the cash
 * page. Card info, void, lock, unlock and replace run their driver call on a background task.
 * Bonus commands call the driver on the calling thread and show its message through Callback.
 * Opening and closing a session are static and check installation and session state instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brarovo.CashServer.EntityBuilders.Orders;
using Brarovo.CashServer.PaymentSystem.Plastek.Bonus;
using Brarovo.CashServer.PaymentSystem.Plastek.Reports;
using Brarovo.CashServer.PaymentSystem.Plastek.Settings;
using Brarovo.CashServer.Plastek;
using Brarovo.CashServer.Services;
using Brarovo.CashServer.Services.Data;
using Brarovo.CashServer.Services.Data.Orders;
using Brarovo.CashServer.Services.EntityBuilders.Orders;
using Brarovo.CashServer.Services.Exceptions;
using Brarovo.CashServer.Services.Extensions;
using Brarovo.Front.Controllers.Core;
using Brarovo.Front.Localization;
using Brarovo.Framework.Common;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View
{
	public sealed class PlastekConfigurationPageController : Controller
	{
		/// <summary>
		/// Null until EnsureSystem finds a Plastek payment system; after that the found system is
		/// reused for the life of this controller.
		/// </summary>
		private IPaymentSystem system;
		
		/// <summary>
		/// Register handed to the reports page by ShowReport.
		/// </summary>
		private ICashRegister CashRegister { get; }

		#region ctor

		public PlastekConfigurationPageController(ICashRegister register)
		{
			if (register == null)
			{
				throw new ArgumentNullException(nameof(register));
			}

			this.CashRegister = register;
		}

		#endregion

		#region commands implementation

		/// <summary>
		/// Product choice depends on the configured count: more than one opens a chooser (a null
		/// choice cancels with no message), exactly one is used directly, and zero shows an error.
		/// The activation dialog is shown before the count is checked, so with zero products the
		/// user fills it in and then sees the error.
		/// </summary>
		internal void ActivateCard()
		{
			if (!this.EnsureSystem())
			{
				return;
			}
			var reportSettings = PlastekViewManager.ShowActivationSettings();
			if (reportSettings == null)
			{
				return;
			}
			var user = Services.Users.ActiveSession.User;
			var count = this.system.ActivationProducts.Count;
			if (count > 1)
			{
				var product = ViewManager.ShowChooserPopup(this.system.ActivationProducts, Resources.PlastekLocalResources.SelectActivationProduct);
				if (product != null)
				{
					// If the new order could not be locked the command ends with no message; the
					// holder is disposed when the block exits, including after a billing error.
					using (var holder = Services.Orders.GetNewOrder(user, Services.Orders.TryGetDefaultOrderType(null)))
					{
						if (!holder.IsSuccessLock)
						{
							return;
						}
						var activationData = new PlastekActivationData(reportSettings.PlastekCard);
						// One unit at the product's own sale price, with fresh ids for the sale
						// and cooking events; the activation data carries the card from the
						// dialog.
						var item = new ServiceOrderItemBuilder(Guid.NewGuid(), product, false, false, Framework.Common.ListExtensions.AsReadOnly(new IContainer[0]), null, this.system, activationData)
						{
							Amount = decimal.One,
							FixedPrice = product.SalePrice,
							ItemSaleEventId = Guid.NewGuid(),
							ItemCookingEventId = Guid.NewGuid(),
							Category = product.Category
						};
						ProcessOperation(item, holder.Target, user, holder.LockedObjects);
					}
				}
				return;
			}
			if (count == 1)
			{
				using (var holder = Services.Orders.GetNewOrder(user, Services.Orders.TryGetDefaultOrderType(null)))
				{
					if (!holder.IsSuccessLock)
					{
						return;
					}
					var product = this.system.ActivationProducts[0];
					var activationData = new PlastekActivationData(reportSettings.PlastekCard);
					var item = new ServiceOrderItemBuilder(Guid.NewGuid(), product, false, false,
						Framework.Common.ListExtensions.AsReadOnly(new IContainer[0]), null, this.system, activationData)
						{
							Amount = decimal.One,
							FixedPrice = product.SalePrice,
							ItemSaleEventId = Guid.NewGuid(),
							ItemCookingEventId = Guid.NewGuid(),
							Category = product.Category
						};
					ProcessOperation(item, holder.Target, user, holder.LockedObjects);
				}
				return;
			}
			ViewManager.MessageBox.ShowError (Resources.PlastekLocalResources.ActivationProductNotConfigured);
		}
		
		/// <summary>
		/// The session is validated on every call, even when the system is already cached, so a
		/// closed session blocks commands that worked earlier. Returns false with an error message
		/// on a session error, and with no message when no Plastek system exists.
		/// </summary>
		private bool EnsureSystem()
		{
			var errorMessage = PlastekConfigurationManager.ValidateSession();

			if (!errorMessage.IsNullOrEmpty())
			{
				ViewManager.MessageBox.ShowError(errorMessage);
				return false;
			}

			if (this.system != null)
			{
				return true;
			}
		
			// Takes the first not-deleted payment system for which IsPlastek is true; any further
			// matches are ignored.
			this.system = Services.ServerEntities.GetAllNotDeleted<IPaymentSystem>(s => s.IsPlastek()).FirstOrDefault();

			return this.system != null;
		}

		/// <summary>
		/// The order of steps matters: the guest must exist before GuestId reads Guests[0], and the
		/// item is added before its cooking start and delivery times are set to the same moment.
		/// Only a BillOperationException is caught; it shows its message and skips navigation. Any
		/// other exception reaches the caller.
		/// </summary>
		private static void ProcessOperation(IServiceOrderItemBuilder item, IBaseOrderBuilder orderBuilder, IUser currentUser, LockInfo.ILockedObjectsToken token)
		{
			Services.Orders.AddGuest(orderBuilder, string.Empty);
			var cookingPlaceType = item.Dish.GetCookingPlaceType();
			item.CookingPlaceType = cookingPlaceType;
			// Item1 is the main cooking place for the order's section and Item2 holds the extra
			// places.
			var cookingPlace = cookingPlaceType.GetCookingPlace(orderBuilder.RestaurantSection);
			item.CookingPlace = cookingPlace.Item1;
			item.AdditionalCookingPlaces = cookingPlace.Item2;
			item.GuestId = orderBuilder.Guests[0].Id;
			Services.Orders.AddItem(orderBuilder, item);
			var now = DateTime.Now;
			item.CookingStartTime = now;
			item.ServeGroupNumber = 0;
			Services.Orders.SetCookingStarted(item, now, false, false);
			Services.Orders.SetDeliverTime(item, now, false);
			
			try
			{
				Services.Orders.Bill(orderBuilder, currentUser, ViewManager.BackgroundRunner, token, null, null, null, true);
			}
			catch (BillOperationException ex)
			{
				ViewManager.MessageBox.ShowError(ex.Message);
				return;
			}
			
			// The front model is refreshed before the billed order is read back by id, and that
			// order is then opened on the cash page with the default cash register.
			Front.Model.ModelFactoryBase.Instance.UpdateOrders();
			var order = Services.FrontEntities.Get<IBaseOrderEntity>(orderBuilder.Id);
			
			ViewManager.TryNavigateToCashPage(new OrdersPaymentInfo(order,
				new OrderSplitInfo(Services.LocalDevices.DefaultCashRegister, null)), decimal.Zero, null, false, true, token, null, null);
		}

		/// <summary>
		/// Requires a replenish product before any dialog appears. The dialog is seeded with that
		/// product's sale price, but the item is priced at the amount the user enters. For example,
		/// with a sale price of 10 and an entry of 250, the item is one unit at 250.
		/// </summary>
		internal void AddMoney()
		{
			if (!this.EnsureSystem())
			{
				return;
			}
			var replenishProduct = this.system.ReplenishProduct;
			if (replenishProduct == null)
			{
				ViewManager.MessageBox.ShowError(Resources.PlastekLocalResources.NoReplanishmentProduct);
				return;
			}
			var reportSettings = PlastekViewManager.ShowReplenishmentSettings(replenishProduct.SalePrice);
			if (reportSettings == null)
			{
				return;
			}
			var user = Services.Users.ActiveSession.User;
			var defaultTable = Services.Orders.GetDefaultTable();
			// Unlike activation, this order is opened on the default table with that table's
			// default order type.
			using (var holder = Services.Orders.GetNewOrder(user, new TablesList(defaultTable), Services.Orders.TryGetDefaultOrderType(defaultTable)))
			{
				if (!holder.IsSuccessLock)
				{
					return;
				}
				var replenishmentData = new PlastekReplenishmentData(reportSettings.PlastekCard);
				var item = new ServiceOrderItemBuilder(Guid.NewGuid(), this.system.ReplenishProduct, false, false, Framework.Common.ListExtensions.AsReadOnly(new IContainer[0]), null, this.system, replenishmentData)
				{
					Amount = decimal.One,
					FixedPrice = reportSettings.Amount,
					ItemSaleEventId = Guid.NewGuid(),
					ItemCookingEventId = Guid.NewGuid(),
					Category = this.system.ReplenishProduct.Category
				};
				ProcessOperation(item, holder.Target, user, holder.LockedObjects);
			}
		}
		
		internal void CardInfo()
		{
			if (!this.EnsureSystem())
			{
				return;
			}
			var settings = PlastekViewManager.ShowCardInfoSettings();
			if (settings == null)
			{
				return;
			}

			// The task is not awaited, so the command returns before the driver call finishes and
			// its result is not used here.
			Task.Run(() =>
			{
				PlastekDriverHelper.GetCardInfo(settings.PlastekCard);
			});
		}
		
		public void VoidTransaction()
		{
			if (!this.EnsureSystem())
			{
				return;
			}

			var settings = PlastekViewManager.ShowCancelLastOperationSettings();

			if (settings == null)
			{
				return;
			}

			Task.Run(() => PlastekDriverHelper.VoidTransaction(settings.PlastekCard, settings.OperationNumber));
		}
		
		public void LockCard()
		{
			if (!this.EnsureSystem())
			{
				return;
			}

			var settings = PlastekViewManager.ShowLockSettings();

			if (settings == null)
			{
				return;
			}

			// Unlike the other card commands, the card is built here from the typed card number.
			Task.Run(() => PlastekDriverHelper.LockCard(new PlastekCard(settings.CardNumber)));
		}
		
		public void UnlockCard()
		{
			if (!this.EnsureSystem())
			{
				return;
			}

			var settings = PlastekViewManager.ShowUnblockSettings();

			if (settings == null)
			{
				return;
			}

			Task.Run(() => PlastekDriverHelper.UnlockCard(settings.PlastekCard));
		}
		
		public void ReplaceCard()
		{
			if (!this.EnsureSystem())
			{
				return;
			}

			var settings = PlastekViewManager.ShowReplaceCardSettings();

			if (settings == null)
			{
				return;
			}

			// Passes both the entered card number and the card from the dialog to the driver.
			Task.Run(() => PlastekDriverHelper.ReplaceCard(settings.CardNumber, settings.PlastekCard));
		}
		
		public void ShowOperationReport()
		{
			this.ShowReport(PlastekReports.OperationsReport);
		}
		
		public void ShowTotalsReport()
		{
			this.ShowReport(PlastekReports.SummaryReport);
		}
		
		public void ShowCardReport()
		{
			this.ShowReport(PlastekReports.CardReport);
		}
		
		public void Verify()
		{
			this.ShowReport(PlastekReports.VerifyReport, true);
		}

		/// <summary>
		/// With single set, the reports page gets a list holding only this report; otherwise it
		/// gets every visible Plastek report with this one selected. Only Verify uses single.
		/// </summary>
		private void ShowReport(IReport report, bool single = false)
		{
			ViewManager.NavigateToReports(single ? new System.Collections.Generic.List<IReport> { report } : PlastekReports.VisibleReports, report, this.CashRegister);
		}

		/// <summary>
		/// Static, so it does not run EnsureSystem or validate the session. A non-empty install
		/// error warns and stops, an already opened session warns and stops, and otherwise the open
		/// runs behind a progress bar.
		/// </summary>
		public static void OpenSession()
		{
			var plastekConfigurationManager = PlastekConfigurationManager.Instance;
			
			if (!plastekConfigurationManager.PlastekInstalledErrorMessage.IsNullOrEmpty())
			{
				MessageBox.ShowWarning(plastekConfigurationManager.PlastekInstalledErrorMessage);
				return;
			}

			var sessionManager = PlastekSessionManager.Instance;
			if (sessionManager.CurrentSession != null && sessionManager.CurrentSession.IsOpened)
			{
				MessageBox.ShowWarning(Resources.PlastekLocalResources.SessionAlreadyOpen);
				return;
			}
			PlastekViewManager.ExecuteWithProgressBar(sessionManager.OpenSession, Resources.PlastekLocalResources.OpenSessionProcessing);
		}

		public static void CloseSession()
		{
			var configurationManager = PlastekConfigurationManager.Instance;
			
			if (!configurationManager.PlastekInstalledErrorMessage.IsNullOrEmpty())
			{
				MessageBox.ShowWarning(configurationManager.PlastekInstalledErrorMessage);
				return;
			}

			var sessionManager = PlastekSessionManager.Instance;
			// Closing needs an opened session that also has a shift id; each missing condition
			// shows its own error.
			if (sessionManager.CurrentSession == null || !sessionManager.CurrentSession.IsOpened) {
				MessageBox.ShowError(Resources.PlastekLocalResources.SessionAlreadyClosed);
				return;
			}

			if ( !sessionManager.CurrentSession.ShiftId.HasValue) {
				MessageBox.ShowError(Resources.PlastekLocalResources.ErrorNoShiftId);
				return;
			}
			PlastekViewManager.ExecuteWithProgressBar(sessionManager.CloseSession, Resources.PlastekLocalResources.CloseSessionProcessing);
		}
		/// <summary>
		/// The dialog starts at 0 and any amount below ActivationProductPrice is rejected. For
		/// example, with a price of 100, an entry of 99 shows an error and 100 goes ahead. The
		/// driver call runs on the calling thread before Callback shows its message.
		/// </summary>
		public void BonusActivate()
		{
			if (!this.EnsureSystem())
			{
				return;
			}
			var reportSettings = PlastekViewManager.ShowReplenishmentSettings(0);
			if (reportSettings == null)
			{
				return;
			}

			if (reportSettings.Amount < PlastekBonusAction.ActivationProductPrice)
			{
				ViewManager.MessageBox.ShowError(Resources.PlastekLocalResources.PlastekBonusErrorOrderSum);
				return;
			}
			Callback(PlastekDriverHelper.ActivateBonus(reportSettings.PlastekCard, reportSettings.Amount));
		}

		/// <summary>
		/// Shows the agent's message through the UI dispatcher, so it can be called from any
		/// thread.
		/// </summary>
		private static void Callback(Brarovo.Data.AgentPostResult agentresult)
		{
			Framework.Common.UiDispatcher.Execute(() => ViewManager.MessageBox.ShowOk(agentresult.Message, Resources.PlastekLocalResources.BonusOperations));
		}
		
		/// <summary>
		/// Here the dialog comes before the replenish-product check, the reverse of AddMoney. The
		/// product is only checked and plays no part in the driver call, which receives the entered
		/// amount.
		/// </summary>
		public void BonusReplanishment()
		{
			if (!this.EnsureSystem())
			{
				return;
			}
			var reportSettings = PlastekViewManager.ShowReplenishmentSettings(0);
			if (reportSettings == null)
			{
				return;
			}
			if (this.system.ReplenishProduct == null)
			{
				ViewManager.MessageBox.ShowError(Resources.PlastekLocalResources.NoReplanishmentProduct);
				return;
			}
			Callback(PlastekDriverHelper.PayInBonus(reportSettings.PlastekCard, reportSettings.Amount));
		}

		#endregion
	}
}
