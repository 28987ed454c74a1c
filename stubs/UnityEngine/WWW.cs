// Stands in for UnityEngine.WWW: a real HTTP request through HttpClient (GET, or POST of a form); a coroutine that yields it waits until it is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly Task _request;
		string _text = "";
		string _error;

		public WWW(string url) : this(new HttpRequestMessage(HttpMethod.Get, url)) { }

		public WWW(string url, WWWForm form) : this(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form._fields) }) { }

		WWW(HttpRequestMessage request) { _request = Send(request); }

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}

		/// <summary>True once the answer has come, or the request has failed.</summary>
		public bool isDone { get { return _request.IsCompleted; } }

		/// <summary>A coroutine that yields the request waits while it is not done.</summary>
		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>The answer's body; empty until done or when the request failed.</summary>
		public string text { get { return isDone ? _text : ""; } }

		/// <summary>Null when the request succeeded (or is not done); otherwise what went wrong, e.g. "404 Not Found".</summary>
		public string error { get { return isDone ? _error : null; } }
	}
}
