/*
 * Downloads the app library as a JSON array of articles and deserializes it with case-insensitive
 * property names. If the download fails in any way, GetApiResult returns null and
 * GetLibraryContents reads a JSON file beside the entry assembly instead, if that file exists. A
 * null result from SafeInvoke becomes an empty list.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace SelraTix.AppLibrary
{
    public class AppLibraryClient
    {
        private static readonly string LibraryApiUrl = @"https://www.appcatalog.example/api/library.json";

        /// <summary>
        /// Resolved once, when the class is first used, from the folder of the entry assembly's
        /// file.
        /// </summary>
        private static readonly string LocalLibraryFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"applibrary.json");

        public async Task<IEnumerable<AppLibraryKnowledgeArticle>> GetLibraryContents()
        {
            var libraryJson = await GetApiResult(LibraryApiUrl).ConfigureAwait(false);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            // The local file is read only when the download gave null, so a successful download
            // wins even if the file exists.
            if (libraryJson == null && File.Exists(LocalLibraryFilePath)) // use local library
            {
                var localAppLibrary = File.ReadAllText(LocalLibraryFilePath);
                return new Func<List<AppLibraryKnowledgeArticle>>(() => JsonSerializer.Deserialize<List<AppLibraryKnowledgeArticle>>(localAppLibrary, options)).SafeInvoke() ?? new List<AppLibraryKnowledgeArticle>();
            }
            return new Func<List<AppLibraryKnowledgeArticle>>(() => JsonSerializer.Deserialize<List<AppLibraryKnowledgeArticle>>(libraryJson, options)).SafeInvoke() ?? new List<AppLibraryKnowledgeArticle>();
        }

        private async Task<string> GetApiResult(string api)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(20); //set timeout to 20 seconds
                    // The flags are OR'd into a process-wide static setting, so they outlast this
                    // call.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
                    var response = await client.GetAsync(api).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Leading and trailing double-quote characters are stripped before
                        // deserialization.
                        return result.Trim('"');
                    }
                }
            }
            catch
            {
                // ignore
            }
            // Reached on a non-success status or on any exception, including the timeout.
            return null;
        }
    }
}
