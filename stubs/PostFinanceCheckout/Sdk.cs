// Stand-in for the payment provider's SDK: the plug-in's calls, against POSTFINANCECHECKOUT_ACCOUNTS and _PAID (see README).
namespace PostFinanceCheckout.Client
{
    public class Configuration(long userId, string authenticationKey)
    {
        public static string[] List(string name) => (Environment.GetEnvironmentVariable("POSTFINANCECHECKOUT_" + name) ?? "").Split(',');

        /// <summary>
        /// Checks credentials against the POSTFINANCECHECKOUT_ACCOUNTS variable instead of calling
        /// the provider's web API.
        /// </summary>
        public long Space(long spaceId) => List("ACCOUNTS").Contains($"{spaceId}:{userId}:{authenticationKey}") ? spaceId : throw new ApiException("Unknown account");
    }

    public class ApiException(string message) : Exception(message);
}

namespace PostFinanceCheckout.Service
{
    public class WebhookUrlService(Client.Configuration configuration)
    {
        // no webhook urls are held
        public Task<long> CountAsync(long spaceId) => Task.FromResult(configuration.Space(spaceId) * 0);
    }

    public class TransactionService(Client.Configuration configuration)
    {
        public Task<long> CountPaidAsync(long spaceId, string merchantReference) =>
            Task.FromResult<long>(Client.Configuration.List("PAID").Count($"{configuration.Space(spaceId)}:{merchantReference}".Equals));
    }
}
