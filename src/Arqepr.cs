/*
 * Mirrors an ARQEPR row; clsFuncoes queries match codpro to a product and codmat to ARQPRO's
 * CODIGO.
 */
namespace wsTintometrico
{
    public class Arqepr
    {
        public string codpro { get; set; }
        public string diluido { get; set; }
        public string origem { get; set; }
        public string seq { get; set; }
        public string codmat { get; set; }
        public float quant { get; set; }
        public string prg { get; set; }
    }
}
