/*
 * Calls the organization routes of the utility API to look up, list, create, check and validate
 * tenants. Every method follows one pattern: build a RestSharp request with the api-version query
 * parameter, add the arguments, hand it to the base class's Get helper, and return the reply, or a
 * freshly constructed Result when the helper gives null. No request here carries an Authorization
 * header, so these calls do not depend on a signed-in user.
 */
using Ghost.Core;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model;
using Ghost.Model.Common;
using Ghost.Model.Common.Organization;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Api.Organization
{
    public class OrganizationClient : BaseRestClient, IOrganizationClient
    {
        public OrganizationClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            // The base constructor gets Assets.DefaultApiUrl, but this assignment replaces it with
            // Assets.UtilityApiUrl, so every relative route below resolves against the utility
            // API; stored client configurations play no part in the address.
            BaseUrl = new Uri(Assets.UtilityApiUrl);
        }

        public Result<string> GetTenantByRegistrationCode(string registrationCode, string emailAddress)
        {
            Result<string> result = new Result<string>();

            var request = new RestSharp.RestRequest("organization/get_tenant_by_code", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // On a GET, RestSharp places AddParameter values in the query string beside
            // api-version.
            request.AddParameter("registrationCode", registrationCode);
            request.AddParameter("emailAddress", emailAddress);

            var response = Get<Result<string>>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result<List<string>> GetTenants()
        {
            Result<List<string>> result = new Result<List<string>>();

            var request = new RestSharp.RestRequest("organization/get_tenants", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // The server's list is returned as received, without sorting or filtering here.
            var response = Get<Result<List<string>>>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result Insert(OrganizationCreateModel model)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("organization/tenant_insert", RestSharp.Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // This is the only call in the class that sends a body: the create model is serialized
            // as JSON on a POST.
            request.AddJsonBody(model);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result TenantLoginControl(string tenantName)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("organization/tenant_login_control", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // Login control, register control and registration-verified each send the single
            // tenantName value and differ only in route; whatever the check decides is carried
            // only in the server's Result.
            request.AddParameter("tenantName", tenantName);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result TenantRegisterControl(string tenantName)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("organization/tenant_register_control", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            request.AddParameter("tenantName", tenantName);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result TenantRegistrationVerified(string tenantName)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("organization/tenant_register_verified", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            request.AddParameter("tenantName", tenantName);

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }

        public Result TenantValidation(Guid registrationCode)
        {
            Result result = new Result();

            var request = new RestSharp.RestRequest("organization/tenant_validation", RestSharp.Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);

            // Guid.ToString() gives the default hyphenated form, 32 hex digits grouped 8-4-4-4-12.
            request.AddParameter("registrationCode", registrationCode.ToString());

            var response = Get<Result>(request);
            if (response != null)
                result = response;

            return result;
        }
    }
}
