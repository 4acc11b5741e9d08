/*
 * Checks that the app starts on the overview with its translated login prompt. It also checks that
 * the dependency container resolves each service registered from the app's assemblies, and that
 * each of five pages is bound to its expected view model.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using ZenbeFen.Views;

namespace Cenovka.Tests;

[Collection("phone")]
public class StartTests(Phone phone)
{
    [Fact]
    public void The_app_starts_on_the_batch_overview_asking_to_log_in()
    {
        var pleaseLogIn = phone.On(() => XAppsServiceLocator.Resolve<ITranslatorService>().GetText("PleaseLogIn"));

        Assert.Contains($"[label] {pleaseLogIn}", phone.StartScreen);
    }

    [Fact]
    public void The_container_resolves_every_registered_service_and_the_view_model_of_each_bound_page()
    {
        var unresolved = phone.On(() =>
        {
            // Reaches the Autofac lifetime scope behind the platform's service provider to
            // enumerate its registrations.
            var scope = ((AutofacServiceProvider)IPlatformApplication.Current!.Services).LifetimeScope;
            var appAssemblies = new[] { typeof(MenuPageViewModel).Assembly, typeof(XAppsServiceLocator).Assembly };
            // Registrations from other assemblies and open generic service types are skipped. The
            // rest are resolved one by one, and only the names of failures are returned, so the
            // empty assertion lists every broken service at once.
            return scope.ComponentRegistry.Registrations
                .Where(r => appAssemblies.Contains(r.Activator.LimitType.Assembly))
                .SelectMany(r => r.Services.OfType<Autofac.Core.TypedService>())
                .Where(s => !s.ServiceType.ContainsGenericParameters)
                .Where(s => !TryResolve(scope, s.ServiceType))
                .Select(s => s.ServiceType.FullName)
                .ToList();
        });
        Assert.Empty(unresolved);

        var boundViewModels = phone.On(() => new[] { typeof(MenuPage), typeof(SynchronizationPage), typeof(RequestWorkPage), typeof(ProjectOverviewPage), typeof(SupervisorModePage) }
            .Select(page => XAppsServiceLocator.ViewModelResolver.ResolveForView(page)?.GetType())
            .ToArray());
        Assert.Equal(new[] { typeof(MenuPageViewModel), typeof(SynchronizationViewModel), typeof(RequestWorkViewModel), typeof(ProjectOverviewViewModel), typeof(SupervisorModeViewModel) }, boundViewModels);
    }

    /// <summary>
    /// A resolution failure becomes false instead of an exception, so one bad registration does not
    /// stop the scan; exceptions of other types still propagate.
    /// </summary>
    private static bool TryResolve(ILifetimeScope scope, Type service)
    {
        try
        {
            return scope.Resolve(service) != null;
        }
        catch (Autofac.Core.DependencyResolutionException)
        {
            return false;
        }
    }
}
