/*
 * Holds the plug-in's stored settings and asks the payment provider about them, building a fresh
 * client configuration from UserId and ApplicationKey for each call. The credential check is a
 * webhook-URL count whose result is ignored. IsOrderPaid runs that check first and, because &&
 * short-circuits, asks for paid transactions only when it passes; order 2 is looked up as merchant
 * reference "2".
 */
using Nop.Core.Configuration;
using PostFinanceCheckout.Client;
using PostFinanceCheckout.Service;

namespace Nop.Plugin.Payments.PostfinanceCheckout;

public class PostfinanceCheckoutPaymentSettings : ISettings
{
    public string TransactionCompletionState { get; set; }
    public bool ThreeDCheckout { get; set; }
    public long SpaceId { get; set; }
    public long UserId { get; set; }
    public string ApplicationKey { get; set; }
    public string WindowOk { get; set; }
    public string WindowOkAfterPay { get; set; }
    public string DescriptionTemplateLanguages { get; set; }
    public bool DisplayDescriptionCheckout { get; set; }
    public bool TransactionEmail { get; set; }
    public bool IframeIntegration { get; set; }
    public bool APIShowRequestBody { get; set; }
    public bool UseAlternativeProcessUrl { get; set; }

    // whether the provider accepts the space id, user id and application key
    public async Task<bool> CheckWebhookState()
    {
        // Only ApiException turns into false; any other exception from the call reaches the
        // caller.
        try
        {
            await new WebhookUrlService(new Configuration(UserId, ApplicationKey)).CountAsync(SpaceId);
            return true;
        }
        catch (ApiException)
        {
            return false;
        }
    }

    // whether the provider holds a paid transaction for the order
    public async Task<bool> IsOrderPaid(int orderId) =>
        await CheckWebhookState() && await new TransactionService(new Configuration(UserId, ApplicationKey)).CountPaidAsync(SpaceId, orderId.ToString()) > 0;
}
