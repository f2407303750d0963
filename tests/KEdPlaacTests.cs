/*
 * Exercises each KEdPlaac call against the in-memory application server, which runs in this
 * process on a free loopback port; one test starts and restarts its own server on another port.
 * Connect points a new client at a port and records it, so that Dispose, which xUnit runs after
 * each test, closes every client. Login adds a successful login, which the server requires before
 * any other call. Store and Records wrap AS_ApplyUpdates and AS_GetRecords with rows shaped [key,
 * "row key"], so expected results are built with Row. Server tables are static and outlive each
 * test, so each test uses its own provider name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEdPlaacBD;
using Xunit;

public class KEdPlaacTests : IDisposable
{
    /// <summary>
    /// Reading Port runs the type initializer, which also starts Host after FreePort. The shared
    /// server is therefore listening before the first Login.
    /// </summary>
    static readonly int Port = FreePort();
    static readonly ServiceHost Host = AppServer.AppServer.Start(Port);
    // Each client is a session of the stand-in, which serves only so many at a time.
    readonly List<KEdPlaac> clients = new List<KEdPlaac>();

    public void Dispose()
    {
        clients.ForEach(client => client.Dispose());
    }

    static int FreePort()
    {
        // Port 0 lets the system choose a free port. The listener is stopped at once so the server
        // can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    KEdPlaac Connect(int port)
    {
        KEdPlaac client = new KEdPlaac();
        client.Set_Appserver("localhost", port.ToString());
        clients.Add(client);
        return client;
    }

    KEdPlaac Login(int port)
    {
        KEdPlaac client = Connect(port);
        object dataOut;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave1" }, out dataOut, out error));
        return client;
    }

    KEdPlaac Login() { return Login(Port); }

    // Stores one row [key, "row key"] per key.
    static void Store(KEdPlaac client, string provider, params object[] keys)
    {
        int errors;
        object owner = null;
        // The keys 1 and 2 give the delta { {1, "row 1"}, {2, "row 2"} }.
        object delta = Array.ConvertAll(keys, key => (object)Row(key));
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, delta, -1, out errors, ref owner));
        Assert.Equal(0, errors);
    }

    static object[] Row(object key) { return new object[] { key, "row " + key }; }

    static object[] Records(KEdPlaac client, string provider, object parameters, out int count)
    {
        object owner = null;
        object[] rows = (object[])client.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref owner);
        // Whatever parameters were passed, the test expects them to come back as an empty string.
        Assert.Equal("", parameters);
        return rows;
    }

    // 1
    [Fact]
    public void SetAppserverReachesTheService()
    {
        KEdPlaac client = Connect(Port);
        // The stand-in refuses calls before the login: its fault shows the call reached it.
        Assert.Contains("not logged in", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
    }

    // 2
    [Fact]
    public void ProgramLoginReturnsTheServersAnswer()
    {
        KEdPlaac client = Connect(Port);
        object dataOut;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave1" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        // An empty password is refused with 1 and the server's error text.
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("User and password are required", error);
    }

    // 3, and how Params reaches the server
    [Fact]
    public void GetRecordsWrapsParams()
    {
        KEdPlaac client = Login();
        // The keys 1, 2, 1 store three rows, keeping the duplicate, because the server appends
        // each delta.
        Store(client, "GetRecords", 1, 2, 1);
        int count;
        Assert.Equal(new object[] { Row(1), Row(2), Row(1) }, Records(client, "GetRecords", DBNull.Value, out count));
        Assert.Equal(3, count);
        // A single value filters on the first column, so 2 gives only Row(2).
        Assert.Equal(new object[] { Row(2) }, Records(client, "GetRecords", 2, out count));
        // An array is taken as the parameter list itself, and only its first element filters: { 1,
        // 2 } gives both rows keyed 1, a count of 2.
        Assert.Equal(new object[] { Row(1), Row(1) }, Records(client, "GetRecords", new object[] { 1, 2 }, out count));
        Assert.Equal(2, count);
    }

    // 4
    [Fact]
    public void ApplyUpdatesStoresTheRows()
    {
        KEdPlaac client = Login();
        Store(client, "ApplyUpdates", 1, 2);
        object rows;
        string error;
        // Reading the table back with SQL shows the rows in the order they were stored.
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT * FROM ApplyUpdates" }, out rows, out error));
        Assert.Equal(new object[] { Row(1), Row(2) }, rows);
    }

    // 5
    [Fact]
    public void DataRequestAnswersTheData()
    {
        KEdPlaac client = Login();
        Store(client, "DataRequest", 1, 2, 3, "");
        Assert.Equal(new object[] { Row(1), Row(3) }, client.AS_DataRequest("DataRequest", new object[] { 1, 3 }));
        // DBNull.Value as Data matches only the row keyed by the empty string. A plain value such
        // as 1 raises InvalidCastException, not the COMException that server faults give.
        Assert.Equal(new object[] { Row("") }, client.AS_DataRequest("DataRequest", DBNull.Value));
        Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("DataRequest", 1));
    }

    // 6 and 15
    [Fact]
    public void ProviderNamesAreTheAssignedCompanys()
    {
        KEdPlaac client = Login();
        // Providers belong to the session's company, so this test's tables start empty under its
        // own company name.
        client.AsignaEmpresa(new object[] { "Names" });
        Store(client, "A", 1);
        Store(client, "B", 2);
        Assert.Equal("A,B", client.AS_GetProviderNames());
        client.AsignaEmpresa(new object[] { "Other names" });
        // A company with no providers answers an empty string.
        Assert.Equal("", client.AS_GetProviderNames());
        client.AsignaEmpresa(new object[] { "Names" });
        int count;
        // Switching back finds B's row again, because each company's tables stay in server memory.
        Assert.Equal(new object[] { Row(2) }, Records(client, "B", DBNull.Value, out count));
    }

    // 7 and 9
    [Fact]
    public void ExecuteGivesTheProviderItsParams()
    {
        KEdPlaac client = Login();
        object owner = null;
        // Before any AS_Execute, the provider has no parameters and the answer is null.
        Assert.Null(client.AS_GetParams("Execute", ref owner));
        object parameters = new object[] { 1, "dos" };
        client.AS_Execute("Execute", "UPDATE", ref parameters, ref owner);
        // AS_Execute keeps the parameters under the provider name, and AS_GetParams returns them.
        Assert.Equal(new object[] { 1, "dos" }, client.AS_GetParams("Execute", ref owner));
    }

    // 8
    [Fact]
    public void RowRequestAnswersTheRow()
    {
        KEdPlaac client = Login();
        Store(client, "RowRequest", 1, 2);
        object owner = null;
        // The row is found by its first column.
        Assert.Equal(Row(2), client.AS_RowRequest("RowRequest", 2, 0, ref owner));
    }

    // 10
    [Fact]
    public void GenericAnswersResultAndData()
    {
        KEdPlaac client = Login();
        object dataOut;
        Assert.Equal(2, client.Generic(new object[] { "a", 2 }, out dataOut));
        Assert.Equal(new object[] { "a", 2 }, dataOut);
        // DBNull.Value is answered with 1. A plain string is refused with InvalidCastException.
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Throws<InvalidCastException>(() => client.Generic("a", out dataOut));
    }

    // 11
    [Fact]
    public void BuscarFechaServidorIsTheServersClock()
    {
        // The server runs in this process, so its clock must be within five seconds of the test's.
        Assert.InRange(Login().BuscarFechaServidor(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
    }

    // 12
    [Fact]
    public void ActualizarSalidasRecordsTheProgram()
    {
        Login().ActualizarSalidas("Salidas1");
        // Salidas is a static list of the in-process server, so the test reads it directly.
        Assert.Contains("Salidas1", AppServer.AppServer.Salidas);
    }

    // 13
    [Fact]
    public void BuscarPathProgramaArregloAnswersOnePathEach()
    {
        object paths;
        Login().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "C:\\bin", "A", "ana", out paths);
        // Each program code is joined to the folder with a backslash and gets ".exe".
        Assert.Equal(new object[] { "C:\\bin\\P1.exe", "C:\\bin\\P2.exe" }, paths);
    }

    // 14
    [Fact]
    public void GenerarRMTAnswersTheCount()
    {
        KEdPlaac client = Login();
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        // Unlike Generic, a non-array argument here is expected to fail with COMException.
        Assert.Throws<COMException>(() => client.GenerarRMT(1));
    }

    // 16
    [Fact]
    public void EjecutarSQLAnswersRowsOrError()
    {
        KEdPlaac client = Login();
        Store(client, "Sql", 1);
        object rows;
        string error;
        // The statement is matched without regard to case, so lowercase SELECT works.
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select * from Sql" }, out rows, out error));
        Assert.Equal(new object[] { Row(1) }, rows);
        // Any other statement gives 1 and an error that quotes it.
        Assert.Equal(1, client.EjecutarSQL(new object[] { "DELETE FROM Sql" }, out rows, out error));
        Assert.Contains("DELETE FROM Sql", error);
    }

    // 17, 9 (no reconnect) and 2 (a lost connection)
    [Fact]
    public void ALostConnectionIsRebuiltOnce()
    {
        // A separate server lets this test close and restart it without touching the shared host.
        int port = FreePort();
        ServiceHost host = AppServer.AppServer.Start(port);
        KEdPlaac client = Login(port);
        KEdPlaac executer = Login(port);
        KEdPlaac loginAgain = Login(port);
        Store(client, "Restart", 1);
        host.Close();
        // The new host binds the same port. Row 1 is still there because the server's tables are
        // static in this process.
        host = AppServer.AppServer.Start(port);
        try
        {
            int count;
            Assert.Equal(new object[] { Row(1) }, Records(client, "Restart", DBNull.Value, out count));
            object parameters = null, owner = null;
            // AS_Execute after the restart is expected to fail rather than reconnect.
            Assert.Throws<COMException>(() => executer.AS_Execute("Restart", "", ref parameters, ref owner));
            object dataOut;
            string error;
            Assert.Equal(0, loginAgain.ProgramLogin(new object[] { "ana", "clave1" }, out dataOut, out error));
            // After the restart, ProgramLogin is expected to give 0 with dataOut 0 and a non-empty
            // error.
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
        finally
        {
            // Closing in finally frees the port even when an assertion fails.
            host.Close();
        }
    }

    // 18
    [Fact]
    public void DisposeClosesTheChannel()
    {
        // Disposing a client that never connected must not throw.
        new KEdPlaac().Dispose();
        KEdPlaac client = Login();
        client.Dispose();
        // Any call after Dispose fails with COMException.
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }

    [Fact]
    public void AFaultReachesTheClientWithItsText()
    {
        int count;
        // The server's fault text reaches the client inside the COMException message.
        Assert.Contains("Unknown provider Nowhere", Assert.Throws<COMException>(() => Records(Login(), "Nowhere", DBNull.Value, out count)).Message);
    }
}
