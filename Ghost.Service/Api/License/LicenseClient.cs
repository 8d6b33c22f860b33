/*
 * Wraps the licensing endpoints of the utility API as synchronous methods. Each method builds one
 * RestSharp request, passes it to the inherited Get<T> helper and returns the deserialized Result.
 * The constructor redirects the client from the default API address to the utility API address, so
 * every call in this class goes there. Each request carries the api-version query parameter and
 * the values the endpoint needs, mostly a computer id and a product name. When Get<T> yields null,
 * each method returns the empty Result it created up front, so callers receive an object rather
 * than null.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Licensing;
using RestSharp;
using RestSharp.Deserializers;
using System;

namespace Ghost.Service.Api.License
{
    public class LicenseClient : BaseRestClient, ILicenseClient
    {

        /// <summary>
        /// The base class is built with the default API URL, and the body then replaces BaseUrl
        /// with the utility API URL; without that assignment every license call would go to the
        /// default address.
        /// </summary>
        public LicenseClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext, ILocalStorage<ClientConfigurationModel> clientConfigurations) : base(cacheManager, serializer, logManager, Assets.DefaultApiUrl)
        {
            BaseUrl = new Uri(Assets.UtilityApiUrl);
        }


        /// <summary>
        /// On this GET request, AddParameter places computerId, product and regenerated in the
        /// query string; regenerated is false when the caller omits it.
        /// </summary>
        public Result GenerateLicenseKey(string computerId, string product, bool regenerated = false)
        {
            var result = new Result();
            var request = new RestRequest("license/generate_license_key", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);
            request.AddParameter("regenerated", regenerated);

            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }


        /// <summary>
        /// The returned payload is a LicenseCreateModel, the same type that RegisterLicense and
        /// UpdateLicense send as their JSON body. The argument order here is product then
        /// computerId, the reverse of the other methods, so positional callers must match it.
        /// </summary>
        public Result<LicenseCreateModel> GenerateLicense(string product, string computerId, string attributes, LicenseType licenseType, DateTime expiredDate, bool isNew = false)
        {
            var result = new Result<LicenseCreateModel>();
            var request = new RestRequest("license/generate_license", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("product", product);
            request.AddParameter("computerId", computerId);
            request.AddParameter("attributes", attributes);
            request.AddParameter("licenseType", licenseType);
            // The custom format writes year, month, day, a literal T, 24-hour time and seven
            // fractional-second digits, with no time zone offset, so the DateTime Kind is not
            // conveyed. Fixing the culture keeps the text independent of the machine's current
            // culture settings.
            request.AddParameter("expiredDate", expiredDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", System.Globalization.CultureInfo.GetCultureInfo("tr-TR")));
            request.AddParameter("isNew", isNew);


            var responseResultDto = Get<Result<LicenseCreateModel>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        /// <summary>
        /// Sends the same computerId and product pair as IsRegistered but gets back a non-generic
        /// Result, so the outcome is read from the Result itself rather than from a typed payload.
        /// </summary>
        public Result ValitadeLicense(string computerId, string product)
        {
            var result = new Result();
            var request = new RestRequest("license/validate_license", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        public Result<bool> IsRegistered(string computerId, string product)
        {
            var result = new Result<bool>();
            var request = new RestRequest("license/is_registered", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result<bool>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        /// <summary>
        /// The whole model goes in the JSON body of a POST, with only api-version in the query
        /// string; the int payload is whatever number the server returns.
        /// </summary>
        public Result<int> RegisterLicense(LicenseCreateModel model)
        {
            var result = new Result<int>();
            var request = new RestRequest("license/license_register", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddJsonBody(model);

            var responseResultDto = Get<Result<int>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        /// <summary>
        /// The tenant name travels in the query string together with the computer id and product.
        /// </summary>
        public Result UpdateTenant(string tenantName, string computerId, string product)
        {
            var result = new Result();
            var request = new RestRequest("license/update_tenant", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("tenantName", tenantName);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        public Result<bool> HasUpdate(string computerId, string product)
        {
            var result = new Result<bool>();
            var request = new RestRequest("license/has_update", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result<bool>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        public Result<DateTime> GetExpiredDate(string computerId, string product)
        {
            var result = new Result<DateTime>();
            var request = new RestRequest("license/get_expired_date", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result<DateTime>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        /// <summary>
        /// Same shape as RegisterLicense and only the endpoint path differs, so a change to how the
        /// model is sent usually belongs in both.
        /// </summary>
        public Result<int> UpdateLicense(LicenseCreateModel model)
        {
            var result = new Result<int>();
            var request = new RestRequest("license/update_license", Method.POST);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddJsonBody(model);

            var responseResultDto = Get<Result<int>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        public Result<LicenseType> GetLicenseType(string computerId, string product)
        {
            var result = new Result<LicenseType>();
            var request = new RestRequest("license/get_license_type", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("computerId", computerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result<LicenseType>>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }

        /// <summary>
        /// Both the old and the new computer id are sent with the product; whether a change happens
        /// is decided by the server, and this method only relays its Result.
        /// </summary>
        public Result ChangeComputerIdIfOld(string oldComputerId, string newComputerId, string product)
        {
            var result = new Result();
            var request = new RestRequest("license/change_computerid", Method.GET);
            request.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            request.AddParameter("oldComputerId", oldComputerId);
            request.AddParameter("newComputerId", newComputerId);
            request.AddParameter("product", product);

            var responseResultDto = Get<Result>(request);

            if (responseResultDto != null) result = responseResultDto;

            return result;
        }
    }
}
