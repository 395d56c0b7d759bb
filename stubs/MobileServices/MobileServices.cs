// Stand-in for the Azure Mobile Services client library: only the members that the app calls,
// talking to the backend stand-in in stubs/MobileServiceBackend over HTTP as JSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// Client of a mobile service: every request carries the application key.
    /// </summary>
    public class MobileServiceClient
    {
        private readonly HttpClient http = new HttpClient();

        public MobileServiceClient(string applicationUrl, string applicationKey)
        {
            http.BaseAddress = new Uri(applicationUrl);
            http.DefaultRequestHeaders.Add("X-ZUMO-APPLICATION", applicationKey);
        }

        /// <summary>
        /// The service's table named after T.
        /// </summary>
        public IMobileServiceTable<T> GetTable<T>()
        {
            return new MobileServiceTable<T>(http, "tables/" + typeof(T).Name);
        }
    }

    /// <summary>
    /// A table of the service, whose rows are read and written as T.
    /// </summary>
    public interface IMobileServiceTable<T>
    {
        Task InsertAsync(T item);

        Task UpdateAsync(T item);

        MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
    }

    internal class MobileServiceTable<T> : IMobileServiceTable<T>
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        private readonly HttpClient http;
        private readonly string path;

        internal MobileServiceTable(HttpClient http, string path)
        {
            this.http = http;
            this.path = path;
        }

        /// <summary>
        /// Inserts the item; the service's answer, with the id it gave, is read back into it.
        /// </summary>
        public async Task InsertAsync(T item)
        {
            JsonConvert.PopulateObject(await SendAsync(HttpMethod.Post, path, item), item, settings);
        }

        /// <summary>
        /// Sends the item to the service under its id.
        /// </summary>
        public async Task UpdateAsync(T item)
        {
            string id = (string)JObject.FromObject(item, JsonSerializer.Create(settings))["id"];
            await SendAsync(HttpMethod.Patch, path + "/" + Uri.EscapeDataString(id), item);
        }

        public MobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new MobileServiceTableQuery<T>(this, predicate);
        }

        internal async Task<List<T>> ReadAsync()
        {
            return JsonConvert.DeserializeObject<List<T>>(await SendAsync(HttpMethod.Get, path, null), settings);
        }

        /// <summary>
        /// Sends a request and gives the body of the answer; an error answer throws with its message.
        /// </summary>
        private async Task<string> SendAsync(HttpMethod method, string uri, object item)
        {
            var request = new HttpRequestMessage(method, uri);
            if (item != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(item, settings), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response = await http.SendAsync(request);
            string body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException((string)JObject.Parse(body)["message"]);
            }

            return body;
        }
    }

    /// <summary>
    /// The rows of a table that match a predicate.
    /// </summary>
    public class MobileServiceTableQuery<T>
    {
        private readonly MobileServiceTable<T> table;
        private readonly Expression<Func<T, bool>> predicate;

        internal MobileServiceTableQuery(MobileServiceTable<T> table, Expression<Func<T, bool>> predicate)
        {
            this.table = table;
            this.predicate = predicate;
        }

        public async Task<MobileServiceCollection<T, T>> ToCollectionAsync()
        {
            return new MobileServiceCollection<T, T>((await table.ReadAsync()).Where(predicate.Compile()));
        }
    }

    /// <summary>
    /// Observable list of the rows that a query loaded.
    /// </summary>
    public class MobileServiceCollection<TTable, TCollection> : ObservableCollection<TCollection>
    {
        public MobileServiceCollection(IEnumerable<TCollection> items) : base(items)
        {
        }
    }
}
