/*
 * Keeps a web request, its response and two string callbacks together.
 */
using System;
using System.Net;

public class UrlRequestState
{

	public WebRequest request;
	public WebResponse response;
	public Action<string> successCallback;
	public Action<string> failCallback;

}
