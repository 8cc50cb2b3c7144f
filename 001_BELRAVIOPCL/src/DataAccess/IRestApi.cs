/*
 * Refit interface for the remote catalogue service. Refit builds the HTTP client from these
 * attributes, fills each placeholder from the parameter of the same name and deserializes the
 * response body into the return type. It covers references, update checks, manuals, vehicle types,
 * lookup by registration or VIN, and redirections.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BELRAVIO.PCL.Models;
using Refit;
using System.Net.Http;
using BELRAVIO.PCL;

namespace BELRAVIO.PCL.DataAccess
{
    public interface IRestApi
    {
        [Get("/reference/{lang}/{code}")]
        Task<Reference> GetReference(string lang, string code);

        [Get("/references/{lang}")]
        Task<List<string>> GetAllReference(string lang);

        [Get("/reference/updated/{lang}/{code}")]
        Task<string> CheckUpdatedReference(string lang, string code);

        [Get("/references/updated/{lang}")]
        Task<string> CheckUpdatedReferenceList(string lang);

        [Get("/notices/{lang}/{code}/{ktype}")]
        Task<List<ManualForRef>> GetManuals(string lang, string code, string ktype);

        /// <summary>
        /// manualId is an int, so it is formatted into the path as a number, and the response body
        /// comes back as a raw string.
        /// </summary>
        [Get("/notice/{lang}/{ktype}/{manualId}")]
        Task<string> GetManual(string lang, string ktype, int manualId);

        [Get("/reference/ktypes/{code}")]
        Task<List<Models.Ktype>> GetKTypes(string code);

        [Get("/ktype/references/{lang}/{type}/{id}")]
        Task<List<Family>> GetReferencesFromRegistrationOrVIN(string lang, string type, string id);

        [Get("/references/redirections/")]
        Task<List<Redirection>> GetRedirections();

        [Get("/redirections/lastupdate/")]
        Task<System.DateTime> GetRedirectionsLastUpdate();
    }
}
