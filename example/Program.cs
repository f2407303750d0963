// Does the COM client's part: Example host port user password provider value...
using System;
using System.Linq;
using KEdPlaacBD;

class Program
{
    static void Main(string[] args)
    {
        KEdPlaac server = new KEdPlaac();
        // Set_Appserver takes the host and the port as strings. The login and each later call on
        // server use that address.
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        // The login answers 1 when it is refused, as the tests show for an empty password. The
        // calls below need a logged-in session.
        if (login == 1)
            return;
        object owner = null;
        int errors;
        // Each argument after the provider becomes a one-column row, so the arguments a b give the
        // delta { {a}, {b} }.
        object delta = args.Skip(5).Select(value => (object)new object[] { value }).ToArray();
        server.AS_ApplyUpdates(args[4], delta, -1, out errors, ref owner);
        int count;
        object parameters = DBNull.Value;
        // A count of -1 with DBNull parameters asks for every row of the provider.
        object[] rows = (object[])server.AS_GetRecords(args[4], -1, out count, 0, null, ref parameters, ref owner);
        foreach (object[] row in rows)
            Console.WriteLine(string.Join(", ", row));
        Console.WriteLine("Rows: " + count);
        Console.WriteLine("Server date: " + server.BuscarFechaServidor());
        server.Dispose();
    }
}
