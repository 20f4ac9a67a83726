/*
 * Code-behind for the money settings step view: its constructor only loads the layout that the
 * XAML markup defines, through InitializeComponent.
 */
using System.Windows;
using Microsoft.Surface.Presentation.Controls;
using Brarovo.Front.Common.MVCFramework;

namespace Brarovo.CashServer.PaymentSystem.Plastek.View {
  public sealed partial class MoneySettingsStepView {
    public MoneySettingsStepView() {
      InitializeComponent();
    }
  }
}
