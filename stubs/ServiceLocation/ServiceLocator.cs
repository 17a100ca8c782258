// Stand-in for the 1.x namespace Microsoft.Practices.ServiceLocation that the code imports:
// hands on to CommonServiceLocator 2.0.5, which serves the same API under the namespace CommonServiceLocator.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static CommonServiceLocator.IServiceLocator Current => CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(Func<CommonServiceLocator.IServiceLocator> newProvider) =>
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => newProvider());
    }
}
