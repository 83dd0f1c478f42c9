/*
 * Fetches a URL's response body as a string through WebRequest. It works either blocking or
 * through BeginGetResponse, with the success and failure callbacks carried in a UrlRequestState.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public class UrlRequest : MonoBehaviour
{
	/// <summary>
	/// WebRequest.Timeout is in milliseconds, so 500 gives half a second.
	/// </summary>
	public static int responseTimeout = 500;

	/*
	 * Getting response - synchronous.
	 */
	public static string GetResponse(string url)
	{
		// Errors here, including timeouts, propagate to the caller as exceptions.
		WebRequest request = WebRequest.Create(url);
		request.Timeout = responseTimeout;
		WebResponse response = request.GetResponse();

		string responseString = ReadWebResponseStream(response);
		response.Close();

		return responseString;
	}

	/*
	 * Getting response - asynchronous.
	 */
	public static void GetResponse(
		string url,
		Action<string> successCallback,
		Action<string> failCallback = null
	)
	{
		// A null successCallback throws before any request starts, outside the try below.
		ValidateRequestCallbacks(successCallback, failCallback);
		// A no-op delegate replaces a missing failCallback so the catch blocks can call it
		// unconditionally.
		if (failCallback == null) failCallback = delegate { };

		try
		{
			WebRequest request = WebRequest.Create(url);
			request.Timeout = responseTimeout;

			UrlRequestState state = new UrlRequestState();
			state.successCallback = successCallback;
			state.failCallback = failCallback;
			state.request = request;

			// Completion arrives in OnGetAsynchronousResponseCallback, possibly on a thread other
			// than Unity's main thread.
			request.BeginGetResponse(new AsyncCallback(OnGetAsynchronousResponseCallback), state);
		}
		catch (WebException webEx)
		{
			failCallback(webEx.Message + "\n" + webEx.Status);
		}
		catch (Exception ex)
		{
			failCallback(ex.Message + "\n" + ex.Source);
		}
	}

	/*
	 * Helper methods
	 */
	protected static string ReadWebResponseStream(WebResponse webResponse)
	{
		Stream responseStream = webResponse.GetResponseStream();
		StreamReader reader = new StreamReader(responseStream);

		return reader.ReadToEnd();
	}

	protected static void OnGetAsynchronousResponseCallback(IAsyncResult asynchronousResult)
	{
		UrlRequestState state = (UrlRequestState)asynchronousResult.AsyncState;

		try
		{
			WebResponse webResponse = state.request.EndGetResponse(asynchronousResult);
			string response = ReadWebResponseStream(webResponse);
			// If successCallback throws, the catch below also calls failCallback with that
			// exception's message.
			state.successCallback(response);
			webResponse.Close();
		}
		catch (WebException webEx)
		{
			state.failCallback(webEx.Message + "\n" + webEx.Status);
		}
		catch (Exception ex)
		{
			state.failCallback(ex.Message + "\n" + ex.Source);
		}
	}

	protected static void ValidateRequestCallbacks(Action<string> successCallback, Action<string> failCallback)
	{
		if (successCallback == null)
		{
			throw new NullReferenceException();
		}
	}

}
