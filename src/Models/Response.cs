/*
 * Holds an HTTP request's outcome: error text, status code, numeric HTTP code, JSON body and any
 * caught exception.
 */
using System;
using System.Net;

namespace Sollalin.Models
{
    public class Response
    {
        public string error { get; set; }
        public HttpStatusCode statusCode { get; set; }
        public long httpCode { get; set; }
        public string JSON { get; set; }
        public Exception ex { get; set; }
    }
}
