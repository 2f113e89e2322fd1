/*
 * Sends form-encoded POST requests to a game server whose address depends on the current server
 * type, and builds query strings from dictionaries. Callers make a query with
 * Tools.DictionaryToQueryString, and both send paths strip its leading "?" before writing the
 * body. The blocking SendRequest returns the body, or a fixed error JSON. The callback overload
 * starts a coroutine on Main.instance; the asynchronous WebRequest callbacks store the result
 * through a shared RequestState, and the coroutine calls the caller's callback once a result or a
 * timeout arrives. Mode, format, type and timeout are mutable state that is read at send time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TALTETRA;
using UnityEngine;
using System.Net;
using System.Text;
using PFExtensions;


namespace TALTETRA
{
	public class Server : IServer
	{
		public Server()
		{
		}
		
		
		public ServerMode GetMode()
		{
			return mode;
		}
		
		public void SetMode(ServerMode mode)
		{
			this.mode = mode;
		}
		
		public ServerFormat GetFormat()
		{
			return format;
		}
		
		public void SetFormat(ServerFormat format)
		{
			this.format = format;
		}
		
		public ServerType GetServerType()
		{
			return type;
		}
		
		public void SetServerType(ServerType type)
		{
			this.type = type;
		}
		
		public int GetResponseTimeout()
		{
			return responseTimeout;
		}
		
		public void SetResponseTimeout(int responseTimeout)
		{
			this.responseTimeout = responseTimeout;
		}
		
		/// <summary>
		/// Picks the host from the current type and passes it through ServerAddress.Of. Any type
		/// other than mobile or social throws.
		/// </summary>
		public string GetServerAddress()
		{
			string serverAddress;
			
			if(type == ServerType.SERVER_TYPE_MOBILE)
			{
				serverAddress = GetMobileServerAddress();
			}
			else if(type == ServerType.SERVER_TYPE_SOCIAL)
			{
				serverAddress = GetSocialServerAddress();
			}
			else
				throw new Exception("Unsupported server type");
			
			return ServerAddress.Of(serverAddress);
		}
		
		/// <summary>
		/// Blocking send. Example: the query "?a=1&amp;b=2" is written as the body "a=1&amp;b=2".
		/// Any exception is logged and replaced by a fixed JSON error body, so callers always get a
		/// string in the response shape.
		/// </summary>
		public string SendRequest(string query)
		{
			string serverAddress = this.GetServerAddress();
			WebRequest request = WebRequest.Create(serverAddress);
			request.Timeout = responseTimeout;
			request.Method = "POST";
			string query_string = query.Remove(0, 1);
			Debug.Log(">>>>>>>>>>>>>> "+serverAddress+"?"+query_string);
			byte[] byteArray = Encoding.UTF8.GetBytes(query_string);
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = byteArray.Length;
			
			string responseData;
			try
			{
				using (Stream requestStream = request.GetRequestStream())
					requestStream.Write(byteArray, 0, byteArray.Length);
				
				using (WebResponse response = request.GetResponse())
				{
					Stream dataStream = response.GetResponseStream();
					StreamReader reader = new StreamReader(dataStream);
					responseData = reader.ReadToEnd();
					Debug.Log("<<<<<<<<<<<<<< "+responseData);
					reader.Close();
					dataStream.Close();
					response.Close();
					return responseData;
				}
			}
			catch(Exception e)
			{
				Debug.LogError(e);
				return "{\"response\":{\"error\":{}}}";
			}
		}
		
		
		/// <summary>
		/// Non-blocking send that returns at once. Failures while creating the request reach the
		/// callback as ERROR, and a WebException's message also carries its Status. The query is
		/// stored unchanged in RequestState, and its first character is removed only when the body
		/// is written.
		/// </summary>
		public void SendRequest(string query, Action<Request.ResponseStatus, string> callback)
		{
			try
			{
				string serverAddress = this.GetServerAddress();
				WebRequest request = WebRequest.Create(serverAddress);
				request.Timeout = responseTimeout;
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				
				RequestState webRequestState;
				webRequestState = new RequestState();
				webRequestState.query = query;
				webRequestState.callback = callback;
				webRequestState.request = request;
				
				Debug.Log(">>>>>>>>>>>>>> "+ serverAddress + query);
				Main.instance.StartCoroutine(RequestCoroutine(request, webRequestState));
			}
			catch(System.Net.WebException e)
			{
				if(callback != null)
				{
					callback(Request.ResponseStatus.ERROR,e.Message + "\n" + e.Status);
				}
			}
			catch(Exception e)
			{
				if(callback != null)
				{
					callback(Request.ResponseStatus.ERROR, e.Message);
				}
			}			
		}		
		/// <summary>
		/// Polls once per frame. The async callbacks only set status, response and done through
		/// DoneCallback, so the caller's callback always runs here, inside the coroutine.
		/// </summary>
		private IEnumerator RequestCoroutine(WebRequest webRequest, RequestState webRequestState)
		{
					
			int timestamp = PFExtensions.PFExtension.GetTimestamp();
			bool done = false;
			Request.ResponseStatus status = Request.ResponseStatus.ERROR;
			string response = string.Empty;
			
			Action<Request.ResponseStatus, string> DoneCallback = (Request.ResponseStatus s, string r) =>
			{
				status = s;
				response = r;
				done = true;
			};
			
			webRequestState.doneCallback = DoneCallback;
			
			webRequest.BeginGetRequestStream(GetRequestStreamCallback, webRequestState);
			
			while (!done)
		    {
				// Elapsed GetTimestamp units are compared with responseTimeout/1000, which is
				// integer division, so the default 20000 gives 20. On timeout the request is
				// aborted and the loop ends with the initial ERROR status and an empty response,
				// unless DoneCallback has already run.
				int time = PFExtensions.PFExtension.GetTimestamp() - timestamp;
				if (time > (responseTimeout/1000)) 
				{
					webRequest.Abort();
					Debug.LogError("Request timeout! " + time);
			        done = true;
				}
			    yield return 0;
			}
			Debug.Log("<<<<<<<<<<<<<< " + response);
			if(webRequestState.callback != null)
			{
				webRequestState.callback(status, response);
			}
			
		}
		
		/// <summary>
		/// First async step: writes the body, then chains the response read. Every failure goes
		/// through doneCallback so that the coroutine's loop ends.
		/// </summary>
		protected void GetRequestStreamCallback(IAsyncResult asynchronousResult)
		{
			RequestState webRequestState = (RequestState)asynchronousResult.AsyncState;
			try
			{
				using(Stream reqStream = webRequestState.request.EndGetRequestStream(asynchronousResult))
				{
					string query_string = webRequestState.query.Remove(0, 1);
					byte[] byteArray = Encoding.UTF8.GetBytes(query_string);
					reqStream.Write(byteArray, 0, byteArray.Length);
				}
				webRequestState.request.BeginGetResponse(new AsyncCallback(OnGetAsynchronousResponseCallback), webRequestState);
			}
			catch(System.Net.WebException e)
			{
				webRequestState.doneCallback(Request.ResponseStatus.ERROR,e.Message + "\n" + e.Status);
			}
			catch(Exception e)
			{
				webRequestState.doneCallback(Request.ResponseStatus.ERROR, e.Message);
			}
		}
		
		
		/// <summary>
		/// Second async step: reads the whole body and reports it as READY, or reports ERROR
		/// through doneCallback.
		/// </summary>
		protected void OnGetAsynchronousResponseCallback(IAsyncResult asynchronousResult)
		{	
			
			RequestState webRequestState = (RequestState)asynchronousResult.AsyncState;
			try
			{
			using (WebResponse response = webRequestState.request.EndGetResponse(asynchronousResult))
			{
				Stream dataStream = response.GetResponseStream();
				using(StreamReader reader = new StreamReader(dataStream))
				{
					string responseData = reader.ReadToEnd();
					webRequestState.doneCallback(Request.ResponseStatus.READY, responseData);
				}
				dataStream.Close();
			}
			}
			catch(System.Net.WebException e)
			{
				webRequestState.doneCallback(Request.ResponseStatus.ERROR,e.Message + "\n" + e.Status);
			}
			catch(Exception e)
			{		
				webRequestState.doneCallback(Request.ResponseStatus.ERROR, e.Message);
			}
		}
		
		/// <summary>
		/// Mobile host address, built by the static GetServerAddress overload.
		/// </summary>
		protected string GetMobileServerAddress()
		{
			string platform = "and";
			bool test = (mode == ServerMode.TEST) ? true : false;
			string serverAddress = GetServerAddress(platform, test);
			return serverAddress;
		}
		
		protected string GetSocialServerAddress()
		{
			string platform = "fb";
			string serverAddress = "http://";
			// Debug builds get an extra host prefix.
			serverAddress += (Debug.isDebugBuild) ? "try-" : string.Empty; 
			serverAddress += "social-" + platform + ".gameserver.example/game.php";
			
			
			return serverAddress;
		}
		
		
		protected static string GetServerAddress(string platform, bool test = false)
		{
			string serverAddress = "http://";
			
			serverAddress += (Debug.isDebugBuild) ? string.Empty : string.Empty; 
			serverAddress += "mobile-9g";
			serverAddress += ".gameserver.example/game.php";
			
			return serverAddress;
		}
		/// <summary>
		/// Milliseconds, used directly as WebRequest.Timeout on both send paths, with a default of
		/// 20000.
		/// </summary>
		protected int responseTimeout = 20000;
		
		protected ServerMode mode;
		protected ServerFormat format;
		protected ServerType type;
	}
	
	public class Tools
	{
		public Tools()
		{
		}

		/// <summary>
		/// Builds "?k1=v1&amp;k2=v2" in enumeration order, URL-encoding keys and values with
		/// WebUtility.UrlEncode, so a space becomes "+". A null dictionary throws
		/// NullReferenceException, and an empty one yields just "?".
		/// </summary>
		public static string DictionaryToQueryString(IDictionary<string, string> dictionary)
		{
			string query;
			if (dictionary == null)
			{
				throw new NullReferenceException();
			}
			query = "?";
			if(dictionary.Count == 0)
				return query;
			
			int counter = 0;
			foreach (KeyValuePair<string, string> item in dictionary)
			{
				counter++;
				query += WebUtility.UrlEncode(item.Key);
				query += "=";
				query += WebUtility.UrlEncode(item.Value);
				
				// The counter adds "&" after every pair except the last; for two pairs this gives
				// "?a=1&b=2".
				if(counter != dictionary.Count)
				{
					query += "&";
				}
			}
			return query;
		}
	}
}
