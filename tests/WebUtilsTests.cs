/*
 * Checks the exact bytes WebUtils puts on the wire, using LoopbackServer to capture each request:
 * the multipart layout when files are given, the url-encoded form when they are not, the query
 * string DoGet builds, and how TallavoUtils.getMimeType picks a content type from a file's first
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TallaVo.POP.OpenAPI.Utils;
using Xunit;

namespace TallaVo.POP.OpenAPI.Tests
{
    public class WebUtilsTests : IDisposable
    {
        private LoopbackServer server = new LoopbackServer();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void DoPostWithFilesSendsEachFileWithItsOwnBytes()
        {
            // A GUID file name keeps separate runs from touching the same file.
            String path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gif");
            File.WriteAllText(path, "GIF89a0123");
            server.Reply = "ok";

            String reply = WebUtils.DoPost(server.Url + "upload",
                new Dictionary<String, String> { { "a", "1" } },
                new Dictionary<String, FileItem> {
                    { "f1", new FileItem(path) },
                    { "f2", new FileItem("b.txt", Encoding.UTF8.GetBytes("hello")) } });
            File.Delete(path);

            String contentType = server.Headers["Content-Type"];
            // There is no space after the semicolon, and the boundary is everything after the
            // first equals sign.
            Assert.StartsWith("multipart/form-data;boundary=", contentType);
            String boundary = contentType.Substring(contentType.IndexOf('=') + 1);
            // Every part starts with CRLF and --boundary and has no space after the header colon;
            // text fields get text/plain, file parts also get a filename and a sniffed type, and
            // the body ends with --boundary-- and CRLF. The comparison is exact, so any byte of
            // spacing matters.
            String part = "\r\n--" + boundary + "\r\nContent-Disposition:form-data;name=\"";
            Assert.Equal(part + "a\"\r\nContent-Type:text/plain\r\n\r\n1"
                + part + "f1\";filename=\"" + Path.GetFileName(path) + "\"\r\nContent-Type:image/gif\r\n\r\nGIF89a0123"
                + part + "f2\";filename=\"b.txt\"\r\nContent-Type:application/octet-stream\r\n\r\nhello"
                + "\r\n--" + boundary + "--\r\n",
                Encoding.UTF8.GetString(server.Body));
            Assert.Equal("ok", reply);
        }

        [Fact]
        public void DoPostWithoutFilesSendsEncodedForm()
        {
            WebUtils.DoPost(server.Url + "form",
                new Dictionary<String, String> { { "name", "a b" }, { "city", "Zürich" } }, null);

            Assert.Equal("POST", server.Method);
            Assert.Equal("application/x-www-form-urlencoded", server.Headers["Content-Type"]);
            // Spaces become +, and non-ASCII characters become their UTF-8 bytes in lowercase hex:
            // ü is c3 bc, giving %c3%bc.
            Assert.Equal("name=a+b&city=Z%c3%bcrich", Encoding.ASCII.GetString(server.Body));
        }

        [Fact]
        public void DoGetAppendsEncodedValues()
        {
            server.Reply = "got";

            Assert.Equal("got", WebUtils.DoGet(server.Url + "get",
                new Dictionary<String, String> { { "k", "a&b c" }, { "k2", "v2" } }));
            // The ampersand inside the value is escaped to %26, so it is not read as a separator.
            Assert.Equal("/get?k=a%26b+c&k2=v2", server.RawUrl);

            // With no parameters no question mark is added.
            WebUtils.DoGet(server.Url + "get", new Dictionary<String, String>());
            Assert.Equal("/get", server.RawUrl);
        }

        /// <summary>
        /// Each matching sample is ten bytes, while the bare six-byte GIF header falls back to
        /// application/octet-stream, so length matters as well as the signature.
        /// </summary>
        [Theory]
        [InlineData("GIF89a\0\0\0\0", "image/gif")]
        [InlineData("\x89PNG\r\n\x1a\n\0\0", "image/png")]
        [InlineData("\xff\xd8\xff\xe0\0\x10JFIF", "image/jpeg")]
        [InlineData("BM\0\0\0\0\0\0\0\0", "image/bmp")]
        [InlineData("GIF89a", "application/octet-stream")]
        [InlineData("plain text", "application/octet-stream")]
        public void GetMimeTypeGuessesFromLeadingBytes(String bytes, String mimeType)
        {
            // Latin1 maps each character below 256 to a single byte, so escapes such as \x89 and
            // \xff arrive as those exact bytes.
            Assert.Equal(mimeType, TallavoUtils.getMimeType(Encoding.Latin1.GetBytes(bytes)));
        }
    }
}
