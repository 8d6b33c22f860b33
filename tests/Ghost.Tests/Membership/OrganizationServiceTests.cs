using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Security;
using Ghost.Model.Common.Organization;
using Ghost.Model.Licensing;
using Ghost.Service.Common;
using Ghost.Service.Licensing;
using Ghost.Tests.Service;
using System;
using System.Data;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Organizations and licences on the organization database (Ghost_Organization.db, shared by the run:
    /// every test uses its own names). The statements written in SQL Server's dialect (WITH (NOLOCK),
    /// TOP, IF EXISTS ... BEGIN, CONVERT) do not run on SQLite; their jobs are not tested here.
    /// </summary>
    public class OrganizationServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;

        public OrganizationServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        private static DataRow Row(string sql, params object[] args)
        {
            using (var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase()))
            {
                return db.ExecDataSet(sql, args).Tables[0].Rows[0];
            }
        }

        private static LicenseCreateModel NewLicense()
        {
            return new LicenseCreateModel
            {
                ComputerId = "PC-" + Guid.NewGuid().ToString("N"), NtUser = @"GHOST\robot", PrivateKey = "private", PublickKey = "public",
                LicenseId = Guid.NewGuid(), LicenseKey = "KEY-1", LicenseType = LicenseType.Subscription, Product = "Studio", ExpiredDate = new DateTime(2030, 1, 31)
            };
        }

        [Fact]
        public void Insert_RegistersAnUnverifiedOrganization_TenantValidationVerifiesItByCode()
        {
            var model = new OrganizationCreateModel { Name = "Acme Lojistik " + Guid.NewGuid().ToString("N"), Email = "boss@acme.test", Password = "Pw#12345", RegistrationCode = Guid.NewGuid() };
            using (var scope = _fixture.BeginScope())
            {
                var organizations = scope.Resolve<IOrganizationService>();
                Assert.True(organizations.Insert(model).Success);
                var row = Row("SELECT * FROM Organizations WHERE Name = @Name", "@Name", model.Name.GenerateUnderScoreSlug());
                Assert.Equal("boss", row["Username"]);
                Assert.True(BCrypt.Net.BCrypt.Verify("Pw#12345", (string)row["Password"]));
                Assert.False((bool)row["EmailVerified"]);

                Assert.True(organizations.TenantValidation(model.RegistrationCode).Success);
                Assert.True((bool)Row("SELECT EmailVerified FROM Organizations WHERE Name = @Name", "@Name", model.Name.GenerateUnderScoreSlug())[0]);
                Assert.False(organizations.TenantValidation(Guid.NewGuid()).Success);
            }
        }

        [Fact]
        public void License_Create_IsRegisteredWithExpiryTypeAndEncryptedKeys()
        {
            var model = NewLicense();
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                Assert.True(licenses.Create(model).Success);

                Assert.True(licenses.IsRegistered(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2030, 1, 31), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Subscription, licenses.GetLicenseType(model.ComputerId, "Studio").Data);
                var row = Row("SELECT PrivateKey, LicenseKey FROM Licenses WHERE ComputerId = @ComputerId", "@ComputerId", model.ComputerId);
                Assert.Equal("KEY-1", scope.Resolve<ICryptography>().Decrypt((string)row["LicenseKey"]));
                Assert.NotEqual("private", row["PrivateKey"]);
            }
        }

        [Fact]
        public void License_UnknownComputer_IsNotRegisteredAndReadsAsExpired()
        {
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                string computerId = "PC-" + Guid.NewGuid().ToString("N");

                Assert.False(licenses.IsRegistered(computerId, "Studio").Data);
                Assert.Equal(DateTime.MinValue, licenses.GetExpiredDate(computerId, "Studio").Data);
                Assert.False(licenses.UpdateLicense(computerId, "Studio", DateTime.Today, LicenseType.Floating).Success);
            }
        }

        [Fact]
        public void License_UpdateLicenseFlagsTheUpdate_UpdateRewritesAndClearsIt()
        {
            var model = NewLicense();
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                Assert.True(licenses.Create(model).Success);

                Assert.True(licenses.UpdateLicense(model.ComputerId, "Studio", new DateTime(2031, 6, 30), LicenseType.Floating).Success);
                Assert.True(licenses.HasUpdate(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2031, 6, 30), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Floating, licenses.GetLicenseType(model.ComputerId, "Studio").Data);

                model.LicenseType = LicenseType.Personal;
                model.NtUser = @"GHOST\studio";
                Assert.True(licenses.Update(model).Success);
                Assert.False(licenses.HasUpdate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Personal, licenses.GetLicenseType(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2030, 1, 31), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
            }
        }

        [Fact]
        public void License_UpdateTenant_LinksTheLicenseToTheOrganization()
        {
            var model = NewLicense();
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                Assert.True(licenses.Create(model).Success);

                Assert.True(licenses.UpdateTenant(_fixture.TenantName, model.ComputerId, "Studio").Success);
                Assert.Equal(_fixture.TenantName, Row("SELECT Organization FROM Licenses WHERE ComputerId = @ComputerId", "@ComputerId", model.ComputerId)[0]);
            }
        }
    }
}
