/*
 * Carries the service's error code and message from a failed call; the base constructor gets no
 * arguments, so Message holds the default exception text, not msg.
 */
using System;


namespace TallaVo.POP.OpenAPI
{
    public class TallaVoProxyException : Exception
    {
        private String m_Code;

        public String Code
        {
            get { return m_Code; }
            set { m_Code = value; }
        }
        private String m_Msg;

        public String Msg
        {
            get { return m_Msg; }
            set { m_Msg=value; }
        }

        public TallaVoProxyException(String code, String msg)
            : base(){
            m_Code = code;
            m_Msg = msg;
        }
    }
}
