/*
 * Declares the license service, keyed by computer id and product. It creates and updates licenses
 * from a model, sets the tenant, updates expiry and type, moves a license from an old computer id,
 * and reads registration, update, expiry and type.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Licensing;
using System;

namespace Ghost.Service.Licensing
{
    public interface ILicenseService
    {
        Result Create(LicenseCreateModel model);
        Result Update(LicenseCreateModel model);
        Result UpdateTenant(string tenantName, string computerId, string product);
        /// <summary>
        /// This UpdateLicense takes the expiry date and LicenseType directly, while
        /// ILicenseClient.UpdateLicense takes a LicenseCreateModel and returns an int.
        /// </summary>
        Result UpdateLicense(string computerId, string product, DateTime expiredDate, LicenseType licenseType);
        Result ChangeComputerIdIfOld(string oldComputerId, string newComputerId, string product);
        Result<bool> IsRegistered(string computerId, string product);
        Result<bool> HasUpdate(string computerId, string product);
        Result<DateTime> GetExpiredDate(string computerId, string product);
        Result<LicenseType> GetLicenseType(string computerId, string product);
    }
}
