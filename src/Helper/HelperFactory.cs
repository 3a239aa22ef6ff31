/*
 * Keeps one lazily created factory under a lock and maps a format name to the helper that posts a
 * request URL and parses the reply in that format.
 */
using System;

namespace TallaVo.POP.OpenAPI.Helper
{
    class HelperFactory
    {
        private static HelperFactory m_Instance = null;
        private static readonly object lockObject = new object();

        private HelperFactory() { }

        public static HelperFactory GetInstance()
        {
            if (m_Instance == null)
            {
                lock (lockObject)
                {
                    // Checked again inside the lock so that threads that passed the first check
                    // together create only one instance.
                    if (m_Instance == null)
                    {
                        m_Instance = new HelperFactory();
                    }
                }
            }
            return m_Instance;
        }

        public IHelper GetHelperImpl(String format)
        {
            
            // Matching is exact and case-sensitive, so "JSON" or any other value falls through to
            // null.
            switch (format)
            {
                case "json":
                    return new JsonHelper();

                case "xml":
                    return new XmlHelper();

            }
            return null;
        }
    }
}
