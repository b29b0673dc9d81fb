using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;

namespace Nop.Plugin.Payments.PostfinanceCheckout.Controllers;

public partial class PaymentPostfinanceCheckoutController(
    IPermissionService _permissionService,
    IStoreContext _storeContext,
    ISettingService _settingService,
    PostfinanceCheckoutPaymentSettings _postfinanceCheckoutPaymentSettings,
    INotificationService _notificationService,
    ILocalizationService _localizationService,
    PostfinanceCheckoutPaymentPluginManager _postfinanceCheckoutPaymentPluginManager,
    IOrderService _orderService,
    IOrderProcessingService _orderProcessingService,
    IWorkContext _workContext);
