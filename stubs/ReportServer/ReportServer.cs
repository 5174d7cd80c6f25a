// Stands in for the report server (POST /SendReport) and the remote config server (GET /Config.json); takes proxy-form requests.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class ReportServer {
    private static readonly Encoding Bytes = Encoding.Latin1; // one char per byte, so bodies round-trip
    private readonly TcpListener listener;
    private readonly string reportsDir, configFile;
    private Task accepting;

    public ReportServer(int port, string reportsDir, string configFile) {
        listener = new TcpListener(IPAddress.Loopback, port); // port 0: a free one
        this.reportsDir = reportsDir;
        this.configFile = configFile;
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public ReportServer Start() {
        listener.Start();
        accepting = AcceptLoop();
        return this;
    }

    public static void Main(string[] args) {
        int port = 8099;
        string reports = "reports", config = null;
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--reports") reports = args[i + 1];
            else if (args[i] == "--config") config = args[i + 1];
        }
        ReportServer server = new ReportServer(port, reports, config).Start();
        Console.WriteLine($"Report server on http://127.0.0.1:{server.Port} (reports: {Path.GetFullPath(reports)}, config: {config ?? "none"})");
        server.accepting.Wait();
    }

    private async Task AcceptLoop() {
        while (true) {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client) {
        using (client) {
            NetworkStream stream = client.GetStream();
            string[] head = ReadHead(stream).Split("\r\n");
            string[] request = head[0].Split(' ');
            string path = request[1].StartsWith("http") ? new Uri(request[1]).AbsolutePath : request[1].Split('?')[0];
            string contentType = "";
            int length = 0;
            foreach (string line in head) {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                if (name == "content-length") length = int.Parse(value);
                else if (name == "content-type") contentType = value;
            }
            byte[] body = new byte[length];
            stream.ReadExactly(body, 0, length);

            int status = 404;
            string type = "text/plain", reply = "Not Found";
            if (request[0] == "POST" && path == "/SendReport") {
                string saved = SaveReport(contentType, body);
                status = saved != null ? 200 : 400;
                reply = saved != null ? "OK" : "No report";
            } else if (request[0] == "GET" && path == "/Config.json" && File.Exists(configFile)) {
                status = 200;
                type = "application/json";
                reply = File.ReadAllText(configFile);
            }
            Console.WriteLine($"[ReportServer] {request[0]} {path} -> {status}");
            byte[] content = Encoding.UTF8.GetBytes(reply);
            string response = $"HTTP/1.1 {status} {(status == 200 ? "OK" : status == 400 ? "Bad Request" : "Not Found")}\r\n" +
                $"Content-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n";
            stream.Write(Bytes.GetBytes(response));
            stream.Write(content);
        }
    }

    private static string ReadHead(Stream stream) {
        StringBuilder head = new StringBuilder();
        while (!head.ToString().EndsWith("\r\n\r\n")) {
            int b = stream.ReadByte();
            if (b < 0) break;
            head.Append((char)b);
        }
        return head.ToString();
    }

    // Stores the multipart part named "report" as <n>-<file name> in the reports folder; null when there is none.
    private string SaveReport(string contentType, byte[] body) {
        Match boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
        if (!boundary.Success) return null;
        foreach (string part in Bytes.GetString(body).Split("--" + boundary.Groups[1].Value)) {
            int end = part.IndexOf("\r\n\r\n");
            if (end < 0 || !Regex.IsMatch(part.Substring(0, end), "name=\"?report\"?(;|\r|$)")) continue;
            Match file = Regex.Match(part.Substring(0, end), "filename=\"?([^\";\r]+)\"?");
            string data = part.Substring(end + 4);
            data = data.EndsWith("\r\n") ? data.Substring(0, data.Length - 2) : data;
            Directory.CreateDirectory(reportsDir);
            string saved = Path.Combine(reportsDir, $"{Directory.GetFiles(reportsDir).Length + 1:D4}-{(file.Success ? Path.GetFileName(file.Groups[1].Value) : "report.txt")}");
            File.WriteAllBytes(saved, Bytes.GetBytes(data));
            return saved;
        }
        return null;
    }
}
