// Does what a COM client of KNmRecinBD.KNmRecin does, with no COM: creates the class and calls it.
// Run: mono Example.exe ADDRESS SERVICE USER PASSWORD STATEMENT
using System;
using KNmRecinBD;

static class Program
{
    static void Main(string[] args)
    {
        KNmRecin recin = new KNmRecin();
        recin.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int result = recin.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + error);
        if (result == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + recin.BuscarFechaServidor());

            int recsOut;
            object param = args[4];
            object owner = "";
            Console.WriteLine("AS_GetRecords: " + recin.AS_GetRecords("Consulta", -1, out recsOut, 0, args[4], ref param, ref owner) + " (" + recsOut + ")");

            result = recin.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(",", (object[])dataOut) + " " + error);
        }
        recin.Dispose();
    }
}
