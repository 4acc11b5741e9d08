// A stand-in for the app maker's framework (mikonboard.shared.xapps.Modules), written from its callers in
// src/ZenbeFen: the container builder the app's service provider factory drives, and the framework's
// own Autofac module.
using Autofac;
using Autofac.Core;
using Autofac.Extensions.DependencyInjection;
using dalvetec.shared.xapps;
using Microsoft.Extensions.DependencyInjection;
using mikonboard.shared.xapps.views;

namespace mikonboard.shared.xapps.Modules
{
    /// <summary>Collects registrations (MAUI's service collection, modules, extra actions) and builds the container.</summary>
    public class AutofacContainerBuilder
    {
        private readonly ContainerBuilder _builder = new ContainerBuilder();

        public void Populate(IServiceCollection services) => _builder.Populate(services);

        public void WithModule<TModule>() where TModule : IModule, new() => _builder.RegisterModule<TModule>();

        public void Register(Action<ContainerBuilder> registration) => registration(_builder);

        public IContainer Build() => _builder.Build();
    }

    /// <summary>
    /// Registers the framework's own services. Each keeps a registration the app made before it
    /// (PreserveExistingDefaults), so an app module may replace any of them.
    /// </summary>
    public class SharedModuleForXApps : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ViewModelLocator>().As<IViewViewModelBinder>().As<IViewModelResolver>()
                .SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<AppHttpClientFactory>().As<IAppHttpClientFactory>()
                .SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<SettingsActiveUserInfo>().As<IActiveUserInfo>()
                .SingleInstance().PreserveExistingDefaults();
        }
    }
}
