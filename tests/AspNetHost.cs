using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace obriLix.Tests
{
    /// <summary>
    /// Under ASP.NET, WebConfigurationManager reads the site's Web.config. Once System.Web's
    /// HttpRuntime has started (HttpUtility does that), Mono reads it from the hosted application's
    /// folder, or else from the entry assembly's .config, and a test AppDomain has no entry
    /// assembly. So the tests' domain is marked as a hosted application rooted in the output
    /// folder, where the build copies App.config as Web.config.
    /// </summary>
    internal static class AspNetHost
    {
        [ModuleInitializer]
        internal static void Start()
        {
            var domain = AppDomain.CurrentDomain;
            domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            domain.SetData(".appPath", domain.BaseDirectory);
            domain.SetData(".appVPath", "/");
        }
    }
}
