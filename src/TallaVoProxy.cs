/*
 * Builds and sends HTTP calls to the open API. Rest composes a query URL with a fixed version and
 * hands it to the helper for the chosen format. The DoPost overloads and DoGet send form fields,
 * with or without files, through a new WebClient each time with the same User-Agent and Accept
 * headers, and decode the reply as UTF-8 text.
 */
using System;
using System.Net;
using System.Data;
using System.Text;
using System.Web;
using System.Collections.Generic;
using TallaVo.POP.OpenAPI.Helper;
using TallaVo.POP.OpenAPI.Utils;
using Newtonsoft.Json;


namespace TallaVo.POP.OpenAPI
{
    public class TallaVoProxy
    {
        /// <summary>
        /// Public and static, so assigning it redirects every later Rest call in the process.
        /// </summary>
        public static String RestUrl = "https://api.shop.example/open/rest";

        public static Object Rest(String method, String token, String format)
        {
            // Values are URL-encoded and the version is fixed at 2.0; method "a.b", token "t" and
            // format "json" give a URL ending "?method=a.b&access_token=t&v=2.0&format=json".
            String url = RestUrl + "?method={0}&access_token={1}&v={2}&format={3}";
            url = string.Format(url,
                HttpUtility.UrlEncode(method),
                HttpUtility.UrlEncode(token),
                "2.0",
                HttpUtility.UrlEncode(format));

           

            // A format other than exactly "json" or "xml" yields a null helper, so the next line
            // throws NullReferenceException.
            IHelper helper = HelperFactory.GetInstance().GetHelperImpl(format);

            return helper.Query(url);

        }

        //带文件上传
        public static string DoPost(string url, Dictionary<string, string> strParams, Dictionary<string, FileItem> fileParams)
        {
            try
            {

                WebClient conn = new WebClient();
                // The boundary is the current tick count in hex, so it differs from call to call.
                String boundary = DateTime.Now.Ticks.ToString("x");
                // Each part begins with CRLF, two dashes and the boundary; the leading CRLF also
                // ends the previous part's body.
                String stringKeyHeader = "\r\n--" + boundary + "\r\n";
       
                conn.Headers.Add("Content-Type", "multipart/form-data;boundary=" + boundary);
                conn.Headers.Add("User-Agent", "tallavo-sdk-dotnet");
                conn.Headers.Add("Accept", "text/xml,text/javascript,text/html");

                //构造http请求的字符串部分
                StringBuilder stringParams = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in strParams)
                {
                    string key = kv.Key;
                    // A null value throws NullReferenceException here.
                    string value = kv.Value.ToString();

                    stringParams.Append(stringKeyHeader);
                    stringParams.Append("Content-Disposition:form-data;name=\"");
                    stringParams.Append(key);
                    stringParams.Append("\"\r\nContent-Type:text/plain\r\n\r\n");
                    stringParams.Append(value);
                }

                //构造http请求的二进制数据格式
                StringBuilder filesParam = new StringBuilder();
                List<byte> fileContent = new List<byte>();
                // Each file's header is followed by that file's own bytes, in the dictionary's
                // order.
                foreach (KeyValuePair<string, FileItem> kv in fileParams)
                {
                    string key = kv.Key;

                    // Cleared on each pass so only the current file's header is encoded.
                    filesParam.Clear();
                    filesParam.Append(stringKeyHeader);
                    filesParam.Append("Content-Disposition:form-data;name=\"");
                    filesParam.Append(key);
                    filesParam.Append("\";filename=\"");
                    filesParam.Append(kv.Value.getFileName());
                    filesParam.Append("\"\r\nContent-Type:");
                    filesParam.Append(kv.Value.getMimeType());
                    filesParam.Append("\r\n\r\n");
                    // Header text is UTF-8 encoded, so non-ASCII field and file names go out as
                    // UTF-8 bytes.
                    fileContent.AddRange(System.Text.Encoding.UTF8.GetBytes(filesParam.ToString()));
                    // For a path-based FileItem this reads the file from disk, and getMimeType
                    // above may already have read it once.
                    fileContent.AddRange(kv.Value.getContent());
                }
                
                
                byte[] byteFilesParam = fileContent.ToArray();
                byte[] byteEnd = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                
                
                //拼装 所有的 发送字符串
                // Text fields come first, then each file's header with its own bytes, then the
                // closing boundary with its trailing dashes.
                
                // 构造allRequest
                Byte[] allRequest = System.Text.Encoding.UTF8.GetBytes(stringParams.ToString());
                //添加allRequest + 文件的二进制数据
                Byte[] b = new Byte[allRequest.Length + byteFilesParam.Length + byteEnd.Length];
                Array.Copy(allRequest, b, allRequest.Length);

                Array.Copy(byteFilesParam, 0, b, allRequest.Length, byteFilesParam.Length);

                Array.Copy(byteEnd, 0, b, allRequest.Length + byteFilesParam.Length, byteEnd.Length);

                //发送allRequest + 文件的二进制数据
                byte[] data = conn.UploadData(url, "POST", b);

                // The reply is decoded as UTF-8 whatever charset the server declares.
                String result = System.Text.Encoding.UTF8.GetString(data);
                return result;

            }catch(Exception ex)
            {
                throw ex;
            }
        }



        //不带文件上传
        public static string DoPost(string url, Dictionary<string, string> strParams)
        {
    
                return _DoPost(url,  strParams);


           
        }

        public static string DoGet(string url, Dictionary<string, string> strParams)
        {
            
                return _DoGet( url, strParams);


            
        }

        public static string _DoPost(string url, Dictionary<string, string> strParams)
        {
            try
            {
               
                WebClient conn = new WebClient();

                // UploadValues accepts only this content type or none; any other value makes it
                // throw.
                conn.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                conn.Headers.Add("User-Agent", "tallavo-sdk-dotnet");
                conn.Headers.Add("Accept", "text/xml,text/javascript,text/html");


                //构造http请求的字符串部分
                System.Collections.Specialized.NameValueCollection stringParams = new System.Collections.Specialized.NameValueCollection();
                foreach (KeyValuePair<string, string> kv in strParams)
                {
                    string key = kv.Key;
                    string value = kv.Value.ToString();

                    stringParams.Add(key, value);
                }



                Byte[] data = conn.UploadValues(url, "POST", stringParams);

                String result = System.Text.Encoding.UTF8.GetString(data);
                return result;
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public static string _DoGet(string url, Dictionary<string, string> dics)
        {
            try
            {
                WebClient conn = new WebClient();

                conn.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                conn.Headers.Add("User-Agent", "tallavo-sdk-dotnet");
                conn.Headers.Add("Accept", "text/xml,text/javascript,text/html");

                // The '?' is appended unconditionally, so the URL passed in must not already carry
                // a query string.
                StringBuilder urlBuilder = new StringBuilder(url+"?"); 

                foreach (KeyValuePair<string, string> kv in dics)
                {
                    string key = kv.Key;
                    string value = kv.Value.ToString();

                    // Only values are URL-encoded as UTF-8, keys go in raw; {a: "x y"} appends
                    // "a=x+y&".
                    urlBuilder.Append(key).Append("=").Append(HttpUtility.UrlEncode(value, Encoding.UTF8) + "&");
                }
                
                // Drops the last character: the trailing '&', or with an empty dictionary the '?'
                // itself, leaving the bare URL.
                urlBuilder.Remove(urlBuilder.Length - 1,1);

 
                byte[] data = conn.DownloadData(urlBuilder.ToString ());
                String result = Encoding.UTF8.GetString(data);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
