/*
 * Contract for helpers that post to a URL and return the parsed reply.
 */
using TallaVo.POP.OpenAPI;
using System;

namespace TallaVo.POP.OpenAPI.Helper
{
    interface IHelper
    {
        object Query(String url);
    }
}
