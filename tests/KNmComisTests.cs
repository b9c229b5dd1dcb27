using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmComisBD;
using KNmComisBD.AppServer;
using Xunit;

/// <summary>
/// Each test hosts the stand-in service on a free loopback port and plays the COM client:
/// Set_Appserver, ProgramLogin, then the call.
/// </summary>
public class KNmComisTests : IDisposable
{
    /// <summary>
    /// Text expected in the COMException raised by a call that does not reconnect after its session
    /// was dropped.
    /// </summary>
    private const string Inactividad = "El tiempo de inactividad ha sido superado";
    private const string SinSesion = "La sesión no ha iniciado";
    private readonly string g_direccion;
    private ServiceHost g_host;
    private readonly KNmComis g_comis = new KNmComis();
    private object g_out;
    private object g_owner;
    /// <summary>
    /// Starts as DBNull.Value, so the shared lambdas also send a variant that KNmComis must
    /// normalise before sending.
    /// </summary>
    private object g_parametros = DBNull.Value;
    private string g_error;
    private int g_recs;

    public KNmComisTests()
    {
        // Port 0 lets the system pick a free port. The listener is stopped only so that the host
        // can bind that same port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        g_direccion = "net.tcp://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
        libre.Stop();
        g_host = Program.Abrir(g_direccion);
        g_comis.Set_Appserver(g_direccion, "KNmComisWCF");
    }

    public void Dispose()
    {
        // Abort ends the host at once, without waiting for open sessions to close.
        g_host.Abort();
    }

    private int Login(string usuario)
    {
        return g_comis.ProgramLogin(new object[] { usuario, "clave" }, out g_out, out g_error);
    }

    /// <summary>
    /// Drops every session: the host is aborted and opened again on the same address.
    /// </summary>
    private void Reiniciar()
    {
        // The service keeps the logged-in user per session, so a new host knows no user until
        // ProgramLogin is called again on the new session.
        g_host.Abort();
        g_host = Program.Abrir(g_direccion);
    }

    [Fact]
    public void ProgramLogin_AbreSesion()
    {
        Assert.Equal(0, Login("ADMIN"));
        Assert.Equal(new object[] { "ADMIN", "clave" }, (object[])g_out);
        Assert.Equal(1, Login(""));
        Assert.Equal("Usuario no válido", g_error);

        // With nothing listening, the login is expected to fail in transport: it returns 0, gives
        // 0 as the output data and puts the socket's "refused" text in the error, unlike the
        // refused user above, which gives 1.
        g_host.Abort();
        KNmComis sinServidor = new KNmComis();
        sinServidor.Set_Appserver(g_direccion, "KNmComisWCF");
        Assert.Equal(0, sinServidor.ProgramLogin(new object[] { "ADMIN" }, out g_out, out g_error));
        Assert.Equal(0, g_out);
        Assert.Contains("refused", g_error);
    }

    [Fact]
    public void LeeDatosDelProveedor()
    {
        Login("ADMIN");
        object parametros = new object[] { "A", 2 };
        // The service answers provider:command:params, with arrays in brackets and strings quoted.
        // RecsOut is the length of Params, so ["A",2] gives 2.
        Assert.Equal("dspEmp:SELECT * FROM EMP:[\"A\",2]", g_comis.AS_GetRecords("dspEmp", -1, out g_recs, 0, "SELECT * FROM EMP", ref parametros, ref g_owner));
        Assert.Equal(2, g_recs);
        g_owner = "dueño";
        Assert.Equal("dspEmp:\"dueño\"", g_comis.AS_GetParams("dspEmp", ref g_owner));
        Assert.Equal("dspCon:\"fila\":3", g_comis.AS_RowRequest("dspCon", "fila", 3, ref g_owner));
        Assert.Equal("dspCon:[\"dato\",7]", g_comis.AS_DataRequest("dspCon", new object[] { "dato", 7 }));
        // The service lists providers in the order it first saw them during the session, each only
        // once: dspEmp twice and dspCon twice give "dspEmp,dspCon".
        Assert.Equal("dspEmp,dspCon", g_comis.AS_GetProviderNames());
    }

