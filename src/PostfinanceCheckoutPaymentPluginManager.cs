/*
 * Gives the plug-in's system name and checks whether a name is among PaymentSettings' active
 * payment methods.
 */
using Nop.Core.Domain.Payments;

namespace Nop.Plugin.Payments.PostfinanceCheckout;

public class PostfinanceCheckoutPaymentPluginManager(PaymentSettings paymentSettings)
{
    public string SystemName => "Payments.PostfinanceCheckout";

    public bool IsPluginActive(string systemName) => paymentSettings.ActivePaymentMethodSystemNames.Contains(systemName);
}
