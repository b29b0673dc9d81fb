// Stand-in for the shop host's services (Nop.Services), kept in memory and seeded from the host's appsettings.json.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.Extensions.Configuration;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        object LoadSetting(Type type, int storeId);
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
        Task DeleteSettingAsync<T>(T settings, string propertyName, int storeId) where T : ISettings, new();
    }

    // one value per (settings class name + "." + property name, store id); seeded from "Settings": { "storeId": { key: value } }
    public class SettingService : ISettingService
    {
        private readonly ConcurrentDictionary<(string, int), string> _values = new();

        public SettingService(IConfiguration configuration)
        {
            foreach (var store in configuration.GetSection("Settings").GetChildren())
                foreach (var setting in store.GetChildren())
                    _values[(setting.Key, int.Parse(store.Key))] = setting.Value;
        }

        private static string Key(Type type, string propertyName) => type.Name + "." + propertyName;
        private static string Name<T, TPropType>(Expression<Func<T, TPropType>> keySelector) => ((MemberExpression)keySelector.Body).Member.Name;

        public object LoadSetting(Type type, int storeId)
        {
            var settings = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties())
                if (_values.TryGetValue((Key(type, property.Name), storeId), out var value) || _values.TryGetValue((Key(type, property.Name), 0), out value))
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
            return settings;
        }

        public Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() => Task.FromResult((T)LoadSetting(typeof(T), storeId));

        public Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
            Task.FromResult(_values.ContainsKey((Key(typeof(T), Name(keySelector)), storeId)));

        public Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            if (overrideForStore || storeId == 0)
                Set(settings, Name(keySelector), storeId);
            else
                _values.TryRemove((Key(typeof(T), Name(keySelector)), storeId), out _);
            return Task.CompletedTask;
        }

        public Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var property in typeof(T).GetProperties())
                Set(settings, property.Name, storeId);
            return Task.CompletedTask;
        }

        public Task DeleteSettingAsync<T>(T settings, string propertyName, int storeId) where T : ISettings, new()
        {
            _values.TryRemove((Key(typeof(T), propertyName), storeId), out _);
            return Task.CompletedTask;
        }

        private void Set(object settings, string propertyName, int storeId)
        {
            var property = settings.GetType().GetProperty(propertyName);
            _values[(Key(settings.GetType(), propertyName), storeId)] = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(settings));
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources);
    }

    public class LocalizationService(IConfiguration configuration) : ILocalizationService
    {
        private readonly ConcurrentDictionary<string, string> _resources = new(configuration.GetSection("LocaleResources").Get<Dictionary<string, string>>() ?? []);

        public Task<string> GetResourceAsync(string resourceKey) => Task.FromResult(_resources.GetValueOrDefault(resourceKey, resourceKey));

        public Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources)
        {
            foreach (var (key, value) in resources)
                _resources[key] = value;
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message);
        void ErrorNotification(string message);
    }

    // kept for the request; the host's layout shows them
    public class NotificationService : INotificationService
    {
        public List<(string Type, string Message)> Notifications { get; } = [];
        public void SuccessNotification(string message) => Notifications.Add(("success", message));
        public void ErrorNotification(string message) => Notifications.Add(("error", message));
    }
}

namespace Nop.Services.Orders
{
    public interface IOrderService
    {
        Task<Order> GetOrderByIdAsync(int orderId);
        Task<IList<Order>> SearchOrdersAsync(int storeId = 0, int customerId = 0, int pageSize = int.MaxValue);
    }

    public interface IOrderProcessingService
    {
        bool CanMarkOrderAsPaid(Order order);
        Task MarkOrderAsPaidAsync(Order order);
    }

    public class OrderService(IConfiguration configuration) : IOrderService, IOrderProcessingService
    {
        private readonly List<Order> _orders = configuration.GetSection("Orders").Get<List<Order>>() ?? [];

        public Task<Order> GetOrderByIdAsync(int orderId) => Task.FromResult(_orders.Find(order => order.Id == orderId));

        public Task<IList<Order>> SearchOrdersAsync(int storeId = 0, int customerId = 0, int pageSize = int.MaxValue) =>
            Task.FromResult<IList<Order>>(_orders.Where(order => (storeId == 0 || order.StoreId == storeId) && (customerId == 0 || order.CustomerId == customerId))
                .OrderByDescending(order => order.Id).Take(pageSize).ToList());

        public bool CanMarkOrderAsPaid(Order order) => order.PaymentStatus != PaymentStatus.Paid;

        public Task MarkOrderAsPaidAsync(Order order)
        {
            order.PaymentStatus = PaymentStatus.Paid;
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Security
{
    public static class StandardPermissionProvider
    {
        public const string ManagePaymentMethods = "ManagePaymentMethods";
    }

    public interface IPermissionService
    {
        Task<bool> AuthorizeAsync(string permissionSystemName);
    }

    // the administrators that appsettings.json lists hold every permission, nobody else any
    public class PermissionService(IWorkContext workContext, IConfiguration configuration) : IPermissionService
    {
        public async Task<bool> AuthorizeAsync(string permissionSystemName)
        {
            var customer = await workContext.GetCurrentCustomerAsync();
            return (configuration.GetSection("Administrators").Get<int[]>() ?? []).Contains(customer.Id);
        }
    }
}

namespace Nop.Services.Plugins
{
    public interface IPlugin
    {
        Task InstallAsync();
    }
}

namespace Nop.Services.Payments
{
    public interface IPaymentMethod : Plugins.IPlugin
    {
        Type GetPublicViewComponent();
    }
}
