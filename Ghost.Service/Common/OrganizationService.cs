/*
 * Reads and updates rows of the Organizations table in the organization database, with each public
 * method opening its own AdoHelper connection from ConnectionStringHelper, passing 300 as its
 * second argument. Every method reports its outcome through a Result's Success and Message rather
 * than by throwing: exceptions are caught, their message is copied into a failed Result, and the
 * error is logged. Organization names are passed through GenerateUnderScoreSlug both when Insert
 * stores them and when the name checks query them, so a lookup matches only if the caller's name
 * slugs to the stored value. Insert stores EmailVerified as false, TenantValidation sets it to 1
 * by registration code, and TenantRegistrationVerified and GetTenants only see rows where it is 1.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Model.Common.Organization;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Common
{
    public class OrganizationService : IOrganizationService
    {
        /// <summary>
        /// Receives every caught exception, together with a fixed message naming the operation that
        /// failed.
        /// </summary>
        private readonly ILogManager _logManager;
        private readonly ICryptography _cryptography;

        public OrganizationService(ILogManager logManager, ICryptography cryptography)
        {
            _logManager = logManager;
            _cryptography = cryptography;
        }

        /// <summary>
        /// Succeeds only when a row matches both the registration code and the email and its Name
        /// is non-empty; when no row matches, the scalar is null, the ?. yields null, and the
        /// method falls through to the failure message.
        /// </summary>
        public Result<string> GetTenantByRegistrationCode(string registrationCode, string emailAddress)
        {
            var result = new Result<string>();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                // The code arrives as a string and is converted to uniqueidentifier inside SQL, so
                // text that is not a valid GUID raises a database conversion error that ends in
                // the catch block instead of returning "not found".
                var sql = "SELECT Name FROM Organizations WITH (NOLOCK) WHERE RegistrationCode = CONVERT(uniqueidentifier, @RegistrationCode) AND Email = @Email";
                var name = db.ExecScalar(sql, "@RegistrationCode", registrationCode, "@Email", emailAddress)?.ToString();

                if (!string.IsNullOrEmpty(name))
                {
                    result.Success = true;
                    result.Message = "Organizasyon adı getirildi!";
                    result.Data = name;
                    return result;
                }

                result.Success = false;
                result.Message = "Organizasyon adı getirilemedi!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon adı getirilirken bir hata meydana geldi.", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the names of email-verified organizations, leaving out the one name excluded by
        /// the literal in the query.
        /// </summary>
        public Result<List<string>> GetTenants()
        {
            var result = new Result<List<string>>();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                var sql = "SELECT Name FROM Organizations WITH (NOLOCK) WHERE Name != 'Ralrovan_Global_Bilgi' AND EmailVerified = 1";
                var reader = db.ExecDataReader(sql);
                var tenants = new List<string>();

                // Rows are read by the Name column; when nothing matches, the list is returned
                // empty with Success still true.
                while (reader.Read())
                {
                    tenants.Add(reader["Name"].ToString());
                }

                db.Dispose();
                result.Data = tenants;
                result.Success = true;
                result.Message = "Organizasyon listesi başarıyla getirildi.";
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon listesi getirilirken bir hata meydana geldi.", ex);
            }

            return result;
        }

        public Result Insert(OrganizationCreateModel model)
        {
            var result = new Result();

            try
            {
                // A null or empty connection string is reported with the permission message and
                // nothing is written.
                var conn = ConnectionStringHelper.GetForGhostOrganizationDatabase();

                if (string.IsNullOrEmpty(conn))
                {
                    result.Success = false;
                    result.Message = "Organizasyon oluşturmak için yetkiniz yoktur!";
                    return result;
                }

                Organization organizationEntity = new Organization
                {
                    Name = model.Name.GenerateUnderScoreSlug(),
                    Email = model.Email,
                    Username = model.Email.Split('@')[0],
                    Password = BCrypt.Net.BCrypt.HashPassword(model.Password),
                    InsertedUser = "System",
                    InsertedUserId = 0,
                    InsertedDate = System.DateTime.Now,
                    IsActive = true,
                    IsDeleted = false,
                    EmailVerified = false,
                    RegistrationCode = model.RegistrationCode,
                };

                AdoHelper db = new AdoHelper(conn, 300);

                string sql = @"INSERT INTO Organizations (Name, Username, Email, Password, InsertedDate, IsActive, IsDeleted, EmailVerified, RegistrationCode, InsertedUserId, InsertedUser) VALUES 
							(@Name, @Username, @Email, @Password, @InsertedDate, @IsActive, @IsDeleted, @EmailVerified, @RegistrationCode, @InsertedUserId, @InsertedUser)";

                // Success is true when the insert reports at least one affected row.
                result.Success = db.ExecNonQuery(sql, "@Name", organizationEntity.Name, "@Username", organizationEntity.Username, "@Email", organizationEntity.Email, "@Password", organizationEntity.Password, "@InsertedDate", organizationEntity.InsertedDate, "@IsActive", organizationEntity.IsActive
                    , "@IsDeleted", organizationEntity.IsDeleted, "@EmailVerified", organizationEntity.EmailVerified, "@RegistrationCode", organizationEntity.RegistrationCode, "@InsertedUserId", organizationEntity.InsertedUserId, "@InsertedUser", organizationEntity.InsertedUser) > 0;
                result.Message = "Organizasyon kayıt işlemi başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon eklenirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Succeeds only when at least one active organization has the slugged name; for example,
        /// if "Acme Ltd" slugs to the stored Name but IsActive is 0, COUNT(*) returns 0 and the
        /// result is a failure.
        /// </summary>
        public Result TenantLoginControl(string tenantName)
        {
            var result = new Result();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                var sql = "SELECT COUNT(*) FROM Organizations WITH (NOLOCK) WHERE Name = @Name AND IsActive = 1";
                // COUNT(*) always yields exactly one row, so ExecScalar returns the count, which
                // is cast to int.
                var check = (int)db.ExecScalar(sql, "@Name", tenantName.GenerateUnderScoreSlug());

                if (check == 0)
                {
                    result.Success = false;
                    result.Message = "Aktif bir organizasyon bulunamadı!";
                    return result;
                }

                result.Success = true;
                result.Message = "Organizasyon bulundu!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon kontrol edilirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// The inverse of the login check: succeeds only when no organization with the slugged name
        /// exists, whether active, deleted or unverified, so a name is free before Insert stores
        /// the same slug.
        /// </summary>
        public Result TenantRegisterControl(string tenantName)
        {
            var result = new Result();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                var sql = "SELECT COUNT(*) FROM Organizations WITH (NOLOCK) WHERE Name = @Name";
                var check = (int)db.ExecScalar(sql, "@Name", tenantName.GenerateUnderScoreSlug());

                if (check > 0)
                {
                    result.Success = false;
                    result.Message = "Girdiğiniz organizasyon adı sistemde kayıtlıdır!";
                    return result;
                }

                result.Success = true;
                result.Message = "Organizasyon kontrolü başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon kontrol edilirken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Succeeds when an organization with the slugged name has EmailVerified = 1; IsActive is
        /// not checked here, unlike TenantLoginControl.
        /// </summary>
        public Result TenantRegistrationVerified(string tenantName)
        {
            var result = new Result();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                var sql = "SELECT COUNT(*) FROM Organizations WITH (NOLOCK) WHERE Name = @Name AND EmailVerified = 1";
                var check = (int)db.ExecScalar(sql, "@Name", tenantName.GenerateUnderScoreSlug());

                if (check > 0)
                {
                    result.Success = true;
                    result.Message = "Organizasyon verifikasyonu doğrulandı!";
                    return result;
                }

                result.Success = false;
                result.Message = "Organizasyon verifikasyonu doğrulanamadı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon verifikasyonu yapılırken bir hata alındı.", ex);
            }

            return result;
        }

        /// <summary>
        /// Sets EmailVerified on every row carrying the given registration code; Success means at
        /// least one row was updated, so an unknown code yields false, while a code already
        /// verified still counts as updated.
        /// </summary>
        public Result TenantValidation(Guid registrationCode)
        {
            var result = new Result();

            try
            {
                var db = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                var sql = "UPDATE Organizations Set EmailVerified = 1 WHERE RegistrationCode = @RegistrationCode";
                // The code is bound as a Guid here, so no SQL-side conversion is needed, unlike
                // the string lookup in GetTenantByRegistrationCode.
                result.Success = db.ExecNonQuery(sql
                    , "@RegistrationCode", registrationCode) > 0;
                result.Message = "Organizasyon validasyonu sağlandı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon validasyonu yapılırken bir hata alındı.", ex);
            }

            return result;
        }
    }
}
