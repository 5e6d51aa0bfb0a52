/*
 * Carries one product row as plain auto-properties with no behaviour, so whoever fills or reads it
 * works on the values directly. Numeric quantities, costs and rates are float, codes and text are
 * strings, and three members are DateTime.
 */
using System;

namespace wsTintometrico
{
    /// <summary>
    /// Every property starts at its type default: strings null, floats and ints zero, DateTime
    /// values DateTime.MinValue. An unset field therefore can't be told from a real zero by its
    /// value alone.
    /// </summary>
    public class ArqPro
    {
        public string codigo { get; set; }
        public string diluido { get; set; }
        public string origem { get; set; }
        public string descricao { get; set; }
        /// <summary>
        /// The float members keep about seven significant digits, so costs and quantities held here
        /// are rounded at that precision.
        /// </summary>
        public float densidade { get; set; }
        public float custo { get; set; }
        public float qtdest { get; set; }
        public float estmin { get; set; }
        public string setor { get; set; }
        public string linha { get; set; }
        public string tipo { get; set; }
        public string cor { get; set; }
        public string codbase { get; set; }
        public float estmax { get; set; }
        public string embcompra { get; set; }
        public float compra { get; set; }
        public float ipi { get; set; }
        public float substituicao { get; set; }
        public float compra18 { get; set; }
        public float compra3_6 { get; set; }
        public float compra198 { get; set; }
        public string descesp { get; set; }
        public string prg { get; set; }
        public string ano { get; set; }
        public string oem { get; set; }
        public string montadora { get; set; }
        public string tipoproduto { get; set; }
        public string ncm { get; set; }
        public string obsform { get; set; }
        public DateTime datacad { get; set; }
        public DateTime dtaltepr { get; set; }
        public string resulta1 { get; set; }
        public string resulta2 { get; set; }
        public string catalisa { get; set; }
        public string relmist { get; set; }
        public string diluente { get; set; }
        public string diluicao { get; set; }
        public string e_diluente { get; set; }
        /// <summary>
        /// converte_basemix and mva are the only int members; every other numeric member is float.
        /// </summary>
        public int converte_basemix { get; set; }
        public string cod_master { get; set; }
        public float per_cobertura { get; set; }
        public string base_conversao { get; set; }
        public float perdesconto { get; set; }
        public string catalisa2 { get; set; }
        public string relmist2 { get; set; }
        public int mva { get; set; }

        //tributarios
        public string grtrib0_9 { get; set; }
        /// <summary>
        /// The grtrib and tipo_or groups come in four variants with the suffixes 0_9, 3_6, 18 and
        /// 198. Three of those suffixes also appear on the compra fields above.
        /// </summary>
        public string grtrib3_6 { get; set; }
        public string grtrib18 { get; set; }
        public string grtrib198 { get; set; }
        public string tipo_or0_9 { get; set; }
        public string tipo_or3_6 { get; set; }
        public string tipo_or18 { get; set; }
        public string tipo_or198 { get; set; }

        public DateTime ultima_atualizacao { get; set; }
        public string atualizar { get; set; }

        /// <summary>
        /// codigo, diluido, origem and prg together with checksum are exactly the members of
        /// ArqProCheckSum, a reduced shape of this class.
        /// </summary>
        public string checksum { get; set; }
        public string flag { get; set; }
    }
}
