/*
 * Declares the tenant calls. They insert an organization, list tenant names, and find a tenant by
 * registration code and email address. The login, register, verified and validation controls take
 * a tenant name or code and return a plain Result.
 */
using Ghost.Core.Types;
using Ghost.Model.Common.Organization;
using System;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Organization
{
    public interface IOrganizationClient
    {
        Result<string> GetTenantByRegistrationCode(string registrationCode, string emailAddress);
        Result<List<string>> GetTenants();
        Result Insert(OrganizationCreateModel model);
        Result TenantLoginControl(string tenantName);
        Result TenantRegisterControl(string tenantName);
        Result TenantRegistrationVerified(string tenantName);
        /// <summary>
        /// The registration code is a Guid here but a string in GetTenantByRegistrationCode.
        /// </summary>
        Result TenantValidation(Guid registrationCode);
    }
}
