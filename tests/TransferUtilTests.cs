/*
 * Runs TransferUtil against a local HTTP server started by the UpdateServer fixture, which xUnit
 * creates once and shares across all tests in TransferUtilTests. Each test instance writes two
 * versions of one package into the served folder and deletes the report log afterwards. The tests
 * cover choosing the highest version, downloading a file, posting form data and sending a report
 * through the default proxy.
 */
using CommonUtil;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts stubs/update_server.py on a free port, serving a temporary folder.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        public readonly string Url;
        readonly Process process;

        public UpdateServer()
        {
            // Port 0 lets the system choose a free port, and the listener is stopped right away so
            // the script can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;
            // The script is expected to sit next to the test assembly.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update_server.py");
            process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" --port {port} \"{Folder}\"") { UseShellExecute = false });
            // Polls up to 100 times at 100 ms intervals, giving the server about ten seconds to
            // start accepting connections.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("the stand-in update server did not start");
        }

        public void Dispose()
        {
            // Waiting for the exit before deleting the folder ensures the server no longer runs
            // when its files are removed.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    public class TransferUtilTests : IClassFixture<UpdateServer>, IDisposable
    {
        readonly UpdateServer server;
        readonly string log;

        public TransferUtilTests(UpdateServer server)
        {
            this.server = server;
            // The server writes report request bodies to this file in the served folder, and the
            // tests read it back.
            log = Path.Combine(server.Folder, "flashReports.log");
            // The newer build must win by numeric comparison of version parts: 1.10.0 beats 1.2.0
            // because 10 > 2, while a plain string comparison would choose 1.2.0.
            File.WriteAllText(Path.Combine(server.Folder, "tlpc_win10_x64_1.2.0.zip"), "old package");
            File.WriteAllText(Path.Combine(server.Folder, "tlpc_win10_x64_1.10.0.zip"), "new package");
        }

        public void Dispose()
        {
            File.Delete(log);
        }

        static Dictionary<string, object> Tool(string winOs)
        {
            return new Dictionary<string, object> { { "toolType", "tlpc" }, { "winOs", winOs }, { "x86X64", "x64" } };
        }

        [Fact]
        public void GetResponseDtoGivesTheHighestVersionOrCodeOneWhenNoneFits()
        {
            ResponseDto found = TransferUtil.GetResponseDto(server.Url + "/api/windows/tool", Tool("win10"));
            Assert.Equal("0", found.code);
            Assert.Equal("tlpc_win10_x64_1.10.0.zip", found.data.toolName);
            Assert.Equal(server.Url + "/resources/tool/tlpc_win10_x64_1.10.0.zip", found.data.toolUrl);
            Assert.Equal("1.10.0", found.data.toolVersion);
            // The size is the byte length of the file contents "new package", which has 11
            // characters.
            Assert.Equal(11, found.data.packageSize);

            // No file matches win7, so the server answers with code "1" and no data, which Program
            // treats as a failed lookup.
            ResponseDto none = TransferUtil.GetResponseDto(server.Url + "/api/windows/tool", Tool("win7"));
            Assert.Equal("1", none.code);
            Assert.Null(none.data);
        }

        [Fact]
        public void DownloadSavesTheServedFileAndIsFalseWhenTheUrlFails()
        {
            string target = Directory.CreateDirectory(Path.Combine(server.Folder, "download")).FullName;

            Assert.True(TransferUtil.Download(server.Url + "/resources/tool/tlpc_win10_x64_1.2.0.zip", target, "package.zip"));
            Assert.Equal("old package", File.ReadAllText(Path.Combine(target, "package.zip")));
            // The next line opens the file with FileMode.Open, so it also requires that the failed
            // download left missing.zip on disk.
            Assert.False(TransferUtil.Download(server.Url + "/resources/tool/missing.zip", target, "missing.zip"));
            // the failed download has let go of its file
            new FileStream(Path.Combine(target, "missing.zip"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void PostSendsTheParamsAsAFormBody()
        {
            string answer = TransferUtil.Post(server.Url + "/api/windows/flashReport", new Dictionary<string, object> { { "k1", "v1" }, { "k2", "v2" } });

            Assert.Contains("\"success\"", answer);
            // The pairs are joined in dictionary order, and the server adds a newline after each
            // body it logs.
            Assert.Equal("k1=v1&k2=v2\n", File.ReadAllText(log));
        }

        [Fact]
        public void UploadReportGoesThroughTheDefaultProxy()
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // With the proxy set to the fixture server, any HTTP request UploadReport makes goes
            // to that server whatever its target host; the finally block restores the old proxy
            // for the other tests.
            WebRequest.DefaultWebProxy = new WebProxy(server.Url);
            try
            {
                new TransferUtil().UploadReport();
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
            // A single newline means the server logged one request that had an empty body.
            Assert.Equal("\n", File.ReadAllText(log));
        }
    }
}
