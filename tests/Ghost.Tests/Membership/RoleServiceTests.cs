/*
 * Tests for the role and permission services on the fixture's tenant. Each test works inside one
 * scope and uses names with eight GUID characters appended, so the lookups by name that find role
 * and permission ids match only that test's rows. The tests cover role insert and update, soft
 * delete, which roles the role dictionary shows, repeat permission inserts, and how a role's
 * permission set is replaced and filtered.
 */
using Autofac;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Membership;
using Ghost.Model.Membership.Role;
using Ghost.Service.Membership;
using Ghost.Tests.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Ghost.Tests.Membership
{
    public class RoleServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public RoleServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Inserts an active role, then finds its id by name in GetRoles(1). Single throws if the
        /// name is absent or appears twice, which is why callers pass unique names.
        /// </summary>
        private static int InsertRole(IRoleService roles, string name)
        {
            Assert.True(roles.Insert(new RoleCreateModel { Name = name, IsActive = true }).Success);
            return roles.GetRoles(1).Data.Single(r => r.Name == name).Id;
        }

        private static string NewName(string prefix)
        {
            // Eight hex characters of a GUID, enough to keep names distinct between tests and
            // runs.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void Insert_ThenUpdate_RenamesAndDeactivates()
        {
            using (var scope = _fixture.BeginScope())
            {
                var roles = scope.Resolve<IRoleService>();
                string name = NewName("Clerk");
                int id = InsertRole(roles, name);
                // The dictionary is keyed by the role id as a string and holds the role name.
                Assert.Equal(name, roles.GetRolesDictionary().Data[id.ToString()]);

                Assert.True(roles.Update(new RoleUpdateModel { Id = id, Name = "Senior Clerk", IsActive = false }).Success);
                var role = roles.GetRole(id).Data;
                Assert.Equal("Senior Clerk", role.Name);
                Assert.False(role.IsActive);
                // Once deactivated, the role drops out of the dictionary.
                Assert.False(roles.GetRolesDictionary().Data.ContainsKey(id.ToString()));
            }
        }

        [Fact]
        public void Delete_IsSoft()
        {
            using (var scope = _fixture.BeginScope())
            {
                var roles = scope.Resolve<IRoleService>();
                int id = InsertRole(roles, NewName("Temp"));

                // The delete is soft: the role leaves the GetRoles list, yet GetRole still finds
                // it.
                Assert.True(roles.Delete(id).Success);
                Assert.DoesNotContain(roles.GetRoles(1).Data, r => r.Id == id);
                Assert.True(roles.GetRole(id).Success);
            }
        }

        [Fact]
        public void RolesDictionary_HidesAdminRolesFromOrdinaryUsers()
        {
            // A user holding only the Report role, used to open a scope for a non-admin caller.
            var user = new CustomIdentity { UserId = 2, Name = "clerk", Roles = new[] { "Report" }, IsAuthenticated = true };
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName, user))
            {
                var names = scope.Resolve<IRoleService>().GetRolesDictionary().Data.Values;
                Assert.DoesNotContain("Admin", names);
                Assert.Contains("Report", names);
            }
        }

        [Fact]
        public void InsertOrUpdateAll_AddsOnlyNamesWithoutAnActivePermission()
        {
            using (var scope = _fixture.BeginScope())
            {
                var permissions = scope.Resolve<IPermissionService>();
                string name = NewName("Robot.Index");
                var models = new[] { new PermissionCreateModel { Name = name, Description = "Robot list", IsActive = true } };

                Assert.True(permissions.InsertOrUpdateAll(models).Success);
                // The second call with the same model adds nothing, so the repository count stays
                // at one.
                Assert.True(permissions.InsertOrUpdateAll(models).Success);
                Assert.Equal(1, scope.Resolve<Ghost.Repository.Membership.IPermissionRepository>().GetQueryable().Count(p => p.Name == name));
            }
        }

        [Fact]
        public void UpdateRolePermissions_ReplacesTheRolesPermissions()
        {
            using (var scope = _fixture.BeginScope())
            {
                var roles = scope.Resolve<IRoleService>();
                var permissions = scope.Resolve<IPermissionService>();
                int roleId = InsertRole(roles, NewName("Operator"));
                string[] names = { NewName("Queue.Index"), NewName("Queue.Edit") };
                Assert.True(permissions.InsertOrUpdateAll(names.Select(n => new PermissionCreateModel { Name = n, IsActive = true })).Success);
                // Maps each new permission name to its id, picked from the full permission list
                // that carries the role-ownership flag.
                var ids = permissions.GetPermissionsWithOwnershipOfGivenRoleId(roleId).Data.Where(p => names.Contains(p.Name)).ToDictionary(p => p.Name, p => p.Id);

                Assert.True(roles.UpdateRolePermissions(new RolePermissionModel { RoleId = roleId, SelectedPermissionIds = ids.Values.ToList() }).Success);
                Assert.Equal(names.OrderBy(n => n), permissions.GetPermissionNameListByRoleIds(new[] { roleId }).Data.OrderBy(n => n));

                // Passing only the second id removes the first one, so the selection replaces the
                // role's permissions rather than adding to them.
                Assert.True(roles.UpdateRolePermissions(new RolePermissionModel { RoleId = roleId, SelectedPermissionIds = new List<int> { ids[names[1]] } }).Success);
                var owned = permissions.GetPermissionsWithOwnershipOfGivenRoleId(roleId).Data.Where(p => p.HasGivenRoleId).Select(p => p.Name);
                Assert.Equal(new[] { names[1] }, owned);

                // an inactive permission and a deleted role grant nothing
                Assert.True(roles.UpdateRolePermissions(new RolePermissionModel { RoleId = roleId, SelectedPermissionIds = ids.Values.ToList() }).Success);
                string inactive = names[0];
                // The change is made through the repository and committed through the unit of
                // work. After that, only the still-active name is returned.
                scope.Resolve<Ghost.Repository.Membership.IPermissionRepository>().GetQueryable().Single(p => p.Name == inactive).IsActive = false;
                scope.Resolve<Ghost.Core.Data.IUnitOfWork>().Commit();
                Assert.Equal(new[] { names[1] }, permissions.GetPermissionNameListByRoleIds(new[] { roleId }).Data);
                Assert.True(roles.Delete(roleId).Success);
                // Once the role is deleted, its permissions yield no names.
                Assert.Empty(permissions.GetPermissionNameListByRoleIds(new[] { roleId }).Data);
            }
        }
    }
}
