/*
 * Shared helpers for every test class. They call the ASMX services over HTTP the way clients do,
 * and read or change the Firebird and SQL Server databases directly. Connection strings come from
 * the web project's Web.config, keyed by their name attribute, so setup, the service under test
 * and the assertions all reach the same databases. Chamar builds a SOAP 1.1 envelope, posts it and
 * hands back the Result element, which Valor and Coluna then read. SemConexaoAberta wraps any call
 * with a count of established TCP connections on a database port.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace wsTintometrico.Tests
{
    // Chama os web services como os clientes: SOAP 1.1 por HTTP, com SOAPAction; as bases vêm do Web.config.
    public static class Servicos
    {
        public const string Tempuri = "http://tempuri.org/";
        /// <summary>
        /// Namespace of the update service; the other two services use Tempuri.
        /// </summary>
        public const string Atualizacao = "http://wstintometricoteste.example/";

        /// <summary>
        /// One client serves all calls, aimed at the local server hosting the .asmx files.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        /// <summary>
        /// Loaded once, on first use of the class. The path climbs four levels from the test output
        /// folder to the web project, and a duplicate name would make ToDictionary throw.
        /// </summary>
        private static readonly Dictionary<string, string> conexoes = XDocument
            .Load(Path.Combine(AppContext.BaseDirectory, "../../../../web/Web.config"))
            .Descendants("add").Where(a => a.Attribute("connectionString") != null)
            .ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("connectionString"));

        /// <summary>
        /// Each wrapper picks the .asmx file and the namespace its methods are declared in.
        /// </summary>
        public static XElement Tinto(string metodo, params (string, object)[] args) => Chamar("WebServiceTinto", Tempuri, metodo, args);
        public static XElement Atualiza(string metodo, params (string, object)[] args) => Chamar("WebServiceAtualizacao", Atualizacao, metodo, args);
        public static XElement Formulas(string metodo, params (string, object)[] args) => Chamar("WebServiceFormulas", Tempuri, metodo, args);

        // devolve o elemento <metodoResult> (null quando o serviço não devolve nada)
        public static XElement Chamar(string servico, string ns, string metodo, (string nome, object valor)[] args)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", x = ns;
            // Arguments become child elements in the method's namespace, in the order given;
            // XElement writes each value with its XML conversion, so callers pass plain numbers
            // and strings.
            var corpo = new XElement(x + metodo, args.Select(a => new XElement(x + a.nome, a.valor)));
            var envelope = new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", corpo)));
            var pedido = new HttpRequestMessage(HttpMethod.Post, servico + ".asmx")
            {
                Content = new StringContent(envelope.ToString(), Encoding.UTF8, "text/xml")
            };
            // ASMX routes SOAP 1.1 requests by this header, written as the quoted namespace
            // followed by the method name.
            pedido.Headers.Add("SOAPAction", "\"" + ns + metodo + "\"");
            // This is a synchronous send. The body is read even on error, so a SOAP fault's text
            // becomes the failure message.
            var resposta = http.Send(pedido);
            var texto = resposta.Content.ReadAsStringAsync().Result;
            // A fault makes this assertion throw, which is what the Assert.ThrowsAny checks in the
            // tests catch.
            Assert.True(resposta.IsSuccessStatusCode, texto);
            // Returns only the first element named method plus Result in the method's namespace,
            // or null when there is none.
            return XDocument.Parse(texto).Descendants(x + metodo + "Result").FirstOrDefault();
        }

        /// <summary>
        /// Builds the fields of a complex argument, such as a client record, in the given
        /// namespace.
        /// </summary>
        public static XElement[] Campos(string ns, params (string nome, object valor)[] campos) =>
            campos.Select(c => new XElement(XName.Get(c.nome, ns), c.valor)).ToArray();

        // valores de uma coluna de um DataSet devolvido (diffgram)
        public static string[] Coluna(XElement resultado, string coluna) =>
            resultado == null ? new string[0] : resultado.Descendants(coluna).Select(e => e.Value).ToArray();

        /// <summary>
        /// Matches the local name only and takes the first match; a missing child throws from
        /// First.
        /// </summary>
        public static string Valor(XElement e, string nome) => e.Elements().First(c => c.Name.LocalName == nome).Value;

        // conexões abertas (ESTABLISHED) no servidor desta porta: Firebird 3050, substituto do SQL Server 1433
        public static int Conexoes(int porta) => File.ReadLines("/proc/net/tcp").Skip(1)
            .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Count(c => c[1].EndsWith(":" + porta.ToString("X4")) && c[3] == "01");

        // a chamada não pode deixar conexão aberta com o servidor da porta
        public static T SemConexaoAberta<T>(int porta, Func<T> chamada)
        {
            // Counting before and after tolerates connections that were already open, such as
            // pooled ones from earlier calls.
            int antes = Conexoes(porta);
            T resultado = chamada();
            // The count may fall but must not rise.
            Assert.True(Conexoes(porta) <= antes, "conexão deixada aberta na porta " + porta);
            return resultado;
        }

        /// <summary>
        /// Runs each command in order on one connection without an explicit transaction; a failing
        /// command throws and the rest are skipped.
        /// </summary>
        public static void Firebird(string banco, params string[] comandos)
        {
            using var con = new FbConnection(conexoes[banco]);
            con.Open();
            foreach (var sql in comandos)
                using (var cmd = new FbCommand(sql, con)) cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first column of the first row; Firebird's count(*) arrives as a long.
        /// </summary>
        public static object Consulta(string banco, string sql)
        {
            using var con = new FbConnection(conexoes[banco]);
            con.Open();
            using var cmd = new FbCommand(sql, con);
            return cmd.ExecuteScalar();
        }

        // uma linha de ARQPRO (formula ou base) e um item de ARQEPR, na base TINTO_TESTE
        public static void Produto(string codigo, string origem, string prg, string descricao, string alteracao,
            double densidade = 1, double cobertura = 0, string checksum = "", string codmont = "", string montadora = "") =>
            Firebird("TINTO_TESTE", FormattableString.Invariant($@"insert into ARQPRO (CODIGO, DILUIDO, ORIGEM, PRG, DESCRICAO,
                DENSIDADE, CUSTO, IPI, SETOR, LINHA, TIPO, CODMONT, MONTADORA, DATACAD, DTALTEPR, PER_COBERTURA, CHECKSUM, E_DILUENTE)
                values ('{codigo}', '', '{origem}', '{prg}', '{descricao}', {densidade}, 0, 0, '1', 'PA', 'S',
                '{codmont}', '{montadora}', '2026-01-01', '{alteracao}', {cobertura}, '{checksum}', 'N')"));

        /// <summary>
        /// Positional insert into ARQEPR: formula, empty diluido, origin, sequence, base, quantity
        /// and PRG.
        /// </summary>
        public static void Item(string formula, int seq, string baseCor, double quant, string prg = "1", string origem = "FMM") =>
            Firebird("TINTO_TESTE", FormattableString.Invariant(
                $"insert into ARQEPR values ('{formula}', '', '{origem}', {seq}, '{baseCor}', {quant}, '{prg}')"));

        /// <summary>
        /// Same as Firebird, but through SqlClient, for the SQL Server catalogs named in
        /// Web.config.
        /// </summary>
        public static void SqlServer(string catalogo, params string[] comandos)
        {
            using var con = new SqlConnection(conexoes[catalogo]);
            con.Open();
            foreach (var sql in comandos)
                using (var cmd = new SqlCommand(sql, con)) cmd.ExecuteNonQuery();
        }
    }
}
