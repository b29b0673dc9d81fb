/*
 * Serves the admin configuration form and two storefront endpoints for the PostFinance Checkout
 * payment plugin. The two Configure actions share the settings field. GET loads settings for the
 * active store scope, marks which values a store overrides, and sets four validity flags from one
 * webhook check. POST reads those flags back from the posted model, writes each setting for all
 * stores or for the chosen store, removes store values whose override is unticked, and then runs
 * GET again to redisplay the form. PostfinanceCheckoutReturn marks an order paid once IsOrderPaid
 * confirms it, and CancelOrder redirects to the configured window URL; both answer 404 while the
 * plugin is inactive.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.PostfinanceCheckout.Components;
using Nop.Plugin.Payments.PostfinanceCheckout.Models;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using PostFinanceCheckout;
using PostFinanceCheckout.Service;

namespace Nop.Plugin.Payments.PostfinanceCheckout.Controllers;

public partial class PaymentPostfinanceCheckoutController : BasePaymentController
{
    /// <summary>
    /// Admin-only form builder. The POST overload also returns through this method, so the
    /// permission check and the settings load run a second time after every save.
    /// </summary>
    [Area(AreaNames.Admin)]
    [AuthorizeAdmin]
    public async Task<IActionResult> Configure()
    {
        //whether user has the authority
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManagePaymentMethods))
            return AccessDeniedView();

        //load settings for a chosen store scope
        var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        // Reassigns the shared settings field, so the model below and the validity check both read
        // the values resolved for this store scope rather than whatever an earlier call left in
        // the field.
        _postfinanceCheckoutPaymentSettings = await _settingService.LoadSettingAsync<PostfinanceCheckoutPaymentSettings>(storeScope);
        var model = new ConfigurationModel
        {
            TransactionCompletionState = _postfinanceCheckoutPaymentSettings.TransactionCompletionState,
            ThreeDCheckout = _postfinanceCheckoutPaymentSettings.ThreeDCheckout,
            SpaceId = _postfinanceCheckoutPaymentSettings.SpaceId,
            UserId = _postfinanceCheckoutPaymentSettings.UserId,
            ApplicationKey = _postfinanceCheckoutPaymentSettings.ApplicationKey,
            WindowOk = _postfinanceCheckoutPaymentSettings.WindowOk,
            WindowOkAfterPay = _postfinanceCheckoutPaymentSettings.WindowOkAfterPay,
            DescriptionTemplateLanguages = _postfinanceCheckoutPaymentSettings.DescriptionTemplateLanguages,
            DisplayDescriptionCheckout = _postfinanceCheckoutPaymentSettings.DisplayDescriptionCheckout,
            TransactionEmail = _postfinanceCheckoutPaymentSettings.TransactionEmail,
            IframeIntegration = _postfinanceCheckoutPaymentSettings.IframeIntegration,
            APIShowRequestBody = _postfinanceCheckoutPaymentSettings.APIShowRequestBody,
            UseAlternativeProcessUrl = _postfinanceCheckoutPaymentSettings.UseAlternativeProcessUrl,
            ActiveStore = storeScope,
        };

        // All four flags start false and are set true only together below; no field is validated
        // on its own.
        model.Is3DSecureValid = false;
        model.IsSpaceIdValid = false;
        model.IsUserIdValid = false;
        model.IsApplicationKeyValid = false;

        // Scope 0 is the all-stores configuration and has no overrides. For a specific store, each
        // flag records whether that store holds its own value, and the form shows this as the
        // override state.
        if (storeScope > 0)
        {
            model.TransactionCompletionState_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.TransactionCompletionState, storeScope);
            model.ThreeDCheckout_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.ThreeDCheckout, storeScope);
            model.SpaceId_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.SpaceId, storeScope);
            model.UserId_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.UserId, storeScope);
            model.ApplicationKey_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.ApplicationKey, storeScope);
            model.WindowOk_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.WindowOk, storeScope);
            model.WindowOkAfterPay_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.WindowOkAfterPay, storeScope);
            model.DescriptionTemplateLanguages_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.DescriptionTemplateLanguages, storeScope);
            model.DisplayDescriptionCheckout_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.DisplayDescriptionCheckout, storeScope);
            model.TransactionEmail_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.TransactionEmail, storeScope);
            model.IframeIntegration_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.IframeIntegration, storeScope);
            model.APIShowRequestBody_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.APIShowRequestBody, storeScope);
            model.UseAlternativeProcessUrl_OverrideForStore = await _settingService.SettingExistsAsync(_postfinanceCheckoutPaymentSettings, x => x.UseAlternativeProcessUrl, storeScope);
        }

        // A blank key short-circuits before CheckWebhookState is awaited. With no key the four
        // flags stay false, and the POST will then refuse to save TransactionCompletionState.
        if (!string.IsNullOrWhiteSpace(_postfinanceCheckoutPaymentSettings.ApplicationKey)
            && await _postfinanceCheckoutPaymentSettings.CheckWebhookState()
            )
        {
            model.Is3DSecureValid = true;
            model.IsSpaceIdValid = true;
            model.IsUserIdValid = true;
            model.IsApplicationKeyValid = true;
        }

        return View("~/Plugins/Payments.PostfinanceCheckout/Views/Configure.cshtml", model);
    }

    /// <summary>
    /// Save handler. It takes the four validity flags from the posted model, as the GET check set
    /// them when the form was built.
    /// </summary>
    [Area(AreaNames.Admin)]
    [AuthorizeAdmin]
    [HttpPost]
    public async Task<IActionResult> Configure(ConfigurationModel model)
    {
        //whether user has the authority
        if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManagePaymentMethods))
            return AccessDeniedView();

        // load settings for a chosen store scope
        var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        // Reloads settings so that properties not copied below keep their stored values, and at
        // scope 0 are written back unchanged when the whole object is saved.
        _postfinanceCheckoutPaymentSettings = await _settingService.LoadSettingAsync<PostfinanceCheckoutPaymentSettings>(storeScope);

        // True only when all four posted flags are true; a single false flag makes the whole form
        // count as invalid.
        var isValid = model.Is3DSecureValid
            && model.IsSpaceIdValid
            && model.IsUserIdValid
            && model.IsApplicationKeyValid;

        // When invalid, only the TransactionCompletionState save is skipped, because it is chained
        // by else-if. Every later block is a separate if and still runs.
        if (isValid == false)
        {
            _notificationService
                .ErrorNotification(await _localizationService.GetResourceAsync("Plugins.Payments.PostfinanceCheckout.IsValid.Fail"));
        }
        else if (storeScope == 0 || model.TransactionCompletionState_OverrideForStore)
        {
            // The value is put on the settings object first because the save call receives the
            // object and a selector, and reads the value from the object through that selector.
            _postfinanceCheckoutPaymentSettings.TransactionCompletionState = model.TransactionCompletionState;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.TransactionCompletionState, model.TransactionCompletionState_OverrideForStore, storeScope, false);
        }

        // && binds tighter than ||, so this reads storeScope == 0 || (override && valid). At scope
        // 0 the value is always copied. For store 3 with the override ticked but Is3DSecureValid
        // false, the stored value is left as it is.
        if (storeScope == 0 || model.ThreeDCheckout_OverrideForStore && model.Is3DSecureValid)
        {
            _postfinanceCheckoutPaymentSettings.ThreeDCheckout = model.ThreeDCheckout;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.ThreeDCheckout, model.ThreeDCheckout_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.SpaceId_OverrideForStore && model.IsSpaceIdValid)
        {
            _postfinanceCheckoutPaymentSettings.SpaceId = model.SpaceId;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.SpaceId, model.SpaceId_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.UserId_OverrideForStore && model.IsUserIdValid)
        {
            _postfinanceCheckoutPaymentSettings.UserId = model.UserId;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.UserId, model.UserId_OverrideForStore, storeScope, false);
        }

        // Same rule as the two blocks above: a store-level ApplicationKey is written only when the
        // override is ticked and IsApplicationKeyValid came back true.
        if (storeScope == 0 || model.ApplicationKey_OverrideForStore && model.IsApplicationKeyValid)
        {
            _postfinanceCheckoutPaymentSettings.ApplicationKey = model.ApplicationKey;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.ApplicationKey, model.ApplicationKey_OverrideForStore, storeScope, false);
        }

        // From here on the settings have no validity flag. Each is copied at scope 0, or whenever
        // its store override is ticked.
        if (storeScope == 0 || model.WindowOk_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.WindowOk = model.WindowOk;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.WindowOk, model.WindowOk_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.WindowOkAfterPay_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.WindowOkAfterPay = model.WindowOkAfterPay;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.WindowOkAfterPay, model.WindowOkAfterPay_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.DescriptionTemplateLanguages_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.DescriptionTemplateLanguages = model.DescriptionTemplateLanguages;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.DescriptionTemplateLanguages, model.DescriptionTemplateLanguages_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.DisplayDescriptionCheckout_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.DisplayDescriptionCheckout = model.DisplayDescriptionCheckout;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.DisplayDescriptionCheckout, model.DisplayDescriptionCheckout_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.TransactionEmail_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.TransactionEmail = model.TransactionEmail;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.TransactionEmail, model.TransactionEmail_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.IframeIntegration_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.IframeIntegration = model.IframeIntegration;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.IframeIntegration, model.IframeIntegration_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.APIShowRequestBody_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.APIShowRequestBody = model.APIShowRequestBody;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.APIShowRequestBody, model.APIShowRequestBody_OverrideForStore, storeScope, false);
        }

        if (storeScope == 0 || model.UseAlternativeProcessUrl_OverrideForStore)
        {
            _postfinanceCheckoutPaymentSettings.UseAlternativeProcessUrl = model.UseAlternativeProcessUrl;
            await _settingService.SaveSettingOverridablePerStoreAsync(_postfinanceCheckoutPaymentSettings, x => x.UseAlternativeProcessUrl, model.UseAlternativeProcessUrl_OverrideForStore, storeScope, false);
        }

        //an unticked override hands the setting back to all stores
        if (storeScope > 0)
            foreach (var setting in typeof(PostfinanceCheckoutPaymentSettings).GetProperties())
                if (typeof(ConfigurationModel).GetProperty(setting.Name + "_OverrideForStore").GetValue(model) is false)
                    await _settingService.DeleteSettingAsync(_postfinanceCheckoutPaymentSettings, setting.Name, storeScope);

        // At scope 0 the whole object, carrying the values copied above, is saved under store 0.
        // At a store scope only the per-property saves and deletions take effect.
        if (storeScope == 0)
            await _settingService.SaveSettingAsync(_postfinanceCheckoutPaymentSettings, 0);

        // The success message is added in every case, including after the error notification
        // raised by a failed validity check.
        _notificationService.SuccessNotification(await _localizationService.GetResourceAsync("Admin.Plugins.Saved"));
        // Rebuilds the form through the GET overload, so the page shows the values as now stored
        // and freshly recomputed validity flags.
        return await Configure();
    }

    /// <summary>
    /// Storefront return target: it reads the order reference from the posted form and moves the
    /// order to paid only when every check passes.
    /// </summary>
    public async Task<IActionResult> PostfinanceCheckoutReturn(IFormCollection form)
    {
        // whether plugin is configured
        if (!_postfinanceCheckoutPaymentPluginManager.IsPluginActive(_postfinanceCheckoutPaymentPluginManager.SystemName))
        {
            return NotFound("Module cannot be loaded");
        }

        // load settings for a chosen store scope
        var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
        // The settings must be loaded before IsOrderPaid is called on them below.
        _postfinanceCheckoutPaymentSettings = await _settingService.LoadSettingAsync<PostfinanceCheckoutPaymentSettings>(storeScope);

        // The reference must be present and parse as an int. For example, "42" looks up order 42,
        // while a missing value or "abc" falls through to the homepage redirect.
        if (form.TryGetValue("reference", out var reference)
            && int.TryParse(reference, out var orderId)
            )
        {
            var order = await _orderService.GetOrderByIdAsync(orderId);

            // CanMarkOrderAsPaid is checked before IsOrderPaid is awaited, so an order that cannot
            // move to paid (for example one already paid) is never checked further and ends at the
            // homepage.
            if (order is not null
                && _orderProcessingService.CanMarkOrderAsPaid(order)
                && await _postfinanceCheckoutPaymentSettings.IsOrderPaid(order.Id)
                )
            {
                await _orderProcessingService.MarkOrderAsPaidAsync(order);

                // The redirect carries the order id, so order 42 lands on the CheckoutCompleted
                // route with orderId 42.
                return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
            }
        }

        // Reached for every failed path: bad reference, unknown order, an order that cannot be
        // marked paid, or IsOrderPaid returning false.
        return RedirectToRoute("Homepage");
    }

    /// <summary>
    /// Storefront cancel endpoint. It only chooses a redirect; nothing in this method changes an
    /// order.
    /// </summary>
    public async Task<ActionResult> CancelOrder()
    {
        // whether plugin is configured
        if (!_postfinanceCheckoutPaymentPluginManager.IsPluginActive(_postfinanceCheckoutPaymentPluginManager.SystemName))
        {
            return NotFound("Module cannot be loaded");
        }

        //validate
        var customer = await _workContext.GetCurrentCustomerAsync();
        var store = await _storeContext.GetCurrentStoreAsync();
        // pageSize 1 keeps only the first order the search returns for the current customer in the
        // current store. If that customer has no orders in this store, the result is null.
        var order = (await _orderService.SearchOrdersAsync(store.Id, customerId: customer.Id, pageSize: 1)).FirstOrDefault();

        if (order is not null)
        {
            // WindowOk is read from the settings field as it stands; this action does not load
            // settings itself. The suffix is appended starting with "&", with no "?" added.
            return Redirect($"{_postfinanceCheckoutPaymentSettings.WindowOk}&cancel=true");
        }

        // A customer with no order in this store is sent to the homepage instead of the window
        // URL.
        return RedirectToRoute("Homepage");
    }
}
