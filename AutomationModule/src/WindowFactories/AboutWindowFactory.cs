/*
 * Builds a new AboutWindow on every call and hands it the injected configuration; unlike the other
 * window factories, it keeps no cached instance.
 */
using AutomationModule.Helper;
using AutomationModule.Views;

namespace AutomationModule.WindowFactories
{
    public class AboutWindowFactory : IAboutWindowFactory
    {
        private readonly IConfiguration _configuration;

        public AboutWindowFactory(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public AboutWindow Create()
        {
            return new AboutWindow(_configuration);
        }
    }
}
