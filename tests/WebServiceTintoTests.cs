/*
 * Checks the file-download, file-info and tax methods of the main service against the ARQUIVOS and
 * TINTO_TESTE Firebird databases. Each download method maps to one fixed row code in ARQUIVOS and
 * returns that row's content base64-encoded. getInfoArquivo returns a row's metadata, with the
 * bytes only when asked. getTributos returns ARQTRIB rows, and a separate method returns the
 * latest alteration time. Most cases also check that no Firebird connection is left open.
 */
using System;
using System.Linq;
using Xunit;
using static wsTintometrico.Tests.Servicos;

namespace wsTintometrico.Tests
{
    public class WebServiceTintoTests
    {
        /// <summary>
        /// Positional insert: code, name, executable name, timestamp, force flag, content, its
        /// length, major version 3 and minor version equal to the code. Content is stored as text,
        /// and the tests read the returned bytes as ASCII.
        /// </summary>
        private static void Arquivo(int codigo, string conteudo, int forcar = 0) =>
            Firebird("ARQUIVOS", "insert into ARQUIVOS values (" + codigo + ", 'Nome " + codigo + "', 'prog" + codigo +
                ".exe', '2026-04-05 06:07:08', " + forcar + ", '" + conteudo + "', " + conteudo.Length + ", 3, " + codigo + ")");

        /// <summary>
        /// Each pair names a method and the ARQUIVOS code it serves.
        /// </summary>
        [Theory]
        [InlineData("downloadTintometrico", 1)]
        [InlineData("downloadSiscolor", 2)]
        [InlineData("downloadAnyDesk", 3)]
        [InlineData("downloadTeamViewer", 4)]
        [InlineData("downloadInformacaoVersao", 5)]
        [InlineData("downloadHelpTintometrico", 6)]
        [InlineData("getTintometrico", 1)]
        [InlineData("getSisColor", 2)]
        [InlineData("getAnyDesk", 3)]
        [InlineData("getTintometricoHtml", 5)]
        [InlineData("getUpdTintometrico", 99)]
        [InlineData("getEtiquetaPadrao", 25)]
        [InlineData("getEtiquetaPaisagem", 26)]
        public void Download_devolve_o_arquivo_do_seu_codigo_e_nada_sem_a_linha(string metodo, int codigo)
        {
            Firebird("ARQUIVOS", "delete from ARQUIVOS");
            // With the table empty, the method returns nothing, either no Result element or an
            // empty one, instead of failing.
            Assert.True(string.IsNullOrEmpty(Tinto(metodo)?.Value));

            // Every code is present, so a method reading the wrong code would return another row's
            // text.
            foreach (var c in new[] { 1, 2, 3, 4, 5, 6, 25, 26, 99 })
                Arquivo(c, "conteudo do arquivo " + c);

            var bytes = Convert.FromBase64String(SemConexaoAberta(3050, () => Tinto(metodo)).Value);
            Assert.Equal("conteudo do arquivo " + codigo, System.Text.Encoding.ASCII.GetString(bytes));
        }

        [Fact]
        public void Download_de_linha_sem_arquivo_e_erro_e_nao_deixa_conexao_aberta()
        {
            Firebird("ARQUIVOS", "delete from ARQUIVOS");
            // These rows have only CODIGO and NOME, so their file columns are null.
            for (int c = 1; c <= 6; c++)
                Firebird("ARQUIVOS", "insert into ARQUIVOS (CODIGO, NOME) values (" + c + ", 'sem arquivo')");

            // Each of the six download methods must fail on such a row and close its connection.
            foreach (var metodo in new[] { "downloadTintometrico", "downloadSiscolor", "downloadAnyDesk", "downloadTeamViewer", "downloadInformacaoVersao", "downloadHelpTintometrico" })
                SemConexaoAberta(3050, () => Assert.ThrowsAny<Exception>(() => Tinto(metodo)));
        }

        [Fact]
        public void GetInfoArquivo_traz_os_bytes_so_na_forma_C()
        {
            Firebird("ARQUIVOS", "delete from ARQUIVOS");
            // Row 7 has the force flag set and six bytes of content; row 8 has two bytes.
            Arquivo(7, "ABCDEF", 1);
            Arquivo(8, "XY");

            // Form C returns the metadata together with the file bytes.
            var completo = SemConexaoAberta(3050, () => Tinto("getInfoArquivo", ("IdArquivo", 7), ("cForma", "C")));
            Assert.Equal("7", Valor(completo, "codigo"));
            Assert.Equal("Nome 7", Valor(completo, "nome"));
            Assert.Equal("prog7.exe", Valor(completo, "nomeExecutavel"));
            Assert.Equal("2026-04-05T06:07:08", Valor(completo, "ultimaAtualizacao"));
            Assert.Equal("1", Valor(completo, "forcarAtualizacao"));
            Assert.Equal("ABCDEF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(Valor(completo, "arquivos"))));
            Assert.Equal("6", Valor(completo, "tamanho"));
            // versaoMaior is the fixed 3 and versaoMenor is the code, following the insert in
            // Arquivo.
            Assert.Equal("3", Valor(completo, "versaoMaior"));
            Assert.Equal("7", Valor(completo, "versaoMenor"));

            // Form R leaves arquivos empty but still reports tamanho from the row.
            var resumo = Tinto("getInfoArquivo", ("IdArquivo", 8), ("cForma", "R"));
            Assert.Equal("prog8.exe", Valor(resumo, "nomeExecutavel"));
            Assert.Equal("", Valor(resumo, "arquivos"));
            Assert.Equal("2", Valor(resumo, "tamanho"));
        }

        [Fact]
        public void Tributos_devolve_cada_linha_e_a_ultima_alteracao()
        {
            // Seeds two ARQTRIB rows with different alteration times.
            Firebird("TINTO_TESTE", "delete from ARQTRIB",
                "insert into ARQTRIB values (1, 'SP', '001', 'F', 18.5, 7, 30.25, '01', 'A', '2026-03-01 08:00:00')",
                "insert into ARQTRIB values (2, 'RJ', '002', 'J', 20, 4, 10, '02', 'B', '2026-05-02 09:30:00')");

            var tributos = SemConexaoAberta(3050, () => Tinto("getTributos")).Elements().ToList();
            Assert.Equal(2, tributos.Count);
            // The row is found by state so the check does not depend on row order.
            var sp = tributos.Single(t => Valor(t, "estado") == "SP");
            Assert.Equal(("1", "001", "F", "01", "A"), (Valor(sp, "codTrib"), Valor(sp, "grTrib"), Valor(sp, "tipoCliente"), Valor(sp, "filial"), Valor(sp, "grpCli")));
            Assert.Equal((18.5m, 7m, 30.25m), (decimal.Parse(Valor(sp, "alInterna")), decimal.Parse(Valor(sp, "aliQDST")), decimal.Parse(Valor(sp, "margem"))));
            Assert.Equal("2026-03-01T08:00:00", Valor(sp, "dtAlteTrib"));

            // Expects the later of the two alteration times, which belongs to the RJ row.
            Assert.Equal("2026-05-02T09:30:00", SemConexaoAberta(3050, () => Tinto("getTributosDataAlteracao")).Value);
        }
    }
}
