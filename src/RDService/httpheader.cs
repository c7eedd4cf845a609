/*
 * Builds raw HTTP response text: a status line, then headers, a blank line and the body, with
 * every line ended by a bare \n. Both builders read RD_SERVICE_PORT from globcls.db_obj, so that
 * object must be set before either is called, or a NullReferenceException follows.
 */
using System;

namespace RDService
{
    class httpheader
    {
        public static String Header200(int bodylength, String bodycontent)
        {
            string headerResponse = "HTTP/1.1 200 OK\n";
            headerResponse += "Access-Control-Allow-Headers : Content-Type, Access-Control-Allow-Headers, Authorization, X-Requested-With\n";
            headerResponse += "Access-Control-Allow-Methods : RDSERVICE, DEVICEINFO ,CAPTURE\n";
            headerResponse += "CACHE-CONTROL:no-cache\n";
            headerResponse += "LOCATION:HTTP://127.0.0.1:" + globcls.db_obj.RD_SERVICE_PORT + "/\n";
            // The length is written exactly as given. The caller must pass the body's byte length,
            // which differs from the string length once the body holds non-ASCII text.
            headerResponse += "Content-Length: " + Convert.ToString(bodylength) + "\n";
            headerResponse += "Content-Type: text/xml\n";
            headerResponse += "Connection: Close\n";
            if (globcls.db_obj.fixed_val_o.CustOpts_cors == "null" || globcls.db_obj.fixed_val_o.CustOpts_cors == "")
            {
                headerResponse += "ACCESS-CONTROL-ALLOW-ORIGIN:http://localhost\n";
            }
            else
            {
                headerResponse += "ACCESS-CONTROL-ALLOW-ORIGIN:" + globcls.db_obj.fixed_val_o.CustOpts_cors + "\n";
            }
            headerResponse += "\n";
            headerResponse += bodycontent;
            return headerResponse;
        }

        public static String Header405(int bodylength, String bodycontent)
        {
            // Unlike Header200, this response carries no CORS headers.
            string headerResponse = "HTTP/1.1 405 OK\n";
            headerResponse += "CACHE-CONTROL:no-cache\n";
            headerResponse += "LOCATION:HTTP://127.0.0.1:" + globcls.db_obj.RD_SERVICE_PORT + "/\n";
            headerResponse += "Content-Length: " + Convert.ToString(bodylength) + "\n";
            headerResponse += "Content-Type: text/xml\n";
            headerResponse += "Connection: Close\n";
            headerResponse += "\n";
            headerResponse += bodycontent;
            return headerResponse;
        }
    }
}
