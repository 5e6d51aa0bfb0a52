/*
 * Same tax rule fields as ArqTrib, but alInterna, aliQDST and margem are decimal here, so copying
 * them from ArqTrib's floats needs an explicit cast.
 */
using System;

namespace wsTintometrico
{
    public class clsTributos
    {
        public int codTrib { get; set; }
        public string estado { get; set; }
        public string grTrib { get; set; }
        public string tipoCliente { get; set; }
        public decimal alInterna { get; set; }
        public decimal aliQDST { get; set; }
        public decimal margem { get; set; }

        public string filial { get; set; }
        public string grpCli { get; set; }

        public DateTime dtAlteTrib { get; set; }

    }
}
