/*
 * Carries the plug-in's configuration form: each property of PostfinanceCheckoutPaymentSettings
 * appears here with the same name and type, followed by a bool of the same name ending in
 * _OverrideForStore. ActiveStore and the four Is…Valid flags have no counterpart in the settings
 * class.
 */
namespace Nop.Plugin.Payments.PostfinanceCheckout.Models;

public class ConfigurationModel
{
    public int ActiveStore { get; set; }
    public string TransactionCompletionState { get; set; }
    public bool TransactionCompletionState_OverrideForStore { get; set; }
    public bool ThreeDCheckout { get; set; }
    public bool ThreeDCheckout_OverrideForStore { get; set; }
    public long SpaceId { get; set; }
    public bool SpaceId_OverrideForStore { get; set; }
    public long UserId { get; set; }
    public bool UserId_OverrideForStore { get; set; }
    public string ApplicationKey { get; set; }
    public bool ApplicationKey_OverrideForStore { get; set; }
    public string WindowOk { get; set; }
    /// <summary>
    /// In the tests, posting WindowOk=/store with this flag true under storeScope=1 shows /store
    /// for that store. Posting it without the flag leaves that store showing /all.
    /// </summary>
    public bool WindowOk_OverrideForStore { get; set; }
    public string WindowOkAfterPay { get; set; }
    public bool WindowOkAfterPay_OverrideForStore { get; set; }
    public string DescriptionTemplateLanguages { get; set; }
    public bool DescriptionTemplateLanguages_OverrideForStore { get; set; }
    public bool DisplayDescriptionCheckout { get; set; }
    public bool DisplayDescriptionCheckout_OverrideForStore { get; set; }
    public bool TransactionEmail { get; set; }
    public bool TransactionEmail_OverrideForStore { get; set; }
    public bool IframeIntegration { get; set; }
    public bool IframeIntegration_OverrideForStore { get; set; }
    public bool APIShowRequestBody { get; set; }
    public bool APIShowRequestBody_OverrideForStore { get; set; }
    public bool UseAlternativeProcessUrl { get; set; }
    public bool UseAlternativeProcessUrl_OverrideForStore { get; set; }
    public bool Is3DSecureValid { get; set; }
    public bool IsSpaceIdValid { get; set; }
    public bool IsUserIdValid { get; set; }
    public bool IsApplicationKeyValid { get; set; }
}
