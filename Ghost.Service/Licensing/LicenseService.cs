/*
 * Stores and reads per-computer, per-product license rows in a Licenses table of the organization
 * database, wrapping every outcome in a Result instead of throwing. Each method resolves the
 * connection string itself, builds its own AdoHelper and runs one parameterized statement, so no
 * connection state is shared between calls. Create inserts a row with its key fields passed
 * through ICryptography, Update rewrites that row by ComputerId and Product, and the getters each
 * read a single column from it. The HasUpdate column links the calls: UpdateLicense and
 * ChangeComputerIdIfOld set it to 1, HasUpdate reads it, and Update clears it.
 */
using System;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.Core.Serializers;
using Ghost.Core.Types;
using Ghost.Model.Licensing;

namespace Ghost.Service.Licensing
{
    /// <summary>
    /// Every public method catches all exceptions, logs them through the log manager and reports
    /// failure through Result.Success, so callers must check Success rather than expect an
    /// exception.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        private readonly ILogManager _logManager;
        /// <summary>
        /// Applied to PrivateKey, PublickKey and LicenseKey before they are written in Create and
        /// Update; no method in this class reverses it.
        /// </summary>
        private readonly ICryptography _cryptography;
        public LicenseService(ILogManager logManager, ICryptography cryptography)
        {
            _logManager = logManager;
            _cryptography = cryptography;
        }

