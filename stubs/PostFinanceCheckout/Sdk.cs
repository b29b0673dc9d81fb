// Stand-in for the payment provider's .NET SDK: the one service call that the plug-in makes. Its accounts come from
// POSTFINANCECHECKOUT_ACCOUNTS, a comma-separated list of spaceId:userId:authenticationKey.
namespace PostFinanceCheckout.Client
{
    public class Configuration(long userId, string authenticationKey)
    {
        public string Account(long spaceId) => $"{spaceId}:{userId}:{authenticationKey}";
    }

    public class ApiException(string message) : Exception(message);
}

namespace PostFinanceCheckout.Service
{
    public class WebhookUrlService(Client.Configuration configuration)
    {
        // no webhook urls are held
        public Task<long> CountAsync(long spaceId) =>
            (Environment.GetEnvironmentVariable("POSTFINANCECHECKOUT_ACCOUNTS") ?? "").Split(',').Contains(configuration.Account(spaceId))
                ? Task.FromResult(0L)
                : throw new Client.ApiException("Unknown account");
    }
}
