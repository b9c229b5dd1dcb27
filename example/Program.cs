// Plays the COM client: creates KNmComis, opens a session and prints what a few calls answer.
// Arguments: base address, service name, user, password.
using System;
using KNmComisBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmComis comis = new KNmComis();
            comis.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = comis.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // A refused login returns 1; a transport failure returns 0 with the error text.
            if (login != 0 || !string.IsNullOrEmpty(error))
                return;
            Console.WriteLine("BuscarFechaServidor: " + comis.BuscarFechaServidor());
            Console.WriteLine("Generic: " + comis.Generic(new object[] { "NM", 1 }, out dataOut) + " " + string.Join(",", (object[])dataOut));
            Console.WriteLine("EjecutarSQL: " + comis.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + string.Join(",", (object[])dataOut));
            object parametros = new object[] { "A", 2 };
            object owner = null;
            int recs;
            object datos = comis.AS_GetRecords("dspEmpleados", -1, out recs, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + datos + " (" + recs + ")");
            comis.Dispose();
        }
    }
}
