// Stand-in for the shop host's web framework (Nop.Web.Framework).
using Microsoft.AspNetCore.Mvc;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string Admin = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePaymentController : Controller
    {
        protected IActionResult AccessDeniedView() => StatusCode(403, "Access denied.");
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>
    /// Enforces nothing here, unlike nopCommerce's admin-access check.
    /// </summary>
    public class AuthorizeAdminAttribute : Attribute;
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent;
}
