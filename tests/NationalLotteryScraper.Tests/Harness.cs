using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Main writes to Console and to one shared log, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalLotteryScraper.Tests
{
    /// <summary>
    /// Serves pages by URL to the program through the runtime's proxy setting, keeps the program's
    /// configuration folder in a temporary folder, and captures what Main prints.
    /// </summary>
    public static class Harness
    {
        public const string LottoUrl = MainPage.MainUrl + "lotto_home/results.asp?type=1";
        public const string LottoPlusUrl = MainPage.MainUrl + "lotto_home/results.asp?type=2";
        public const string PowerBallUrl = MainPage.MainUrl + "powerball_home/results.asp";
        public const string VersionUrl = "http://updates.example/version.txt";

        /// <summary>
        /// Page text by URL; any other URL gets 404.
        /// </summary>
        public static Dictionary<string, string> Pages = new Dictionary<string, string>();

        public static readonly string MainFolder;

        static Harness()
        {
            // ApplicationData is empty when its folder does not exist, so it is made first.
            var configHome = Path.Combine(Path.GetTempPath(), "nls-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(configHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(configHome, true);
            var folders = new VersionCheck();
            folders.CreateAppDataFolders();
            MainFolder = folders.MainFolderName;

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            new Thread(() => { while (true) ServePage(listener.AcceptTcpClient()); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Answers one proxy request, "GET http://host/path HTTP/1.1", by its URL.
        /// </summary>
        static void ServePage(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string url = reader.ReadLine().Split(' ')[1];
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                string page;
                bool found = Pages.TryGetValue(url, out page);
                byte[] body = Encoding.UTF8.GetBytes(found ? page : "Not found");
                byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", found ? "200 OK" : "404 Not Found", body.Length));
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        /// The home page with the three game links, the three results pages, and version.txt when
        /// a version is given.
        /// </summary>
        public static void ServeSite(string version)
        {
            Pages = new Dictionary<string, string>
            {
                [MainPage.MainUrl] = "<a href=\"lotto_home/results.asp?type=1\">Lotto</a> <a href=\"lotto_home/results.asp?type=2\">Lotto Plus</a> <a href=\"powerball_home/results.asp\">PowerBall</a>",
                [LottoUrl] = LottoPage("3 11 19 27 35 43 49", 7, 2500),
                [LottoPlusUrl] = LottoPage("2 8 14 20 26 32 38", 7, 1500),
                [PowerBallUrl] = PowerBallPage("5 10 15 20 25", "9", 8),
            };
            if (version != null)
            {
                Pages[VersionUrl] = version;
            }
        }

        public static string LottoPage(string balls, int divisions, int winnersStep)
        {
            return ResultsPage(balls.Split(' ').Select(ball => "balls/ball_" + ball), "<td>Div   ", "R ", divisions, winnersStep);
        }

        public static string PowerBallPage(string balls, string powerBall, int divisions)
        {
            return ResultsPage(balls.Split(' ').Select(ball => "power_balls/ball_" + ball).Append("power_balls/power_" + powerBall), "<td>Div ", "", divisions, 3500);
        }

        /// <summary>
        /// Division n has (n - 1) * winnersStep winners, and a payout of (9 - n) hundred thousand
        /// and a half, with thousands commas.
        /// </summary>
        static string ResultsPage(IEnumerable<string> ballImages, string divisionHeading, string currency, int divisions, int winnersStep)
        {
            var page = new StringBuilder("<html><body>\n");
            foreach (var image in ballImages)
            {
                page.Append("<img src=\"images/" + image + ".gif\">\n");
            }

            for (int i = 1; i <= divisions; i++)
            {
                page.Append(string.Format("<tr>{0}{1}</td><td align=\"middle\">{2}</td><td align=\"right\">{3}{4},000.50&nbsp;</td></tr>\n", divisionHeading, i, (i - 1) * winnersStep, currency, (9 - i) * 100));
            }

            return page.Append("</body></html>").ToString();
        }

        public static string Run(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                MainClass.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }
    }

    /// <summary>
    /// A small SMTP listener on 127.0.0.1 that keeps the recipient and the text of each message,
    /// with a base64 body decoded.
    /// </summary>
    public sealed class SmtpListener : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public List<(string To, string Text)> Messages { get; } = new List<(string To, string Text)>();

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public SmtpListener()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (var client = _listener.AcceptTcpClient())
                        {
                            Converse(client.GetStream());
                        }
                    }
                }
                catch (SocketException)
                {
                    // Stopped by Dispose.
                }
            }) { IsBackground = true }.Start();
        }

        void Converse(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 localhost");
            string line, recipient = null;
            while ((line = reader.ReadLine()) != null)
            {
                string command = line.Split(' ')[0].ToUpperInvariant();
                if (command == "RCPT")
                {
                    recipient = line.Substring(line.IndexOf('<') + 1).TrimEnd('>');
                }

                if (command == "DATA")
                {
                    writer.WriteLine("354 End data with <CRLF>.<CRLF>");
                    var text = new StringBuilder();
                    while ((line = reader.ReadLine()) != ".")
                    {
                        text.Append(line + "\r\n");
                    }

                    // The program's body is base64 when a payout's currency symbol is not ASCII.
                    string message = text.ToString();
                    int bodyStart = message.IndexOf("\r\n\r\n") + 4;
                    if (message.Contains("Content-Transfer-Encoding: base64"))
                    {
                        message = message.Substring(0, bodyStart) + Encoding.UTF8.GetString(Convert.FromBase64String(message.Substring(bodyStart)));
                    }

                    Messages.Add((recipient, message));
                }

                if (command == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    return;
                }

                writer.WriteLine("250 OK");
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
