/*
 * Every model call funnels into SendAsync, which builds the address with BuildUri, adds token and
 * body, and turns any outcome into a RootObject, so callers check Error instead of catching
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelvoTec.Entities;
using VelvoTec.Helpers;

namespace VelvoTec.Models
{
    /// <summary>
    /// Calls one controller of the API at {Settings.UrlApi}/{controller}: parameters go in the
    /// query string, the body as JSON, the session token as a bearer header. The answer is a
    /// RootObject; a call that fails comes back as one with Error set.
    /// </summary>
    public class ModelBase<T>
    {
        private readonly string _controller;
        /// <summary>
        /// Zero keeps HttpClient's own buffer limit; a positive value caps how many response bytes
        /// are read.
        /// </summary>
        private readonly long _maxResponseSize;

        public ModelBase(string controller) : this(controller, 0L)
        {
        }

        public ModelBase(string controller, long maxResponseSize)
        {
            _controller = controller;
            _maxResponseSize = maxResponseSize;
        }

        public Task<RootObject<T>> GetAsync(Dictionary<string, object> parameters)
        {
            return SendAsync(HttpMethod.Get, null, parameters);
        }

        public Task<RootObject<T>> PostAsync(object body, Dictionary<string, object> parameters)
        {
            return SendAsync(HttpMethod.Post, body, parameters);
        }

        public Task<RootObject<T>> DeleteAsync(Dictionary<string, object> parameters)
        {
            return SendAsync(HttpMethod.Delete, null, parameters);
        }

        private async Task<RootObject<T>> SendAsync(HttpMethod method, object body, Dictionary<string, object> parameters)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    if (_maxResponseSize > 0)
                        client.MaxResponseContentBufferSize = _maxResponseSize;
                    var request = new HttpRequestMessage(method, BuildUri(parameters));
                    // Token is read at call time, so a sign-in or sign-out takes effect on the
                    // next call; an empty token sends no header.
                    if (!string.IsNullOrEmpty(Settings.Token))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
                    if (body != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                    var response = await client.SendAsync(request).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The status code is not looked at: the body is parsed whatever the status,
                    // and only a body that parses to null, such as an empty one, becomes an error
                    // carrying the reason phrase.
                    return JsonConvert.DeserializeObject<RootObject<T>>(json)
                        ?? new RootObject<T> { Error = true, ErrorDescription = response.ReasonPhrase };
                }
            }
            catch (Exception ex)
            {
                // Network errors, bodies over the size cap and JSON that does not parse all land
                // here as Error with the exception's message.
                return new RootObject<T> { Error = true, ErrorDescription = ex.Message };
            }
        }

        private string BuildUri(Dictionary<string, object> parameters)
        {
            var uri = $"{Settings.UrlApi.TrimEnd('/')}/{_controller}";
            if (parameters == null || parameters.Count == 0)
                return uri;
            // Each key and value is escaped, e.g. busqueda "a b" becomes busqueda=a%20b.
            return uri + "?" + string.Join("&", parameters.Select(p =>
                $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(Format(p.Value))}"));
        }

        private static string Format(object value)
        {
            // bool is written as true or false, not True or False; numbers use the invariant
            // culture, so 2.5 stays 2.5 on a device that uses a comma; null becomes an empty
            // value.
            switch (value)
            {
                case null: return "";
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
