/*
 * Each test sets the body LoopbackServer will answer with, calls TallaVoProxy.Rest and then checks
 * both the parsed result and the request the server recorded. Together they cover a json reply
 * becoming a DataTable, an xml reply becoming an XmlDocument, error replies becoming
 * TallaVoProxyException in both formats, and an empty delivery list. The constructor and Dispose
 * give every test its own server and point the static RestUrl at it.
 */
using System;
using System.Data;
using System.Xml;
using Xunit;

namespace TallaVo.POP.OpenAPI.Tests
{
    public class TallaVoProxyTests : IDisposable
    {
        private LoopbackServer server = new LoopbackServer();

        public TallaVoProxyTests()
        {
            // server.Url already ends with a slash, so this yields a path of /open/rest.
            TallaVoProxy.RestUrl = server.Url + "open/rest";
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void JsonReplyGivesDeliveryTable()
        {
            server.Reply = "{\"deliver_response\":{\"delivers\":["
                + "{\"deliver_id\":\"D1\",\"status\":\"sent\"},"
                + "{\"deliver_id\":\"D2\",\"status\":\"signed\"}]}}";

            // The token "a&b c" checks escaping: the expected query carries it as a%26b+c.
            DataTable table = (DataTable)TallaVoProxy.Rest("tallavo.delivers.get", "a&b c", "json");

            // Columns follow the key order of the json records.
            Assert.Equal("deliver_id", table.Columns[0].ColumnName);
            Assert.Equal("status", table.Columns[1].ColumnName);
            Assert.Equal(2, table.Columns.Count);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("D2", table.Rows[1]["deliver_id"]);
            Assert.Equal("signed", table.Rows[1]["status"]);
            Assert.Equal("POST", server.Method);
            // Every parameter travels in the query string although the method is POST, in the
            // order method, access_token, v=2.0, format.
            Assert.Equal("/open/rest?method=tallavo.delivers.get&access_token=a%26b+c&v=2.0&format=json",
                server.RawUrl);
        }

        [Fact]
        public void XmlReplyGivesDocument()
        {
            server.Reply = "<deliver_response><delivers><deliver><deliver_id>D1</deliver_id></deliver></delivers></deliver_response>";

            XmlDocument doc = (XmlDocument)TallaVoProxy.Rest("tallavo.delivers.get", "t1", "xml");

            // The xml reply is returned unchanged as a document.
            Assert.Equal(server.Reply, doc.OuterXml);
            Assert.EndsWith("&format=xml", server.RawUrl);
        }

        [Fact]
        public void ErrorRepliesThrowWithCodeAndMsg()
        {
            // Both formats carry the same code and message: a json object with code and msg, or a
            // code_msg_response element.
            foreach (String[] reply in new[] {
                new[] { "json", "{\"code\":\"27\",\"msg\":\"Invalid access token\"}" },
                new[] { "xml", "<code_msg_response><code>27</code><msg>Invalid access token</msg></code_msg_response>" } })
            {
                server.Reply = reply[1];
                TallaVoProxyException ex = Assert.Throws<TallaVoProxyException>(
                    () => TallaVoProxy.Rest("tallavo.delivers.get", "bad", reply[0]));
                Assert.Equal("27", ex.Code);
                Assert.Equal("Invalid access token", ex.Msg);
            }

            // A reply whose code is "0" alongside data is not treated as an error; the table still
            // comes back.
            server.Reply = "{\"code\":\"0\",\"deliver_response\":{\"delivers\":[{\"deliver_id\":\"D1\"}]}}";
            DataTable table = (DataTable)TallaVoProxy.Rest("tallavo.delivers.get", "t1", "json");
            Assert.Equal("D1", table.Rows[0]["deliver_id"]);
        }

        [Fact]
        public void EmptyDeliversGiveEmptyTable()
        {
            server.Reply = "{\"deliver_response\":{\"delivers\":[]}}";

            DataTable table = (DataTable)TallaVoProxy.Rest("tallavo.delivers.get", "t1", "json");

            // With no records there is nothing to take column names from, so the table has neither
            // columns nor rows.
            Assert.Empty(table.Columns);
            Assert.Empty(table.Rows);
        }
    }
}
