/*
 * Wraps the backend's REST calls and the virtual agent's endpoint behind one shared HttpClient.
 * Backend calls go through NewRequest, which resolves a path against BaseAddress and adds the
 * language header, then through Send. The signed-in User is shared state: GetUserInfo sets and
 * caches it, and the ticket, contact and cloud-user calls put its fields into their queries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Sollalin.Models;
using Sollalin.Resources;
using Xamarin.Forms;

namespace Sollalin.Services
{
    /// <summary>
    /// The backend and the virtual agent over HTTP; answers are JSON in the Models' own names.
    /// Every call returns null or false when the request fails.
    /// </summary>
    public class DataService : Singleton<DataService>
    {
        /// <summary>
        /// The backend's base address; the platform start may point it elsewhere.
        /// </summary>
        public static string BaseAddress { get; set; } = "https://api.sollalin.example/";

        public static string VirtualAgentDataUrl { get; set; }
        public static string VirtualAgentDataToken { get; set; }
        public static string ProfilePictureBot { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance; per-request headers go on each message, not
        /// on the client.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The culture name for Accept-Language; while it is null, NewRequest adds no header.
        /// </summary>
        string language;
        User user;

        /// <summary>
        /// Groups the virtual agent's messages into one conversation.
        /// </summary>
        public Guid chatId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Replaced only when GetContact gets an answer, so a failed call keeps the previous
        /// contact.
        /// </summary>
        public ContactModel Contact { get; set; }

        /// <summary>
        /// Loaded from the cache when unset, so a signed-in user stays signed in across starts.
        /// </summary>
        public User User
        {
            get
            {
                // If the cache also returns null, the field stays null and the cache is asked
                // again on the next read.
                if (user == null)
                    user = Singleton<CacheService>.Current.GetUserLogin();
                return user;
            }
            set { user = value; }
        }

        public bool IsUserLogged()
        {
            return User != null;
        }

        /// <summary>
        /// Requests carry this culture as Accept-Language from now on; a null culture leaves it.
        /// </summary>
        public void AddLanguageHeader(CultureInfo ci)
        {
            if (ci != null)
                language = ci.Name;
        }

        public async Task<bool> GetUserInfo(string user, string secret)
        {
            // The e-mail is escaped into the query; a null e-mail becomes an empty parameter.
            var request = NewRequest(HttpMethod.Get, "user?email=" + Uri.EscapeDataString(user ?? string.Empty));
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", secret);
            var result = await Send<User>(request);
            if (result == null)
                return false;

            // After a successful lookup, the user is kept in memory and saved, the culture follows
            // the user's preferred language, and the device joins the push topic all.
            User = result;
            Singleton<CacheService>.Current.SaveUserLogin(result);
            Singleton<GeolocalizationService>.Current.SetCultureInfo(result.preferred_language);
            Singleton<FirebaseCloudService>.Current.SubscribeToTopic("all");
            return true;
        }

        public async Task<List<Ticket>> GetAllTickets(int offset, int limit, string months)
        {
            // With offset 0, limit 50, months "9" and no user, the path is
            // tickets?user=&offset=0&limit=50&months=9; months is not escaped.
            var path = string.Format("tickets?user={0}&offset={1}&limit={2}&months={3}", Uri.EscapeDataString(User?.sys_id ?? string.Empty), offset, limit, months);
            // The list sits in the wrapper's result field; a failed call yields null, not an empty
            // list.
            return (await Send<TicketResult>(NewRequest(HttpMethod.Get, path)))?.result;
        }

        public Task<List<TicketType>> GetTicketsType()
        {
            return Send<List<TicketType>>(NewRequest(HttpMethod.Get, "ticket-types"));
        }

        public Task<Ticket> CreateTicket(string api, string configId, string body)
        {
            // api is the endpoint path chosen by the caller and is not escaped; the user's sys_id
            // and configId are.
            var path = string.Format("{0}?user={1}&config_id={2}", api, Uri.EscapeDataString(User?.sys_id ?? string.Empty), Uri.EscapeDataString(configId ?? string.Empty));
            var request = NewRequest(HttpMethod.Post, path);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            return Send<Ticket>(request);
        }

        public async Task GetContact()
        {
            var contact = await Send<ContactModel>(NewRequest(HttpMethod.Get, "contact?country=" + Uri.EscapeDataString(User?.country ?? string.Empty)));
            if (contact != null)
                Contact = contact;
        }

        public Task<HelpDeskModel> GetHelpDesk()
        {
            return Send<HelpDeskModel>(NewRequest(HttpMethod.Get, "help-desk"));
        }

        public async Task<VirtualAgentDataModel> GetVirtualAgentData()
        {
            var data = await Send<VirtualAgentDataModel>(NewRequest(HttpMethod.Get, "virtual-agent"));
            if (data != null)
            {
                // Kept in statics so PostMessageToVirtualAgent skips this call once both URL and
                // token are known.
                VirtualAgentDataUrl = data.Url;
                VirtualAgentDataToken = data.Token;
                ProfilePictureBot = data.ProfilePicture;
            }
            return data;
        }

        /// <summary>
        /// Returns the agent's answer in Response.JSON, a localized message in Response.error when
        /// the request fails, and null when it was cancelled.
        /// </summary>
        public async Task<Response> PostMessageToVirtualAgent(string text, CancellationToken cancellationToken)
        {
            try
            {
                // Fetched only when the URL or the token is missing.
                if (string.IsNullOrEmpty(VirtualAgentDataUrl) || string.IsNullOrEmpty(VirtualAgentDataToken))
                    await GetVirtualAgentData();

                var current = User;
                // session_id ties messages to the current chatId; customer is null when nobody is
                // signed in.
                var body = new VirtualAgentModel
                {
                    session_id = chatId.ToString(),
                    input = new Input { type = "text", text = text },
                    language = AppResources.LanguageCode,
                    customer = current == null ? null : new Customer { id = current.sys_id, name = current.FullName, email = current.email, username = current.user_name }
                };
                // Built directly rather than through NewRequest, so the URL is used as given and
                // no Accept-Language header is sent.
                var request = new HttpRequestMessage(HttpMethod.Post, VirtualAgentDataUrl)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", VirtualAgentDataToken);

                using (var answer = await client.SendAsync(request, cancellationToken))
                {
                    // The body is read even on failure, so the caller gets the status code and raw
                    // answer alongside the error.
                    var response = new Response { statusCode = answer.StatusCode, httpCode = (long)answer.StatusCode, JSON = await answer.Content.ReadAsStringAsync() };
                    if (!answer.IsSuccessStatusCode)
                        response.error = AppResources.ErrorDataConnection;
                    return response;
                }
            }
            catch (Exception ex)
            {
                // Cancelling makes the send throw; checking the token tells cancellation apart
                // from a real failure, which is reported to App Center.
                if (cancellationToken.IsCancellationRequested)
                    return null;
                Crashes.TrackError(ex);
                return new Response { error = AppResources.ErrorDataConnection, ex = ex };
            }
        }

        public async Task PostCloudUserData()
        {
            var token = Singleton<CacheService>.Current.GetToken();
            if (string.IsNullOrEmpty(token))
                return;

            var cloudUser = new CloudUser { email = User?.email, device_id = token, device_type = Device.RuntimePlatform };
            var request = NewRequest(HttpMethod.Post, "cloud-user");
            request.Content = new StringContent(JsonConvert.SerializeObject(cloudUser), Encoding.UTF8, "application/json");
            await Send<object>(request);
        }

        public async Task RemoveCloudUserData()
        {
            var token = Singleton<CacheService>.Current.GetToken();
            if (string.IsNullOrEmpty(token))
                return;

            await Send<object>(NewRequest(HttpMethod.Delete, "cloud-user?device_id=" + Uri.EscapeDataString(token)));
        }

        HttpRequestMessage NewRequest(HttpMethod method, string path)
        {
            // A relative path resolves against BaseAddress: with a base ending in /v1/ and the
            // path help-desk, the URI ends in /v1/help-desk, but without the trailing slash v1
            // would be replaced.
            var request = new HttpRequestMessage(method, new Uri(new Uri(BaseAddress), path));
            if (language != null)
                request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(language));
            return request;
        }

        /// <summary>
        /// Sends the request and reads the answer as T; any failure gives default(T).
        /// </summary>
        async Task<T> Send<T>(HttpRequestMessage request) where T : class
        {
            try
            {
                using (var answer = await client.SendAsync(request))
                {
                    // Non-success statuses return null without being reported; exceptions from
                    // sending or JSON parsing are reported to App Center.
                    if (!answer.IsSuccessStatusCode)
                        return null;
                    return JsonConvert.DeserializeObject<T>(await answer.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }
    }
}
