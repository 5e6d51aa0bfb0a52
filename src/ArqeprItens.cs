/*
 * Pairs a product code with a float item count and a checksum.
 */
namespace wsTintometrico
{
    public class ArqeprItens
    {
        public string codpro { get; set; }
        public float numItens { get; set; }
        public string checksum { get; set; }

    }
}
