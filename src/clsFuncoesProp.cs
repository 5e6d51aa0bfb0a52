/*
 * Holds the whole working state for clsFuncoes calculations as float and string properties. Each
 * property is a plain get/set over a private field that starts at 0 or an empty string. Nothing
 * validates or links the properties, so derived values only stay consistent when clsFuncoes
 * methods run after the inputs are set. Outputs of one method, such as Peso, DensTotal and Quant2,
 * become inputs of the next. Because every number is a single-precision float, chained
 * multiplication and division round to about seven significant digits.
 */
namespace wsTintometrico
{
    public class clsFuncoesProp
    {
        #region Propriedades
        /// <summary>
        /// Divisor in the coverage scaling 100 / PerCobertura used by all four calculation methods.
        /// At its default of 0 it yields infinity in the PRG "2"/TAG "3" case, and calcularVolume
        /// divides by it whatever PRG and TAG are.
        /// </summary>
        public float PerCobertura
        {
            get
            {
                return this.dPerCobertura;
            }

            set
            {
                this.dPerCobertura = value;
            }
        }

        /// <summary>
        /// The component's quantity as entered; every calculation reads it and none writes it.
        /// </summary>
        public float Quant
        {
            get
            {
                return this.dQuant;
            }

            set
            {
                this.dQuant = value;
            }
        }

        /// <summary>
        /// Scratch value overwritten by each calculation method. Outside the PRG "2"/TAG "3" case,
        /// calcularPeso and calcularTotalFormula set it to 0 while Calculos sets it to Quant, so
        /// its meaning depends on the last method called.
        /// </summary>
        public float Quant2
        {
            get
            {
                return this.dQuant2;
            }

            set
            {
                this.dQuant2 = value;
            }
        }

        /// <summary>
        /// This component's percentage of TotQTD2. calcularTotalFormula writes it only when TotQTD2
        /// is positive; calcularVolume and Calculos always write it, and calcularVolume also reads
        /// it to derive Volume2.
        /// </summary>
        public float Quant3
        {
            get
            {
                return this.dQuant3;
            }

            set
            {
                this.dQuant3 = value;
            }
        }

        /// <summary>
        /// Written only by Calculos, as the same ratio it stores in Quant3.
        /// </summary>
        public float PercFormula
        {
            get
            {
                return this.dPercFormula;
            }

            set
            {
                this.dPercFormula = value;
            }
        }

        /// <summary>
        /// Set by Calculos from Embalagem, the truncated DensTotal and Quant2, then used there to
        /// derive Volume.
        /// </summary>
        public float QTDTotal
        {
            get
            {
                return this.dQTDTotal;
            }

            set
            {
                this.dQTDTotal = value;
            }
        }

        /// <summary>
        /// Set by Calculos as Quant2 percent of DensidadeGeral; Volume2 is derived from it.
        /// </summary>
        public float QTDTotal2
        {
            get
            {
                return this.dQTDTotal2;
            }

            set
            {
                this.dQTDTotal2 = value;
            }
        }

        /// <summary>
        /// Written by calcularPeso as 100 / Peso, and truncated in place to two decimals by
        /// Calculos.
        /// </summary>
        public float DensTotal
        {
            get
            {
                return this.dDensTotal;
            }

            set
            {
                this.dDensTotal = value;
            }
        }

        /// <summary>
        /// This component's density; it is a divisor in calcularPeso, calcularVolume and the Volume
        /// step of Calculos, so a zero gives infinity.
        /// </summary>
        public float Densidade
        {
            get
            {
                return this.dDensidade;
            }

            set
            {
                this.dDensidade = value;
            }
        }

        /// <summary>
        /// Running sum across calcularPeso calls that nothing in clsFuncoes resets, so each formula
        /// needs Peso at 0 to begin with, for example on a fresh instance.
        /// </summary>
        public float Peso
        {
            get
            {
                return this.dPeso;
            }

            set
            {
                this.dPeso = value;
            }
        }

        public float Peso100
        {
            get
            {
                return this.dPeso100;
            }

            set
            {
                this.dPeso100 = value;
            }
        }

        /// <summary>
        /// Calculos first zeroes it and then sets it to QTDTotal / Densidade.
        /// </summary>
        public float Volume
        {
            get
            {
                return this.dVolume;
            }

            set
            {
                this.dVolume = value;
            }
        }

