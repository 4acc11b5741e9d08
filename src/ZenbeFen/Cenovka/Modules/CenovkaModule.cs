/*
 * Registers the app's services with Autofac. Each service type here is a single instance per
 * container, exposed under all the interfaces it implements, so its consumers share one object and
 * its state. A concrete type can be resolved by its own class only where AsSelf is added. View
 * models are found by scanning an assembly, and each resolve gets a new one.
 */
using System.Reflection;
using Autofac;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.Utils;

namespace Cenovka.Modules;

public class CenovkaModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        //singletons
        builder.RegisterType<ZenbeFen.Services.AuditorBatchesHttpClient>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.TaskPageNavigator>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.SynchronizationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.AzureStorageUploadOperationFactory>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.LocalAuditorBatchRepository>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<SupervisorCodeService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.ZenbeFenSession>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.TranslatorService>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<Cenovka.Utilities.CenovkaTokenUtilities>().AsImplementedInterfaces().SingleInstance();
        // If these two token utility types implement a common interface, resolving that interface
        // gives the one registered later, while an IEnumerable of it gets both.
        builder.RegisterType<dalvetec.shared.xapps.TokenUtilities>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<ZenbeFen.Services.EanUtilities>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<Cenovka.Utilities.CenovkaClusterUtilities>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<Cenovka.Model.CenovkaClusterCollection>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<ZenbeFen.Services.ZenbeFenHttpClientConnectionInfo>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<PromoTypePriceCalculation>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<ZenbeFen.Services.NetworkConnectionInformation>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ZenbeFen.Services.ScreenLockService>().AsImplementedInterfaces().SingleInstance();

        // AsSelf also lets consumers ask for the concrete provider class, not just its interfaces.
        builder.RegisterType<ZenbeFen.Services.CenovkaBatchesSqlLiteConnectionProvider>().AsImplementedInterfaces().AsSelf().SingleInstance();

        builder.RegisterType<Utilities.CenovkaAuthUtilities>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<Utilities.AppEventBus>().AsImplementedInterfaces().AsSelf().SingleInstance();

        // Scans the assembly that contains MenuPageViewModel and registers each type assignable to
        // ViewModelBase as its own class only, with a new instance for each resolution.
        builder.RegisterAssemblyTypes(typeof(Cenovka.ViewModels.MenuPageViewModel).GetTypeInfo().Assembly)
            .AssignableTo<dalvetec.shared.xapps.ViewModelBase>().AsSelf().InstancePerDependency();
    }
}
