/*
 * Runs KNmRecin against a server process from StandIn and checks how failures reach the caller.
 * Each fact opens its own StandIn in a using block, so that process is killed when the fact ends.
 * The facts expect exceptions to surface as COMException, with the original exception's full type
 * name at the head of the message. Restarts are made by calling Stop and then Start, which brings
 * up a new process on the same Address. After a restart, some calls are expected to log in again
 * and answer, while others report an inactivity timeout.
 */
using System;
using System.Runtime.InteropServices;
using KNmRecinBD;
using Xunit;

namespace KNmRecinBD.Tests
{
    /// <summary>Faults, calls without a channel, and the reconnect after the server was restarted.</summary>
    public class ErrorTests
    {
        /// <summary>
        /// Text the test expects right after TimeoutException's type name. BuscarFechaServidor's
        /// message is expected to have two spaces before it, while the other reporting calls have
        /// none.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void FaultsAndMissingChannelAndBadInputBecomeCOMExceptions()
        {
            using (StandIn server = new StandIn())
            {
                KNmRecin recin = new KNmRecin();
                // This KNmRecin has had no Set_Appserver, so it has no channel; the call is
                // expected to fail with NullReferenceException's name at the head of the message.
                Assert.StartsWith(typeof(NullReferenceException).FullName, Assert.Throws<COMException>(() => recin.AS_GetProviderNames()).Message);

                recin.Set_Appserver(server.Address, StandIn.Service);
                // Set_Appserver is called without ProgramLogin, so the server's RequireLogin
                // throws a fault naming ProgramLogin, and that text is expected inside the
                // COMException.
                COMException fault = Assert.Throws<COMException>(() => recin.GenerarRMT(new object[] { "a" }));
                Assert.Contains("ProgramLogin", fault.Message);

                recin = server.Connect();
                // A string is given where an array is expected, so the message is expected to
                // start with InvalidCastException's name.
                COMException cast = Assert.Throws<COMException>(() => recin.AS_DataRequest("Clientes", "no es arreglo"));
                Assert.StartsWith(typeof(InvalidCastException).FullName, cast.Message);
            }
        }

        /// <summary>
        /// Mono's net.tcp client reports a dropped connection as a TimeoutException on the next call:
        /// the calls that retry on it log in again and answer, the others report as their code says.
        /// </summary>
        [Fact]
        public void AfterARestartTheRetryingCallsLogInAgainAndTheOthersReport()
        {
            using (StandIn server = new StandIn())
            {
                KNmRecin recin = server.Connect();
                object owner = null, param = "p", dataOut;
                int count;
                string error;
                // The new process keeps the same address and password, but it holds no logged-in
                // session for the connection made before.
                Action restart = () => { server.Stop(); server.Start(StandIn.Password); };

                // A restart comes before each of these three calls, and each is expected to log in
                // again and answer. AS_ApplyUpdates gives DBNull for the server's null,
                // AS_GetRecords gives the echoed string, and EjecutarSQL gives the array length 1.
                restart();
                Assert.Equal(DBNull.Value, recin.AS_ApplyUpdates("Clientes", "delta", 0, out count, ref owner));
                restart();
                Assert.Equal("Clientes|x|p", recin.AS_GetRecords("Clientes", -1, out count, 0, "x", ref param, ref owner));
                restart();
                Assert.Equal(1, recin.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));

                Action[] reporting =
                {
                    () => recin.AS_DataRequest("Clientes", new object[] { "a" }),
                    () => recin.AS_GetProviderNames(),
                    () => recin.AS_GetParams("Clientes", ref owner),
                    () => recin.AS_RowRequest("Clientes", "fila", 1, ref owner),
                    () => recin.AS_Execute("Clientes", "x", ref param, ref owner),
                    () => recin.Generic(DBNull.Value, out dataOut)
                };
                // Each reporting call gets a freshly connected KNmRecin before the restart, so no
                // earlier failure carries into it.
                foreach (Action call in reporting)
                {
                    recin = server.Connect();
                    restart();
                    Assert.Equal(typeof(TimeoutException).FullName + Inactividad, Assert.Throws<COMException>(call).Message);
                }
                recin = server.Connect();
                restart();
                Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactividad, Assert.Throws<COMException>(() => recin.BuscarFechaServidor()).Message);

                recin = server.Connect();
                server.Stop();
                // The server is stopped and not started again, yet ProgramLogin is expected to
                // return 0 with a non-empty error text rather than throw.
                Assert.Equal(0, recin.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void ARejectedLoginDuringTheRetryBecomesACOMException()
        {
            using (StandIn server = new StandIn())
            {
                KNmRecin recin = server.Connect();
                server.Stop();
                // The new process only accepts the password "otra", so the login retried inside
                // AS_GetRecords is rejected. The server's rejection text names the user, and that
                // name is expected in the COMException.
                server.Start("otra");
                object param = "p", owner = null;
                int count;
                COMException rejected = Assert.Throws<COMException>(() => recin.AS_GetRecords("Clientes", -1, out count, 0, "x", ref param, ref owner));
                Assert.Contains(StandIn.User, rejected.Message);
            }
        }
    }
}
