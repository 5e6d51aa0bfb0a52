/*
 * Flattens one row of a formula listing into three groups: descriptive text columns, the ARQEPR
 * line fields, and computed float results. The computed results carry the same names as
 * clsFuncoesProp members.
 */
namespace wsTintometrico
{
    public class clsEstrutura
    {
        // propriedades da consulta kardex
        public string Linha { get; set; }
        public string OEM { get; set; }
        public string Descricao { get; set; }
        public string DescEsp { get; set; }
        public string DescProd { get; set; }
        public string DescEspProd { get; set; }

        //propriedades da comsulta ARQEPR
        public string CodPro { get; set; }
        public string Diluido { get; set; }
        public string Origem { get; set; }
        public string SEQ { get; set; }
        public string CodMat { get; set; }
        public float Quant { get; set; }
        public string PRG { get; set; }

        /// <summary>
        /// These results match the single-precision arithmetic in clsFuncoes. PrecoTOT differs from
        /// clsFuncoesProp's PrecoTot only in letter case, and C# treats the two as distinct names.
        /// </summary>
        public float QTDTotal { get; set; }
        public float PrecoTOT { get; set; }
        public float Volume { get; set; }
        public float PrecoDesc { get; set; }
        public float QTDTotal2 { get; set; }
        public float Volume2 { get; set; }
        public float Quant3 { get; set; }
        public float PrecoTot2 { get; set; }
        public string COD { get; set; }

        /// <summary>
        /// Densidade and PerCobertura are the two values clsFuncoes divides by. A zero in either
        /// gives infinity or NaN in float results rather than an exception.
        /// </summary>
        public float Densidade { get; set; }
        public float PerCobertura { get; set; }
    }
}
