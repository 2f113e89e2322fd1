/*
 * Carries a query, its WebRequest and two status-and-text callbacks together as one value type.
 */
using System;
using System.Net;

namespace TALTETRA
{
    public struct RequestState
    {
        public string query;
        public WebRequest request;
        public Action<Request.ResponseStatus, string> callback;
        public Action<Request.ResponseStatus, string> doneCallback;
    }
}
