// Stand-in for UnityEngine's WWW: posts the form with HttpClient at construction and waits for the answer; as in Unity, it is done from the next frame on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private string m_Error;
        private byte[] m_Bytes = new byte[0];
        private readonly float m_StartTime = Time.time;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(postData);
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            try
            {
                // Blocks the constructor until the whole answer arrives or the 30-second timeout
                // passes, whereas Unity's WWW downloads in the background.
                using (HttpResponseMessage response = client.Send(request))
                {
                    m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public bool isDone
        {
            get { return Time.time > m_StartTime; }
        }

        public float progress
        {
            // Always 1, even before isDone turns true; Unity reports partial progress.
            get { return 1f; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }

        public void Dispose()
        {
        }
    }
}
