/*
 * Renders the plugin's payment-info view from a fixed plugin path, with no model, whenever the
 * PaymentPostfinanceCheckout view component is invoked.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace Nop.Plugin.Payments.PostfinanceCheckout.Components;

[ViewComponent(Name = "PaymentPostfinanceCheckout")]
public class PaymentPostfinanceCheckoutViewComponent : NopViewComponent
{
    public IViewComponentResult Invoke()
    {
        return View("~/Plugins/Payments.PostfinanceCheckout/Views/PaymentInfo.cshtml");
    }
}
