/*
 * Carries one tax rule row as plain properties. It mirrors clsTributos field by field, except that
 * its three rate fields are float rather than decimal.
 */
using System;

namespace wsTintometrico
{
    public class ArqTrib
    {
        public int codTrib { get; set; }
        public string estado { get; set; }
        public string grTrib { get; set; }
        public string tipoCliente { get; set; }
        public float alInterna { get; set; }
        public float aliQDST { get; set; }
        public float margem { get; set; }

        public string filial { get; set; }
        public string grpCli { get; set; }

        public DateTime dtAlteTrib { get; set; }

    }
}
