/*
 * Exercises the client registry and access log of the update service against the controleacesso
 * Firebird database. Each test starts from empty CLIENTES and CLIENTES_ACESSOS tables and
 * registers clients through SetClientes. It then drives the access, version, formula-date and
 * integrity methods, checking both their replies and the rows they leave behind. Several calls are
 * wrapped in SemConexaoAberta, so successful and failing requests are also checked for leaving no
 * Firebird connection open.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    // cadastro de clientes e acessos (WebServiceAtualizacao -> ClientesFactory, base controleacesso)
    public class ClientesTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so this wipe runs before every test; accesses are
        /// deleted before the clients they belong to.
        /// </summary>
        public ClientesTests() => Firebird("controleacesso", "delete from CLIENTES_ACESSOS", "delete from CLIENTES");

        /// <summary>
        /// Sends one full cliente record to SetClientes, with every field in the update service
        /// namespace. IDCLIENTE always goes as 0, and the key in CHAVE decides between insert and
        /// update, as the first test shows. Times use the xs:duration form PT0S, and versaoBanco is
        /// the one field a test varies.
        /// </summary>
        private static XElement Cliente(string chave, string nome, string versaoBanco = "1") => Atualiza("SetClientes", ("cliente", Campos(Atualizacao,
            ("IDCLIENTE", 0), ("NOME", nome), ("CNPJ", "123"), ("TELEFONE", "1199"), ("EMAIL1", "a@x"), ("EMAIL2", "b@x"),
            ("IDCIDADE", 5), ("IDPAIS", 55), ("EMPRESA", "Empresa " + nome), ("CHAVE", chave),
            ("DATACADASTRO", "2026-01-01T00:00:00"), ("HORACADASTRO", "PT0S"), ("DATAULTIMOACESSO", "2026-01-01T00:00:00"),
            ("HORAULTIMOACESSO", "PT0S"), ("OBS", ""), ("VERSAOBANCO", versaoBanco), ("VERSAOAPP", "2"), ("VERSAOTIN", "3"), ("ATUALIZADO", 0))));

        /// <summary>
        /// Dates are day/month/year strings and times are hours:minutes:seconds; a month-first date
        /// makes the call fail in the error test.
        /// </summary>
        private static XElement Acesso(string chave, string hd, string local, string data, string hora) =>
            Atualiza("RegistrarAcesso", ("sChave", chave), ("sIdHD", hd), ("sLocal", local), ("sData", data), ("sHora", hora));

        /// <summary>
        /// Reads one scalar from controleacesso. The condition is pasted in verbatim, so callers
        /// supply their own quoted literals.
        /// </summary>
        private static object Coluna(string tabela, string coluna, string onde) =>
            Consulta("controleacesso", "select " + coluna + " from " + tabela + " where " + onde);

        [Fact]
        public void SetClientes_insere_chave_nova_e_atualiza_a_existente()
        {
            // The first insert also runs under the connection check on the Firebird port.
            Assert.Equal("true", SemConexaoAberta(3050, () => Cliente("K1", "Loja A")).Value);
            Assert.Equal("true", Cliente("K2", "Loja B").Value);
            // The same key with a new name updates the existing row rather than adding a third
            // one.
            Assert.Equal("true", Cliente("K1", "Loja A2").Value);

            var k1 = Atualiza("GetClientes", ("sChave", "K1")).Elements().Single();
            // K1 keeps id 1 from its first insert, while NOME and EMPRESA take the values of the
            // second call.
            Assert.Equal(("1", "Loja A2", "Empresa Loja A2", "K1", "55"), (Valor(k1, "IDCLIENTE"), Valor(k1, "NOME"), Valor(k1, "EMPRESA"), Valor(k1, "CHAVE"), Valor(k1, "IDPAIS")));
            Assert.Equal("2", Valor(Atualiza("GetClientes", ("sChave", "K2")).Elements().Single(), "IDCLIENTE"));
            // An unknown key yields an empty result, not a fault.
            Assert.Empty(Atualiza("GetClientes", ("sChave", "NAO-EXISTE")).Elements());
            // GetClsCliente returns a blank record: IDCLIENTE is 0 and the CHAVE element is absent
            // altogether.
            var vazio = Atualiza("GetClsCliente");
            Assert.Equal("0", Valor(vazio, "IDCLIENTE"));
            Assert.Null(vazio.Element(XName.Get("CHAVE", Atualizacao)));
        }

        [Fact]
        public void RegistrarAcesso_insere_o_primeiro_acesso_e_atualiza_os_seguintes()
        {
            Cliente("K1", "Loja A");
            // An access for a key with no client is refused with false.
            Assert.Equal("false", Acesso("NAO-EXISTE", "HD1", "Caixa", "05/02/2026", "10:11:12").Value);

            Assert.Equal("true", Acesso("K1", "HD1", "Caixa", "05/02/2026", "10:11:12").Value);
            Assert.Equal("Caixa", Coluna("CLIENTES_ACESSOS", "NOME_LOCAL", "ID_LOCAL = 'HD1'"));
            // A registered access also copies its date into the client's DATAULTIMOACESSO.
            Assert.Equal("2026-02-05", ((System.DateTime)Coluna("CLIENTES", "DATAULTIMOACESSO", "CHAVE = 'K1'")).ToString("yyyy-MM-dd"));

            // A second access from the same HD id updates the stored row, replacing location, date
            // and time; the count of one below proves no row was added.
            Assert.Equal("true", Acesso("K1", "HD1", "Balcao", "06/02/2026", "13:14:15").Value);
            Assert.Equal(1L, Consulta("controleacesso", "select count(*) from CLIENTES_ACESSOS"));
            Assert.Equal("Balcao", Coluna("CLIENTES_ACESSOS", "NOME_LOCAL", "ID_LOCAL = 'HD1'"));
            Assert.Equal("2026-02-06", ((System.DateTime)Coluna("CLIENTES_ACESSOS", "DATA_ACESSO", "ID_LOCAL = 'HD1'")).ToString("yyyy-MM-dd"));
            // Firebird TIME columns come back as TimeSpan, so the time string round-trips exactly,
            // and the client's HORAULTIMOACESSO follows it.
            Assert.Equal(new System.TimeSpan(13, 14, 15), Coluna("CLIENTES_ACESSOS", "HORA_ACESSO", "ID_LOCAL = 'HD1'"));
            Assert.Equal(new System.TimeSpan(13, 14, 15), Coluna("CLIENTES", "HORAULTIMOACESSO", "CHAVE = 'K1'"));

            // sem o id do local, atualiza o acesso já gravado da chave e mantém o seu ID_LOCAL
            Assert.Equal("true", Acesso("K1", "", "Loja", "07/02/2026", "08:00:00").Value);
            // Both columns are checked in one scalar query; with a single row in the table, no
            // filter is needed.
            Assert.Equal("HD1|Loja", Consulta("controleacesso", "select ID_LOCAL || '|' || NOME_LOCAL from CLIENTES_ACESSOS"));
        }

        [Fact]
        public void Erros_no_cadastro_e_no_acesso_nao_deixam_conexao_aberta()
        {
            Cliente("K1", "Loja A");
            // A row carrying only IDCLIENTE and CHAVE leaves every other column null, and reading
            // it back through GetClientes must fail.
            Firebird("controleacesso", "insert into CLIENTES (IDCLIENTE, CHAVE) values (50, 'SEM-FONE')");
            // Assert.ThrowsAny catches the failed-status assertion raised by Chamar. Each line
            // therefore checks both that the service errors and that the Firebird connection count
            // did not rise.
            SemConexaoAberta(3050, () => Assert.ThrowsAny<System.Exception>(() => Atualiza("GetClientes", ("sChave", "SEM-FONE"))));
            // This date is month-first, and a month of 15 is out of range for day/month parsing.
            SemConexaoAberta(3050, () => Assert.ThrowsAny<System.Exception>(() => Acesso("K1", "HD1", "Caixa", "02/15/2026", "10:11:12")));
            // A 40-digit VERSAOBANCO makes SetClientes fail for an existing key.
            SemConexaoAberta(3050, () => Assert.ThrowsAny<System.Exception>(() => Cliente("K1", "Loja A", new string('9', 40))));
        }

        [Fact]
        public void SetVersao_e_setVersaoSis_gravam_as_versoes_do_acesso()
        {
            Cliente("K1", "Loja A");
            Acesso("K1", "HD1", "Caixa", "05/02/2026", "10:11:12");
            // HD9 has no access row for K1, so SetVersao refuses.
            Assert.Equal("false", Atualiza("SetVersao", ("sChave", "K1"), ("sIdHD", "HD9"), ("sSisColor", "1"), ("sTintometrico", "2"), ("sBanco", "3")).Value);

            Assert.Equal("true", Atualiza("SetVersao", ("sChave", "K1"), ("sIdHD", "HD1"), ("sSisColor", "1.2"), ("sTintometrico", "3.4"), ("sBanco", "5.6")).Value);
            // setVersaoSis overwrites the sSisColor value and sets system and CPU. The empty
            // version strings leave the previous values in place, and the empty resolution leaves
            // RESOLUCAO null.
            Assert.Equal("true", Atualiza("setVersaoSis", ("sChave", "K1"), ("sIdHD", "HD1"), ("sSisColor", "1.3"), ("sTintometrico", ""),
                ("sBanco", ""), ("sSis", "Windows 10"), ("sCpu", "i5"), ("sRes", "")).Value);

            // coalesce turns a null RESOLUCAO into '-', because concatenating a null in SQL makes
            // the whole string null.
            var acesso = "select VERSAO_SISCOLOR || '|' || VERSAO_TINTOMETRICO || '|' || VERSAO_BANCO || '|' || SISTEMA || '|' || CPU || '|' || coalesce(RESOLUCAO, '-') from CLIENTES_ACESSOS";
            Assert.Equal("1.3|3.4|5.6|Windows 10|i5|-", Consulta("controleacesso", acesso));

            // With an empty sIdHD, both methods update the key's single access row, and the final
            // check shows its ID_LOCAL stays HD1.
            Assert.Equal("true", Atualiza("SetVersao", ("sChave", "K1"), ("sIdHD", ""), ("sSisColor", "1.4"), ("sTintometrico", ""), ("sBanco", "")).Value);
            Assert.Equal("true", Atualiza("setVersaoSis", ("sChave", "K1"), ("sIdHD", ""), ("sSisColor", "1.4"), ("sTintometrico", "3.5"),
                ("sBanco", ""), ("sSis", "Windows 11"), ("sCpu", "i7"), ("sRes", "")).Value);
            Assert.Equal("1.4|3.5|5.6|Windows 11|i7|-", Consulta("controleacesso", acesso));
            Assert.Equal("HD1", Coluna("CLIENTES_ACESSOS", "ID_LOCAL", "CHAVE = 'K1'"));
        }

        [Fact]
        public void SetDataFormulas_grava_a_data_do_cliente()
        {
            Cliente("K1", "Loja A");
            // An unknown key returns false; the date is sent as day/month/year.
            Assert.Equal("false", Atualiza("SetDataFormulas", ("sChave", "NAO-EXISTE"), ("sDataFormulas", "20/03/2026")).Value);
            Assert.Equal("true", Atualiza("SetDataFormulas", ("sChave", "K1"), ("sDataFormulas", "20/03/2026")).Value);
            Assert.Equal("2026-03-20", ((System.DateTime)Coluna("CLIENTES", "DATAFORMULAS", "CHAVE = 'K1'")).ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void GetVerIntegridade_libera_uma_vez_e_ate_20_clientes()
        {
            Cliente("K1", "Loja A");
            Cliente("K2", "Loja B");
            // Flags both clients for an integrity check directly in the database.
            Firebird("controleacesso", "update CLIENTES set VER_INTEGRIDADE = 'Sim'");
            // The first query for a flagged key is granted and the second is refused, so granting
            // consumes the flag.
            Assert.Equal("true", Atualiza("GetVerIntegridade", ("sChave", "K1")).Value);
            Assert.Equal("false", Atualiza("GetVerIntegridade", ("sChave", "K1")).Value);

            // SetVerIntegridade on K2 likewise makes its next query refused.
            Atualiza("SetVerIntegridade", ("sChave", "K2"));
            Assert.Equal("false", Atualiza("GetVerIntegridade", ("sChave", "K2")).Value);

            // Adds 21 more flagged keys, X0 to X20, with ids from 100 upward.
            for (int i = 0; i < 21; i++)
                Firebird("controleacesso", "insert into CLIENTES (IDCLIENTE, CHAVE, VER_INTEGRIDADE) values (" + (100 + i) + ", 'X" + i + "', 'Sim')");
            // With those 21 pending, X0 is refused. Deleting one leaves 20 and X0 is granted,
            // which is the limit in the test name.
            Assert.Equal("false", Atualiza("GetVerIntegridade", ("sChave", "X0")).Value);
            Firebird("controleacesso", "delete from CLIENTES where CHAVE = 'X20'");
            Assert.Equal("true", Atualiza("GetVerIntegridade", ("sChave", "X0")).Value);
        }
    }
}
