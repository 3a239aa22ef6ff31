/*
 * Guesses an image type from a file's leading bytes and maps it to a MIME type, falling back to
 * application/octet-stream when nothing matches.
 */
using System;


namespace TallaVo.POP.OpenAPI.Utils
{
    public class TallavoUtils
    {
        private TallavoUtils() { }

        public static String getFileSuffix(byte[] bytes)
        {
            // Fewer than ten bytes returns null because the JPG check reads up to index 9, so even
            // a tiny GIF or BMP is reported as unknown.
            if (bytes == null || bytes.Length < 10)
            {
                return null;
            }

            // Checks run in order and the first match wins; PNG is matched at offsets 1 to 3 and
            // JPG by the letters JFIF at offsets 6 to 9.
            if (bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'F')
            {
                return "GIF";
            }
            else if (bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                return "PNG";
            }
            else if (bytes[6] == 'J' && bytes[7] == 'F' && bytes[8] == 'I' && bytes[9] == 'F')
            {
                return "JPG";
            }
            else if (bytes[0] == 'B' && bytes[1] == 'M')
            {
                return "BMP";
            }
            else
            {
                return null;
            }
        }

        public static String getMimeType(byte[] bytes)
        {
            String suffix = getFileSuffix(bytes);

            // Comparing from the literal side lets a null suffix fall through to the default
            // without throwing.
            if ("JPG".Equals(suffix))
            {
                return "image/jpeg";
            }
            else if ("GIF".Equals(suffix))
            {
                return "image/gif";
            }
            else if ("PNG".Equals(suffix))
            {
                return "image/png";
            }
            else if ("BMP".Equals(suffix))
            {
                return "image/bmp";
            }
            else
            {
                return "application/octet-stream";
            }

        }
    }
}
