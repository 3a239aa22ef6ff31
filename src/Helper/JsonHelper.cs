using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using TallaVo.POP.OpenAPI;
using Newtonsoft.Json;

namespace TallaVo.POP.OpenAPI.Helper
{
    /// <summary>
    /// Sends the call and turns the delivery list in a JSON reply into a DataTable.
    /// </summary>
    class JsonHelper : IHelper
    {

        

        /// <summary>
        /// The query string is already in the url, so this POST has no body.
        /// </summary>
        public JavaScriptObject Post(string url)
        {
            JavaScriptObject result = null;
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
                using (JsonReader reader = new JsonReader(sr))
                {
                    JsonSerializer ser = new JsonSerializer();
                    result = (JavaScriptObject)ser.Deserialize(reader);
                }
                return result;
            }catch(Exception ex)
            {
                throw ex;
            }finally
            {
                // Closed reader first, then stream, then response, so each is released even when
                // parsing throws.
                if (sr != null) sr.Close();
                if (responseStream != null) responseStream.Close();
                if (response != null) response.Close();
            }
        }

       

        public Object Query(String url)
        {
            try
            {
                JavaScriptObject query = Post(url);
                // A "code" other than "0" is a service error and becomes a TallaVoProxyException
                // with its code and message.
                if (query.ContainsKey("code") && (String)query["code"] != "0")
                {
                    throw new TallaVoProxyException((String)query["code"], (String)query["msg"]);
                }
                else
                {
                    // A successful reply must hold deliver_response.delivers; otherwise the cast
                    // or lookup throws.
                    JavaScriptObject deliver_response = (JavaScriptObject)query["deliver_response"];
                    JavaScriptArray result = (JavaScriptArray)deliver_response["delivers"];

                    return CreateDataTable(result);
                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Columns come from the first record's keys only.
        /// </summary>
        private static DataTable CreateDataTable(JavaScriptArray result)
        {
            DataTable dt = new DataTable();
            // An empty list gives a table with no columns and no rows.
            if (result.Count == 0)
            {
                return dt;
            }

            Dictionary<String, Object>.KeyCollection firstRows =
                ((Dictionary<String,Object>)result[0]).Keys;


            foreach (String o in firstRows)
            {
                dt.Columns.Add(o);
            }

            for (int i = 0; i < result.Count; i++)
            {
                dt.Rows.Add();

                Dictionary<String, Object> rowObj = (Dictionary<String, Object>)result[i];
                foreach (KeyValuePair<String, Object> kv in rowObj)
                {
                    // A key missing from the first record has no column, so setting it throws.
                    dt.Rows[i][kv.Key] = kv.Value;
                }
            }

            return dt;
        }


    }
}
