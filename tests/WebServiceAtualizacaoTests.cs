/*
 * Checks that GetARQMON returns every ARQMON row as a code and name pair.
 */
using System.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    public class WebServiceAtualizacaoTests
    {
        [Fact]
        public void GetARQMON_devolve_as_montadoras()
        {
            Firebird("TINTO_TESTE", "delete from ARQMON",
                "insert into ARQMON values ('01', 'FIAT')", "insert into ARQMON values ('02', 'VOLKSWAGEN')");

            // The test sorts by code so the check does not depend on the service's row order.
            var montadoras = Atualiza("GetARQMON").Elements()
                .Select(m => (Valor(m, "codmont"), Valor(m, "montadora"))).OrderBy(m => m.Item1);

            Assert.Equal(new[] { ("01", "FIAT"), ("02", "VOLKSWAGEN") }, montadoras);
        }
    }
}
