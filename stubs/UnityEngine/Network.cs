// Part of the Unity player's stand-in (not a Unity class): game time here runs as fast as the
// frames do, while the network answers in real time. So that an answer takes no more game time
// than on the phone, the HTTP requests in flight (WWW, and the game's own System.Net.WebRequest
// ones) are counted, and a frame waits for them.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
	internal static class Network
	{
		private static int requestsInFlight;

		/// <summary>Makes the game's web requests counted ones.</summary>
		internal static void Watch()
		{
			WebRequest.RegisterPrefix("http://", new CountedWebRequest.Creator());
		}

		/// <summary>The phone's network, off with the GAME_OFFLINE setting: nothing is sent then.</summary>
		internal static bool Off
		{
			get
			{
				string offline = Environment.GetEnvironmentVariable("GAME_OFFLINE");
				return offline == "1" || offline == "true";
			}
		}

		internal static void Started() { Interlocked.Increment(ref requestsInFlight); }
		internal static void Ended() { Interlocked.Decrement(ref requestsInFlight); }

		/// <summary>Waits until no request is in flight, for a second of real time at most.</summary>
		internal static void Settle()
		{
			SpinWait.SpinUntil(() => Volatile.Read(ref requestsInFlight) == 0, 1000);
		}

		/// <summary>A web request counted from its making until its answer's callback has run (or it is aborted).</summary>
		private sealed class CountedWebRequest : WebRequest
		{
			internal sealed class Creator : IWebRequestCreate
			{
				public WebRequest Create(Uri uri)
				{
					if (Off) throw new WebException("No connection: the network is off", WebExceptionStatus.ConnectFailure);
					Started();
					return new CountedWebRequest(WebRequest.CreateHttp(uri));
				}
			}

			private readonly WebRequest inner;
			private int open = 1;

			private CountedWebRequest(WebRequest inner) { this.inner = inner; }

			public override string Method { get { return inner.Method; } set { inner.Method = value; } }
			public override string ContentType { get { return inner.ContentType; } set { inner.ContentType = value; } }
			public override long ContentLength { get { return inner.ContentLength; } set { inner.ContentLength = value; } }
			public override int Timeout { get { return inner.Timeout; } set { inner.Timeout = value; } }
			public override Uri RequestUri { get { return inner.RequestUri; } }
			public override WebHeaderCollection Headers { get { return inner.Headers; } set { inner.Headers = value; } }
			public override Stream GetRequestStream() { try { return inner.GetRequestStream(); } catch { End(); throw; } }
			public override WebResponse GetResponse() { try { return inner.GetResponse(); } finally { End(); } }
			public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state) { return inner.BeginGetRequestStream(callback, state); }
			public override Stream EndGetRequestStream(IAsyncResult result) { return inner.EndGetRequestStream(result); }
			public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
			{
				return inner.BeginGetResponse(result => { try { callback(result); } finally { End(); } }, state);
			}
			public override WebResponse EndGetResponse(IAsyncResult result) { return inner.EndGetResponse(result); }
			public override void Abort() { inner.Abort(); End(); }

			private void End()
			{
				if (Interlocked.Exchange(ref open, 0) == 1)
					Ended();
			}
		}
	}
}
