/*
 * Hooks the plug-in into the host. The payment method adds its single locale string on install and
 * names the view component shown at checkout. NopStartup registers the plug-in manager as a scoped
 * service, one instance per request scope.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Plugin.Payments.PostfinanceCheckout.Components;
using Nop.Services.Localization;
using Nop.Services.Payments;

namespace Nop.Plugin.Payments.PostfinanceCheckout;

public class PostfinanceCheckoutPaymentProcessor(ILocalizationService localizationService) : IPaymentMethod
{
    public Type GetPublicViewComponent() => typeof(PaymentPostfinanceCheckoutViewComponent);

    public Task InstallAsync() => localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
    {
        ["Plugins.Payments.PostfinanceCheckout.IsValid.Fail"] = "The space id, user id or application key was not accepted.",
    });
}

public class NopStartup : INopStartup
{
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration) =>
        services.AddScoped<PostfinanceCheckoutPaymentPluginManager>();
}
