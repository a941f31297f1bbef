/*
 * Checks, one call per fact, what KNmRecin sends to the server and returns, by reading the
 * server's echo. xUnit builds one StandIn for the whole class and passes it to the constructor, so
 * all facts share one server process. Most facts take a fresh KNmRecin from Connect, and since the
 * service is PerSession, each one logs in on its own session. The server joins ProviderName,
 * CommandText and parameters with "|" and array items with ",", and the expected strings follow
 * that pattern.
 */
using System;
using KNmRecinBD;
using Xunit;

namespace KNmRecinBD.Tests
{
    /// <summary>One test a job, each through a KNmRecin logged in to the stand-in server.</summary>
    public class JobTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// xUnit disposes this fixture after the class's last fact, which kills the process.
        /// </summary>
        readonly StandIn server;

        public JobTests(StandIn server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_AcceptsTheServersUserAndReturnsItsRejection()
        {
            KNmRecin recin = new KNmRecin();
            recin.Set_Appserver(server.Address, StandIn.Service);
            object dataOut;
            string error;

            // With a wrong password the server returns 1 and an error naming the user given, and
            // both are expected back unchanged.
            Assert.Equal(1, recin.ProgramLogin(new object[] { StandIn.User, "otra" }, out dataOut, out error));
            Assert.Contains(StandIn.User, error);

            Assert.Equal(0, recin.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error));
            // On success the server's pDataOUT holds only the user name.
            Assert.Equal(new object[] { StandIn.User }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecords_SendsEmptyCommandTextAndWrapsParams()
        {
            KNmRecin recin = server.Connect();
            int recsOut;
            object owner = null;

            object param = DBNull.Value;
            // The answer "Clientes||" means CommandText and the joined parameters both printed as
            // empty. A recsOut of 1, which is Params.Length, shows the parameters arrived as one
            // item. After the call, param holds "" instead of DBNull.
            Assert.Equal("Clientes||", recin.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref param, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);

            param = 7;
            // The single value 7 is expected to arrive as a one-item array, which joins to "7".
            Assert.Equal("Clientes|where id = :id|7", recin.AS_GetRecords("Clientes", -1, out recsOut, 0, "where id = :id", ref param, ref owner));

            param = new object[] { "a", "b" };
            Assert.Equal("Clientes|x|a,b", recin.AS_GetRecords("Clientes", -1, out recsOut, 0, "x", ref param, ref owner));
            // Two array items give Params.Length 2 on the server, and param again comes back as
            // "".
            Assert.Equal(2, recsOut);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_TurnsANullAnswerIntoDBNull()
        {
            int errorCount;
            object owner = null;
            // The server returns null and sets ErrorCount to 0, and the test expects DBNull.Value
            // in place of the null.
            Assert.Equal(DBNull.Value, server.Connect().AS_ApplyUpdates("Clientes", "delta", 0, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void ProviderCalls_ReachTheServer()
        {
            KNmRecin recin = server.Connect();
            object owner = "o";

            // The server answers with its Service name, which StandIn passed as the second
            // argument.
            Assert.Equal(StandIn.Service, recin.AS_GetProviderNames());
            Assert.Equal("Clientes", recin.AS_GetParams("Clientes", ref owner));
            // DBNull as Data leaves nothing to join after the bar.
            Assert.Equal("Clientes|", recin.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal("Clientes|a,b", recin.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            Assert.Equal("Clientes|fila|2", recin.AS_RowRequest("Clientes", "fila", 2, ref owner));

            object param = "p";
            recin.AS_Execute("Clientes", "delete", ref param, ref owner);
            // AS_Execute gives its result only through the ref argument, which the server
            // overwrites with the joined text.
            Assert.Equal("Clientes|delete|p", param);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyString()
        {
            KNmRecin recin = server.Connect();
            object dataOut;

            // DBNull is expected to go out as a one-item array holding "", so the server echoes a
            // length of 1.
            Assert.Equal(1, recin.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            Assert.Equal(2, recin.Generic(new object[] { "a", 3 }, out dataOut));
            Assert.Equal(new object[] { "a", 3 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            // The server runs on the same machine and answers with DateTime.Now, so a minute
            // either side allows for call delay.
            Assert.InRange(server.Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresa_SetsTheCompanyThatActualizarSalidasReports()
        {
            KNmRecin recin = server.Connect();
            // AsignaEmpresa stores the first item in the server session. ActualizarSalidas then
            // prints a line on the server's standard output, which ReadLine reads back. Both calls
            // must go through the same KNmRecin so they share that session.
            recin.AsignaEmpresa(new object[] { "EMP01" });
            recin.ActualizarSalidas("PRG7");
            Assert.Equal("Salida PRG7 de " + StandIn.User + " en EMP01", server.ReadLine());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_SendsItsArguments()
        {
            object dataOut;
            server.Connect().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "A", "U1", out dataOut);
            // The server joins the program array with "," and returns the three strings after it
            // unchanged.
            Assert.Equal(new object[] { "P1,P2", "par", "A", "U1" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_SendsItsArray()
        {
            // The server answers with the array length, 3.
            Assert.Equal(3, server.Connect().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            Assert.Equal(1, server.Connect().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmRecin recin = server.Connect();
            recin.Dispose();
            // After Dispose, any further call is expected to fail as a COMException.
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => recin.GenerarRMT(new object[] { "a" }));
        }
    }
}
