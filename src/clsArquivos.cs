/*
 * Holds a stored file's raw bytes in arquivos together with its names, a float size, an update
 * timestamp, an int flag, and major and minor version integers.
 */
using System;

namespace wsTintometrico
{
    public class clsArquivos
    {
        public int codigo { get; set; }
        public string nome { get; set; }
        public string nomeExecutavel { get; set; }
        public DateTime ultimaAtualizacao { get; set; }
        public int forcarAtualizacao { get; set; }
        public Byte[] arquivos { get; set; }
        public float tamanho { get; set; }
        public int versaoMaior { get; set; }
        public int versaoMenor { get; set; }
    }
}