        /// <summary>
        /// Divisor in calcularVolume; clsFuncoes only reads it, so the caller supplies it.
        /// </summary>
        public float Volume100
        {
            get
            {
                return this.dVolume100;
            }

            set
            {
                this.dVolume100 = value;
            }
        }

        /// <summary>
        /// Calculos resets it to 0, then sets it from the new Volume2 and CustoBase after Desc has
        /// been zeroed, so the (1 - Desc) factor is 1 there.
        /// </summary>
        public float PrecoTot2
        {
            get
            {
                return this.dPrecoTot2;
            }

            set
            {
                this.dPrecoTot2 = value;
            }
        }

        /// <summary>
        /// Calculos computes it from Volume2 and Desc as they were on entry, before either changes.
        /// </summary>
        public float PrecoTot
        {
            get
            {
                return this.dPrecoTot;
            }

            set
            {
                this.dPrecoTot = value;
            }
        }

        /// <summary>
        /// Written by calcularVolume and by Calculos. Calculos reads the previous value for
        /// PrecoTot before replacing it.
        /// </summary>
        public float Volume2
        {
            get
            {
                return this.dVolume2;
            }

            set
            {
                this.dVolume2 = value;
            }
        }

        public float Volume2a
        {
            get
            {
                return this.dVolume2a;
            }

            set
            {
                this.dVolume2a = value;
            }
        }

        /// <summary>
        /// Unit cost that Calculos reads for both PrecoTot and PrecoDesc.
        /// </summary>
        public float Custo
        {
            get
            {
                return this.dCusto;
            }

            set
            {
                this.dCusto = value;
            }
        }

        /// <summary>
        /// Custo * (1 - Desc), using Desc as it was on entry to Calculos; a Desc of 0.1 on a Custo
        /// of 20 gives 18.
        /// </summary>
        public float PrecoDesc
        {
            get
            {
                return this.dPrecoDesc;
            }

            set
            {
                this.dPrecoDesc = value;
            }
        }

        /// <summary>
        /// Read as a fraction, where 0.1 is ten percent, and then reset to 0 by Calculos, so it has
        /// to be set again before each Calculos call.
        /// </summary>
        public float Desc
        {
            get
            {
                return this.dDesc;
            }

            set
            {
                this.dDesc = value;
            }
        }

        /// <summary>
        /// PRG is compared as an exact string with "2", and TAG with "3". Only that pair turns on
        /// coverage scaling, and the empty default never matches.
        /// </summary>
        public string PRG
        {
            get
            {
                return this.sPRG;
            }

            set
            {
                this.sPRG = value;
            }
        }

        public string TAG
        {
            get
            {
                return this.sTAG;
            }

            set
            {
                this.sTAG = value;
            }
        }

        /// <summary>
        /// Multiplied by 1000 in calcularVolume and Calculos, and used directly per row in
        /// fracaoDensidade.
        /// </summary>
        public float Embalagem
        {
            get
            {
                return this.dEmbalagem;
            }

            set
            {
                this.dEmbalagem = value;
            }
        }

        /// <summary>
        /// Calculos sets Tot and TotQtd to 0 and does not otherwise change them.
        /// </summary>
        public float Tot
        {
            get
            {
                return this.dTot;
            }

            set
            {
                this.dTot = value;
            }
        }

        /// <summary>
        /// Copy of PrecoTot2 taken at the end of Calculos.
        /// </summary>
        public float TotCst
        {
            get
            {
                return this.dTotCst;
            }

            set
            {
                this.dTotCst = value;
            }
        }

        public float TotFor
        {
            get
            {
                return this.dTotFor;
            }

            set
            {
                this.dTotFor = value;
            }
        }

        public float TotQtd
        {
            get
            {
                return this.dTotQtd;
            }

            set
            {
                this.dTotQtd = value;
            }
        }

        public float TotVol
        {
            get
            {
                return this.dTotVol;
            }

            set
            {
                this.dTotVol = value;
            }
        }

        /// <summary>
        /// Calculos sets Pis, Cofins, Icms, Ipi, Frete, Out, Lucro and Lucro1 to 0, discarding any
        /// value a caller assigned.
        /// </summary>
        public float Pis
        {
            get
            {
                return this.dPis;
            }

            set
            {
                this.dPis = value;
            }
        }

        public float Cofins
        {
            get
            {
                return this.dCofins;
            }

            set
            {
                this.dCofins = value;
            }
        }

