using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;

namespace Nop.Plugin.Payments.PostfinanceCheckout.Controllers;

public partial class PaymentPostfinanceCheckoutController(
    IPermissionService permissionService,
    IStoreContext storeContext,
    ISettingService settingService,
    PostfinanceCheckoutPaymentSettings postfinanceCheckoutPaymentSettings,
    INotificationService notificationService,
    ILocalizationService localizationService,
    PostfinanceCheckoutPaymentPluginManager postfinanceCheckoutPaymentPluginManager,
    IOrderService orderService,
    IOrderProcessingService orderProcessingService,
    IWorkContext workContext)
{
    private readonly IPermissionService _permissionService = permissionService;
    private readonly IStoreContext _storeContext = storeContext;
    private readonly ISettingService _settingService = settingService;
    private PostfinanceCheckoutPaymentSettings _postfinanceCheckoutPaymentSettings = postfinanceCheckoutPaymentSettings;
    private readonly INotificationService _notificationService = notificationService;
    private readonly ILocalizationService _localizationService = localizationService;
    private readonly PostfinanceCheckoutPaymentPluginManager _postfinanceCheckoutPaymentPluginManager = postfinanceCheckoutPaymentPluginManager;
    private readonly IOrderService _orderService = orderService;
    private readonly IOrderProcessingService _orderProcessingService = orderProcessingService;
    private readonly IWorkContext _workContext = workContext;
}
