/*
 * Integration tests for the organization, subscription and licence services, run against the
 * shared organization database. Each service is resolved from a scope of the class fixture, and
 * results are checked both through the service API and by reading stored rows directly with Row.
 * Every test makes its names or computer ids unique with a GUID, so lookups by name or id only
 * ever find that test's rows. Where writes and checks sit in separate scopes, the checks run only
 * after the first scope has been disposed.
 */
using Autofac;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Security;
using Ghost.Model.Common.Organization;
using Ghost.Model.Licensing;
using Ghost.Model.Subscription;
using Ghost.Service.Common;
using Ghost.Service.Licensing;
using Ghost.Service.Subscription;
using Ghost.Tests.Service;
using System;
using System.Data;
using Xunit;

namespace Ghost.Tests.Membership
{
    /// <summary>
    /// Organizations and licences on the organization database (Ghost_Organization.db, shared by the run:
    /// every test uses its own names).
    /// </summary>
    public class OrganizationServiceTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// Shared by all tests in the class; it supplies the lifetime scopes and the tenant name
        /// used when linking licences.
        /// </summary>
        private readonly ServiceFixture _fixture;

        public OrganizationServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Opens its own connection for each call and passes args as alternating parameter names
        /// and values, as the callers do. It returns the first row of the first table, so a query
        /// that matches nothing throws and fails the test.
        /// </summary>
        private static DataRow Row(string sql, params object[] args)
        {
            using (var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase()))
            {
                return db.ExecDataSet(sql, args).Tables[0].Rows[0];
            }
        }

        /// <summary>
        /// Each call gets a fresh ComputerId, so the ComputerId lookups in a test only ever hit
        /// that test's licence. The keys are given in plain text so the Create test can check how
        /// they are stored.
        /// </summary>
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
            // The name carries a GUID suffix because organization rows persist across tests and
            // runs, and the register-control checks depend on the name being free.
            var model = new OrganizationCreateModel { Name = "Acme Lojistik " + Guid.NewGuid().ToString("N"), Email = "boss@acme.test", Password = "Pw#12345", RegistrationCode = Guid.NewGuid() };
            // This organization is inserted but never validated. It is the unverified control for
            // the verified-only checks below.
            var other = new OrganizationCreateModel { Name = "Beta Depo " + Guid.NewGuid().ToString("N"), Email = "ops@beta.test", Password = "Pw#12345", RegistrationCode = Guid.NewGuid() };
            // Rows are stored and listed under this underscore slug, while the service calls below
            // take the raw name.
            string slug = model.Name.GenerateUnderScoreSlug();
            using (var scope = _fixture.BeginScope())
            {
                var organizations = scope.Resolve<IOrganizationService>();
                // Registering is allowed only while the name is still free; once the insert has
                // happened, the same check fails further down.
                Assert.True(organizations.TenantRegisterControl(model.Name).Success);
                Assert.True(organizations.Insert(model).Success);
                Assert.True(organizations.Insert(other).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var organizations = scope.Resolve<IOrganizationService>();
                // The stored username is the part of the email before the @, and the password is
                // stored as a BCrypt hash, not as given.
                var row = Row("SELECT * FROM Organizations WHERE Name = @Name", "@Name", slug);
                Assert.Equal("boss", row["Username"]);
                Assert.True(BCrypt.Net.BCrypt.Verify("Pw#12345", (string)row["Password"]));
                Assert.False(organizations.TenantRegisterControl(model.Name).Success);
                Assert.True(organizations.TenantLoginControl(model.Name).Success);
                Assert.False(organizations.TenantLoginControl("Nobody " + Guid.NewGuid().ToString("N")).Success);
                // The lookup accepts the registration code in upper case and returns the slug. The
                // email must belong to the same organization as the code: pairing this code with
                // the other organization's email fails on the next line.
                Assert.Equal(slug, organizations.GetTenantByRegistrationCode(model.RegistrationCode.ToString().ToUpper(), "boss@acme.test").Data);
                Assert.False(organizations.GetTenantByRegistrationCode(model.RegistrationCode.ToString(), "ops@beta.test").Success);
                // A freshly inserted organization is unverified until TenantValidation is called
                // with its registration code.
                Assert.False(organizations.TenantRegistrationVerified(model.Name).Success);

                Assert.True(organizations.TenantValidation(model.RegistrationCode).Success);
                Assert.True(organizations.TenantRegistrationVerified(model.Name).Success);
                Assert.False(organizations.TenantRegistrationVerified(other.Name).Success);
                // GetTenants includes the verified slug and leaves out the unverified
                // organization.
                var tenants = organizations.GetTenants().Data;
                Assert.Contains(slug, tenants);
                Assert.DoesNotContain(other.Name.GenerateUnderScoreSlug(), tenants);
                // A registration code that belongs to no organization fails validation.
                Assert.False(organizations.TenantValidation(Guid.NewGuid()).Success);
            }
        }

        [Fact]
        public void Subscription_InfoAndUpdate_TakeTheNewestRowOfTheOrganization()
        {
            // The prefix plus GUID keeps this organization's subscription rows apart from every
            // other test's rows.
            string organization = "sub_" + Guid.NewGuid().ToString("N");
            using (var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase()))
            {
                // Two rows for one organization: quantity 5 with the older InsertedDate and
                // quantity 20 with the newer one. LicenseType is written as the raw value 2.
                foreach (var (quantity, inserted) in new[] { (5, new DateTime(2025, 1, 1)), (20, new DateTime(2026, 1, 1)) })
                    db.ExecNonQuery("INSERT INTO Subscriptions (Organization, Quantity, Size, UsedQuantity, LicenseType, InsertedDate) VALUES (@Organization, @Quantity, '1 GB', 1, 2, @InsertedDate)",
                        "@Organization", organization, "@Quantity", quantity, "@InsertedDate", inserted);
            }
            using (var scope = _fixture.BeginScope())
            {
                var subscriptions = scope.Resolve<ISubscriptionService>();
                // Update matches rows by organization; the next line shows that an organization
                // with no rows reports failure.
                Assert.True(subscriptions.Update(new SubscriptionListModel { Organization = organization, Size = "3 GB", UsedQuantity = 7 }).Success);
                Assert.False(subscriptions.Update(new SubscriptionListModel { Organization = organization + "_x", Size = "3 GB", UsedQuantity = 7 }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var info = scope.Resolve<ISubscriptionService>().GetSubscriptionInfo(organization).Data;
                // The info comes from the newest row (quantity 20), carrying the Size and
                // UsedQuantity written by Update.
                Assert.Equal((20, "3 GB", 7, new DateTime(2026, 1, 1), (LicenseType)2), (info.Quantity, info.Size, info.UsedQuantity, info.InsertedDate, info.LicenseType));
                // The older row still has its inserted Size, so Update touched only the newest
                // row.
                Assert.Equal("1 GB", Row("SELECT Size FROM Subscriptions WHERE Organization = @Organization AND Quantity = 5", "@Organization", organization)[0]);
            }
        }

        [Fact]
        public void License_Create_IsRegisteredWithExpiryTypeAndEncryptedKeys()
        {
            var model = NewLicense();
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                // The three reads below, keyed by computer id and product, return the expiry and
                // type that were given to Create.
                Assert.True(licenses.Create(model).Success);

                Assert.True(licenses.IsRegistered(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2030, 1, 31), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Subscription, licenses.GetLicenseType(model.ComputerId, "Studio").Data);
                var row = Row("SELECT PrivateKey, LicenseKey FROM Licenses WHERE ComputerId = @ComputerId", "@ComputerId", model.ComputerId);
                // The stored LicenseKey is ciphertext; decrypting it with the scope's
                // ICryptography gives back the plain key.
                Assert.Equal("KEY-1", scope.Resolve<ICryptography>().Decrypt((string)row["LicenseKey"]));
                // The private key is not stored as it was given.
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

                // An unknown computer id reads as not registered, its expiry as DateTime.MinValue,
                // and UpdateLicense on it fails.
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

                // UpdateLicense changes the expiry and type and sets the HasUpdate flag.
                Assert.True(licenses.UpdateLicense(model.ComputerId, "Studio", new DateTime(2031, 6, 30), LicenseType.Floating).Success);
                Assert.True(licenses.HasUpdate(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2031, 6, 30), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Floating, licenses.GetLicenseType(model.ComputerId, "Studio").Data);

                // Only the type and user change on the model; its expiry is still the one
                // NewLicense set.
                model.LicenseType = LicenseType.Personal;
                model.NtUser = @"GHOST\studio";
                // Update rewrites the row from the model. It clears HasUpdate and puts back the
                // model's expiry, replacing the one UpdateLicense wrote.
                Assert.True(licenses.Update(model).Success);
                Assert.False(licenses.HasUpdate(model.ComputerId, "Studio").Data);
                Assert.Equal(LicenseType.Personal, licenses.GetLicenseType(model.ComputerId, "Studio").Data);
                Assert.Equal(new DateTime(2030, 1, 31), licenses.GetExpiredDate(model.ComputerId, "Studio").Data);
            }
        }

        [Fact]
        public void License_ChangeComputerIdIfOld_MovesTheLicenseOnce()
        {
            var model = NewLicense();
            // A second licence that should be left untouched by the move.
            var other = NewLicense();
            string newId = "PC-" + Guid.NewGuid().ToString("N"), newerId = "PC-" + Guid.NewGuid().ToString("N");
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                Assert.True(licenses.Create(model).Success);
                Assert.True(licenses.Create(other).Success);

                // Moves the licence from the old computer id to newId.
                Assert.True(licenses.ChangeComputerIdIfOld(model.ComputerId, newId, "Studio").Success);
                // This also reports success, yet the next scope shows the licence still on newId.
                // A licence that has already been moved is not moved a second time.
                Assert.True(licenses.ChangeComputerIdIfOld(newId, newerId, "Studio").Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                var licenses = scope.Resolve<ILicenseService>();
                // Old id no longer registered, newId registered, newerId never used, and the other
                // licence unaffected.
                Assert.Equal((false, true, false, true), (licenses.IsRegistered(model.ComputerId, "Studio").Data, licenses.IsRegistered(newId, "Studio").Data, licenses.IsRegistered(newerId, "Studio").Data, licenses.IsRegistered(other.ComputerId, "Studio").Data));
                // The moved licence is flagged for update, and its UpdatedUser records "Client-"
                // followed by the computer id it came from.
                Assert.True(licenses.HasUpdate(newId, "Studio").Data);
                Assert.Equal("Client-" + model.ComputerId, Row("SELECT UpdatedUser FROM Licenses WHERE ComputerId = @ComputerId", "@ComputerId", newId)[0]);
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

                // Writes the tenant name into the licence's Organization column, which is read
                // back directly below.
                Assert.True(licenses.UpdateTenant(_fixture.TenantName, model.ComputerId, "Studio").Success);
                Assert.Equal(_fixture.TenantName, Row("SELECT Organization FROM Licenses WHERE ComputerId = @ComputerId", "@ComputerId", model.ComputerId)[0]);
            }
        }
    }
}
