using Castle.DynamicProxy;
using Ghost.Core;
using Ghost.Core.Attributes;
using Ghost.Core.Data;
using Ghost.Entity;
using Ghost.Entity.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Reflection;

namespace Ghost.IoC
{
    /// <summary>
    /// After each call of an interface member marked [AuditLog] writes one AuditLog row into the
    /// scope's database (that of its GhostContext): service, method, the id the call is about (an
    /// int first argument or the Id of the first argument) and the arguments as JSON without password
    /// fields. The row gets the current user and date from GhostContext.SaveChanges; it is saved with
    /// a context of its own, so nothing the service left unsaved is saved with it. Unmarked members
    /// pass straight through.
    /// </summary>
    public class AuditLogInterceptor : IInterceptor
    {
        private static readonly JsonSerializerSettings ContentSettings = new JsonSerializerSettings
        {
            ContractResolver = new NoPasswordContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        private readonly IGhostContext _ghostContext;
        private readonly IWorkContext _workContext;

        public AuditLogInterceptor(IGhostContext ghostContext, IWorkContext workContext)
        {
            _ghostContext = ghostContext;
            _workContext = workContext;
        }

        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
            if (!invocation.Method.IsDefined(typeof(AuditLogAttribute), false))
                return;

            var first = invocation.Arguments.FirstOrDefault();
            using (var context = new GhostContext(_ghostContext.Context.Database.Connection.ConnectionString, _workContext))
            {
                context.Set<AuditLog>().Add(new AuditLog
                {
                    ServiceName = invocation.TargetType.Name,
                    MethodName = invocation.Method.Name,
                    ContentId = first is int id ? id : first?.GetType().GetProperty("Id")?.GetValue(first) as int? ?? 0,
                    Content = JsonConvert.SerializeObject(invocation.Arguments, ContentSettings)
                });
                context.SaveChanges();
            }
        }

        private class NoPasswordContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyName.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
                    property.ShouldSerialize = _ => false;
                return property;
            }
        }
    }
}
