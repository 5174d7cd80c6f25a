// Stands in for the Unity engine: WWW and WWWForm, doing real HTTP (the standard proxy settings apply).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<(string field, byte[] data, string file)> files = new List<(string, byte[], string)>();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files.Add((fieldName, contents, fileName)); }

        internal HttpContent ToContent()
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (var f in files)
            {
                ByteArrayContent part = new ByteArrayContent(f.data);
                part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(part, f.field, f.file);
            }
            return content;
        }
    }

    // Starts the request at once: GET, or POST when a form is given.
    public sealed class WWW
    {
        /// <summary>
        /// Each request gives up after ten seconds, and the exception's message becomes error;
        /// Unity's WWW has no such time limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { task = Send(url, form); }

        public string error { get; private set; }
        public string text { get; private set; } = "";

        internal void WaitForCompletion() { task.Wait(); }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.ToContent()))
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
        }
    }
}
