/*
 * Holds one client record as plain properties. The registration and last-access moments are each
 * split into a DateTime and a TimeSpan pair, so rebuilding a full moment means adding the TimeSpan
 * to the date. Versions are strings, so ordering them needs parsing first.
 */
using System;

namespace wsTintometrico
{
    public class clsClientes
    {
        public int IDCLIENTE { get; set; }
        public string NOME { get; set; }
        public string CNPJ { get; set; }
        public string TELEFONE { get; set; }
        public string EMAIL1 { get; set; }
        public string EMAIL2 { get; set; }
        public int IDCIDADE { get; set; }
        public int IDPAIS { get; set; }
        public string EMPRESA { get; set; }
        public string CHAVE { get; set; }
        public DateTime DATACADASTRO { get; set; }
        public TimeSpan HORACADASTRO { get; set; }
        public DateTime DATAULTIMOACESSO { get; set; }
        public TimeSpan HORAULTIMOACESSO { get; set; }
        public string OBS { get; set; }
        public string VERSAOBANCO { get; set; }
        public string VERSAOAPP { get; set; }
        public string VERSAOTIN { get; set; }
        public int ATUALIZADO { get; set; }
        public string VER_INTEGRIDADE { get; set; }
    }
}
