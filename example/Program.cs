/*
 * Exercises the library end to end against a server at a base address: it points TallaVoProxy at
 * that server, reads deliveries as json and as xml, shows an error reply turning into an
 * exception, then sends a GET, a plain form POST and a multipart POST with files to /echo and
 * prints each reply. RestUrl is static and shared by every Rest call, so it is set once before any
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using TallaVo.POP.OpenAPI;
using TallaVo.POP.OpenAPI.Utils;

namespace TallaVo.POP.OpenAPI.Example
{
    /// <summary>
    /// Runs the library's calls against the platform's server, or its stand-in, at the given base
    /// address.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The first argument, if given, replaces the default local address on port 5080.
            String baseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            TallaVoProxy.RestUrl = baseUrl + "/open/rest";

            // With format "json" Rest returns a DataTable whose columns are the record keys, so
            // the cast must match the format asked for.
            DataTable delivers = (DataTable)TallaVoProxy.Rest("tallavo.delivers.get", "demo-token", "json");
            foreach (DataRow row in delivers.Rows)
            {
                List<String> pairs = new List<String>();
                foreach (DataColumn column in delivers.Columns)
                {
                    // Each row prints as name=value pairs, for example deliver_id=D1, status=sent.
                    pairs.Add(column.ColumnName + "=" + row[column]);
                }
                Console.WriteLine(String.Join(", ", pairs));
            }

            // The same call with "xml" returns an XmlDocument instead of a table.
            XmlDocument doc = (XmlDocument)TallaVoProxy.Rest("tallavo.delivers.get", "demo-token", "xml");
            Console.WriteLine(doc.OuterXml);

            try
            {
                // An unknown token gets an error reply carrying a code and a message, which Rest
                // raises as TallaVoProxyException rather than returning.
                TallaVoProxy.Rest("tallavo.delivers.get", "no-such-token", "json");
            }
            catch (TallaVoProxyException ex)
            {
                Console.WriteLine("error " + ex.Code + ": " + ex.Msg);
            }

            // DoGet encodes the pairs into the query string, so "a b" is sent as a+b.
            Console.Write(WebUtils.DoGet(baseUrl + "/echo",
                new Dictionary<String, String> { { "order_id", "O5001" }, { "note", "a b" } }));
            // A null file map makes DoPost send an url-encoded form instead of multipart.
            Console.Write(WebUtils.DoPost(baseUrl + "/echo",
                new Dictionary<String, String> { { "order_id", "O5001" }, { "status", "signed" } }, null));

            String path = Path.Combine(Path.GetTempPath(), "receipt.txt");
            File.WriteAllText(path, "receipt for O5001");
            // With files DoPost sends multipart/form-data; one FileItem names a file on disk, the
            // other gives a name and bytes directly, and each part's content type is guessed from
            // its leading bytes.
            Console.Write(WebUtils.DoPost(baseUrl + "/echo",
                new Dictionary<String, String> { { "order_id", "O5001" } },
                new Dictionary<String, FileItem> {
                    { "receipt", new FileItem(path) },
                    { "photo", new FileItem("photo.gif", Encoding.ASCII.GetBytes("GIF89a 1x1 image")) } }));
            // The temporary file is removed only after the upload has returned.
            File.Delete(path);
        }
    }
}
