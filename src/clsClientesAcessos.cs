/*
 * Records one client access as plain properties, keyed by ID_CLIENTE and CHAVE with a per-location
 * ID_LOCAL. As in clsClientes, dates and times are split into DateTime and TimeSpan pairs, and
 * versions are strings.
 */
using System;

namespace wsTintometrico
{
    public class clsClientesAcessos
    {
        public int ID_CLIENTE { get; set; }
        public string CHAVE { get; set; }
        public string ID_LOCAL { get; set; }
        public string NOME_LOCAL { get; set; }
        public DateTime DATA_CADASTRO { get; set; }
        public TimeSpan HORA_CADASTRO { get; set; }
        public DateTime DATA_ACESSO { get; set; }
        public TimeSpan HORA_ACESSO { get; set; }
        public string VERSAO_SISCOLOR { get; set; }
        public string VERSAO_TINTOMETRICO { get; set; }
        public string VERSAO_BANCO { get; set; }
        public string SISTEMA { get; set; }
        public string CPU { get; set; }
        public string RESOLUCAO { get; set; }
    }
}
