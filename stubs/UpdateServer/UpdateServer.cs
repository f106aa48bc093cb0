// Stand-in for the game's update server, which can't be had here: an HTTP server on 127.0.0.1 that
// serves the files of a folder by the request's path, also when it is asked as a proxy (an absolute URL
// in the request line), so that http_proxy points the game's fixed URLs at this machine.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class UpdateServer
{
    /// <summary>Serves the folder on the port (0: any free one) and returns the port.</summary>
    public static int Start(string folder, int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client, folder));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Serve(TcpClient client, string folder)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string target = request.Length > 1 ? request[1] : "/";
            string path = Uri.TryCreate(target, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : target;
            string file = Path.Combine(folder, Uri.UnescapeDataString(path).TrimStart('/'));
            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
            string status = File.Exists(file) ? "200 OK" : "404 Not Found";
            Console.WriteLine($"{request[0]} {target} {status}");
            byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }

    static void Main(string[] args)
    {
        int port = Start(args.Length > 0 ? args[0] : ".", args.Length > 1 ? int.Parse(args[1]) : 8080);
        Console.WriteLine($"serving {Path.GetFullPath(args.Length > 0 ? args[0] : ".")} on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }
}
