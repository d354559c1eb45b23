// Stands in for Microsoft SQL Server: a TDS server on 127.0.0.1 (--port, 1433 unless told) whose databases are
// SQLite files in --data, after running the --init scripts once.
using System.Net;
using System.Net.Sockets;

namespace SqlServer;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string data = "sqldata";
        var inits = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[++i]); break;
                case "--data": data = args[++i]; break;
                case "--init": inits.Add(args[++i]); break;
                default:
                    Console.Error.WriteLine("usage: SqlServer [--port 1433] [--data <folder>] [--init <file.sql>]...");
                    return 2;
            }
        }
        var dbs = new Databases(Path.GetFullPath(data));
        foreach (var file in inits)
        {
            using var session = new Session(dbs, 0, "sa");
            session.Open("master", new Tokens());
            foreach (var batch in TSql.Batches(File.ReadAllText(file)))
                session.RunBatch(batch, new Tokens());
            Console.WriteLine($"ran {file}");
        }
        // Only the loopback address is bound, so other machines cannot connect, unlike SQL Server,
        // which can take TCP clients from the network.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"listening on 127.0.0.1:{port}, data in {Path.GetFullPath(data)}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(new TdsConnection(client, dbs).Run) { IsBackground = true }.Start();
        }
    }
}
