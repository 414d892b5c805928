// Stand-in for Unity's legacy WWW and WWWForm download API, over HttpClient (not Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new();
    public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value ?? ""));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
}

// The request runs on the thread pool from the constructor; state is read and written under a lock.
public class WWW : CustomYieldInstruction, IDisposable
{
    static readonly HttpClient client = new();
    readonly object gate = new();
    readonly CancellationTokenSource cancel = new();
    bool done;
    string err;
    byte[] data;
    float prog;

    public WWW(string url) : this(url, null) { }
    public WWW(string url, WWWForm form)
    {
        this.url = url;
        var fields = form?.fields.ToArray();
        Task.Run(() => Fetch(fields));
    }

    public string url { get; }
    public bool isDone { get { lock (gate) return done; } }
    public string error { get { lock (gate) return err; } }
    public float progress { get { lock (gate) return prog; } }
    public byte[] bytes { get { lock (gate) return data ?? Array.Empty<byte>(); } }
    public string text => Encoding.UTF8.GetString(bytes);
    public override bool keepWaiting => !isDone;

    public void Dispose() => cancel.Cancel();

    // UNITY_WWW_HOST=host:port sends every request to http://host:port, path and query kept.
    static string Target(string url)
    {
        var host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
        return string.IsNullOrEmpty(host) ? url : "http://" + host + new Uri(url).PathAndQuery;
    }

    async Task Fetch(KeyValuePair<string, string>[] fields)
    {
        string failure = null;
        byte[] body = null;
        try
        {
            using var request = new HttpRequestMessage(fields == null ? HttpMethod.Get : HttpMethod.Post, Target(url));
            if (fields != null) request.Content = new FormUrlEncodedContent(fields);
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            long? length = response.Content.Headers.ContentLength;
            using var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
            var buffer = new MemoryStream();
            var chunk = new byte[65536];
            int n;
            while ((n = await stream.ReadAsync(chunk, cancel.Token)) > 0)
            {
                buffer.Write(chunk, 0, n);
                if (length > 0) lock (gate) prog = Math.Min(0.99f, (float)buffer.Length / length.Value);
            }
            body = buffer.ToArray();
            if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
        }
        catch (Exception e) { failure = e.Message; }
        lock (gate) { data = body; err = failure; prog = 1f; done = true; }
    }
}
