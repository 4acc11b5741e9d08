/*
 * Plugs Autofac into the MAUI host: CreateBuilder hands the host's service collection to an
 * Autofac builder, and CreateServiceProvider builds the container and wraps it as the host's
 * IServiceProvider. The first build adds the Android, shared and Cenovka modules and an AutoMapper
 * instance, gives the container to XAppsServiceLocator, and registers page and view-model pairs
 * and DependencyService implementations. Later builds skip those steps. On iOS and Android the
 * ILocalize culture is then applied to the resources and locale, which relies on the ILocalize
 * registration made during binding.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using ZenbeFen.Platforms.Android.Modules;
using ZenbeFen.Resources.Strings;
using ZenbeFen.Services;
using ZenbeFen.Views;
using Cenovka.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using mikonboard.shared.xapps;
using System.Globalization;
using mikonboard.shared.xapps.Modules;
using Cenovka.Modules;
using Cenovka.Profiles;
using AutoMapper;
using Cenovka.Utilities;

namespace ZenbeFen
{
    public class CenovkaServiceProviderFactory
        : IServiceProviderFactory<AutofacContainerBuilder>
    {
        public CenovkaServiceProviderFactory()
        {
        }

        /// <summary>
        /// Creates the container builder from the specified services.
        /// </summary>
        /// <returns>The container builder.</returns>
        /// <param name="services">Services.</param>

        public AutofacContainerBuilder CreateBuilder(Microsoft.Extensions.DependencyInjection.IServiceCollection services)
        {
            // The builder returned here is the one the host later passes to CreateServiceProvider.
            AutofacContainerBuilder AutofacContainerBuilder = new AutofacContainerBuilder();
            AutofacContainerBuilder.Populate(services);
            return AutofacContainerBuilder;
        }

        /// <summary>
        /// Creates the service provider.
        /// </summary>
        /// <returns>The service provider.</returns>
        /// <param name="containerBuilder">Container builder.</param>
        public System.IServiceProvider CreateServiceProvider(AutofacContainerBuilder containerBuilder)
        {
            if (containerBuilder == null)
            {
                throw new System.ArgumentNullException(nameof(containerBuilder));
            }
            // When a container already exists the locator keeps it, and a container is built
            // from the current services alone for AutofacServiceProvider below.
            Autofac.IContainer container = null;
            // Only the first build, when the locator holds no container, adds modules, publishes
            // the container and binds views.
            if (!XAppsServiceLocator.HasContainer) 
            {
                containerBuilder.WithModule<DroidModule>();
                RegisterSharedModulesAndBuildContainer(containerBuilder);
                container = containerBuilder.Build();
                XAppsServiceLocator.SetContainer(container);
                // Runs after Build because the binder is resolved from the finished container.
                BindViewViewModels(container);
                XAppsServiceLocator.Log.Info("App started, new container created");
            }else
            {
                container = containerBuilder.Build();
                XAppsServiceLocator.Log.Info("App started, container already created");
            }


            // Runs on every call, after the branches above, so ILocalize must already be
            // registered with DependencyService.
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                // Resource lookups through AppResources then use the device's culture.
                CultureInfo ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
            }
            // The host resolves its services from the container built in this call.
            return new AutofacServiceProvider(container);
        }

        private static void BindViewViewModels(IContainer container)
        {
            // The binder must be registered by a module added before Build, or Resolve throws.
            var binder = container.Resolve<IViewViewModelBinder>();
            // Register in your viewmodels here .
            binder.Register<MenuPage, MenuPageViewModel>();
            binder.Register<SynchronizationPage, SynchronizationViewModel>();
            binder.Register<RequestWorkPage, RequestWorkViewModel>();
            binder.Register<ProjectOverviewPage, ProjectOverviewViewModel>();
            binder.Register<SupervisorModePage, SupervisorModeViewModel>();

            // These go to the MAUI DependencyService, not to Autofac, and use the Android
            // implementations.
            DependencyService.Register<ILocalize, Platforms.Android.Localize>();
            DependencyService.Register<IForceKeyboardDismissOrOpenService, Platforms.Android.Services.ForceKeyboardDismissOrOpenService>();
        }

        private static void RegisterSharedModulesAndBuildContainer(AutofacContainerBuilder AutofacContainerBuilder)
        {
            // This is a local list, and only XAppProfile is added to it below, so the mapper
            // configuration contains just that profile.
            var RegisteredAutomapperProfiles = new List<Type>();
            AutofacContainerBuilder.WithModule<SharedModuleForXApps>();
            AutofacContainerBuilder.WithModule<CenovkaModule>();

            RegisteredAutomapperProfiles.Add(typeof(XAppProfile));
            var automapperConfig = new MapperConfiguration(cfg =>
            {
                foreach (Type profile in RegisteredAutomapperProfiles)
                    cfg.AddProfile(profile);
            });
            var mapperInstance = automapperConfig.CreateMapper();
            // The registration is deferred through a callback on the builder, and IMapper resolves
            // to this one mapper instance.
            AutofacContainerBuilder.Register(a => a.RegisterInstance(mapperInstance).As<IMapper>());
        }
    }
}
