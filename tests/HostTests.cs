/*
 * Runs the whole host in process through WebApplicationFactory and drives it with form posts and
 * query strings. The static constructor sets the provider environment before any host starts: one
 * account 1001:2002:secret and one paid transaction, order 2 in space 1001. xUnit builds a new
 * class instance for each test, so each test gets a fresh host and fresh in-memory settings,
 * orders and notifications. Redirects are not followed, so a test can read the Location header.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Payments;
using Xunit;

public class HostTests
{
    private const string Configure = "/Admin/PaymentPostfinanceCheckout/Configure", Return = "/PaymentPostfinanceCheckout/PostfinanceCheckoutReturn", Cancel = "/PaymentPostfinanceCheckout/CancelOrder?customerId=";
    /// <summary>
    /// The space and user id match the account in the environment, and all four validity flags are
    /// set. The application key is left out so each test can pair it with secret or a wrong value.
    /// </summary>
    private const string Valid = "&SpaceId=1001&UserId=2002&Is3DSecureValid=true&IsSpaceIdValid=true&IsUserIdValid=true&IsApplicationKeyValid=true";
    private readonly WebApplicationFactory<Program> _host = new();

    static HostTests()
    {
        Environment.SetEnvironmentVariable("POSTFINANCECHECKOUT_ACCOUNTS", "1001:2002:secret");
        Environment.SetEnvironmentVariable("POSTFINANCECHECKOUT_PAID", "1001:2");
    }

    private HttpClient Client => _host.CreateClient(new() { AllowAutoRedirect = false });
    private Task<HttpResponseMessage> Send(string url, string form = null) =>
        form is null ? Client.GetAsync(url) : Client.PostAsync(url, new StringContent(form, null, "application/x-www-form-urlencoded"));

    private async Task<string> Page(string url, string form = null) => await (await Send(url, form)).Content.ReadAsStringAsync();
    /// <summary>
    /// Gives null when the response carries no Location header, for example when it is not a
    /// redirect.
    /// </summary>
    private async Task<string> Location(string url, string form = null) => (await Send(url, form)).Headers.Location?.OriginalString;

    [Fact]
    public async Task SaveChecksTheCredentialsAndShowsTheSavedValues()
    {
        // With key "wrong", the account string 1001:2002:wrong is not in the list, so the
        // credential check fails and the key is reported not valid.
        Assert.Contains("IsApplicationKeyValid: not valid", await Page(Configure, "ApplicationKey=wrong" + Valid));
        Assert.Contains("The plugin has been saved.", await Page(Configure, "ApplicationKey=secret&WindowOk=/all" + Valid));
        Assert.Contains("IsApplicationKeyValid: valid", await Page(Configure));
        Assert.Contains("value=\"/all\"", await Page(Configure));
    }

    [Fact]
    public async Task InvalidFlagsStoreOverrideAndAccessDenied()
    {
        // Without SpaceId, UserId or the key, the provider check fails, so the failure resource
        // text is shown.
        Assert.Contains("was not accepted", await Page(Configure, "WindowOk=/all"));
        Assert.Contains("value=\"/store\"", await Page(Configure + "?storeScope=1", "WindowOk=/store&WindowOk_OverrideForStore=true" + Valid));
        Assert.Contains("value=\"/all\"", await Page(Configure));
        Assert.Contains("value=\"/all\"", await Page(Configure + "?storeScope=1", "WindowOk=/store" + Valid));
        // Customer 2 gets 403 here, and the next line confirms that nothing was saved.
        Assert.Equal(403, (int)(await Send(Configure + "?customerId=2", "WindowOk=/refused" + Valid)).StatusCode);
        Assert.DoesNotContain("/refused", await Page(Configure));
    }

    [Fact]
    public async Task ReturnMarksTheOrderPaid()
    {
        await Send(Configure, "ApplicationKey=secret" + Valid);
        // Only 1001:2 is listed as paid, so reference 3 is sent to the home page instead of the
        // completed page.
        Assert.Equal("/", await Location(Return, "reference=3"));
        Assert.Equal("/checkout/completed/2", await Location(Return, "reference=2"));
        Assert.Contains("Paid", await Page("/checkout/completed/2"));
    }

    [Fact]
    public async Task CancelGoesBackToThePaymentWindow() =>
        Assert.Equal("/checkout/paymentinfo?window=ok&cancel=true", await Location(Cancel + 2));

    [Fact]
    public async Task PaidOrNoOrderGoesHomeAndInactiveIsNotFound()
    {
        // Each of these three returns redirects to "/", including a post with no reference at all.
        foreach (var form in new[] { "reference=1", "reference=99", "" })
            Assert.Equal("/", await Location(Return, form));
        Assert.Equal("/", await Location(Cancel + 3));
        // Emptying the singleton list makes the plug-in inactive for the rest of this host's life,
        // so the cancel page no longer loads the module.
        _host.Services.GetRequiredService<PaymentSettings>().ActivePaymentMethodSystemNames.Clear();
        Assert.Contains("Module cannot be loaded", await Page(Cancel + 2));
    }

    [Fact]
    public async Task CheckoutShowsThePaymentInfo() =>
        Assert.Contains("PostFinance Checkout payment page", await Page("/checkout/paymentinfo"));
}