        public float Icms
        {
            get
            {
                return this.dIcms;
            }

            set
            {
                this.dIcms = value;
            }
        }

        public float Ipi
        {
            get
            {
                return this.dIpi;
            }

            set
            {
                this.dIpi = value;
            }
        }

        public float Frete
        {
            get
            {
                return this.dFrete;
            }

            set
            {
                this.dFrete = value;
            }
        }

        public float Out
        {
            get
            {
                return this.dOut;
            }

            set
            {
                this.dOut = value;
            }
        }

        public float Lucro
        {
            get
            {
                return this.dLucro;
            }

            set
            {
                this.dLucro = value;
            }
        }

        public float Lucro1
        {
            get
            {
                return this.dLucro1;
            }

            set
            {
                this.dLucro1 = value;
            }
        }


        public float SomaQuantidade
        {
            get
            {
                return this.dSomaQuantidade;
            }

            set
            {
                this.dSomaQuantidade = value;
            }
        }

        public float SomaDensidade
        {
            get
            {
                return this.dSomaDensidade;
            }

            set
            {
                this.dSomaDensidade = value;
            }
        }

        /// <summary>
        /// Written by fracaoDensidade from its first query, as 100 / SUM(QUANT/DENSIDADE), and read
        /// there for every component row.
        /// </summary>
        public float FracaoDensidade
        {
            get
            {
                return this.dFracaoDensidade;
            }

            set
            {
                this.dFracaoDensidade = value;
            }
        }

        /// <summary>
        /// Read by Calculos for QTDTotal2; clsFuncoes never writes it.
        /// </summary>
        public float DensidadeGeral
        {
            get
            {
                return this.dDensidadeGeral;
            }

            set
            {
                this.dDensidadeGeral = value;
            }
        }

        public string Codigo
        {
            get
            {
                return this.sCodigo;
            }

            set
            {
                this.sCodigo = value;
            }
        }

        /// <summary>
        /// Copy of the Volume2 computed in Calculos.
        /// </summary>
        public float Vol
        {
            get
            {
                return this.dVol;
            }

            set
            {
                this.dVol = value;
            }
        }

        /// <summary>
        /// Cost multiplier that Calculos applies to the new Volume2 for PrecoTot2.
        /// </summary>
        public float CustoBase
        {
            get
            {
                return this.dCustoBase;
            }

            set
            {
                this.dCustoBase = value;
            }
        }

        /// <summary>
        /// Denominator for Quant3 and PercFormula. calcularTotalFormula checks that it is positive,
        /// while calcularVolume and Calculos divide by it without a check.
        /// </summary>
        public float TotQTD2
        {
            get
            {
                return this.dTotQTD2;
            }

            set
            {
                this.dTotQTD2 = value;
            }
        }
        #endregion

        #region Variaveis
        /// <summary>
        /// Fields are private by default and start at 0 or an empty string, so PRG, TAG and Codigo
        /// stay non-null until a caller assigns null.
        /// </summary>
        float dPerCobertura = 0;
        float dQuant = 0;
        float dQuant2 = 0;
        float dQuant3 = 0;
        float dPercFormula = 0;
        float dQTDTotal = 0;
        float dQTDTotal2 = 0;
        float dDensTotal = 0;
        float dDensidade = 0;
        float dPeso = 0;
        float dPeso100 = 0;
        float dVolume = 0;
        float dVolume100 = 0;
        float dPrecoTot2 = 0;
        float dPrecoTot = 0;
        float dVolume2 = 0;
        float dVolume2a = 0;
        float dCusto = 0;
        float dPrecoDesc = 0;
        float dDesc = 0;
        string sPRG = "";
        string sTAG = "";
        float dEmbalagem = 0;
        float dTot = 0;
        float dTotCst = 0;
        float dTotFor = 0;
        float dTotQtd = 0;
        float dTotVol = 0;
        float dPis = 0;
        float dCofins = 0;
        float dIcms = 0;
        float dIpi = 0;
        float dFrete = 0;
        float dOut = 0;
        float dLucro = 0;
        float dLucro1 = 0;
        float dSomaQuantidade = 0;
        float dSomaDensidade = 0;
        float dFracaoDensidade = 0;
        float dDensidadeGeral = 0;
        string sCodigo = "";
        float dVol = 0;
        float dCustoBase = 0;
        float dTotQTD2 = 0;
        #endregion
    }
}
