/*
 * Code-behind for the Plastek card popup; it passes the OK button to its controller.
 */
using System.Windows;
using Microsoft.Surface.Presentation.Controls.Primitives;
using Brarovo.CashServer.PaymentSystem.Plastek.View;
using Brarovo.Front.Common.MVCFramework;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View {
  public sealed partial class PlastekCardView {
    private PlastekCardViewController controller;

    public PlastekCardView() {
      InitializeComponent();
    }

    private void btnOK_Click(object sender, RoutedEventArgs e) {
      controller.SetCardAndCloseIfValid();
    }

    /// <summary>
    /// Must be called before OK is used, because the click handler relies on the controller. It
    /// also collapses the expander and returns the view for chaining.
    /// </summary>
    public PlastekCardView Init(PlastekCardViewController controller) {
      chkExpand.IsChecked = false;
      this.controller = controller;
      return this;
    }
  }
}
