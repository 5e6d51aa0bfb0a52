/*
 * Computes per-component weights, volumes, percentages and costs for a formula, working on the
 * mutable state inherited from clsFuncoesProp. Callers set inputs such as Quant, Densidade,
 * PerCobertura, PRG, TAG, Embalagem and TotQTD2, call a calculation method, then read results back
 * from the same properties. Some methods build on values left by earlier calls: Peso accumulates
 * across calcularPeso calls, and DensTotal feeds Calculos. Results therefore depend on the order
 * of calls and on reusing one instance. fracaoDensidade is the only method that reads data,
 * querying a Firebird database for a product's component lines.
 */
using System;
using System.Configuration;

using System.IO;
using FirebirdSql.Data.FirebirdClient;
using System.Data;
using System.Data.SqlClient;

namespace wsTintometrico
{
    public class clsFuncoes : clsFuncoesProp
    {
        /// <summary>
        /// Reads the TINTO_TESTE connection string from the application config on every access. If
        /// that entry is absent, ConnectionStrings yields null and this getter throws
        /// NullReferenceException.
        /// </summary>
        public string stringConnection
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            }
        }

        /// <summary>
        /// Same config lookup, for the controleacesso entry.
        /// </summary>
        public string bancoControleAcessos
        { 
            get
            {
                return ConfigurationManager.ConnectionStrings["controleacesso"].ConnectionString;
            }
        }

        /// <summary>
        /// Adds this component's volume share to the running Peso and refreshes DensTotal as 100 /
        /// Peso. When PRG is "2" and TAG is "3", the quantity is first scaled by 100 /
        /// PerCobertura; otherwise Quant2 is reset to 0 and Quant is used as is. Example: Quant 50
        /// and Densidade 1.25 give Peso += 40, and with Peso at 40 DensTotal becomes 2.5. Peso is
        /// not reset here, so it must be zero before the first component.
        /// </summary>
        public void calcularPeso()
        {
            if (PRG == "2" && TAG == "3")
            {
                Quant2 = (100 / PerCobertura) * Quant;
                Peso += (Quant2 / Densidade);
            }
            else
            {
                Quant2 = 0;
                Peso += (Quant / Densidade);
            }

            // While Peso is not positive, the division is skipped and DensTotal keeps its previous
            // value.
            if (Peso > 0)
            {
                DensTotal = (100 / Peso);
            }
        }

        /// <summary>
        /// Sets Quant3 to this component's percentage of TotQTD2, using the coverage-scaled
        /// quantity. Outside the PRG "2"/TAG "3" case Quant2 is 0, so Quant3 becomes 0. Example:
        /// Quant 20 and PerCobertura 50 give Quant2 40; with TotQTD2 at 160, Quant3 is 25.
        /// </summary>
        public void calcularTotalFormula()
        {
            Quant2 = 0;

            if (PRG == "2" && TAG == "3")
            {
                Quant2 = (100 / PerCobertura) * Quant;
            }

            // When TotQTD2 is not positive, Quant3 keeps whatever value it had before.
            if (TotQTD2 > 0)
            {
                Quant3 = (Quant2 / TotQTD2) * 100;
            }
        }

        /// <summary>
        /// Applies the coverage scaling whatever PRG and TAG are, with no guards, so PerCobertura,
        /// TotQTD2, Densidade and Volume100 need to be non-zero to get finite results. Example:
        /// Quant3 25, Densidade 1.25, Volume100 20 and Embalagem 1 give Volume2 = 25 / 1.25 / 20 *
        /// 1000 = 1000.
        /// </summary>
        public void calcularVolume()
        {
            Quant2 = (100 / PerCobertura) * Quant;
            Quant3 = (Quant2 / TotQTD2) * 100;
            Volume2 = Quant3 / Densidade / Volume100 * (Embalagem * 1000);
        }

        /// <summary>
        /// Produces the main per-component figures from the state left by earlier calls. PrecoTot
        /// and PrecoDesc read Desc and Volume2 as they stood on entry, because both are changed
        /// only further down. PrecoTot2 is computed after Desc has been zeroed, so no discount
        /// applies to it.
        /// </summary>
        public void Calculos()
        {
            if (PRG == "2" && TAG == "3")
            {
                Quant2 = (100 / PerCobertura) * Quant;
            }
            else
            {
                Quant2 = Quant;
            }

            // Truncates DensTotal to two decimals through a double, so 2.5678 becomes 2.56. The
            // truncated value is written back, so a later call starts from the reduced figure.
            DensTotal = (float)(Math.Truncate((DensTotal * 100d)) / 100);

            // Example: DensTotal 2.56, Quant2 25 and Embalagem 1 give QTDTotal = 1 * 2.56 * 0.25 *
            // 1000 = 640.
            QTDTotal = Embalagem * ((DensTotal * (Quant2 / 100)) * 1000);
            // No guard on TotQTD2 here; a zero gives infinity or NaN in PercFormula and, further
            // down, in Quant3.
            PercFormula = (Quant2 / TotQTD2) * 100;

            Volume = 0;

            PrecoTot2 = 0;
            PrecoTot = (Volume2 * Custo) * (1 - Desc);
            PrecoDesc = Custo * (1 - Desc);
            Tot = 0;
            TotQtd = 0;

            Pis = 0;
            Cofins = 0;
            Icms = 0;

            Ipi = 0;
            Ipi = Ipi / 100;

            Frete = 0;
            Out = 0;
            Lucro = 0;
            Lucro1 = 0;
            Desc = 0;

            // QTDTotal2 takes Quant2 as a percentage of DensidadeGeral, and Volume2 converts it
            // through this component's density. Example: Quant2 25, DensidadeGeral 1000 and
            // Densidade 1.2 give QTDTotal2 250 and Volume2 0.3.
            QTDTotal2 = Quant2 * DensidadeGeral / 100;
            Volume2 = Densidade * QTDTotal2 / 1000; // DENSIDADE * QTDTOTAL2 / 1000

            PrecoTot2 = (Volume2 * CustoBase) * (1 - Desc);

            Vol = Volume2;
            TotCst = PrecoTot2;

            Quant3 = (Quant2 / TotQTD2) * 100;
            // Replaces the zero Volume was given above with QTDTotal divided by this component's
            // density.
            Volume = QTDTotal / Densidade;
        }
  
        #region Calculos

        /// <summary>
        /// Looks up the component lines of the product in Codigo and returns their summed scaled
        /// quantity. The first query computes 100 / SUM(QUANT/DENSIDADE) over ARQEPR lines joined
        /// to ARQPRO on CODMAT = CODIGO. The second lists the same lines, and each adds Embalagem *
        /// QUANT * FracaoDensidade * 100. Example: two components with QUANT 50 at densities 1 and
        /// 1.25 give 100 / 90 ≈ 1.111; with Embalagem 1 the result is about 100 * 1.111 * 100 ≈
        /// 11111.
        /// </summary>
        public float fracaoDensidade()
        {
            float FracDensity = 0;
            string connString = stringConnection;
            FbConnection cn = new FbConnection(connString);
            DataSet ds = new DataSet();

            try
            {
                cn.Open();

                string SQL = "SELECT 100/SUM(QUANT/DENSIDADE) AS fracaoDensidade FROM ARQEPR " +
                             " , ARQPRO  " +
                             "WHERE CODPRO = @codigo " +
                             "AND   CODMAT = CODIGO ";

                FbCommand cmd = new FbCommand(SQL, cn);
                cmd.CommandTimeout = 120;
                FbParameter p_codigo = new FbParameter("@codigo", FbDbType.VarChar);
                p_codigo.Value = Codigo;
                cmd.Parameters.Add(p_codigo);

                FbDataAdapter da = new FbDataAdapter(cmd);
                da.Fill(ds, "densidade");
                da.Dispose();
                cmd.Dispose();

                // An aggregate query returns one row even when nothing matches. In that case the
                // value is NULL, ToString yields an empty string, and float.Parse throws
                // FormatException, which the general handler below logs and rethrows.
                if (ds.Tables["densidade"].Rows.Count > 0)
                {
                    // Stored in the inherited FracaoDensidade property, so it stays set on the
                    // instance after the call and is read again for every row below.
                    FracaoDensidade = float.Parse(ds.Tables["densidade"].Rows[0]["fracaoDensidade"].ToString());
                }

                SQL = "SELECT CODMAT, QUANT, DENSIDADE, (QUANT/DENSIDADE) AS densidadeIndividual, ARQEPR.*, ARQPRO.* FROM " +
                             "ARQEPR " +
                             " , ARQPRO  " +
                             " WHERE CODPRO = @codigo" +
                             " AND   CODMAT = CODIGO";

                cmd = new FbCommand(SQL, cn);
                cmd.CommandTimeout = 120;
                p_codigo = new FbParameter("@codigo", FbDbType.VarChar);
                p_codigo.Value = Codigo;
                cmd.Parameters.Add(p_codigo);

                da = new FbDataAdapter(cmd);
                da.Fill(ds, "individual");
                da.Dispose();
                cmd.Dispose();

                if (ds.Tables["individual"].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables["individual"].Rows.Count; i++)
                    {
                        // QUANT is parsed from its text form with the current culture, the same
                        // way the first query's result is parsed.
                        FracDensity += (Embalagem*float.Parse(ds.Tables["individual"].Rows[i]["QUANT"].ToString()) * FracaoDensidade * 100);
                    }
                }
            }
            catch (FbException ex)
            {

                // Each handler appends the stack trace and message to error.log in the working
                // directory and then rethrows, so callers still receive the original exception.
                using (StreamWriter writer = new StreamWriter("error.log", true))
                {
                    // write a line of text to the file

                    writer.WriteLine("<-------- SQLException -------->");

                    writer.WriteLine(ex.StackTrace);

                    writer.WriteLine(ex.Message);


                }
                throw;

            }
            catch (Exception e)
            {
                using (StreamWriter writer = new StreamWriter("error.log", true))
                {
                    // write a line of text to the file

                    writer.WriteLine("<-------- SQLException -------->");

                    writer.WriteLine(e.StackTrace);

                    writer.WriteLine(e.Message);


                }
                throw;

            }
            finally
            {
                // Closing here covers every exit path, but the Dispose after this block is reached
                // only when no exception escapes.
                if (cn.State == ConnectionState.Open)
                {
                    cn.Close();
                }
            }

            cn.Dispose();

            return FracDensity;
        }

        #endregion
    }
}
