// Registers the stand-ins of this folder for the host's services, each as one instance.
using Autofac;

namespace DeepL.Stubs
{
    public class HostStandInsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LoginFacadeStandIn>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<OnlineServiceStandIn>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DialogsStandIn>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ExperimentsStandIn>().AsSelf().AsImplementedInterfaces().SingleInstance();
        }
    }
}
