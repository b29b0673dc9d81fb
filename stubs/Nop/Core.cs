// Stand-in for the host's core types (Nop.Core); sign-in and store scope come from the query, the store is 1.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Payments;

namespace Nop.Core
{
    public record Store(int Id);

    public record Customer(int Id);

    public interface IStoreContext
    {
        Task<int> GetActiveStoreScopeConfigurationAsync();
        Task<Store> GetCurrentStoreAsync();
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
    }

    public class WebContext(IHttpContextAccessor httpContextAccessor) : IStoreContext, IWorkContext
    {
        private int Query(string name, int absent) => int.TryParse(httpContextAccessor.HttpContext?.Request.Query[name], out var value) ? value : absent;
        public Task<int> GetActiveStoreScopeConfigurationAsync() => Task.FromResult(Query("storeScope", 0));
        public Task<Store> GetCurrentStoreAsync() => Task.FromResult(new Store(1));
        public Task<Customer> GetCurrentCustomerAsync() => Task.FromResult(new Customer(Query("customerId", 1)));
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings;
}

namespace Nop.Core.Infrastructure
{
    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
    }
}

namespace Nop.Core.Domain.Payments
{
    /// <summary>
    /// Only two states with values 0 and 1 exist here; nopCommerce's enum has more states and other
    /// numeric values.
    /// </summary>
    public enum PaymentStatus { Pending, Paid }

    public class PaymentSettings
    {
        public List<string> ActivePaymentMethodSystemNames { get; set; } = [];
    }
}

namespace Nop.Core.Domain.Orders
{
    public class Order
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public int StoreId { get; set; }
        public PaymentStatus PaymentStatus { get; set; }
    }
}
