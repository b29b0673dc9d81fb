// Stand-in for the shop host's services (Nop.Services), kept in memory and seeded from the host's appsettings.json.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq.Expressions;
using Microsoft.Extensions.Configuration;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<T> LoadSettingAsync<T>(int storeId);
        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId);
        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId, bool clearCache);
        Task SaveSettingAsync<T>(T settings, int storeId);
        Task DeleteSettingAsync<T>(T settings, string propertyName, int storeId);
    }

    public class SettingService(IConfiguration configuration) : ISettingService
    {
        private readonly ConcurrentDictionary<(string, int), string> _values = new(configuration.GetSection("Settings").GetChildren()
            .SelectMany(store => store.GetChildren(), (store, setting) => KeyValuePair.Create((setting.Key, int.Parse(store.Key)), setting.Value)));

        private static string Name<T, TPropType>(Expression<Func<T, TPropType>> keySelector) => ((MemberExpression)keySelector.Body).Member.Name;

        public object LoadSetting(Type type, int storeId)
        {
            var settings = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties())
                if (_values.TryGetValue((type.Name + "." + property.Name, storeId), out var value) || _values.TryGetValue((type.Name + "." + property.Name, 0), out value))
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
            return settings;
        }

        public Task<T> LoadSettingAsync<T>(int storeId) => Task.FromResult((T)LoadSetting(typeof(T), storeId));

        public Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId) =>
            Task.FromResult(_values.ContainsKey((typeof(T).Name + "." + Name(keySelector), storeId)));

        /// <summary>
        /// overrideForStore and clearCache are ignored and the value is always written, whereas
        /// nopCommerce deletes the store-specific value when the override is off for a non-zero
        /// store.
        /// </summary>
        public Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId, bool clearCache) =>
            Set(settings, Name(keySelector), storeId);

        public Task SaveSettingAsync<T>(T settings, int storeId) =>
            Task.WhenAll(typeof(T).GetProperties().Select(property => Set(settings, property.Name, storeId)));

        public Task DeleteSettingAsync<T>(T settings, string propertyName, int storeId) => Task.FromResult(_values.TryRemove((typeof(T).Name + "." + propertyName, storeId), out _));

        private Task Set<T>(T settings, string propertyName, int storeId)
        {
            var property = typeof(T).GetProperty(propertyName);
            _values[(typeof(T).Name + "." + propertyName, storeId)] = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(settings));
            return Task.CompletedTask;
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
        private readonly Dictionary<string, string> _resources = new(configuration.GetSection("LocaleResources").Get<Dictionary<string, string>>() ?? []);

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

    public class NotificationService : INotificationService
    {
        public List<(string Type, string Message)> Notifications { get; } = [];
        /// <summary>
        /// Messages stay in a list on the scoped instance, whereas nopCommerce carries them to the
        /// next request through TempData.
        /// </summary>
        public void SuccessNotification(string message) => Notifications.Add(("success", message));
        public void ErrorNotification(string message) => Notifications.Add(("error", message));
    }
}

namespace Nop.Services.Orders
{
    public interface IOrderService
    {
        Task<Order> GetOrderByIdAsync(int orderId);
        Task<IList<Order>> SearchOrdersAsync(int storeId, int customerId, int pageSize);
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

        public Task<IList<Order>> SearchOrdersAsync(int storeId, int customerId, int pageSize) =>
            Task.FromResult<IList<Order>>(_orders.Where(order => order.StoreId == storeId && order.CustomerId == customerId)
                .OrderByDescending(order => order.Id).Take(pageSize).ToList());

        public bool CanMarkOrderAsPaid(Order order) => order.PaymentStatus != PaymentStatus.Paid;

        public Task MarkOrderAsPaidAsync(Order order)
        {
            // Only the status changes; nopCommerce's version also records the paid date and runs
            // its order-paid processing.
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

    public class PermissionService(IWorkContext workContext, IConfiguration configuration) : IPermissionService
    {
        /// <summary>
        /// The permission name is ignored: any customer id listed under Administrators passes every
        /// check, whereas nopCommerce checks the permission against the customer's roles.
        /// </summary>
        public async Task<bool> AuthorizeAsync(string permissionSystemName) =>
            (configuration.GetSection("Administrators").Get<List<int>>() ?? []).Contains((await workContext.GetCurrentCustomerAsync()).Id);
    }
}

namespace Nop.Services.Payments
{
    public interface IPaymentMethod
    {
        Task InstallAsync();
        Type GetPublicViewComponent();
    }
}
