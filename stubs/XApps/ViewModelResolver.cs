// A stand-in for the app maker's framework (mikonboard.shared.xapps.views), written from its callers in
// src/ZenbeFen: pages are bound to view model types once, then each page asks for a fresh view model
// made by the container.
using Autofac;

namespace mikonboard.shared.xapps.views
{
    public interface IViewViewModelBinder
    {
        void Register<TView, TViewModel>();
    }

    public interface IViewModelResolver
    {
        T Resolve<T>();
        object ResolveForView<TView>();
        object ResolveForView(Type viewType);
    }

    internal sealed class ViewModelLocator : IViewViewModelBinder, IViewModelResolver
    {
        private readonly ILifetimeScope _scope;
        private readonly Dictionary<Type, Type> _viewModelTypeByView = new Dictionary<Type, Type>();

        public ViewModelLocator(ILifetimeScope scope) => _scope = scope;

        public void Register<TView, TViewModel>()
        {
            lock (_viewModelTypeByView) _viewModelTypeByView[typeof(TView)] = typeof(TViewModel);
        }

        public T Resolve<T>() => _scope.Resolve<T>();

        public object ResolveForView<TView>() => ResolveForView(typeof(TView));

        public object ResolveForView(Type viewType)
        {
            if (viewType == null) throw new ArgumentNullException(nameof(viewType));
            Type viewModelType;
            lock (_viewModelTypeByView)
            {
                if (!_viewModelTypeByView.TryGetValue(viewType, out viewModelType))
                    throw new InvalidOperationException($"No view model is registered for view {viewType.FullName}.");
            }
            return _scope.Resolve(viewModelType);
        }
    }
}
