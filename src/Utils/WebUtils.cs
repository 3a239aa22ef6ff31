/*
 * Static front end that forwards to TallaVoProxy, using the multipart upload only when at least
 * one file is given and the URL-encoded form post otherwise.
 */
using TallaVo.POP.OpenAPI;
using System;
using System.Collections.Generic;

namespace TallaVo.POP.OpenAPI.Utils
{
    public class WebUtils
    {
        public static String DoPost(String url, Dictionary<String, String> strParams, Dictionary<String, FileItem> fileParams)
        {
            if ((fileParams == null || fileParams.Count == 0))
            {
                return TallaVoProxy.DoPost(url, strParams);
            }
            else
            {
                return TallaVoProxy.DoPost(url, strParams, fileParams);
            }
        }

        public static String DoPost(String url, Dictionary<String, String> strParams)
        {
            return TallaVoProxy.DoPost(url, strParams);
        }

        /// <summary>
        /// The fields travel in the query string, built by TallaVoProxy._DoGet.
        /// </summary>
        public static String DoGet(String url, Dictionary<String, String> strParams)
        {
             return TallaVoProxy.DoGet(url, strParams);
        }
    }
}
