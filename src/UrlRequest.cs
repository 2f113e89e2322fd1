/*
 * Fetches the body of a URL as text with WebRequest, either blocking or asynchronously; the async
 * path carries its callbacks and request in a UrlRequestState.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;

public class UrlRequest
	: MonoBehaviour
{
	/// <summary>
	/// In milliseconds (5000 is five seconds). It is static, so a change affects every request
	/// created afterwards.
	/// </summary>
	public static int responseTimeout = 5000;
	
	/// <summary>
	/// Blocks the caller until the response arrives or the timeout expires, and lets any exception
	/// reach the caller.
	/// </summary>
	public static string GetResponse(string url)
	{
		var request = WebRequest.Create(url);
		request.Timeout = responseTimeout;
		using (var response = request.GetResponse())
		{
			string responseText = ReadWebResponseStream(response);
			
			response.Close();
			
			return responseText;
		}
	}
	
	/// <summary>
	/// A missing failCallback becomes a no-op. A null successCallback throws NullReferenceException
	/// before any request starts. Errors raised while starting the request reach failCallback at
	/// once, on the caller's thread.
	/// </summary>
	public static void GetResponse(string url, Action<string> successCallback, Action<string> failCallback = null)
	{
		if (failCallback == null)
			failCallback = delegate {};
		ValidateRequestCallbacks(successCallback, failCallback);
		
		try
		{
			var request = WebRequest.Create(url);
			request.Timeout = responseTimeout;
			UrlRequestState state = new UrlRequestState();
			state.successCallback = successCallback;
			state.failCallback = failCallback;
			state.request = request;
			
			request.BeginGetResponse(new AsyncCallback(OnGetAsynchronousResponseCallback), state);
		}
		catch (WebException ex)
		{
			failCallback(ex.Message + "\n" + ex.Status);
		}
		catch (Exception ex)
		{
			failCallback(ex.Message + "\n" + ex.Source);
		}
	}
	
	protected static string ReadWebResponseStream(WebResponse webResponse)
	{
		Stream stream = webResponse.GetResponseStream();
		StreamReader streamReader = new StreamReader(stream);
		string responseText = streamReader.ReadToEnd();
		
		return responseText;
	}
	
	/// <summary>
	/// Runs when the async response completes, possibly on a thread other than the caller's. Errors
	/// from EndGetResponse or from reading the body go to failCallback. successCallback is called
	/// outside the try, so an exception it throws is not reported as a failure.
	/// </summary>
	protected static void OnGetAsynchronousResponseCallback(IAsyncResult asynchronousResult)
	{
		UrlRequestState state = (UrlRequestState)asynchronousResult.AsyncState;
		string responseText;
			
		try
		{
			using (var response = state.request.EndGetResponse(asynchronousResult))
			{
				responseText = ReadWebResponseStream(response);
				
				response.Close();
			}
		}
		catch (WebException ex)
		{
			state.failCallback(ex.Message + "\n" + ex.Status);
			return;
		}
		catch (Exception ex)
		{
			state.failCallback(ex.Message + "\n" + ex.Source);
			return;
		}
		state.successCallback(responseText);
	}
	
	protected static void ValidateRequestCallbacks(Action<string> successCallback, Action<string> failCallback)
	{
		if (successCallback == null || failCallback == null)
		{
			throw new NullReferenceException();
		}
	}
}

public class UrlRequestState
{
	public WebRequest request;
	public WebResponse response;
	public Action<string> successCallback;
	public Action<string> failCallback;
}
