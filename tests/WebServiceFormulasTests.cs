/*
 * Exercises the formula search and composition methods of the formulas service over ARQPRO and
 * ARQEPR in TINTO_TESTE. The constructor seeds three FMM formulas and two BAS bases with set
 * densities and coverages. Search tests read the CODIGO column of the returned DataSet.
 * Composition tests add items, then compare weights, volumes and percentages per base plus a total
 * row.
 */
using System.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    // busca de formulas e composicao (WebServiceFormulas, clsFuncoes)
    public class WebServiceFormulasTests
    {
        public WebServiceFormulasTests()
        {
            Firebird("TINTO_TESTE", "delete from ARQPRO", "delete from ARQEPR");
            Produto("F100", "FMM", "1", "AZUL METALICO", "2026-02-01", codmont: "01", montadora: "FIAT");
            Produto("F200", "FMM", "1", "VERDE FOLHA", "2026-02-01", codmont: "02", montadora: "VW");
            Produto("F300", "FMM", "2", "AZUL COBERTURA", "2026-02-01", codmont: "01", montadora: "FIAT");
            // Bases: B1 has density 1 and coverage 100, B2 density 2 and coverage 50; the
            // composition results are computed from these.
            Produto("B1", "BAS", "1", "BASE BRANCA", "2026-01-01", densidade: 1, cobertura: 100);
            Produto("B2", "BAS", "1", "BASE PRETA", "2026-01-01", densidade: 2, cobertura: 50);
        }

        /// <summary>
        /// Setor 1, linha PA and tipo S match what Produto writes, so only the remaining filters
        /// narrow the result.
        /// </summary>
        private static string[] Geral(string prg, string codigo, string descricao, string ordem) => Coluna(Formulas("consultarGeral",
            ("iSetor", 1), ("sLinha", "PA"), ("sTipo", "S"), ("sPRG", prg), ("sCodigo", codigo), ("sDescricao", descricao), ("sOrdem", ordem)), "CODIGO");

        [Fact]
        public void ConsultarGeral_aplica_os_filtros_dados_e_a_ordem()
        {
            // With no order, the asserted sequence follows the descriptions alphabetically; the
            // bases never appear in these searches.
            Assert.Equal(new[] { "F300", "F100", "F200" }, Geral("", "", "", ""));
            Assert.Equal(new[] { "F300", "F200", "F100" }, Geral("", "", "", "CODIGO DESC"));
            // The description filter ignores case: "azul" matches both AZUL descriptions.
            Assert.Equal(new[] { "F300", "F100" }, Geral("", "", "azul", "CODIGO DESC"));
            // Code "f1" matches F100 regardless of case, and PRG 1 drops F300.
            Assert.Equal(new[] { "F100" }, Geral("1", "f1", "azul", ""));
            // No row has setor 2, so the DataSet is empty.
            Assert.Empty(Coluna(Formulas("consultarGeral", ("iSetor", 2), ("sLinha", ""), ("sTipo", ""), ("sPRG", ""),
                ("sCodigo", ""), ("sDescricao", ""), ("sOrdem", "")), "CODIGO"));
        }

        [Fact]
        public void ConsultarCodigo_e_ConsultarNome()
        {
            // The prefix "F" leaves out the B bases, and the descending description order puts
            // VERDE first.
            Assert.Equal(new[] { "F200", "F100", "F300" }, Coluna(Formulas("consultarCodigo", ("sCodigo", "F"), ("sOrdem", "DESCRICAO DESC")), "CODIGO"));
            Assert.Equal(new[] { "F100", "F300" }, Coluna(Formulas("consultarNome", ("sNome", "azul"), ("sOrdem", "CODIGO")), "CODIGO"));
        }

        [Fact]
        public void Ordem_recusada_devolve_DataSet_vazio()
        {
            // An order text carrying a second statement, or a subquery, is rejected: the method
            // returns an empty DataSet and all five rows remain.
            var recusada = "CODIGO; DELETE FROM ARQPRO";
            Assert.Empty(Geral("", "", "", recusada));
            Assert.Empty(Coluna(Formulas("consultarCodigo", ("sCodigo", "F"), ("sOrdem", recusada)), "CODIGO"));
            Assert.Empty(Coluna(Formulas("consultarNome", ("sNome", "AZUL"), ("sOrdem", "(select 1 from rdb$database)")), "CODIGO"));
            Assert.Equal(5L, Consulta("TINTO_TESTE", "select count(*) from ARQPRO"));
        }

        [Fact]
        public void ConsultarMontadora_lista_as_montadoras_da_ARQPRO()
        {
            var resultado = Formulas("consultarMontadora");
            var montadoras = Coluna(resultado, "CODMONT").Zip(Coluna(resultado, "MONTADORA"), (c, m) => c + " " + m);
            // One pair per ARQPRO row, duplicates included; the bases have empty codes and names,
            // shown as a lone space.
            Assert.Equal(new[] { " ", " ", "01 FIAT", "01 FIAT", "02 VW" }, montadoras);
        }

        /// <summary>
        /// Values are parsed with the invariant culture because the XML uses a dot decimal
        /// separator.
        /// </summary>
        private static (string, float, float, float)[] Estrutura(string codigo, string embalagem, string prg, string tag) =>
            Formulas("consultarEstrutura", ("sCodigo", codigo), ("sEmbalagem", embalagem), ("sPRG", prg), ("sTAG", tag)).Elements()
                .Select(e => (Valor(e, "componente"), float.Parse(Valor(e, "Quantidade"), System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(Valor(e, "Volume"), System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(Valor(e, "percentual"), System.Globalization.CultureInfo.InvariantCulture))).ToArray();

        [Fact]
        public void ConsultarEstrutura_pesos_e_volumes_da_embalagem()
        {
            // F100 becomes 60 parts B1 and 40 parts B2.
            Item("F100", 1, "B1", 60);
            // Traced: 900 times 1.25 gives a total weight of 1125. B1 takes 60% of it, 675, which
            // at density 1 is also its volume; B2 takes 450, which at density 2 fills 225.
            Item("F100", 2, "B2", 40);

            // densidade da mistura 100 / (60/1 + 40/2) = 1,25; embalagem de 0,9 litro
            Assert.Equal(new[] { ("B1", 675f, 675f, 60f), ("B2", 450f, 225f, 40f), ("Total", 1125f, 900f, 100f) },
                Estrutura("F100", "0.9", "1", "1"));
        }

        [Fact]
        public void ConsultarEstrutura_PRG_2_TAG_3_usa_a_cobertura_das_bases()
        {
            // F300 gets its items under PRG 2.
            Item("F300", 1, "B1", 60, prg: "2");
            // The 100 volume units scale by 10 to fill 1000. Weights become 600 and 800 and
            // volumes 600 and 400, while percentual keeps the item shares of 60 and 40.
            Item("F300", 2, "B2", 40, prg: "2");

            // cobertura 100% e 50%: 60 e 80 partes; densidade 100 / (60/1 + 80/2) = 1
            Assert.Equal(new[] { ("B1", 600f, 600f, 60f), ("B2", 800f, 400f, 40f), ("Total", 1400f, 1000f, 100f) },
                Estrutura("F300", "1", "2", "3"));

            // base com densidade 0: a fração de densidade falha no banco e o cliente recebe o erro, não quantidades zeradas
            Firebird("TINTO_TESTE", "update ARQPRO set DENSIDADE = 0 where CODIGO = 'B1'");
            // The failed call must also release its Firebird connection.
            SemConexaoAberta(3050, () => Assert.ThrowsAny<System.Exception>(() => Estrutura("F300", "1", "2", "3")));
        }
    }
}
