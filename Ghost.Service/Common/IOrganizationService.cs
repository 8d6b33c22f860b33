/*
 * Declares the same seven members, with the same signatures, as IOrganizationClient: inserting an
 * organization, the tenant login, register, verified and validation controls, the registration
 * code lookup, and the tenant list.
 */
using Ghost.Core.Types;
using Ghost.Model.Common.Organization;
using System;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Common
{
    public interface IOrganizationService
    {
        Result Insert(OrganizationCreateModel model);
        Result TenantLoginControl(string tenantName);
        Result TenantRegisterControl(string tenantName);
        Result TenantRegistrationVerified(string tenantName);
        Result<string> GetTenantByRegistrationCode(string registrationCode, string emailAddress);
        Result<List<string>> GetTenants();
        Result TenantValidation(Guid registrationCode);
    }
}
