/*
 * Holds a reduced product record: the four key text fields of ArqPro plus its checksum.
 */
namespace wsTintometrico
{
    public class ArqProCheckSum
    {
		public string codigo { get; set; }
		public string diluido { get; set; }
		public string origem { get; set; }
		public string prg { get; set; }
		public string checksum { get; set; }
	}
}
