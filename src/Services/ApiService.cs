/*
 * Fetches CSV upload records and open positions as JSON over HTTP, using one HttpClient per
 * service instance. The constructor sets the default headers once: a JSON accept header, a Token
 * authorization taken from UserService when one is stored, and a TenantId header, so every later
 * request carries them. Each Get method returns the deserialized list on a success status and null
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using IBApi;
using Newtonsoft.Json;
using GalviRex.Models;

namespace GalviRex.Services
{
    public class ApiService
    {
        private readonly HttpClient _client;
        private readonly int _tenantId;

        public ApiService(int tenantId)
        {
            this._tenantId = tenantId;
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The token is read only here, so a token stored in UserService after construction
            // does not reach this client.
            string token = UserService.GetCurrentToken();

            // Set the authorization header if we have a token
            if (!string.IsNullOrEmpty(token))
            {
                // The scheme is the literal word Token, so the header reads "Token <value>".
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", token);
            }

            // Also set TenantId in headers
            _client.DefaultRequestHeaders.Add("TenantId", this._tenantId.ToString());
        }

        public async Task<List<CsvUpload>> GetCsvUploadsAsync()
        {
            var response = await _client.GetAsync("http://127.0.0.1:8000/api/csvuploads/");
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<CsvUpload>>(content);
            }
            // Callers must handle null here, while a network failure or malformed JSON still
            // throws out of the method.
            return null;
        }


        public async Task<List<OpenPosition>> GetOpenPositionsAsync()
        {
            var response = await _client.GetAsync("http://127.0.0.1:8000/api/exit_alarm/");
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<OpenPosition>>(content);
            }
            return null;
        }



    }
}
