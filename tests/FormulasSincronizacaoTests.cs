/*
 * Checks the formula synchronisation methods of the update service. These read formulas (ARQPRO)
 * and their items (ARQEPR) from TINTO_TESTE and consult a schedule table in ARQUIVOS. The
 * constructor seeds four formulas, three of origin FMM and one XYZ, with different alteration
 * times and stored checksums, plus items for three of them. The tests then query by date, origin,
 * code, page and checksum. Results come back either as lists of typed elements read with Valor or
 * as DataSets read with Coluna.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    // sincronizacao de formulas e itens (WebServiceAtualizacao, ArqProFactory; agenda em ARQUIVOS)
    public class FormulasSincronizacaoTests
    {
        /// <summary>
        /// Runs before each test and empties both product tables and the schedule; with no schedule
        /// rows, the Get methods below still return data.
        /// </summary>
        public FormulasSincronizacaoTests()
        {
            Firebird("TINTO_TESTE", "delete from ARQPRO", "delete from ARQEPR");
            Firebird("ARQUIVOS", "delete from AGENDA_ATUALIZACAO");
            Produto("F1", "FMM", "1", "AZUL", "2026-02-01 10:00:00", checksum: "c1");
            Produto("F2", "FMM", "1", "VERDE", "2026-03-01 10:00:00", checksum: "c2");
            Produto("F3", "XYZ", "1", "ROXO", "2026-03-05 10:00:00", checksum: "c3");
            // F4 has no items and an alteration time older than every date the tests pass.
            Produto("F4", "FMM", "1", "SEM ITENS", "2025-01-01 10:00:00", checksum: "c4");
            // F1's items are inserted out of sequence order, so the order checks below cannot
            // depend on insertion order.
            Item("F1", 2, "B2", 40);
            Item("F1", 1, "B1", 60.5);
            Item("F2", 1, "B2", 12.5);
            Item("F3", 1, "B1", 7, origem: "XYZ");
        }

        /// <summary>
        /// A null result, which Chamar returns when the reply has no Result element, counts as no
        /// codes.
        /// </summary>
        private static string[] Codigos(XElement lista) => lista == null ? new string[0] : lista.Elements().Select(e => Valor(e, "codigo")).ToArray();

        [Fact]
        public void Formulas_alteradas_desde_uma_data()
        {
            // AtualizarARQPRO takes an ISO timestamp while the Get methods take day/month/year.
            // Only F2 comes back here, even though F3 is also newer.
            Assert.Equal(new[] { "F2" }, Coluna(Atualiza("AtualizarARQPRO", ("sData", "2026-02-15T00:00:00")), "CODIGO"));
            // Filtering by origin keeps FMM's F1 and F2 and drops F4, whose alteration is older.
            Assert.Equal(new[] { "F1", "F2" }, Codigos(Atualiza("GetARQPRO", ("sData", "01/02/2026"), ("sOrigem", "FMM"))));
            Assert.Equal(new[] { "F3" }, Codigos(Atualiza("GetARQPRO", ("sData", "01/01/2026"), ("sOrigem", "XYZ"))));
            Assert.Equal(new[] { "F2" }, Coluna(Atualiza("GetARQPRODS", ("sData", "15/02/2026")), "CODIGO"));
            // GetARQPROXML returns the DataSet as XML text, so it is parsed before reading the
            // column.
            Assert.Equal(new[] { "F2" }, Coluna(XElement.Parse(Atualiza("GetARQPROXML", ("sData", "15/02/2026")).Value), "CODIGO"));
            // The latest alteration overall is F3's, regardless of origin.
            Assert.Equal("2026-03-05T10:00:00", Atualiza("GetARQPRODATAMAX").Value);

            // sem formulas, MAX(DTALTEPR) vem nulo: a data padrão, não um erro
            Firebird("TINTO_TESTE", "delete from ARQPRO");
            // The reply is DateTime.MinValue in XML form.
            Assert.Equal("0001-01-01T00:00:00", Atualiza("GetARQPRODATAMAX").Value);
        }

        [Fact]
        public void Agenda_fechada_nao_devolve_formulas_e_aberta_devolve()
        {
            // Closes the schedule with one 'N' row for each of the three tables these methods
            // consult.
            Firebird("ARQUIVOS", "insert into AGENDA_ATUALIZACAO values ('ARQPRO', 'N')",
                "insert into AGENDA_ATUALIZACAO values ('ARQPRODS', 'N')", "insert into AGENDA_ATUALIZACAO values ('ARQPROESPEC', 'N')");
            Assert.Empty(Codigos(Atualiza("GetARQPRO", ("sData", "01/01/2026"), ("sOrigem", "FMM"))));
            Assert.Empty(Coluna(Atualiza("GetARQPRODS", ("sData", "01/01/2026")), "CODIGO"));
            // A closed schedule still returns a DataSet, serialised with no rows.
            Assert.Equal("<NewDataSet />", Atualiza("GetARQPROXML", ("sData", "01/01/2026")).Value);
            Assert.Empty(Codigos(Atualiza("GetARQPROespec", ("sCodigo", "F1"), ("sDiluido", ""), ("sOrigem", "FMM"), ("sPRG", "1"))));

            // 'S' opens all three, and the same calls return their rows.
            Firebird("ARQUIVOS", "update AGENDA_ATUALIZACAO set ATUALIZA = 'S'");
            Assert.Equal(new[] { "F1", "F2" }, Codigos(Atualiza("GetARQPRO", ("sData", "01/01/2026"), ("sOrigem", "FMM"))));
            Assert.Equal(new[] { "F1", "F2" }, Coluna(Atualiza("GetARQPRODS", ("sData", "01/01/2026")), "CODIGO"));
            Assert.Equal(new[] { "F1" }, Codigos(Atualiza("GetARQPROespec", ("sCodigo", "F1"), ("sDiluido", ""), ("sOrigem", "FMM"), ("sPRG", "1"))));

            // A null ATUALIZA is neither open nor closed: the call fails, and it must not leave a
            // Firebird connection open.
            Firebird("ARQUIVOS", "update AGENDA_ATUALIZACAO set ATUALIZA = null");
            SemConexaoAberta(3050, () => Assert.ThrowsAny<Exception>(() => Atualiza("GetARQPRO", ("sData", "01/01/2026"), ("sOrigem", "FMM"))));
        }

        [Fact]
        public void GetARQPROespec_devolve_uma_formula()
        {
            // Adds a second F1 row with PRG 2, so sPRG picks between two rows sharing the code.
            Produto("F1", "FMM", "2", "AZUL PRG 2", "2026-02-01 10:00:00");
            var formula = Atualiza("GetARQPROespec", ("sCodigo", "F1"), ("sDiluido", ""), ("sOrigem", "FMM"), ("sPRG", "2")).Elements().Single();
            Assert.Equal(("F1", "AZUL PRG 2", "2"), (Valor(formula, "codigo"), Valor(formula, "descricao"), Valor(formula, "prg")));
            // The blank record from GetClsArqPro carries no codigo element.
            Assert.Null(Atualiza("GetClsArqPro").Elements().FirstOrDefault(e => e.Name.LocalName == "codigo"));
        }

        [Fact]
        public void Paginas_e_contagens()
        {
            // F5 makes four FMM formulas: F1, F2, F4 and F5 in code order.
            Produto("F5", "FMM", "1", "CINZA", "2026-01-01 10:00:00");
            // Each call asserts the window the service returns for its pair of bounds; zero bounds
            // and a start above the end each still yield two rows.
            Assert.Equal(new[] { "F2", "F4" }, Codigos(Atualiza("GetARQPROParcial", ("iValInicial", 2), ("iValFinal", 3), ("origem", "FMM"))));
            Assert.Equal(new[] { "F1", "F2" }, Codigos(Atualiza("GetARQPROParcial", ("iValInicial", 0), ("iValFinal", 0), ("origem", "FMM"))));
            Assert.Equal(new[] { "F4", "F5" }, Codigos(Atualiza("GetARQPROParcial", ("iValInicial", 3), ("iValFinal", 1), ("origem", "FMM"))));
            Assert.Equal("2", Atualiza("GetCountARQPRO").Value);
            // The four seeded ARQEPR items give 4.
            Assert.Equal("4", Atualiza("GetCountARQEPR").Value);

            // uma formula sem DATACAD: erro para o cliente, não uma página truncada
            Firebird("TINTO_TESTE", "update ARQPRO set DATACAD = null where CODIGO = 'F4'");
            // A formula with null DATACAD inside the requested range makes the page call fail.
            Assert.ThrowsAny<Exception>(() => Atualiza("GetARQPROParcial", ("iValInicial", 1), ("iValFinal", 10), ("origem", "FMM")));
        }

        [Fact]
        public void Itens_das_formulas()
        {
            // The test orders by seq so the comparison does not rely on the service's row order;
            // quantities come back with a dot decimal separator.
            var itens = Atualiza("GetARQEPR", ("sCodigo", "F1"), ("sDiluido", ""), ("sPRG", "1")).Elements()
                .Select(e => (Valor(e, "codmat"), Valor(e, "quant"), Valor(e, "seq"))).OrderBy(i => i.Item3);
            Assert.Equal(new[] { ("B1", "60.5", "1"), ("B2", "40", "2") }, itens);

            // Three elements come back for the four items, one per formula code.
            var parcial = Atualiza("GetARQEPRParcial", ("iValInicial", 1), ("iValFinal", 10)).Elements().Select(e => Valor(e, "codpro"));
            Assert.Equal(new[] { "F1", "F2", "F3" }, parcial);

            // Twenty items for F9 bring ARQEPR to 24 rows, yet GetARQEPRAll returns 20, in formula
            // then base-code order.
            for (int i = 0; i < 20; i++)
                Item("F9", 10 + i, "B" + i, 1);
            var todos = Atualiza("GetARQEPRAll").Elements().Select(e => Valor(e, "codpro") + "/" + Valor(e, "codmat")).ToArray();
            Assert.Equal(20, todos.Length);
            Assert.Equal(new[] { "F1/B1", "F1/B2", "F2/B2", "F9/B0" }, todos.Take(4));
        }

        [Fact]
        public void Checksum_dos_itens_e_checksums_gravados()
        {
            // The expected checksum is the lowercase hex MD5 of this string's UTF-8 bytes,
            // compared with what the service computes from F1's items.
            var md5 = MD5.HashData(Encoding.UTF8.GetBytes("B1605000" + "B2400000"));
            var checksum = Atualiza("GetARQPROCheckSum", ("sCodigo", "F1"), ("sDiluido", ""), ("sOrigem", "FMM"), ("sPRG", "1"), ("sCheckSum", ""));
            Assert.Equal(("F1", "FMM", "1"), (Valor(checksum, "codigo"), Valor(checksum, "origem"), Valor(checksum, "prg")));
            Assert.Equal(Convert.ToHexString(md5).ToLowerInvariant(), Valor(checksum, "checksum"));

            // GetARQPROCheckSumAll returns the stored CHECKSUM values, here c1 and c2 for F1 and
            // F2 within these bounds.
            var gravados = Atualiza("GetARQPROCheckSumAll", ("iInicial", 1), ("iFinal", 10)).Elements()
                .Select(e => Valor(e, "codigo") + "=" + Valor(e, "checksum"));
            Assert.Equal(new[] { "F1=c1", "F2=c2" }, gravados);
        }
    }
}
