// Small working replacement for the asset-store chat library AiToolbox: not the library. A request
// posts the prompt to the chat completions endpoint with the parameters' key and calls back with the
// reply's text or the error.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace AiToolbox
{
    [Serializable]
    public class Parameters
    {
        public string apiKey = string.Empty;
        public string model = "gpt-4o-mini";
    }

    public static class ChatGpt
    {
        const string Endpoint = "https://api.openai.com/v1/chat/completions";
        static readonly HttpClient client = new HttpClient();
        static CancellationTokenSource cancel = new CancellationTokenSource();

        public static async void Request(string prompt, Parameters parameters, Action<string> completeCallback, Action<long, string> failureCallback, Action<string> updateCallback)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Endpoint);
                request.Headers.Add("Authorization", "Bearer " + parameters.apiKey);
                JsonObject body = new JsonObject { ["model"] = parameters.model, ["messages"] = new JsonArray(new JsonObject { ["role"] = "user", ["content"] = prompt }) };
                request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                string text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    failureCallback?.Invoke((long)response.StatusCode, text);
                    return;
                }
                completeCallback?.Invoke((string)JsonNode.Parse(text)["choices"][0]["message"]["content"]);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                failureCallback?.Invoke(0, e.Message);
            }
        }

        public static void CancelAllRequests()
        {
            CancellationTokenSource old = Interlocked.Exchange(ref cancel, new CancellationTokenSource());
            old.Cancel();
        }
    }
}