    [Fact]
    public void EscribeDatosDelProveedor()
    {
        Login("ADMIN");
        int errores;
        // The service returns null, which is expected back as DBNull.Value.
        Assert.Equal(DBNull.Value, g_comis.AS_ApplyUpdates("dspEmp", "delta", -1, out errores, ref g_owner));
        Assert.Equal(0, errores);
        object parametros = "P1";
        g_owner = "antes";
        g_comis.AS_Execute("dspEmp", "DELETE FROM EMP", ref parametros, ref g_owner);
        // OwnerData comes back as the value the server built, DELETE FROM EMP:"P1":"antes",
        // replacing "antes".
        Assert.Equal("DELETE FROM EMP:\"P1\":\"antes\"", g_owner);
    }

    [Fact]
    public void LlamadasComunesLleganAlServidor()
    {
        Login("ADMIN");
        // The service prints each call to the console. That output is captured here, because the
        // void calls have no result to check.
        StringWriter salida = new StringWriter();
        TextWriter consola = Console.Out;
        Console.SetOut(salida);
        try
        {
            Assert.Equal(2, g_comis.Generic(new object[] { "NM", 1 }, out g_out));
            Assert.Equal(new object[] { "NM", 1 }, (object[])g_out);
            // Server and test share one clock, so a minute either way is ample.
            Assert.InRange(g_comis.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            g_comis.BuscarPathProgramaArreglo(new object[] { "KNM001" }, "p", "U", "ADMIN", out g_out);
            Assert.Equal(new object[] { "KNM001" }, (object[])g_out);
            Assert.Equal(3, g_comis.GenerarRMT(new object[] { 1, 2, 3 }));
            g_comis.ActualizarSalidas("KNM001");
            g_comis.AsignaEmpresa(new object[] { "EMP01" });
        }
        finally
        {
            // Restored in finally, so a failed assertion cannot leave the console redirected for
            // later tests.
            Console.SetOut(consola);
        }
        Assert.Contains("ActualizarSalidas(\"KNM001\")", salida.ToString());
        Assert.Contains("AsignaEmpresa([\"EMP01\"])", salida.ToString());
    }

    [Fact]
    public void OperacionesPersonalizadas()
    {
        Login("ADMIN");
        object[] entrada = { "SELECT 1", 5 };
        // Each of these calls echoes its input, and its result is the input length: two elements
        // give 2 and an empty error.
        Assert.Equal(2, g_comis.EjecutarSQL(entrada, out g_out, out g_error));
        Assert.Equal(entrada, (object[])g_out);
        Assert.Equal("", g_error);
        Assert.Equal(2, g_comis.DiviPol(entrada, out g_out, out g_error));
        Assert.Equal(entrada, (object[])g_out);
        Assert.Equal(2, g_comis.ActualizarNmContr(entrada, out g_out, out g_error));
        Assert.Equal(entrada, (object[])g_out);
        Assert.Equal(2, g_comis.ActulizaDependencia(entrada, out g_out, out g_error));
        Assert.Equal(entrada, (object[])g_out);
    }

    /// <summary>
    /// Calls expected to recover when the session is gone. All seven return a value, so they fit
    /// Func&lt;object&gt;.
    /// </summary>
    private Func<object>[] LlamadasQueReconectan()
    {
        return new Func<object>[]
        {
            () => g_comis.AS_ApplyUpdates("dspEmp", "delta", -1, out g_recs, ref g_owner),
            () => g_comis.AS_GetRecords("dspEmp", -1, out g_recs, 0, "SELECT 1", ref g_parametros, ref g_owner),
            () => g_comis.AS_DataRequest("dspEmp", DBNull.Value),
            () => g_comis.AS_GetProviderNames(),
            () => g_comis.AS_GetParams("dspEmp", ref g_owner),
            () => g_comis.AS_RowRequest("dspEmp", "fila", 1, ref g_owner),
            () => g_comis.EjecutarSQL(new object[] { "SELECT 1" }, out g_out, out g_error),
        };
    }

    /// <summary>
    /// Calls expected to fail with the inactivity message when the session is gone.
    /// </summary>
    private Action[] LlamadasSinReconexion()
    {
        return new Action[]
        {
            () => g_comis.Generic(DBNull.Value, out g_out),
            () => g_comis.BuscarFechaServidor(),
            () => g_comis.ActualizarSalidas("KNM001"),
            () => g_comis.BuscarPathProgramaArreglo(new object[] { "KNM001" }, "", "U", "ADMIN", out g_out),
            () => g_comis.GenerarRMT(new object[] { 1 }),
            () => g_comis.AsignaEmpresa(new object[] { "EMP01" }),
            () => g_comis.DiviPol(new object[] { 1 }, out g_out, out g_error),
            () => g_comis.ActualizarNmContr(new object[] { 1 }, out g_out, out g_error),
            () => g_comis.ActulizaDependencia(new object[] { 1 }, out g_out, out g_error),
        };
    }

    /// <summary>
    /// AS_Execute returns nothing and fits neither list. It is expected to fail after a restart,
    /// but without the inactivity message.
    /// </summary>
    private void Execute()
    {
        g_comis.AS_Execute("dspEmp", "DELETE", ref g_parametros, ref g_owner);
    }

    [Fact]
    public void ReconectaYVuelveAIniciarSesion()
    {
        Login("ADMIN");
        foreach (Func<object> llamada in LlamadasQueReconectan())
        {
            Reiniciar();
            Assert.NotNull(llamada());
        }
        Assert.Equal(new object[] { "SELECT 1" }, (object[])g_out);
    }

    [Fact]
    public void LoginRechazadoAlReconectar_LanzaCOMException()
    {
        // The refused empty user is the one expected to be used when the session is reopened.
        Login("");
        Reiniciar();
        COMException ex = Assert.Throws<COMException>(() => g_comis.EjecutarSQL(new object[] { "SELECT 1" }, out g_out, out g_error));
        // The text of the refused login is expected as the exception's message.
        Assert.Equal("Usuario no válido", ex.Message);
    }

    [Fact]
    public void FallaDelServidor_LlegaComoCOMException()
    {
        // No login was made, so every call meets the service's fault. The fault is expected as a
        // COMException whose message starts with the service's text.
        foreach (Func<object> llamada in LlamadasQueReconectan())
            Assert.StartsWith(SinSesion, Assert.Throws<COMException>(() => llamada()).Message);
        foreach (Action llamada in LlamadasSinReconexion())
            Assert.StartsWith(SinSesion, Assert.Throws<COMException>(llamada).Message);
        Assert.StartsWith(SinSesion, Assert.Throws<COMException>(() => Execute()).Message);
    }

    [Fact]
    public void LlamadasQueNoReconectan_LanzanCOMException()
    {
        foreach (Action llamada in LlamadasSinReconexion())
        {
            // Logged in again on each pass, since the previous pass left the session dropped.
            Login("ADMIN");
            Reiniciar();
            Assert.Contains(Inactividad, Assert.Throws<COMException>(llamada).Message);
        }
        Login("ADMIN");
        Reiniciar();
        Assert.DoesNotContain(Inactividad, Assert.Throws<COMException>(() => Execute()).Message);
    }

    [Fact]
    public void Dispose_CierraOAbortaElCanal()
    {
        Login("ADMIN");
        g_comis.Dispose();
        // After Dispose, a call is expected to fail with a message naming ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => g_comis.BuscarFechaServidor()).Message);

        // Set_Appserver makes the disposed object usable again.
        g_comis.Set_Appserver(g_direccion, "KNmComisWCF");
        Login("ADMIN");
        Reiniciar();
        // Generic does not reconnect, so its channel stays failed.
        Assert.Throws<COMException>(() => g_comis.Generic(DBNull.Value, out g_out));
        // Dispose is expected not to throw on a failed channel: any exception would fail the test.
        g_comis.Dispose();
    }

    [Fact]
    public void VariantesSeNormalizanAntesDeEnviarse()
    {
        Login("ADMIN");
        object parametros = DBNull.Value;
        // DBNull.Value arrives at the server as a one-element array holding "", and the ref
        // argument comes back as "".
        Assert.Equal("dspEmp:SELECT 1:[\"\"]", g_comis.AS_GetRecords("dspEmp", -1, out g_recs, 0, "SELECT 1", ref parametros, ref g_owner));
        Assert.Equal("", parametros);
        parametros = 5;
        // A single value 5 arrives as [5], so RecsOut is 1. A null command shows as nothing
        // between the colons.
        Assert.Equal("dspEmp::[5]", g_comis.AS_GetRecords("dspEmp", -1, out g_recs, 0, null, ref parametros, ref g_owner));
        Assert.Equal(1, g_recs);
        Assert.Equal("", parametros);
        Assert.Equal("dspEmp:[\"\"]", g_comis.AS_DataRequest("dspEmp", DBNull.Value));
        // Generic also turns DBNull.Value into [""], so its result, the array length, is 1.
        Assert.Equal(1, g_comis.Generic(DBNull.Value, out g_out));
        Assert.Equal(new object[] { "" }, (object[])g_out);
    }
}
