// A stand-in for the app maker's framework (mikonboard.shared.xapps / dalvetec.shared.xapps), written from
// its callers in src/ZenbeFen: the static service locator over the app's Autofac container.
using Autofac;
using dalvetec.shared.xapps;
using mikonboard.shared.xapps.views;

namespace mikonboard.shared.xapps
{
    /// <summary>Holds the app's container once it is built and resolves services from it.</summary>
    public static class XAppsServiceLocator
    {
        private static IContainer _container;
        private static ILogger _log;

        public static bool HasContainer => _container != null;

        public static void SetContainer(IContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _log = null; // taken again from the new container
        }

        public static T Resolve<T>()
        {
            if (_container == null)
                throw new InvalidOperationException($"Cannot resolve {typeof(T).FullName}: the container has not been set yet.");
            return _container.Resolve<T>();
        }

        /// <summary>The logger the app registered as <see cref="ILogger"/>, else one that writes to Trace.</summary>
        public static ILogger Log
        {
            get
            {
                if (_log != null) return _log;
                if (_container != null && _container.TryResolve<ILogger>(out var registered))
                    return _log = registered;
                return TraceLogger.Instance;
            }
        }

        public static IViewModelResolver ViewModelResolver => Resolve<IViewModelResolver>();
    }

    /// <summary>Translates a resource key into the user's language (implemented by the app).</summary>
    public interface ITranslatorService
    {
        string GetText(string text);
    }
}

namespace dalvetec.shared.xapps
{
    /// <summary>The same locator under the other namespace, for code that writes this full name.</summary>
    public static class XAppsServiceLocator
    {
        public static T Resolve<T>() => mikonboard.shared.xapps.XAppsServiceLocator.Resolve<T>();
    }
}
