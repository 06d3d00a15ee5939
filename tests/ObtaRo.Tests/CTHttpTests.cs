/*
 * Checks the activation form post against a local activation server and against throwaway
 * listeners that send fixed replies. A shared helper builds the form, including up to five licence
 * IDs from the product info. Each case then asserts the integer result code that PostForm returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ObtaRo;
using PelriZo;
using Xunit;

namespace ObtaRo.Tests
{
    /// <summary>
    /// CTHttp keeps its request state in static fields, so these tests stay in one class and run one at a time.
    /// </summary>
    public class CTHttpTests
    {
        private static int FreePort()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        /// <summary>
        /// The form as PageRequest.ActivateKey builds it; the key, email, MAC address and VSN that MainWindow
        /// holds are given here.
        /// </summary>
        private static int Post(string AUri, out CTHttp.PelriZoResponse AResponse)
        {
            // Licence IDs beyond those in the product info are sent as empty strings, so all five
            // fields are always filled.
            CTHttp.PelriZoData actData;
            actData.strEmailAddress = "user@example.com";
            actData.strActivationKey = "ABCDE-FGHIJ-KLMNO-PQRST";
            actData.strProductID = ProdInfo.GetProdIDStr();
            actData.strLicenceID1 = ProdInfo.IHLicenses[0];
            actData.strLicenceID2 = (ProdInfo.IHLicenses.Length > 1) ? ProdInfo.IHLicenses[1] : "";
            actData.strLicenceID3 = (ProdInfo.IHLicenses.Length > 2) ? ProdInfo.IHLicenses[2] : "";
            actData.strLicenceID4 = (ProdInfo.IHLicenses.Length > 3) ? ProdInfo.IHLicenses[3] : "";
            actData.strLicenceID5 = (ProdInfo.IHLicenses.Length > 4) ? ProdInfo.IHLicenses[4] : "";
            actData.strProtectionID1 = "00-11-22-AA-BB-CC";
            actData.strProtectionID2 = "A1B2C3D";
            AResponse = new CTHttp.PelriZoResponse();
            // Only the result code and the parsed response are used; the raw reply and the
            // exception text are dropped.
            return new CTHttp().PostForm(AUri, actData, ref AResponse, out string strRawResponse, out string strErrExceptionMsg);
        }

        [Fact]
        public void ActivationIsRefusedAsInvalidKeyWithoutLicenceKey()
        {
            int port = FreePort();
            // The key in the form is not one the server grants, so it answers with an invalid-key
            // result and no licence keys.
            HttpListener server = ActivationServer.Program.Start(port);
            try
            {
                int result = Post("http://127.0.0.1:" + port + "/swact/act", out CTHttp.PelriZoResponse response);

                Assert.Equal(2, result);                                 // ActivationResult.InvalidKey
                Assert.Equal("", response.strLicenceKey1 + response.strLicenceKey2 + response.strLicenceKey3
                    + response.strLicenceKey4 + response.strLicenceKey5);
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// AReply is what a test-local listener answers; null means nothing listens on the port. The codes are
        /// ActivationResult's ConnectionError, InvalidResponse, InvalidErrorCode, InsufficientPermision, UnknownError.
        /// </summary>
        [Theory]
        [InlineData("http://127.0.0.1:{0}/", null, -2)]
        [InlineData("http://127.0.0.1:{0}/", "this is not XML", -3)]
        [InlineData("http://127.0.0.1:{0}/", "<response><err>two</err></response>", -4)]
        [InlineData("not a uri", null, -5)]
        [InlineData("http://127.0.0.1:{0}/", "<response><lkey id=\"1\">0AFF</lkey></response>", -1)]
        public void PostFormErrorPathsGiveTheirCodes(string AUri, string AReply, int AExpected)
        {
            // {0} becomes a free port. "not a uri" has no placeholder, so it passes through
            // unchanged and fails before any connection.
            string uri = String.Format(AUri, FreePort());
            HttpListener listener = new HttpListener();
            // With no reply given, nothing is started, so the post finds no listener.
            if (AReply != null)
            {
                listener.Prefixes.Add(uri);
                listener.Start();
                // The listener answers one request with the fixed body and closes the response.
                listener.BeginGetContext(ar =>
                {
                    HttpListenerContext context = listener.EndGetContext(ar);
                    byte[] bytes = Encoding.UTF8.GetBytes(AReply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }, null);
            }
            try
            {
                // A non-numeric error code and a reply without any error element each map to their
                // own code.
                Assert.Equal(AExpected, Post(uri, out CTHttp.PelriZoResponse response));
            }
            finally
            {
                // Close runs whether or not the listener was started.
                listener.Close();
            }
        }
    }
}
