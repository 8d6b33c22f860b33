using Autofac;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Common.Tag;
using Ghost.Model.Membership;
using Ghost.Model.Robotic.Robot;
using Ghost.Service.Common;
using Ghost.Service.Membership;
using Ghost.Service.Robotic;
using Ghost.Service.Security;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Web;

namespace ServiceExample
{
    /// <summary>
    /// Does the web app's part for Ghost.Service: builds the container for a tenant, creates a user and signs
    /// them in, then as that user creates a tag, registers a robot by handshake and lists both.
    /// Arguments: tenant userName password tagName machineName.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string tenant = args[0], userName = args[1], password = args[2], tagName = args[3], machine = args[4];
            AutofacBootstrapper.Build(tenant);

            string token;
            using (var scope = AutofacBootstrapper.BeginScope(tenant))
            {
                var userService = scope.Resolve<IUserService>();
                var adminRoleId = scope.Resolve<IRoleService>().GetRoles(1).Data.First(r => r.Name == "Admin").Id;
                var user = new UserCreateModel { FirstName = "Ada", LastName = "Admin", UserName = userName, EmailAddress = userName + "@ghost.test", Password = password, SendInvitation = false, SelectedRoleIds = new[] { adminRoleId } };
                Console.WriteLine("IUserService.Create: " + (userService.IsUserExist(user) ? "user exists" : userService.Create(user).Message));

                // The sign-in reads the browser and address of the web request it is made in.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
                var authenticationService = scope.Resolve<IAuthenticationService>();
                HttpContext.Current = null;
                var signIn = authenticationService.SignIn(userName, password, false);
                Console.WriteLine("IAuthenticationService.SignIn: " + signIn.Success + " " + signIn.Message);
                if (!signIn.Success) return;
                token = signIn.Data;
            }

            // The token's claims make the signed-in user of the next request.
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.ToList();
            var identity = new CustomIdentity { UserId = int.Parse(claims.First(c => c.Type == "nameid").Value), Name = userName, Roles = claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray(), IsAuthenticated = true };
            using (var scope = AutofacBootstrapper.BeginScope(tenant, identity))
            {
                var tagService = scope.Resolve<ITagService>();
                var robotService = scope.Resolve<IRobotService>();
                Console.WriteLine("ITagService.Insert: " + tagService.Insert(new TagCreateModel { Name = tagName, IsActive = true }).Message);
                var robot = robotService.Register(new HandshakeModel { Name = machine, Domain = "GHOST", NtUser = userName, MacAddress = "00:00:00:00:00:01", Version = "1.0" });
                Console.WriteLine("IRobotService.Register: " + robot.Message + " id=" + robot.Data.Id);
                foreach (var tag in tagService.GetTags(1).Data)
                    Console.WriteLine("  tag   " + tag.Id + " " + tag.Name);
                foreach (var r in robotService.GetRobots(1, null).Data)
                    Console.WriteLine("  robot " + r.Id + " " + r.Name + " on " + r.Domain + "\\" + r.Machine + " active=" + r.IsActive);
            }
        }
    }
}
