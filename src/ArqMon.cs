/*
 * Plain pair of string properties, codmont and montadora, with no logic.
 */
namespace wsTintometrico
{
    public class ArqMon
    {
        public string codmont { get; set; }
        public string montadora { get; set; }
    }
}
