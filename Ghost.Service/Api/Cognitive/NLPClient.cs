/*
 * Wraps five text-analysis endpoints under cognitive/ on the utility API. Tokenization,
 * normalization, lemmas and morphology post a list of strings as a JSON body, while language
 * identification sends one string as a query parameter. Each method builds a POST request with the
 * api-version query value, adds a bearer token header when the work context has a current user,
 * and passes the request to Get<T>. When Get<T> returns null, the method returns a freshly
 * constructed Result instead.
 */
using Ghost.Core;
using Ghost.Core.Assets;
using Ghost.Core.Caching;
using Ghost.Core.Communication;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Cognitive;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Api.Cognitive
{
    /// <summary>
    /// The only state kept is the work context, and CurrentUser is read on every call, so a user
    /// who signs in after construction is picked up on the next request.
    /// </summary>
    public class NLPClient : BaseRestClient, INLPClient
    {
        private readonly IWorkContext _workContext;
        /// <summary>
        /// The base receives UtilityApiUrl and BaseUrl is set to the same address, so every request
        /// here targets the utility API, not a stored client configuration.
        /// </summary>
        public NLPClient(ICacheManager cacheManager, IDeserializer serializer, ILogManager logManager, IWorkContext workContext) : base(cacheManager, serializer, logManager, Assets.UtilityApiUrl)
        {
            _workContext = workContext;
            BaseUrl = new Uri(Assets.UtilityApiUrl);
        }


        /// <summary>
        /// Posts the strings as one JSON array and returns the server's Result, read as a list of
        /// TokenizationModel. The method does no checking of its own, so an empty list is sent as
        /// is.
        /// </summary>
        public Result<List<TokenizationModel>> Tokenize(List<string> model)
        {
            var result = new Result<List<TokenizationModel>>();
            var restRequest = new RestRequest("cognitive/tokenize", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            // The token is read at request time; with no current user the request goes out without
            // an Authorization header.
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            // Get<T> may return null; this check keeps the pre-built empty Result in that case, so
            // callers never receive null from this method.
            var restResult = Get<Result<List<TokenizationModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// Same request shape as Tokenize, against cognitive/normalize, with the reply read as
        /// NormalizationModel items.
        /// </summary>
        public Result<List<NormalizationModel>> Normalize(List<string> model)
        {
            var result = new Result<List<NormalizationModel>>();
            var restRequest = new RestRequest("cognitive/normalize", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            var restResult = Get<Result<List<NormalizationModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// Same request shape as Tokenize, against cognitive/lemma, with the reply read as
        /// LemmaModel items.
        /// </summary>
        public Result<List<LemmaModel>> Lemma(List<string> model)
        {
            var result = new Result<List<LemmaModel>>();
            var restRequest = new RestRequest("cognitive/lemma", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            var restResult = Get<Result<List<LemmaModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }

        /// <summary>
        /// Same request shape as Tokenize, against cognitive/morphology, with the reply read as
        /// MorphologyModel items.
        /// </summary>
        public Result<List<MorphologyModel>> Morphology(List<string> model)
        {
            var result = new Result<List<MorphologyModel>>();
            var restRequest = new RestRequest("cognitive/morphology", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            restRequest.AddJsonBody(model);

            var restResult = Get<Result<List<MorphologyModel>>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }



        /// <summary>
        /// Unlike the list methods, the text travels in the query string under the name model, not
        /// in the body, and the reply carries a single string.
        /// </summary>
        public Result<string> LangId(string model)
        {
            var result = new Result<string>();
            var restRequest = new RestRequest("cognitive/langId", Method.POST);
            restRequest.AddQueryParameter("api-version", Assets.DefaultApiVersion);
            if (_workContext.CurrentUser != null)
                restRequest.AddHeader("Authorization", "bearer " + _workContext.CurrentUser.Token);

            // Long text lengthens the URL itself, because nothing is placed in the body of this
            // POST.
            restRequest.AddQueryParameter("model", model);

            var restResult = Get<Result<string>>(restRequest);
            if (restResult != null)
            {
                result = restResult;
            }

            return result;
        }
    }

    public interface INLPClient
    {
        Result<List<TokenizationModel>> Tokenize(List<string> model);
        Result<List<NormalizationModel>> Normalize(List<string> model);
        Result<List<LemmaModel>> Lemma(List<string> model);
        Result<List<MorphologyModel>> Morphology(List<string> model);
        Result<string> LangId(string model);
    }
}
