/*
 * Declares the license calls a caller makes, mostly keyed by a computer id and a product name.
 * They cover generating a key or a full license, validating, checking registration and updates,
 * reading the expiry date and license type, and moving a license to a new computer id. Each member
 * returns a Result, and some wrap a value.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Licensing;
using System;


#pragma warning disable CS1591
namespace Ghost.Service.Api.License
{
    public interface ILicenseClient
    {
        Result GenerateLicenseKey(string computerId, string product, bool regenerated = false);
        /// <summary>
        /// The parameter order here is product then computerId, the reverse of the other members.
        /// isNew defaults to false, and the built LicenseCreateModel comes back inside the Result.
        /// </summary>
        Result<LicenseCreateModel> GenerateLicense(string product, string computerId, string attributes, LicenseType licenseType, DateTime expiredDate, bool isNew = false);
        Result ValitadeLicense(string computerId, string product);
        Result UpdateTenant(string tenantName, string computerId, string product);
        Result ChangeComputerIdIfOld(string oldComputerId, string newComputerId, string product);
        Result<bool> IsRegistered(string computerId, string product);
        Result<bool> HasUpdate(string computerId, string product);
        Result<DateTime> GetExpiredDate(string computerId, string product);
        Result<LicenseType> GetLicenseType(string computerId, string product);
        /// <summary>
        /// RegisterLicense and UpdateLicense take the same LicenseCreateModel type and each return
        /// an int in the Result.
        /// </summary>
        Result<int> RegisterLicense(LicenseCreateModel model);
        Result<int> UpdateLicense(LicenseCreateModel model);
    }
}
