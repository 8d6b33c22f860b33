using Autofac;
using Castle.DynamicProxy;
using Ghost.Core;
using Ghost.Core.Attributes;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.Core.Serializers;
using Ghost.Entity;
using Ghost.Service.Security;
using RestSharp.Deserializers;
using System.Linq;

namespace Ghost.IoC
{
    /// <summary>
    /// Builds the one container of the program and hands it to IoCHelper. Every service, REST client,
    /// repository and the unit of work live once per lifetime scope and share that scope's
    /// GhostContext, opened on the tenant that the scope's ITenantManager names. Services whose
    /// interfaces have [AuditLog] members are wrapped with AuditLogInterceptor.
    /// </summary>
    public static class AutofacBootstrapper
    {
        private static readonly ProxyGenerator ProxyGenerator = new ProxyGenerator();

        /// <summary>
        /// Builds the container; the root scope works on tenantName (a one-tenant host such as the
        /// Windows service resolves from the root, other hosts open a scope per tenant and user).
        /// </summary>
        public static IContainer Build(string tenantName = null)
        {
            var builder = new ContainerBuilder();

            builder.RegisterType<LogManager>().As<ILogManager>().SingleInstance();
            builder.RegisterType<Cryptography>().As<ICryptography>().SingleInstance();
            builder.RegisterType<MemoryCacheManager>().As<ICacheManager>().SingleInstance();
            builder.RegisterType<EmailSender>().As<IEmailSender>().SingleInstance();
            builder.RegisterType<RedisStore>().As<IRedisStore>().SingleInstance();
            builder.RegisterType<JsonSerializer>().As<IDeserializer>().SingleInstance();
            builder.RegisterGeneric(typeof(LocalStorage<>)).As(typeof(ILocalStorage<>)).SingleInstance();
            builder.RegisterType<TenantManager>().As<ITenantManager>().InstancePerLifetimeScope();
            builder.RegisterType<WorkContext>().AsSelf().As<IWorkContext>().InstancePerLifetimeScope();

            builder.Register(c => new GhostContext(ConnectionStringHelper.GetForTenantDatabaseIfExist(c.Resolve<ITenantManager>().GetTenantName()), c.Resolve<IWorkContext>()))
                .As<IGhostContext>().InstancePerLifetimeScope();
            builder.RegisterAssemblyTypes(typeof(GhostContext).Assembly).Where(t => t.Namespace == "Ghost.Repository.Base")
                .AsImplementedInterfaces().InstancePerLifetimeScope();

            // Services and clients by their own interfaces (not RestSharp's IRestClient); the two
            // IPermissionService interfaces sit in different namespaces and resolve each to its class.
            builder.RegisterAssemblyTypes(typeof(AutofacBootstrapper).Assembly).Where(t => t.Namespace != null && t.Namespace.StartsWith("Ghost.Service"))
                .As(t => t.GetInterfaces().Where(i => i.Namespace.StartsWith("Ghost.Service")))
                .InstancePerLifetimeScope()
                .OnActivating(e =>
                {
                    var interfaces = e.Instance.GetType().GetInterfaces().Where(i => i.Namespace.StartsWith("Ghost.Service")).ToArray();
                    if (interfaces.Any(i => i.GetMethods().Any(m => m.IsDefined(typeof(AuditLogAttribute), false))))
                        e.ReplaceInstance(ProxyGenerator.CreateInterfaceProxyWithTarget(interfaces[0], interfaces.Skip(1).ToArray(), e.Instance,
                            new AuditLogInterceptor(e.Context.Resolve<IGhostContext>(), e.Context.Resolve<IWorkContext>())));
                });
            // Of the two sign-in managers the token one answers IAuthenticationService.
            builder.RegisterType<JwtAuthenticationManager>().As<IAuthenticationService>().InstancePerLifetimeScope();

            var container = builder.Build();
            container.Resolve<ITenantManager>().SetTenantName(tenantName);
            IoCHelper.SetContainer(container);
            return container;
        }

        /// <summary>
        /// Opens a scope of the built container for one tenant and, if given, one signed-in user;
        /// the caller disposes it (that closes its GhostContext).
        /// </summary>
        public static ILifetimeScope BeginScope(string tenantName, CustomIdentity user = null)
        {
            var scope = IoCHelper.GetContainer().BeginLifetimeScope();
            scope.Resolve<ITenantManager>().SetTenantName(tenantName);
            scope.Resolve<WorkContext>().CurrentUser = user;
            return scope;
        }

        public static T Resolve<T>()
        {
            return IoCHelper.Resolve<T>();
        }
    }
}
