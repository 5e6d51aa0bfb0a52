/*
 * Exposes SOAP web methods that query a Firebird database for ARQPRO rows with ORIGEM 'FMM', for
 * the CODMONT/MONTADORA pairs, and for a computed component breakdown of one formula code. Each
 * method reads the TINTO_TESTE connection string, opens its own FbConnection, runs commands with a
 * 120-second timeout, and then closes and disposes the connection. Calls share no state apart from
 * the compiled ORDER BY validator. Filter values are sent as command parameters, while a
 * caller-chosen sort order is pasted into the SQL only after validarOrdem accepts it. The listing
 * methods write failures to error.log and return whatever was filled, but consultarEstrutura logs
 * each failure and rethrows it.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using FirebirdSql.Data.FirebirdClient;
using System.Web.Services;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace wsTintometrico
{
    /// <summary>
    /// Each [WebMethod] below becomes a SOAP operation in the default tempuri namespace and
    /// conforms to WS-I Basic Profile 1.1. ToolboxItem(false) keeps the class out of the designer
    /// toolbox.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebServiceFormulas : System.Web.Services.WebService
    {
        // item de ordenação: coluna (opcionalmente qualificada) ou posição, com direção opcional
        private const string itemOrdem = @"\s*(?:(?:[A-Za-z][A-Za-z0-9_$]*\.)?[A-Za-z][A-Za-z0-9_$]*|[0-9]+)(?:\s+(?:ASC|DESC|ASCENDING|DESCENDING))?(?:\s+NULLS\s+(?:FIRST|LAST))?\s*";
        /// <summary>
        /// The pattern is anchored with \A and \z, so the whole string must be one or more
        /// comma-separated items. IgnoreCase lets "desc" or "Nulls Last" through, so "DESCRICAO
        /// desc, 1" matches. "CODIGO;X" fails because ';' is not allowed anywhere.
        /// </summary>
        private static readonly Regex ordemValida = new Regex(@"\A" + itemOrdem + "(?:," + itemOrdem + @")*\z", RegexOptions.IgnoreCase);

        /// <summary>
        /// Gate for any text that is concatenated after "order by". It returns the input unchanged
        /// when it passes and never rewrites or trims it.
        /// </summary>
        private static string validarOrdem(string sOrdem)
        {
            if (sOrdem == null || !ordemValida.IsMatch(sOrdem))
            {
                // The empty string also lands here, because every item needs at least an
                // identifier or a digit. Inside the listing methods this exception is caught by
                // their general catch, logged, and an empty DataSet is returned.
                throw new ArgumentException("Ordenação inválida.", "sOrdem");
            }
            return sOrdem;
        }

        //link de conexão que carrega o servidor para utilizar no webservice
        public string stringConnection
        {
            get
            {
                // The named entry is looked up again on every access, so each web method call
                // picks up the current configuration value.
                string strConn = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

                return strConn;
            }
        }

        /// <summary>
        /// consulta geral das formulas
        /// </summary>
        [WebMethod]
        public DataSet consultarGeral(int iSetor, string sLinha, string sTipo, string sPRG, string sCodigo, string sDescricao, string sOrdem)
        {
            string strConn = stringConnection;
            // Declared outside the try so both catch blocks can write the SQL text that was built
            // when the failure happened.
            string sSql = "";
            FbConnection myConnection = new FbConnection(strConn);
            DataSet dts = new DataSet();
            try
            {
                myConnection.Open();
                // The ORIGEM filter is fixed. Every optional filter below is appended as an extra
                // AND condition.
                sSql = " select CODIGO, DESCRICAO from ARQPRO where ORIGEM = 'FMM' ";
                // The test compares against "" only, so a null argument still adds its condition.
                // Each condition added here must be matched by the parameter block below;
                // otherwise the command has a placeholder with no value, or a value with no
                // placeholder.
                if (sCodigo != "")
                {
                    sSql = sSql + " and CODIGO like @CODIGO ";

                }
                if (sDescricao != "")
                {
                    sSql = sSql + " and DESCRICAO like @DESCRICAO ";

                }
                // iSetor is an int, so the quoted literal can only hold digits and a sign. Zero or
                // a negative value skips the sector filter. For example, 3 appends SETOR = '3'.
                if (iSetor > 0)
                {
                    sSql = sSql + " and SETOR = '" + iSetor + "' ";

                }
                if (sLinha != "")
                {
                    sSql = sSql + " and LINHA = @LINHA ";

                }
                if (sTipo != "")
                {
                    sSql = sSql + " and TIPO = @TIPO ";

                }
                if (sPRG != "")
                {
                    sSql = sSql + " and PRG = @PRG ";

                }

                // An empty sOrdem falls back to DESCRICAO. Any other value must pass validarOrdem
                // first, and if it fails the whole query is abandoned through the catch.
                if (sOrdem != "")
                {
                    sSql = sSql + " order by " + validarOrdem(sOrdem);

                }
                else
                {
                    sSql = sSql + " order by DESCRICAO";
                }

                    FbCommand myCommand = new FbCommand(sSql, myConnection);
                    myCommand.CommandTimeout = 120;
                    // These tests repeat the ones used while building the SQL, so parameters are
                    // added exactly for the placeholders that exist.
                    if (sCodigo != "")
                    {
                        // The value is uppercased and wrapped in % for a contains-match. For
                        // example, "ab12" becomes "%AB12%".
                        myCommand.Parameters.AddWithValue("@CODIGO", "%" + sCodigo.ToUpper() + "%");
                    }
                    if (sDescricao != "")
                    {
                        myCommand.Parameters.AddWithValue("@DESCRICAO", "%" + sDescricao.ToUpper() + "%");
                    }
                    if (sLinha != "")
                    {
                        // Only a null sLinha reaches the ?? here, because it passed the != ""
                        // test. It is then sent as an empty string, so the query filters on LINHA
                        // = ''.
                        myCommand.Parameters.AddWithValue("@LINHA", sLinha ?? "");
                    }
                    if (sTipo != "")
                    {
                        myCommand.Parameters.AddWithValue("@TIPO", sTipo ?? "");
                    }
                    if (sPRG != "")
                    {
                        myCommand.Parameters.AddWithValue("@PRG", sPRG ?? "");
                    }
                    FbDataAdapter cust = new FbDataAdapter(myCommand);

                    // Preenche o dataset
                    cust.Fill(dts, "arqpro");

            }
            catch (FbException fbe)
            {
                // Appends to error.log in the process's current directory. Each entry has a marker
                // line, the stack trace, the message and the SQL text, so the failing query can be
                // seen.
                using (StreamWriter File = new StreamWriter(Path.Combine(Directory.GetCurrentDirectory(), "error.log"), true))
                {
                    File.WriteLine("<-------- FbException -------->");
                    File.WriteLine(fbe.StackTrace);
                    File.WriteLine(fbe.Message);
                    File.WriteLine(sSql);
                }
            }
            catch (Exception se)
            {
                using (StreamWriter File = new StreamWriter(Path.Combine(Directory.GetCurrentDirectory(), "error.log"), true))
                {
                    File.WriteLine("<-------- Exception -------->");
                    File.WriteLine(se.StackTrace);
                    File.WriteLine(se.Message);
                    File.WriteLine(sSql);
                }
            }
            // Runs on both the success path and the caught-failure path. A failure therefore still
            // returns a DataSet, empty or partly filled, and callers cannot tell an error apart
            // from no matches.
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            myConnection.Dispose();

            return dts;
        }

        /// <summary>
        /// consulta geral para o codigo
        /// </summary>
        [WebMethod]
        public DataSet consultarCodigo(string sCodigo, string sOrdem) //consultar código
        {
            string strConn = stringConnection;
            FbConnection myConnection = new FbConnection(strConn);
            DataSet dts = new DataSet();
            try
            {
                myConnection.Open();
                // This method has no default order, so an empty sOrdem makes validarOrdem throw.
                // That exception is caught below, and an empty DataSet is returned.
                FbCommand myCommand = new FbCommand("select CODIGO, DESCRICAO from ARQPRO where CODIGO like @CODIGO and ORIGEM = 'FMM' order by " + validarOrdem(sOrdem), myConnection);
                myCommand.CommandTimeout = 120;
                // Unlike consultarGeral and consultarNome, the code is not uppercased before the
                // contains-match. A null sCodigo becomes just "%%".
                myCommand.Parameters.AddWithValue("@CODIGO", "%" + sCodigo + "%");
                FbDataAdapter cust = new FbDataAdapter(myCommand);

                // Preenche o dataset
                cust.Fill(dts, "arqpro");

            }
            catch (FbException fbe)
            {
                // The relative "error.log" resolves against the process's current directory. These
                // entries hold no SQL text.
                using (StreamWriter File = new StreamWriter("error.log", true))
                {

                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(fbe.StackTrace);
                    File.WriteLine(fbe.Message);
                }
            }
            catch (Exception se)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {

                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(se.StackTrace);
                    File.WriteLine(se.Message);
                }
            }
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            // Libero os recursos da conexão, colocando-os de volta o Connection Pool para uma possível nova requisição
            myConnection.Dispose();

            return dts;
        }
        /// <summary>
        /// consulta geral por nome
        /// </summary>
        [WebMethod]
        public DataSet consultarNome(string sNome, string sOrdem) //consultar Nome
        {
            string strConn = stringConnection;
            FbConnection myConnection = new FbConnection(strConn);
            DataSet dts = new DataSet();
            try
            {
                myConnection.Open();
                // Same shape as consultarCodigo, but it matches DESCRICAO and requires a valid,
                // non-empty sOrdem in the same way.
                FbCommand myCommand = new FbCommand("select CODIGO, DESCRICAO from ARQPRO where DESCRICAO like @NOME and ORIGEM = 'FMM'  order by " + validarOrdem(sOrdem), myConnection);
                myCommand.CommandTimeout = 120;
                // ToUpper is called on sNome, so a null name throws. The throw is caught and
                // logged, and an empty DataSet is returned.
                myCommand.Parameters.AddWithValue("@NOME", "%" + sNome.ToUpper() + "%");
                FbDataAdapter cust = new FbDataAdapter(myCommand);

                // Preenche o dataset
                cust.Fill(dts, "arqpro");

            }
            catch (FbException fbe)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {

                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(fbe.StackTrace);
                    File.WriteLine(fbe.Message);
                }
            }
            catch (Exception se)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {

                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(se.StackTrace);
                    File.WriteLine(se.Message);
                }
            }
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            // Libero os recursos da conexão, colocando-os de volta o Connection Pool para uma possível nova requisição
            myConnection.Dispose();

            return dts;
        }

        /// <summary>
        /// consulta as montadoras
        /// </summary>
        [WebMethod]
        public DataSet consultarMontadora() //consultar Montadora geral
        {
            string strConn = stringConnection;
            FbConnection myConnection = new FbConnection(strConn);
            DataSet dts = new DataSet();
            try
            {
                myConnection.Open();
                // There is no filter and no DISTINCT, so the "arqmon" table gets one row per
                // ARQPRO row, ordered by MONTADORA.
                FbCommand myCommand = new FbCommand("select CODMONT, MONTADORA from ARQPRO order by MONTADORA ", myConnection);
                myCommand.CommandTimeout = 120;
                FbDataAdapter cust = new FbDataAdapter(myCommand);
                
                // Preenche o dataset
                cust.Fill(dts, "arqmon");

            }
            catch (FbException fbe)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {
                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(fbe.StackTrace);
                    File.WriteLine(fbe.Message);
                }
            }
            catch (Exception se)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {
                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(se.StackTrace);
                    File.WriteLine(se.Message);
                }
            }
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
            // Libero os recursos da conexão, colocando-os de volta o Connection Pool para uma possível nova requisição
            myConnection.Dispose();
            return dts;
        }

        /// <summary>
        /// consulta os dados da formula cadastrada
        /// </summary>
        [WebMethod]
        public List<clsMostraEstrutura> consultarEstrutura(string sCodigo, string sEmbalagem, string sPRG, string sTAG)
        {
            // Stays empty when the structure query finds no rows. When rows exist, it gets one
            // entry per row followed by a single "Total" entry.
            List<clsMostraEstrutura> lstRetorno = new List<clsMostraEstrutura>();
            string strConn = stringConnection;
            FbConnection myConnection = new FbConnection(strConn);
            DataSet dts = new DataSet();
            try
            {
                myConnection.Open();
                string sSql = "";

                sSql = " SELECT FIRST 1 LINHA FROM ARQPRO WHERE ARQPRO.codigo = @CODIGO ";
                FbCommand myCommand = new FbCommand(sSql, myConnection);
                myCommand.CommandTimeout = 120;
                myCommand.Parameters.AddWithValue("@CODIGO", sCodigo ?? "");
                FbDataAdapter cust = new FbDataAdapter(myCommand);
                // Preenche o dataset
                cust.Fill(dts, "arqpro");




                // ============= ARQVOL
                StringBuilder sque = new StringBuilder();
                // Each correlated subquery reads one column from the ARQPRO row of the formula
                // itself. That row is matched on CODPRO, DILUIDO, ORIGEM and the requested PRG.
                sque.Append(" SELECT(SELECT B.LINHA FROM ARQPRO B WHERE B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO AND B.ORIGEM = ARQEPR.ORIGEM  AND B.prg = @PRG) LINHA,  ");
                sque.Append(" (SELECT B.OEM FROM ARQPRO B WHERE B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO AND B.ORIGEM = ARQEPR.ORIGEM  AND B.prg = @PRG) OEM,  ");
                sque.Append(" (SELECT B.DESCRICAO FROM ARQPRO B WHERE B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO AND B.ORIGEM = ARQEPR.ORIGEM  AND B.prg = @PRG) DESCRICAO, ");
                sque.Append(" (SELECT B.DESCESP FROM ARQPRO B WHERE B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO AND B.ORIGEM = ARQEPR.ORIGEM  AND B.prg = @PRG) DESCESP,  ");
                sque.Append(" ARQ.DESCRICAO as DESCRI_BASE, ");
                sque.Append(" (SELECT B.DESCESP FROM ARQPRO B WHERE B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO AND B.ORIGEM = ARQEPR.ORIGEM  AND B.prg = @PRG) DESCESP_1,  ");
                sque.Append(" ARQEPR.*, ARQ.CUSTO as QtdTotal, ARQ.CUSTO as PrecoToT, ARQ.CUSTO as Volume, ARQ.CUSTO as PrecoDesc, 0.00000 as QTDTOTAL2,  ");
                sque.Append(" ARQ.CUSTO as VOLUME2,  ");
                sque.Append(" 0.00000 as QUANT3, 0.00000 as PrecoTot2 , ARQ.CODIGO AS COD, COALESCE(ARQ.PER_COBERTURA, 0) as PER_COBERTURA,");
                sque.Append(" ARQ.IPI, ARQ.BASE_CONVERSAO, COALESCE(B.COD_MASTER, 0) as COD_PRODUTO, ARQ.CODIGO, ");
                sque.Append(" ARQ.CUSTO as CustoBase, ARQ.DENSIDADE as DensBase, ");
                // ARQ is the ARQPRO row of each material, matched on ARQ.CODIGO = CODMAT. B is the
                // product row joined through ARQEPR. An ARQEPR line without a matching B row is
                // dropped by the inner join.
                sque.Append(" ARQ.* FROM   ARQPRO ARQ, ARQEPR ");
                sque.Append(" join ARQPRO B on B.CODIGO = ARQEPR.CODPRO AND B.DILUIDO = ARQEPR.DILUIDO ");
                sque.Append("       AND B.ORIGEM = ARQEPR.ORIGEM AND B.prg = ARQEPR.prg ");
                sque.Append(" WHERE ARQ.CODIGO = CODMAT ");
                sque.Append(" AND ARQEPR.prg = @PRG ");
                sque.Append(" AND CODPRO = @CODPRO ");
                // Only undiluted lines with ORIGEM 'FMM' for the given program and product code
                // are included.
                sque.Append(" AND ARQEPR.DILUIDO = '' ");
                sque.Append(" AND ARQEPR.ORIGEM = 'FMM' ");
                // Rows are sorted by the diluent flag, then by sequence, then by quantity. The
                // output list keeps this order.
                sque.Append(" ORDER BY ARQ.E_DILUENTE, ARQEPR.SEQ, ARQEPR.QUANT ");

                 
                myCommand = new FbCommand(sque.ToString(), myConnection);
                myCommand.CommandTimeout = 120;
                myCommand.Parameters.AddWithValue("@PRG", sPRG ?? "");
                myCommand.Parameters.AddWithValue("@CODPRO", sCodigo ?? "");
                cust = new FbDataAdapter(myCommand);
                // Preenche o dataset
                dts = new DataSet();
                cust.Fill(dts, "arqpro");

                clsFuncoes totalizadores = new clsFuncoes();
                clsMostraEstrutura totalizadorRetorno = new clsMostraEstrutura();


                // With no rows, the method returns an empty list and no totals entry.
                if (dts.Tables["arqpro"].Rows.Count > 0)
                {
                   
                    // Each result row produces one clsMostraEstrutura. A new clsFuncoes is created
                    // for every row.
                    for (int i = 0; i < dts.Tables["arqpro"].Rows.Count; i++)
                    {
                        clsMostraEstrutura calcBase = new clsMostraEstrutura();
                        clsFuncoes objFuncoes = new clsFuncoes();

                        // '.' is swapped for ',' before parsing, so "3.6" is read as 3,6 under a
                        // culture that uses a comma as the decimal separator.
                        objFuncoes.Embalagem = float.Parse(sEmbalagem.Replace(".", ","));
                        objFuncoes.Codigo = sCodigo;
                        
                        objFuncoes.PRG = sPRG;
                        objFuncoes.TAG = sTAG;
                        
                        //REGRAS DO PESO
                        
                        totalizadores.TotQTD2 = 0;
                        // First pass over every row: calcularPeso is called for each row, and the
                        // resulting Quant2 values are summed into TotQTD2. A NULL in
                        // PER_COBERTURA, DensBase or QUANT turns into an empty string, so
                        // float.Parse throws.
                        for (int b = 0; b < dts.Tables["arqpro"].Rows.Count; b++)
                        {
                            objFuncoes.PerCobertura = float.Parse(dts.Tables["arqpro"].Rows[b]["PER_COBERTURA"].ToString());
                            objFuncoes.Densidade = float.Parse(dts.Tables["arqpro"].Rows[b]["DensBase"].ToString());
                            objFuncoes.Quant = float.Parse(dts.Tables["arqpro"].Rows[b]["QUANT"].ToString());
                            objFuncoes.calcularPeso();
                            totalizadores.TotQTD2 = totalizadores.TotQTD2 + objFuncoes.Quant2;
                        }
                        //Total de Formula
                        
                        totalizadores.Volume100 = 0;
                        // Second pass over every row: it uses the finished TotQTD2, sums Quant3
                        // into TotFor, and adds Quant3 divided by density into Volume100. For
                        // example, Quant3 50 with Densidade 1.25 adds 40.
                        for (int b = 0; b < dts.Tables["arqpro"].Rows.Count; b++)
                        {
                            objFuncoes.PerCobertura = float.Parse(dts.Tables["arqpro"].Rows[b]["PER_COBERTURA"].ToString());
                            objFuncoes.Densidade = float.Parse(dts.Tables["arqpro"].Rows[b]["DensBase"].ToString());
                            objFuncoes.Quant = float.Parse(dts.Tables["arqpro"].Rows[b]["QUANT"].ToString());
                            objFuncoes.TotQTD2 = totalizadores.TotQTD2;
                            objFuncoes.calcularTotalFormula();
                            totalizadores.TotFor = totalizadores.TotFor + objFuncoes.Quant3;
                            totalizadores.Volume100 = totalizadores.Volume100 + (objFuncoes.Quant3 / objFuncoes.Densidade);
                        }

                        //Volume
                        for (int b = 0; b < dts.Tables["arqpro"].Rows.Count; b++)
                        {
                            // Third pass over every row: calcularVolume runs with the final
                            // TotQTD2 and Volume100. These totals do not depend on i, so they are
                            // recomputed identically for every outer row.
                            objFuncoes.PerCobertura = float.Parse(dts.Tables["arqpro"].Rows[b]["PER_COBERTURA"].ToString());
                            objFuncoes.Densidade = float.Parse(dts.Tables["arqpro"].Rows[b]["DensBase"].ToString());
                            objFuncoes.Quant = float.Parse(dts.Tables["arqpro"].Rows[b]["QUANT"].ToString());
                            objFuncoes.TotQTD2 = totalizadores.TotQTD2;
                            objFuncoes.Volume100 = totalizadores.Volume100;
                            objFuncoes.calcularVolume();
                        }

                        // The passes above left objFuncoes holding the last row's values, so row
                        // i's own values are loaded again before its individual calculation.
                        objFuncoes.PerCobertura = float.Parse(dts.Tables["arqpro"].Rows[i]["PER_COBERTURA"].ToString());
                        objFuncoes.Densidade = float.Parse(dts.Tables["arqpro"].Rows[i]["DensBase"].ToString());
                        objFuncoes.Quant = float.Parse(dts.Tables["arqpro"].Rows[i]["QUANT"].ToString());
                        
                        
                        objFuncoes.Ipi = float.Parse(dts.Tables["arqpro"].Rows[i]["IPI"].ToString());
                        objFuncoes.CustoBase = float.Parse(dts.Tables["arqpro"].Rows[i]["CustoBase"].ToString());


                        // A density fraction is used only for program "2", origin "FMM" and TAG
                        // "3". In every other case DensidadeGeral is forced to 0.
                        if (dts.Tables["arqpro"].Rows[i]["PRG"].ToString() == "2" && dts.Tables["arqpro"].Rows[i]["ORIGEM"].ToString() == "FMM" && sTAG == "3")
                        {
                            objFuncoes.DensidadeGeral = objFuncoes.fracaoDensidade();
                        }
                        else {
                            objFuncoes.DensidadeGeral = 0;
                        }


                        // objFuncoes is new for each row, so these sums start from whatever
                        // initial values clsFuncoes gives them.
                        objFuncoes.SomaQuantidade = objFuncoes.SomaQuantidade + objFuncoes.Quant;
                        objFuncoes.SomaDensidade = objFuncoes.SomaDensidade + objFuncoes.Densidade;
                        objFuncoes.TotQTD2 = totalizadores.TotQTD2;
                        // Calculos runs after TotQTD2 is set. Its Volume2 and PrecoTot2 are then
                        // added to the running totals across rows.
                        objFuncoes.Calculos();
                        totalizadores.Vol = totalizadores.Vol + objFuncoes.Volume2;
                        totalizadores.TotCst = totalizadores.TotCst + objFuncoes.PrecoTot2;
                        totalizadores.QTDTotal2 = totalizadores.Volume2 * objFuncoes.Densidade;
                        objFuncoes.calcularVolume();

                        
                        // The direct casts need non-null text. A NULL CODIGO or DESCRI_BASE throws
                        // InvalidCastException, which is logged and rethrown.
                        calcBase.componente = (string)dts.Tables["arqpro"].Rows[i]["CODIGO"];
                        calcBase.Descricao = (string)dts.Tables["arqpro"].Rows[i]["DESCRI_BASE"];

                        // COD_PRODUTO comes from COALESCE(..., 0), so its text is not empty when
                        // the row is present, and sPRG == "3" decides the branch. Program 3
                        // reports PercFormula and Volume2; other programs report the raw Quant and
                        // Volume.
                        if (sPRG == "3" && !String.IsNullOrEmpty(dts.Tables["arqpro"].Rows[i]["COD_PRODUTO"].ToString()))
                        {
                            calcBase.Quantidade = objFuncoes.QTDTotal;
                            calcBase.percentual = objFuncoes.PercFormula;
                            calcBase.Volume = objFuncoes.Volume2;
                        }
                        else
                        {
                            calcBase.Quantidade = objFuncoes.QTDTotal;
                            calcBase.percentual = objFuncoes.Quant;
                            calcBase.Volume = objFuncoes.Volume;
                        }
                        // The totals entry is the plain sum of the three reported values over all
                        // rows.
                        totalizadorRetorno.Quantidade = totalizadorRetorno.Quantidade + calcBase.Quantidade;
                        totalizadorRetorno.percentual = totalizadorRetorno.percentual + calcBase.percentual;
                        totalizadorRetorno.Volume = totalizadorRetorno.Volume + calcBase.Volume;
                        lstRetorno.Add(calcBase);
                    }
                    // The totals entry is added last, after all component rows.
                    totalizadorRetorno.componente = "Total";
                    totalizadorRetorno.Descricao = " ";
                    lstRetorno.Add(totalizadorRetorno);
                }
            }
            catch (FbException fbe)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {
                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(fbe.StackTrace);
                    File.WriteLine(fbe.Message);
                }
                // Unlike the listing methods, failures here reach the caller as a SOAP fault after
                // logging.
                throw;
            }
            catch (Exception se)
            {
                using (StreamWriter File = new StreamWriter("error.log", true))
                {
                    File.WriteLine("<-------- SQLException -------->");
                    File.WriteLine(se.StackTrace);
                    File.WriteLine(se.Message);
                }
                throw;
            }
            finally
            {
                // The finally block closes the connection on both normal and exception exits.
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
            // Libero os recursos da conexão, colocando-os de volta o Connection Pool para uma possível nova requisição
            myConnection.Dispose();
            // The list holds the component rows in query order, followed by the "Total" entry, or
            // it is empty.
            return lstRetorno;
        }
    }
}
