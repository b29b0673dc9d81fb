// Stand-in for the shop host: loads the plug-ins under Plugins/, installs them and serves the routes they use.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Payments;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = Folder() });
var services = builder.Services;
var mvc = services.AddControllersWithViews().AddRazorRuntimeCompilation();
services.AddHttpContextAccessor();
foreach (var type in new[] { typeof(WebContext), typeof(SettingService), typeof(LocalizationService), typeof(OrderService), typeof(PermissionService) })
    foreach (var contract in type.GetInterfaces())
        services.AddSingleton(type).AddSingleton(contract, s => s.GetService(type));
services.AddScoped<INotificationService, NotificationService>();
services.AddSingleton(builder.Configuration.GetSection("PaymentSettings").Get<PaymentSettings>() ?? new());
foreach (var file in Directory.GetFiles(Path.Combine(builder.Environment.ContentRootPath, "Plugins"), "plugin.json", SearchOption.AllDirectories))
{
    var descriptor = JsonNode.Parse(File.ReadAllText(file));
    var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(file), (string)descriptor["FileName"]));
    mvc.AddApplicationPart(assembly);
    foreach (var type in assembly.GetTypes())
    {
        if (type.IsAssignableTo(typeof(INopStartup)))
            ((INopStartup)Activator.CreateInstance(type)).ConfigureServices(services, builder.Configuration);
        if (type.IsAssignableTo(typeof(ISettings)))
            services.AddScoped(type, s => s.GetService<SettingService>().LoadSetting(type, s.GetService<IStoreContext>().GetCurrentStoreAsync().Result.Id));
        if (type.IsAssignableTo(typeof(IPaymentMethod)))
            services.AddKeyedScoped(typeof(IPaymentMethod), (string)descriptor["SystemName"], type);
    }
}

var app = builder.Build();
// Every registered payment plug-in is installed on each start, whereas nopCommerce calls
// InstallAsync only when a plug-in is installed from the admin area.
using (var scope = app.Services.CreateScope())
    foreach (var plugin in scope.ServiceProvider.GetKeyedServices<IPaymentMethod>(KeyedService.AnyKey))
        await plugin.InstallAsync();
app.MapControllerRoute("areas", "{area:exists}/{controller}/{action}");
app.MapControllerRoute("default", "{controller}/{action}");
app.MapGet("/", () => "Home page").WithName("Homepage");
app.MapGet("/checkout/completed/{orderId:int}", async (int orderId, IOrderService orders) =>
    $"Order {orderId} completed, payment status: {(await orders.GetOrderByIdAsync(orderId))?.PaymentStatus}").WithName("CheckoutCompleted");
app.Run();

static string Folder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

public class CheckoutController(PaymentSettings paymentSettings, IServiceProvider services) : Controller
{
    [HttpGet("checkout/paymentinfo")]
    public IActionResult PaymentInfo() =>
        paymentSettings.ActivePaymentMethodSystemNames.Select(name => services.GetKeyedService<IPaymentMethod>(name)).FirstOrDefault() is { } method
            ? ViewComponent(method.GetPublicViewComponent()) : NotFound();
}
