/*
 * A WebClient whose every request gets a 20-second (20 * 1000 ms) timeout.
 */
using System;
using System.Net;

namespace Workbench.Q04plus
{
    class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest webReq = base.GetWebRequest(uri);
            webReq.Timeout = 20 * 1000;
            return webReq;
        }
    }
}
