/*
 * Covers the service methods that read from SQL Server: file downloads from the arquivos table and
 * the tax import from SF7010. Each test seeds its tables through SqlServer, calls the service and
 * checks the results. It also checks for open connections on port 1433, and on the Firebird port
 * as well for the import.
 */
using System;
using System.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    // os métodos que leem o SQL Server (aqui, o substituto de stubs/sqlserver)
    public class SqlServerTests
    {
        [Fact]
        public void Downloads_SQL_Server_devolvem_o_arquivo_do_seu_codigo()
        {
            // Seeds two files, code 1 and code 2, with different byte contents.
            SqlServer("tintometrico", "delete from arquivos",
                "insert into arquivos (codigo, arquivo) values (1, X'00FF10204142')",
                "insert into arquivos (codigo, arquivo) values (2, X'99')");

            // The byte array comes back base64-encoded in the Result element; this first call also
            // opens the pooled connection that the next check counts from.
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x10, 0x20, 0x41, 0x42 }, Convert.FromBase64String(Tinto("downloadTintometricoSQLServer").Value));
            // a conexão volta ao pool do SqlClient e serve às chamadas seguintes
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x10, 0x20, 0x41, 0x42 }, Convert.FromBase64String(SemConexaoAberta(1433, () => Tinto("downloadTintometricoSQLServer")).Value));
            // downloadSiscolorSQL serves the file with code 2.
            Assert.Equal(new byte[] { 0x99 }, Convert.FromBase64String(SemConexaoAberta(1433, () => Tinto("downloadSiscolorSQL")).Value));

            // linha sem os bytes: erro para o cliente, não um arquivo vazio
            SqlServer("tintometrico", "update arquivos set arquivo = NULL");
            SemConexaoAberta(1433, () => Assert.ThrowsAny<Exception>(() => Tinto("downloadTintometricoSQLServer")));
            SemConexaoAberta(1433, () => Assert.ThrowsAny<Exception>(() => Tinto("downloadSiscolorSQL")));
        }

        [Fact]
        public void GetARQTRIB_importa_as_linhas_nao_apagadas_da_SF7010()
        {
            // The last row has '*' in its final column, and it is the one left out of the result.
            SqlServer("siga", "delete from SF7010",
                "insert into SF7010 values ('02', '002', 'RJ', 'J', 20, 4, 10, 'B', '')",
                "insert into SF7010 values ('01', '001', 'SP', 'F', 18.5, 7, 30.25, 'A', '')",
                "insert into SF7010 values ('01', '003', 'MG', 'F', 12, 0, 0, 'C', '*')");
            // Allows one minute of slack either side for the timestamp the import puts on each
            // row.
            var antes = DateTime.Now.AddMinutes(-1);

            var tributos = Atualiza("GetARQTRIB").Elements().ToList();

            // Rows come back in the order asserted, with codTrib numbered 1 and 2 in that order.
            Assert.Equal(new[] { "RJ", "SP" }, tributos.Select(t => Valor(t, "estado")));
            Assert.Equal(new[] { "1", "2" }, tributos.Select(t => Valor(t, "codTrib")));
            var sp = tributos[1];
            Assert.Equal(("001", "F", "01", "A"), (Valor(sp, "grTrib"), Valor(sp, "tipoCliente"), Valor(sp, "filial"), Valor(sp, "grpCli")));
            Assert.Equal((18.5m, 7m, 30.25m), (decimal.Parse(Valor(sp, "alInterna")), decimal.Parse(Valor(sp, "aliQDST")), decimal.Parse(Valor(sp, "margem"))));
            Assert.InRange(DateTime.Parse(Valor(sp, "dtAlteTrib")), antes, DateTime.Now.AddMinutes(1));
            // Checked on both ports at once; repeating the import still returns exactly two rows.
            Assert.Equal(2, SemConexaoAberta(3050, () => SemConexaoAberta(1433, () => Atualiza("GetARQTRIB"))).Elements().Count());
        }
    }
}
