/*
 * Posts to a URL with an empty body and loads the XML reply into an XmlDocument, which Query
 * returns as is unless the reply is an error. Post closes the stream and response in finally.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;

namespace TallaVo.POP.OpenAPI.Helper
{
    class XmlHelper : IHelper
    {
        

        public XmlDocument Post(string url)
        {
            WebResponse response = null;
            Stream responseStream = null;
            XmlDocument doc = null;

            try
            {
                //发送请求并获取相应回应数据
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "POST";
                response = httpRequest.GetResponse();
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                responseStream = response.GetResponseStream();
                using (XmlReader oReader = XmlReader.Create(responseStream))
                {
                    doc = new XmlDocument();
                    doc.Load(oReader);
                }
                return doc; 
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (responseStream != null) responseStream.Close();
                if (response != null) response.Close();
                
            }                          

        }

        public Object Query(String url)
        {
            XmlDocument query = Post(url);
            // A relative path from the document matches only a root element named
            // code_msg_response, so an error element nested deeper is not detected.
            XmlNodeList code_msg = query.SelectNodes("code_msg_response");
            if (code_msg.Count != 0)
            {
                XmlNodeList code = code_msg[0].SelectNodes("code");
                XmlNodeList msg = code_msg[0].SelectNodes("msg");
                // If code or msg is missing, indexing the empty list yields null and InnerText
                // throws NullReferenceException.
                throw new TallaVoProxyException(code[0].InnerText, msg[0].InnerText);
            }

            return query;
        }

       
    }
}
