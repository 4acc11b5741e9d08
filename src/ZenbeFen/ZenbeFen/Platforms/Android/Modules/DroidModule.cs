/*
 * Hands each listed Android type to the Autofac container under every interface it implements, so
 * the rest of the app asks for the interface and gets that one shared object. The logger is built
 * from the registered log manager, not constructed directly.
 */
using Autofac;
using Cenovka.Droid;
using Cenovka.Droid.Services;
using Cenovka.Utilities;
using dalvetec.shared.xapps;

namespace ZenbeFen.Platforms.Android.Modules
{
    /// <summary>
    /// Registers the Android implementations of the app's platform services.
    /// </summary>
    public class DroidModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // AsImplementedInterfaces exposes each type only through its interfaces;
            // SingleInstance makes the container create it once and reuse it.
            builder.RegisterType<DroidZenbeFenSettings>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DroidLoginExtension>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DroidDeviceEventBus>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DroidFolderBaseStorageConfiguration>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DroidLocalMediaStorage>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DroidPublicFolder>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<WifiManagerAccessor>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<WifiLockService>().AsImplementedInterfaces().SingleInstance();

            builder.RegisterType<NLogDroidManager>().AsImplementedInterfaces().SingleInstance();
            // The lambda runs on the first ILogger request, asking the registered ILogManager for
            // the log named "Cenovka", and that logger is then reused.
            builder.Register(c => c.Resolve<ILogManager>().GetLogByName("Cenovka")).As<ILogger>().SingleInstance();
        }
    }
}
