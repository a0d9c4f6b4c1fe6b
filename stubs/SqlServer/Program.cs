// Stand-in for SQL Server: listens on 127.0.0.1 and speaks TDS 7.4 to SqlClient, running every
// statement in SQLite. Usage: SqlServer <port> <schema.sql> [data.sql ...]
using System.Net;
using System.Net.Sockets;

var engine = new SqlServer.Engine();
foreach (var file in args.Skip(1)) engine.LoadFile(file);
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args.Length > 0 ? args[0] : "14330"));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new SqlServer.TdsSession(client, engine).Run()) { IsBackground = true }.Start();
}
