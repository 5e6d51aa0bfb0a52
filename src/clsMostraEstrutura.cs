/*
 * A plain row of component text and description with float percentage, quantity, volume and price.
 */
namespace wsTintometrico
{
    public class clsMostraEstrutura
    {
        public string componente { get; set; }

        public float percentual { get; set; }

        public string Descricao { get; set; }

        public float Quantidade { get; set; }

        public float Volume { get; set; }

        public float Preco { get; set; }
    }
}