        /// <summary>
        /// Inserts one license row built from the model. Success is true only when ExecNonQuery
        /// reports more than zero affected rows; any exception, such as a failing Encrypt call or a
        /// database error, yields Success false with the exception's own message as Message.
        /// </summary>
        public Result Create(LicenseCreateModel model)
        {
            Result result = new Result();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                // IsActive, IsDeleted and HasUpdate are not set in this initializer, so the values
                // sent for them are whatever a new License starts with. Attributes is stored as a
                // JSON string and InsertedDate uses the server's local time.
                var entity = new License
                {
                    ComputerId = model.ComputerId,
                    NtUser = model.NtUser,
                    PrivateKey = _cryptography.Encrypt(model.PrivateKey),
                    PublickKey = _cryptography.Encrypt(model.PublickKey),
                    LicenseId = model.LicenseId,
                    LicenseKey = _cryptography.Encrypt(model.LicenseKey),
                    LicenseType = model.LicenseType,
                    Product = model.Product,
                    ExpiredDate = model.ExpiredDate,
                    Attributes = new JsonSerializer().Serialize(model.Attributes),
                    InsertedDate = DateTime.Now
                };
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                // InsertedUserId and InsertedUser are literals in the SQL, so every row created
                // here is attributed to user 0 and 'System' whatever the model holds.
                string query =
                    @"INSERT INTO Licenses (ComputerId ,NtUser ,PrivateKey ,PublickKey ,LicenseId ,LicenseKey ,LicenseType ,Product ,ExpiredDate ,Attributes ,IsActive ,IsDeleted, InsertedDate, InsertedUserId, InsertedUser) VALUES 
							(@ComputerId, @NtUser, @PrivateKey, @PublickKey, @LicenseId, @LicenseKey, @LicenseType, @Product, @ExpiredDate, @Attributes, @IsActive, @IsDeleted, @InsertedDate, 0, 'System')";
                // Arguments after the query alternate between a parameter name and its value; each
                // name must match a placeholder in the query text.
                result.Success = adoHelper.ExecNonQuery(query,
                    "@ComputerId", entity.ComputerId,
                    "@NtUser", entity.NtUser,
                    "@PrivateKey", entity.PrivateKey,
                    "@PublickKey", entity.PublickKey,
                    "@LicenseId", entity.LicenseId,
                    "@LicenseKey", entity.LicenseKey,
                    "@LicenseType", entity.LicenseType,
                    "@Product", entity.Product,
                    "@ExpiredDate", entity.ExpiredDate,
                    "@Attributes", entity.Attributes,
                    "@IsActive", entity.IsActive,
                    "@IsDeleted", entity.IsDeleted,
                    "@InsertedDate", entity.InsertedDate) > 0;

                result.Message = "Lisans datası ekleme işlemi başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Lisans datası eklenirken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        /// <summary>
        /// Reads ExpiredDate of the row matching computer and product. If the scalar is null,
        /// Convert.ToDateTime yields DateTime.MinValue while Success stays true. On an exception
        /// Data keeps its default value and Message is left unset.
        /// </summary>
        public Result<DateTime> GetExpiredDate(string computerId, string product)
        {
            Result<DateTime> result = new Result<DateTime>();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string query = @"SELECT ExpiredDate FROM Licenses WHERE ComputerId = @ComputerId AND Product = @Product";
                var expiryDate = Convert.ToDateTime(adoHelper.ExecScalar(query, "@ComputerId", computerId, "@Product", product));
                result.Data = expiryDate;
                result.Success = true;
                result.Message = "Lisans bitiş tarihi kontrolü başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                _logManager.Error("Lisans bitiş tarihi kontrol edilirken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        public Result<LicenseType> GetLicenseType(string computerId, string product)
        {
            Result<LicenseType> result = new Result<LicenseType>();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string query = @"SELECT LicenseType FROM Licenses WHERE ComputerId = @ComputerId AND Product = @Product";
                // The unboxing cast needs the scalar boxed as LicenseType's underlying type; a
                // null or differently typed value throws, lands in the catch and leaves Success
                // false.
                var licenseType = (LicenseType)adoHelper.ExecScalar(query, "@ComputerId", computerId, "@Product", product);
                result.Data = licenseType;
                result.Success = true;
                result.Message = "Lisans tipi getirme işlemi başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                _logManager.Error("Lisans tipi getirme işlemi sırasında bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        /// <summary>
        /// Reports the flag raised by UpdateLicense and ChangeComputerIdIfOld and cleared by
        /// Update. Convert.ToBoolean turns a null scalar into false, and the catch also forces Data
        /// to false, so both a missing value and a failure read as no update.
        /// </summary>
        public Result<bool> HasUpdate(string computerId, string product)
        {
            Result<bool> result = new Result<bool>();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string query = @"SELECT HasUpdate FROM Licenses WHERE ComputerId = @ComputerId AND Product = @Product";
                var hasUpdate = Convert.ToBoolean(adoHelper.ExecScalar(query, "@ComputerId", computerId, "@Product", product));
                result.Data = hasUpdate;
                result.Success = true;
                result.Message = "Lisans güncellemesi kontrolü başarılı!";
            }
            catch (Exception ex)
            {
                result.Data = false;
                result.Success = false;
                _logManager.Error("Lisans güncellemesi kontrol edilirken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }
        
        /// <summary>
        /// Moves a license from an old computer id to a new one, only for rows whose UpdatedUser is
        /// still null. The update stamps UpdatedUser with 'Client-' plus the old id, so this method
        /// moves a row at most once: with old id A and new id B, the first call turns the A row
        /// into B, and a repeated call with A then matches nothing.
        /// </summary>
        public Result ChangeComputerIdIfOld(string oldComputerId, string newComputerId, string product)
        {
            Result result = new Result();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                // The EXISTS check and the UPDATE use the same filter, so the UPDATE touches
                // exactly the rows the check found; the NOLOCK hint applies only to the check.
                string query =
                        @"IF EXISTS(SELECT * FROM Licenses (NOLOCK) WHERE ComputerId = @OldComputerId AND Product = @Product AND UpdatedUser IS NULL)
                                   BEGIN
                                       UPDATE Licenses
                                       SET ComputerId = @NewComputerId, UpdatedUser = 'Client-' + @OldComputerId, HasUpdate = 1
                                       WHERE ComputerId = @OldComputerId AND Product = @Product AND UpdatedUser IS NULL
                                   END";
                // The affected-row count is discarded, so Success is true whenever the statement
                // runs, even if no row changed.
                adoHelper.ExecNonQuery(query, "@OldComputerId", oldComputerId, "@NewComputerId", newComputerId, "@Product", product);

                result.Success = true;
                result.Message = "Lisans değişikliği başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                _logManager.Error("Lisans değişikliği yapılırken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        /// <summary>
        /// Counts matching rows; the T-SQL COUNT(*) returns int, which the direct (int) cast relies
        /// on. Any count above zero, including more than one row for the same pair, means
        /// registered.
        /// </summary>
        public Result<bool> IsRegistered(string computerId, string product)
        {
            Result<bool> result = new Result<bool>();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string query = @"SELECT COUNT(*) FROM Licenses WHERE ComputerId = @ComputerId AND Product = @Product";
                var count = (int)adoHelper.ExecScalar(query, "@ComputerId", computerId, "@Product", product);
                result.Data = count > 0;
                result.Success = true;
                result.Message = "Lisans kaydı kontrolü başarılı!";
            }
            catch (Exception ex)
            {
                result.Data = false;
                result.Success = false;
                _logManager.Error("Lisans kaydı kontrol edilirken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        /// <summary>
        /// Overwrites the row identified by ComputerId and Product with the model's values,
        /// encrypting the keys as Create does. InsertedDate is reset to now and HasUpdate to false,
        /// which clears a flag set by UpdateLicense or ChangeComputerIdIfOld. A missing row gives
        /// Success false without an exception.
        /// </summary>
        public Result Update(LicenseCreateModel model)
        {
            Result result = new Result();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                var entity = new License
                {
                    ComputerId = model.ComputerId,
                    NtUser = model.NtUser,
                    PrivateKey = _cryptography.Encrypt(model.PrivateKey),
                    PublickKey = _cryptography.Encrypt(model.PublickKey),
                    LicenseId = model.LicenseId,
                    LicenseKey = _cryptography.Encrypt(model.LicenseKey),
                    LicenseType = model.LicenseType,
                    Product = model.Product,
                    ExpiredDate = model.ExpiredDate,
                    Attributes = new JsonSerializer().Serialize(model.Attributes),
                    InsertedDate = DateTime.Now,
                    HasUpdate = false
                };
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string query = @"UPDATE Licenses 
                               SET NtUser = @NtUser, PrivateKey = @PrivateKey, PublickKey = @PublickKey, LicenseId = @LicenseId, LicenseKey = @LicenseKey, LicenseType = @LicenseType, ExpiredDate = @ExpiredDate, Attributes = @Attributes, IsActive = @IsActive, IsDeleted = @IsDeleted, InsertedDate = @InsertedDate, HasUpdate = @HasUpdate
                               WHERE ComputerId = @ComputerId AND Product = @Product";
                // Each value follows its own name; ComputerId and Product come last because they
                // only feed the WHERE clause and are never changed by this method.
                result.Success = adoHelper.ExecNonQuery(query,
                    "@NtUser", entity.NtUser,
                    "@PrivateKey", entity.PrivateKey,
                    "@PublickKey", entity.PublickKey,
                    "@LicenseId", entity.LicenseId,
                    "@LicenseKey", entity.LicenseKey,
                    "@LicenseType", entity.LicenseType,
                    "@ExpiredDate", entity.ExpiredDate,
                    "@Attributes", entity.Attributes,
                    "@IsActive", entity.IsActive,
                    "@IsDeleted", entity.IsDeleted,
                    "@InsertedDate", entity.InsertedDate,
                    "@HasUpdate", entity.HasUpdate,
                    "@ComputerId", entity.ComputerId,
                    "@Product", entity.Product) > 0;

                result.Message = "Lisans datası güncelleme işlemi başarılı!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Lisans datası güncellenirken bir hata oluştu.", ex, "license_service");
            }
            return result;
        }

        /// <summary>
        /// Sets a new expiry date and license type for the matching row and raises HasUpdate to 1,
        /// which the HasUpdate method then reports until Update clears it. Success mirrors whether
        /// any row was affected.
        /// </summary>
        public Result UpdateLicense(string computerId, string product, DateTime expiredDate, LicenseType licenseType)
        {
            Result result = new Result();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string sqlCommand = @"UPDATE Licenses Set ExpiredDate = @ExpiredDate, HasUpdate = 1, LicenseType = @LicenseType WHERE ComputerId = @ComputerId AND Product = @Product";
                result.Success = adoHelper.ExecNonQuery(sqlCommand, "@ExpiredDate", expiredDate, "@ComputerId", computerId, "@Product", product, "@LicenseType", licenseType) > 0;
                result.Message = "Lisans süresi ve tipi güncellendi!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Lisans süresi ve tipi güncellenirken bir hata alındı.", ex, "");
            }
            return result;
        }

        /// <summary>
        /// Writes the tenant name into the Organization column of the matching row; Success is
        /// false when no row matches the computer and product.
        /// </summary>
        public Result UpdateTenant(string tenantName, string computerId, string product)
        {
            Result result = new Result();
            try
            {
                var connStr = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                AdoHelper adoHelper = new AdoHelper(connStr, 300);
                string sqlCommand = @"UPDATE Licenses Set Organization = @Organization WHERE ComputerId = @ComputerId AND Product = @Product";
                result.Success = adoHelper.ExecNonQuery(sqlCommand, "@Organization", tenantName, "@ComputerId", computerId, "@Product", product) > 0;
                result.Message = "Organizasyon ismi güncellendi!";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Organizasyon ismi güncellenirken bir hata alındı.", ex, "");
            }
            return result;
        }
    }
}
