/*
 * Static holder for one Autofac container; SetContainer must run before Resolve, which reads the
 * stored container directly.
 */
using Autofac;

namespace Ghost.Core.Helpers
{
    public static class IoCHelper
    {
        private static IContainer _container;

        public static void SetContainer(IContainer container)
        {
            _container = container;
        }

        public static IContainer GetContainer()
        {
            return _container;
        }

        public static T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
