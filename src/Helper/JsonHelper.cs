/*
 * Posts to a URL with an empty body, parses the JSON reply and turns it into a DataTable. Post
 * sends the request and deserializes it, closing reader, stream and response in finally. Query
 * checks the service's code field, then takes the delivers array from deliver_response and has
 * CreateDataTable flatten it row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using TallaVo.POP.OpenAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TallaVo.POP.OpenAPI.Helper
{
    class JsonHelper : IHelper
    {

        

        public JObject Post(string url)
        {
            JObject result = null;
            WebResponse response = null;
            Stream responseStream = null;
            StreamReader sr = null;

            try
            {
                //发送请求并获取相应回应数据
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "POST";
                response = httpRequest.GetResponse();
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                responseStream = response.GetResponseStream();
                sr = new StreamReader(responseStream);
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer ser = new JsonSerializer();
                    // The cast to JObject throws if the reply's top level is an array or a bare
                    // value.
                    result = (JObject)ser.Deserialize(reader);
                }
                return result;
            }catch(Exception ex)
            {
                throw ex;
            }finally
            {
                if (sr != null) sr.Close();
                if (responseStream != null) responseStream.Close();
                if (response != null) response.Close();
            }
        }

       

        public Object Query(String url)
        {
            try
            {
                JObject query = Post(url);
                // A "code" other than "0" is a service error and becomes a TallaVoProxyException
                // with its code and message.
                if (query.ContainsKey("code") && (String)query["code"] != "0")
                {
                    throw new TallaVoProxyException((String)query["code"], (String)query["msg"]);
                }
                else
                {
                    // A reply without a code field is handled as a success too; if
                    // deliver_response is absent the indexer yields null and the next line throws.
                    JObject deliver_response = (JObject)query["deliver_response"];
                    JArray result = (JArray)deliver_response["delivers"];

                    return CreateDataTable(result);
                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static DataTable CreateDataTable(JArray result)
        {
            DataTable dt = new DataTable();
            // An empty array gives a table with no columns and no rows.
            if (result.Count == 0)
            {
                return dt;
            }

            // Columns come only from the first element's property names, each added with the
            // default string type.
            IEnumerable<JProperty> firstRows =
                ((JObject)result[0]).Properties();


            foreach (JProperty o in firstRows)
            {
                dt.Columns.Add(o.Name);
            }

            for (int i = 0; i < result.Count; i++)
            {
                // Appends an empty row so that index i refers to it below.
                dt.Rows.Add();

                JObject rowObj = (JObject)result[i];
                foreach (KeyValuePair<String, JToken> kv in rowObj)
                {
                    // A key absent from the first element has no column, so this indexer throws;
                    // keys missing from a later element leave that cell empty.
                    dt.Rows[i][kv.Key] = kv.Value;
                }
            }

            return dt;
        }


    }
}
