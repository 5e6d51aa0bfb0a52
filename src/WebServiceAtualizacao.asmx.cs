/*
 * Publishes ASMX web methods that read product rows from ARQPRO and their component rows from
 * ARQEPR in the Firebird database named by the TINTO_TESTE connection string. They also read tax
 * rows from the SQL Server database named by the siga connection string, and pass client, version
 * and other ARQPRO calls straight to ClientesFactory, ArqProFactory and ArqMonFactory. The
 * direct-query methods share one path: open a connection, run a parameterized command with a
 * 120-second timeout, fill a DataSet, copy each row into a transfer object, and close the
 * connection in finally. Most of them append failures to error.log and rethrow, so the caller
 * still receives the fault. ASMX builds a service instance per request, so nothing held on the
 * object carries over between calls, and paging is driven by the caller through start and end row
 * numbers.
 */
using System;
using System.Configuration;
using System.IO;
using System.Data;
using System.Web;
using System.Linq;
using System.Web.UI;
using System.Web.Services;
using System.Diagnostics;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Data.SqlTypes;
using FirebirdSql.Data.FirebirdClient;
using wsTintometrico.Factory;


namespace wsTintometrico
{
    /// <summary>
    /// The namespace identifies the service in its WSDL and SOAP messages; ScriptService lets the
    /// same web methods also be called from script with JSON.
    /// </summary>
    [WebService(Namespace = "http://wstintometricoteste.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class WebServiceAtualizacao : System.Web.Services.WebService
    {
        /// <summary>
        /// Backing field for MinItem. Because each request gets a fresh service object, a value set
        /// on this or the other item properties lasts only for that one call.
        /// </summary>
        private int iMinItem;
        public int MinItem
        {
            get { return iMinItem; }
            set { iMinItem = value; }
        }
        private int iMaxItem;

        public int MaxItem
        {
            get { return iMaxItem; }
            set { iMaxItem = value; }
        }

        private int iContItem;

        public int ContItem
        {
            get { return iContItem; }
            set { iContItem = value; }
        }
        private int iContador;

        public int Contador
        {
            get { return iContador; }
            set { iContador = value; }
        }

        private string sErrorStackTrace;

        public string ErrorStackTrace
        {
            get { return sErrorStackTrace; }
            set { sErrorStackTrace = value; }
        }

        //FORMULAS

        #region ARQPRO
        [WebMethod]
        public DataSet AtualizarARQPRO(DateTime sData)
        {
            // Returns the ARQPRO rows of origin FMM whose DTALTEPR is on or after sData, in a
            // table named arquivos; the connection string is looked up on every call.
            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

            // The date goes in as a parameter rather than being pasted into the text, so its
            // format is handled by the provider and not by the server culture.
            string Query = "select * from ARQPRO where ORIGEM = 'FMM' and DTALTEPR >= @data ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            try
            {
                // Opening inside try means a connection failure is logged and rethrown like a
                // query error, and finally still runs Close, which does nothing on a connection
                // that never opened.
                conDataBase.Open();
                // The same 120-second command timeout is used by every direct query in this
                // service.
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };
                FbParameter param = new FbParameter("@data", FbDbType.Date) { Value = sData };
                cmd.Parameters.Add(param);

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                // Fill creates the arquivos table in ds and adds one row per match; the connection
                // is already open, so the adapter leaves it open for finally to close.
                myDataAdapter.Fill(ds, "arquivos");
                // With rows, the DataSet is returned at once. With none, control leaves the try,
                // runs finally, disposes the connection and returns the same DataSet.
                if (ds.Tables["arquivos"].Rows.Count > 0)
                    return ds;
            }
            catch (FbException ex)
            {
                // Appends to error.log, a path relative to the process working directory, writing
                // a fixed header line, then the stack trace and the message.
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                // A bare throw rethrows the same exception with its original stack trace, so the
                // SOAP caller sees the fault after it has been logged.
                throw;
            }
            catch (Exception ex)
            {
                // Catches everything that is not an FbException, such as errors raised while
                // filling the DataSet. It must stay after the FbException clause, because C#
                // rejects a general catch placed before a more specific one.
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            return ds;
        }
        #endregion

        #region clientes
        [WebMethod]
        public bool RegistrarAcesso(string sChave, string sIdHD, string sLocal, string sData, string sHora)
        {
            // Records an access for the key and machine id through ClientesFactory.setAcessos; the
            // if only passes that call's true or false through unchanged.
            ClientesFactory factory = new ClientesFactory();
            if (factory.setAcessos(sChave, sIdHD, sLocal, sData, sHora))
                return true;
            return false;
        }
        #endregion

        #region clientes
        [WebMethod]
        public List<clsClientes> GetClientes(string sChave)
        {
            // Returns whatever list ClientesFactory.getCliente yields for the key; it is
            // serialized to the caller as an array of clsClientes.
            ClientesFactory factory = new ClientesFactory();
            return factory.getCliente(sChave);
        }
        #endregion

        #region setVersao
        [WebMethod]
        public bool SetVersao(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco)
        {
            // Stores the three version strings for the key and machine id through
            // ClientesFactory.setVersao and returns its bool as is.
            ClientesFactory factory = new ClientesFactory();
            if (factory.setVersao(sChave, sIdHD, sSisColor, sTintometrico, sBanco))
                return true;
            return false;
        }
        #endregion

        #region setVersaoSis
        [WebMethod]
        public bool setVersaoSis(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco, string sSis, string sCpu, string sRes)
        {

            // Like SetVersao, with three extra strings sSis, sCpu and sRes handed to
            // ClientesFactory.setVersaoSis in the order received.
            ClientesFactory factory = new ClientesFactory();
            if (factory.setVersaoSis(sChave, sIdHD, sSisColor, sTintometrico, sBanco, sSis, sCpu, sRes))
                return true;
            return false;
        }
        #endregion

        #region SetDataFormulas
        [WebMethod]
        public bool SetDataFormulas(string sChave, string sDataFormulas)
        {
            // The formula date stays a string here and is passed to
            // ClientesFactory.setDataFormulas without any parsing.
            ClientesFactory factory = new ClientesFactory();
            if (factory.setDataFormulas(sChave, sDataFormulas))
                return true;
            return false;
        }
        #endregion

        #region clientes
        [WebMethod]
        public clsClientes GetClsCliente()
        {
            ClientesFactory factory = new ClientesFactory();
            // Returns the clsClientes that ClientesFactory.getClsCliente builds; no argument is
            // taken from the caller.
            return factory.getClsCliente();

        }

        [WebMethod]
        public bool GetVerIntegridade(string sChave)
        {
            ClientesFactory factory = new ClientesFactory();
            // Reports the factory's integrity flag for the key exactly as it is returned.
            return factory.GetVerIntegridade(sChave);
        }

        [WebMethod]
        public void SetVerIntegridade(string sChave)
        {
           
            // Returns nothing to the caller; an exception thrown by the factory still reaches the
            // caller as a SOAP fault.
            ClientesFactory factory = new ClientesFactory();
            factory.SetVerIntegridade(sChave);
        }
        #endregion

        #region ARQPRO
        [WebMethod]
        public ArqPro GetClsArqPro()
        {
            ArqProFactory factory = new ArqProFactory();
            // Hands back the ArqPro built by ArqProFactory.GetClsArqPro.
            return factory.GetClsArqPro();
        }
        #endregion

        #region clientes
        [WebMethod]
        public bool SetClientes(clsClientes cliente)
        {
            // Saves a whole clsClientes object deserialized from the request through
            // ClientesFactory.setClientes and passes its bool result on.
            ClientesFactory factory = new ClientesFactory();
            if (factory.setClientes(cliente))
                return true;
            return false;
        }

        #region Base

        [WebMethod]
       public  List<ArqPro> GetARQPROParcial(int iValInicial, int iValFinal, string origem)
        {
             // Returns one page of ARQPRO rows for the given origin, ordered by CODIGO, each
             // mapped into an ArqPro. Paging uses the Firebird ROWS m TO n clause, whose positions
             // start at 1 and include both ends.
             string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            // Both ends of the ROWS range are parameters, so rows 101 to 200 of the ordered result
            // are asked for with iValInicial 101 and iValFinal 200.
            string Query = "select * from ARQPRO where ORIGEM = @ORIGEM order by CODIGO rows @INICIO to @FIM ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            List<ArqPro> oLista = new List<ArqPro>();
            ArqPro oClsArqpro = new ArqPro();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };
                // Bounds are corrected before binding. A start of 0 or less becomes 1, and an end
                // below the start becomes start plus one. For example, 0 and -5 become 1 and 2,
                // giving the first two rows, while 50 and 10 become 50 and 51.
                if (iValInicial <= 0) iValInicial = 1;
                if (iValFinal < iValInicial) iValFinal = iValInicial + 1;
                FbParameter inicio = new FbParameter("@INICIO", FbDbType.Integer) { Value = iValInicial };
                FbParameter fim = new FbParameter("@FIM", FbDbType.Integer) { Value = iValFinal };
                // The origin is bound as VarChar, so the same query serves any origin value rather
                // than only FMM.
                FbParameter param = new FbParameter("@ORIGEM", FbDbType.VarChar) { Value = origem };
                cmd.Parameters.Add(inicio);
                cmd.Parameters.Add(fim);
                cmd.Parameters.Add(param);

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqpro");
                if (ds.Tables["arqpro"].Rows.Count > 0)
                {
                    // Each row becomes one ArqPro. Text columns use ToString, so a database null
                    // arrives as an empty string. Numeric columns are checked for DBNull and
                    // replaced with "0" first, because float.Parse and int.Parse throw on empty
                    // text.
                    for (int i = 0; i < ds.Tables["arqpro"].Rows.Count; i++)
                    {

                        // float.Parse reads text that ToString has just written under the same
                        // current culture, so a value like 1.5 comes through whether that culture
                        // writes a point or a comma. CONVERTE_BASEMIX and MVA go through
                        // int.Parse, which needs the stored value to print as a whole number.
                        // DATACAD and DTALTEPR have no DBNull check, so a null date reaches
                        // DateTime.Parse as empty text and throws FormatException, which the
                        // general catch logs and rethrows.
                        oClsArqpro = new ArqPro
                        {
                            codigo = ds.Tables["arqpro"].Rows[i]["CODIGO"].ToString(),
                            diluido = ds.Tables["arqpro"].Rows[i]["DILUIDO"].ToString(),
                            origem = ds.Tables["arqpro"].Rows[i]["ORIGEM"].ToString(),
                            descricao = ds.Tables["arqpro"].Rows[i]["DESCRICAO"].ToString(),
                            densidade = float.Parse(ds.Tables["arqpro"].Rows[i]["DENSIDADE"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["DENSIDADE"].ToString()),
                            custo = float.Parse(ds.Tables["arqpro"].Rows[i]["CUSTO"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["CUSTO"].ToString()),
                            qtdest = float.Parse(ds.Tables["arqpro"].Rows[i]["QTDEST"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["QTDEST"].ToString()),
                            estmin = float.Parse(ds.Tables["arqpro"].Rows[i]["ESTMIN"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["ESTMIN"].ToString()),
                            setor = ds.Tables["arqpro"].Rows[i]["SETOR"].ToString(),
                            linha = ds.Tables["arqpro"].Rows[i]["LINHA"].ToString(),
                            tipo = ds.Tables["arqpro"].Rows[i]["TIPO"].ToString(),
                            cor = ds.Tables["arqpro"].Rows[i]["COR"].ToString(),
                            codbase = ds.Tables["arqpro"].Rows[i]["CODBASE"].ToString(),
                            estmax = float.Parse(ds.Tables["arqpro"].Rows[i]["ESTMAX"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["ESTMAX"].ToString()),
                            embcompra = ds.Tables["arqpro"].Rows[i]["EMBCOMPRA"].ToString(),
                            compra = float.Parse(ds.Tables["arqpro"].Rows[i]["COMPRA"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["COMPRA"].ToString()),
                            ipi = float.Parse(ds.Tables["arqpro"].Rows[i]["IPI"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["IPI"].ToString()),
                            substituicao = float.Parse(ds.Tables["arqpro"].Rows[i]["SUBSTITUICAO"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["SUBSTITUICAO"].ToString()),
                            compra18 = float.Parse(ds.Tables["arqpro"].Rows[i]["COMPRA18"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["COMPRA18"].ToString()),
                            compra3_6 = float.Parse(ds.Tables["arqpro"].Rows[i]["COMPRA3_6"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["COMPRA3_6"].ToString()),
                            compra198 = float.Parse(ds.Tables["arqpro"].Rows[i]["COMPRA198"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["COMPRA198"].ToString()),
                            descesp = ds.Tables["arqpro"].Rows[i]["DESCESP"].ToString(),
                            prg = ds.Tables["arqpro"].Rows[i]["PRG"].ToString(),
                            ano = ds.Tables["arqpro"].Rows[i]["ANO"].ToString(),
                            oem = ds.Tables["arqpro"].Rows[i]["OEM"].ToString(),
                            montadora = ds.Tables["arqpro"].Rows[i]["MONTADORA"].ToString(),
                            tipoproduto = ds.Tables["arqpro"].Rows[i]["TIPOPRODUTO"].ToString(),
                            ncm = ds.Tables["arqpro"].Rows[i]["NCM"].ToString(),
                            obsform = ds.Tables["arqpro"].Rows[i]["OBSFORM"].ToString(),
                            datacad = DateTime.Parse(ds.Tables["arqpro"].Rows[i]["DATACAD"].ToString()),
                            dtaltepr = DateTime.Parse(ds.Tables["arqpro"].Rows[i]["DTALTEPR"].ToString()),
                            resulta1 = ds.Tables["arqpro"].Rows[i]["RESULTA1"].ToString(),
                            resulta2 = ds.Tables["arqpro"].Rows[i]["RESULTA2"].ToString(),
                            catalisa = ds.Tables["arqpro"].Rows[i]["CATALISA"].ToString(),
                            relmist = ds.Tables["arqpro"].Rows[i]["RELMIST"].ToString(),
                            diluente = ds.Tables["arqpro"].Rows[i]["DILUENTE"].ToString(),
                            diluicao = ds.Tables["arqpro"].Rows[i]["DILUICAO"].ToString(),
                            e_diluente = ds.Tables["arqpro"].Rows[i]["E_DILUENTE"].ToString(),
                            cod_master = ds.Tables["arqpro"].Rows[i]["COD_MASTER"].ToString(),
                            base_conversao = ds.Tables["arqpro"].Rows[i]["BASE_CONVERSAO"].ToString(),
                            converte_basemix = int.Parse(ds.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"].ToString()),
                            mva = int.Parse(ds.Tables["arqpro"].Rows[i]["MVA"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["MVA"].ToString()),
                            per_cobertura = float.Parse(ds.Tables["arqpro"].Rows[i]["PER_COBERTURA"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["PER_COBERTURA"].ToString()),
                            perdesconto= float.Parse(ds.Tables["arqpro"].Rows[i]["PERDESCONTO"] == DBNull.Value ? "0" : ds.Tables["arqpro"].Rows[i]["PERDESCONTO"].ToString()),
                            catalisa2= ds.Tables["arqpro"].Rows[i]["CATALISA2"].ToString(),
                            relmist2= ds.Tables["arqpro"].Rows[i]["RELMIST2"].ToString(),
                            grtrib0_9= ds.Tables["arqpro"].Rows[i]["GRTRIB0_9"].ToString(),
                           grtrib3_6= ds.Tables["arqpro"].Rows[i]["GRTRIB3_6"].ToString(),
                           grtrib18= ds.Tables["arqpro"].Rows[i]["GRTRIB18"].ToString(),
                           grtrib198= ds.Tables["arqpro"].Rows[i]["GRTRIB198"].ToString(),
                           tipo_or0_9= ds.Tables["arqpro"].Rows[i]["TIPO_OR0_9"].ToString(),
                           tipo_or3_6= ds.Tables["arqpro"].Rows[i]["TIPO_OR3_6"].ToString(),
                           tipo_or18= ds.Tables["arqpro"].Rows[i]["TIPO_OR18"].ToString(),
                           tipo_or198= ds.Tables["arqpro"].Rows[i]["TIPO_OR198"].ToString(),
                           atualizar= ds.Tables["arqpro"].Rows[i]["ATUALIZAR"].ToString(),
                           checksum= ds.Tables["arqpro"].Rows[i]["CHECKSUM"].ToString(),
                             flag= ds.Tables["arqpro"].Rows[i]["FLAG"].ToString()

                        };
                        // oClsArqpro is reassigned on each pass, so every list entry is a separate
                        // ArqPro instance.
                        oLista.Add(oClsArqpro);
                    }

                }
            }
            catch (FbException ex)
            {
                // Same logging as the other methods: a header, the stack trace and the message are
                // appended to error.log before rethrowing.
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            // When the page is empty the loop never runs, and an empty list is returned rather
            // than null.
            return oLista;
        }
        [WebMethod]
        public List<Arqepr> GetARQEPRParcial(int iValInicial, int iValFinal)
        {
               // Pages through the distinct CODPRO and DILUIDO pairs of ARQEPR, ordered by CODPRO.
               // ROWS is applied after DISTINCT, so positions count pairs, not ARQEPR rows: a
               // product with three component rows under one DILUIDO fills a single position.
               string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            
            
            
            string Query = "select DISTINCT CODPRO, DILUIDO from ARQEPR Order by CODPRO rows @INICIO to @FIM ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            List<Arqepr> oLista = new List<Arqepr>();
            Arqepr oClsArqepr = new Arqepr();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };
                // Unlike GetARQPROParcial, these bounds are bound exactly as received; a start of
                // 0 or an end below the start goes to Firebird unchanged.
                FbParameter inicio = new FbParameter("@INICIO", FbDbType.Integer) { Value = iValInicial };
                FbParameter fim = new FbParameter("@FIM", FbDbType.Integer) { Value = iValFinal };
                cmd.Parameters.Add(inicio);
                cmd.Parameters.Add(fim);

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqepr");
                if (ds.Tables["arqepr"].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables["arqepr"].Rows.Count; i++)
                    {

                        // Only the two selected columns carry data. The remaining Arqepr fields
                        // are set to empty strings and 0, so every entry has the same shape as a
                        // full ARQEPR row.
                        oClsArqepr = new Arqepr
                        {
                            codpro = ds.Tables["arqepr"].Rows[i]["CODPRO"].ToString(),
                            diluido = ds.Tables["arqepr"].Rows[i]["DILUIDO"].ToString(),
                            origem = "",
                            seq = "",
                            codmat = "",
                            quant = 0,
                            prg = ""
                        };
                        oLista.Add(oClsArqepr);
                    }

                }
            }
            catch (FbException ex)
            {
                // Database errors are written to error.log and rethrown, as elsewhere in this
                // service.
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            // An empty page yields an empty list.
            return oLista;
        }
        #endregion
        [WebMethod]
        public List<ArqPro> GetARQPRO(string sData, string sOrigem)
        {
            // Passes the date as text, together with the origin, to ArqProFactory.GetArqPro; any
            // parsing of sData happens in the factory, not here.
            ArqProFactory factory = new ArqProFactory();
            return factory.GetArqPro(sData, sOrigem);
        }

        [WebMethod]
        public List<ArqPro> GetARQPROespec(string sCodigo, string sDiluido, string sOrigem, string sPRG)
        {
            // The four strings go to ArqProFactory.GetArqProEspec in the order received, and its
            // list is returned unchanged.
            ArqProFactory factory = new ArqProFactory();
            return factory.GetArqProEspec(sCodigo, sDiluido, sOrigem, sPRG);
        }

        [WebMethod]
        public ArqProCheckSum GetARQPROCheckSum(string sCodigo, string sDiluido, string sOrigem, string sPRG, string sCheckSum)
        {
            // The client's checksum is handed to the factory along with the key fields; the
            // ArqProCheckSum it builds is returned as is.
            ArqProFactory factory = new ArqProFactory();
            return factory.GetArqProCheckSum(sCodigo, sDiluido, sOrigem, sPRG, sCheckSum);
        }

        [WebMethod]
        public List<ArqProCheckSum> GetARQPROCheckSumAll(int iInicial, int iFinal)
        {
            // The range bounds go to the factory without the corrections GetARQPROParcial applies.
            ArqProFactory factory = new ArqProFactory();
            return factory.GetArqProCheckSumAll(iInicial, iFinal);
        }
        #endregion

        #region Nova Base
        [WebMethod]
        public DataSet GetARQPRODS(string sData)
        {
            ArqProFactory factory = new ArqProFactory();
            // Returns the DataSet from ArqProFactory.GetArqProDS; ASMX serializes it together with
            // its schema.
            return factory.GetArqProDS(sData);
        }
        [WebMethod]
        public string GetARQPROXML(string sData)
        {
            ArqProFactory factory = new ArqProFactory();
            // GetXml renders the same DataSet as one XML string of its data, without the schema,
            // for callers that want text rather than a DataSet.
            return factory.GetArqProDS(sData).GetXml();
        }

        [WebMethod]
        public DateTime GetARQPRODATAMAX()
        {
            ArqProFactory factory = new ArqProFactory();
            // Returns the date computed by ArqProFactory.GetArqProDataMax.
            return factory.GetArqProDataMax();
        }

       

        #region ARQEPR
        [WebMethod]
        public List<Arqepr> GetARQEPR(string sCodigo, string sDiluido,string sPRG)
        {
            // Returns every ARQEPR row of origin FMM for one product, matching code, DILUIDO and
            // PRG together. ORIGEM is fixed in the query text, not taken from the caller.
            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            string Query = "select * from ARQEPR where CODPRO = @CODIGO and DILUIDO = @DILUIDO and PRG = @PRG and ORIGEM = 'FMM' ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            List<Arqepr> oLista = new List<Arqepr>();
            Arqepr oClsArqepr = new Arqepr();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };
                // The three caller values are bound as VarChar parameters rather than concatenated
                // into the query.
                FbParameter param = new FbParameter("@CODIGO", FbDbType.VarChar) { Value = sCodigo };
                FbParameter diluido = new FbParameter("@DILUIDO", FbDbType.VarChar) { Value = sDiluido };
                FbParameter prg = new FbParameter("@PRG", FbDbType.VarChar) { Value = sPRG };
                cmd.Parameters.Add(param);
                cmd.Parameters.Add(diluido);
                cmd.Parameters.Add(prg);

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqepr");
                if (ds.Tables["arqepr"].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables["arqepr"].Rows.Count; i++)
                    {

                        // QUANT has no DBNull check, so a null quantity becomes empty text and
                        // float.Parse throws FormatException, which the general catch logs and
                        // rethrows. Text fields are not trimmed here, unlike in GetARQEPRAll.
                        oClsArqepr = new Arqepr
                        {
                            codpro = ds.Tables["arqepr"].Rows[i]["CODPRO"].ToString(),
                            diluido = ds.Tables["arqepr"].Rows[i]["DILUIDO"].ToString(),
                            origem = ds.Tables["arqepr"].Rows[i]["ORIGEM"].ToString(),
                            seq = ds.Tables["arqepr"].Rows[i]["SEQ"].ToString(),
                            codmat = ds.Tables["arqepr"].Rows[i]["CODMAT"].ToString(),
                            quant = float.Parse(ds.Tables["arqepr"].Rows[i]["QUANT"].ToString()),
                            prg = ds.Tables["arqepr"].Rows[i]["PRG"].ToString()
                        };
                        oLista.Add(oClsArqepr);
                    }

                }
            }
            catch (FbException ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            return oLista;
        }

        [WebMethod]
        public float GetCountARQPRO()
        {
            // Counts the ARQPRO rows of origin FMM that have at least one ARQEPR row whose CODPRO
            // equals their CODIGO. EXISTS counts each product once however many component rows it
            // has: a product with five ARQEPR rows adds 1, and one with none adds 0.
            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

            // The alias contador is the name the result column is read by further down.
            string Query = " select count(*) contador from arqpro pro ";
            Query += " where exists(select 1 from arqepr epr where epr.CODPRO = pro.CODIGO) and pro.ORIGEM = 'FMM' ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqpro");
                // COUNT(*) without GROUP BY yields exactly one row, so the first row holds the
                // total, which is returned as a float through its text form.
                if (ds.Tables["arqpro"].Rows.Count > 0)
                    return float.Parse(ds.Tables["arqpro"].Rows[0]["contador"].ToString());
            }
            catch (FbException ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            return 0;
        }

        [WebMethod]
        public float GetCountARQEPR()
        {
            // Counts every ARQEPR row without any ORIGEM filter, so this total can differ from
            // GetCountARQPRO, which counts distinct FMM products.
            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

            string Query = "select Count(*) contador from ARQEPR ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };

                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqepr");
                // The single count row is read by its alias and returned as a float.
                if (ds.Tables["arqepr"].Rows.Count > 0)
                    return float.Parse(ds.Tables["arqepr"].Rows[0]["contador"].ToString());
            }
            catch (FbException ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            catch (Exception ex)
            {
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            return 0;
        }

        [WebMethod]
        public List<Arqepr> GetARQEPRAll()
        {
            // Returns at most 20 ARQEPR rows of origin FMM, because FIRST 20 caps the result. The
            // rows are ordered by CODPRO, then CODMAT, then SEQ.
            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            string Query = " select first 20 * from ARQEPR where ORIGEM = 'FMM' order by CODPRO, CODMAT, SEQ ";
            FbConnection conDataBase = new FbConnection(constring);
            DataSet ds = new DataSet();
            List<Arqepr> oLista = new List<Arqepr>();
            Arqepr oClsArqepr = new Arqepr();
            try
            {
                conDataBase.Open();
                FbCommand cmd = new FbCommand(Query, conDataBase) { CommandTimeout = 120 };
                
                FbDataAdapter myDataAdapter = new FbDataAdapter(cmd);
                myDataAdapter.Fill(ds, "arqepr");
                if (ds.Tables["arqepr"].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables["arqepr"].Rows.Count; i++)
                    {

                        // Every text field is trimmed, so values stored with trailing blanks come
                        // back without them. QUANT still has no DBNull check, and a null one
                        // throws FormatException.
                        oClsArqepr = new Arqepr
                        {
                            codpro = ds.Tables["arqepr"].Rows[i]["CODPRO"].ToString().Trim(),
                            diluido = ds.Tables["arqepr"].Rows[i]["DILUIDO"].ToString().Trim(),
                            origem = ds.Tables["arqepr"].Rows[i]["ORIGEM"].ToString().Trim(),
                            seq = ds.Tables["arqepr"].Rows[i]["SEQ"].ToString().Trim(),
                            codmat = ds.Tables["arqepr"].Rows[i]["CODMAT"].ToString().Trim(),
                            quant = float.Parse(ds.Tables["arqepr"].Rows[i]["QUANT"].ToString()),
                            prg = ds.Tables["arqepr"].Rows[i]["PRG"].ToString().Trim()
                        };
                        oLista.Add(oClsArqepr);
                    }

                }
            }
            catch (Exception ex)
            {
                // This method has only one catch, which also takes FbException since it derives
                // from Exception, and logs it in the same way.
                using (StreamWriter outfile = new StreamWriter("error.log", true))
                {
                    outfile.WriteLine("<-------- SQLException -------->");
                    outfile.WriteLine(ex.StackTrace);
                    outfile.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                conDataBase.Close();
            }
            conDataBase.Dispose();
            return oLista;

        }

        #region PARA IMPORTAÇÃO DA ARQTRIB
        [WebMethod]
        public List<ArqTrib> GetARQTRIB()
        {
            // Builds the tax list from table SF7010 of the SQL Server database named by the siga
            // connection string, turning each row into an ArqTrib.
            List<ArqTrib> listaTrib = new List<ArqTrib>();

            string constring = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            FbConnection conDataBase = new FbConnection(constring);
            // Created empty before try so finally can always reach it; its connection string is
            // set only inside the try.
            SqlConnection sqlConn = new SqlConnection();

            try
            {
                conDataBase.Open();

                string queryData = "select * from ARQTRIB ";
                FbCommand cmd = new FbCommand(queryData, conDataBase) { CommandTimeout = 120 };

                sqlConn.ConnectionString = ConfigurationManager.ConnectionStrings["siga"].ConnectionString;
                sqlConn.Open();

                // CODTRIB is not a stored column. ROW_NUMBER numbers the rows 1, 2, 3 in the order
                // F7_EST, F7_FILIAL, F7_GRTRIB, so a row's code is its position and shifts when
                // rows are added or removed ahead of it.
                queryData =  "  select   ROW_NUMBER() OVER (ORDER BY F7_EST, F7_FILIAL, F7_GRTRIB ) as CODTRIB, ";
                queryData += " F7_EST as ESTADO, F7_GRTRIB as GRTRIB, F7_TIPOCLI as TIPOCLIENTE, F7_ALIQINT as ALINTERNA, ";
                queryData += " F7_ALIQDST as ALIQDST, F7_MARGEM as MARGEM, ";
                // GETDATE() is evaluated once for the query, so every row of one call carries the
                // same DTALTETRIB: the SQL Server time of the read, not a stored change date.
                queryData += " F7_FILIAL as FILIAL, F7_GRPCLI as GRPCLI, GETDATE() as DTALTETRIB ";
                queryData += " from SF7010";
                queryData += " where D_E_L_E_T_ = ''";

                SqlCommand sqlCmd = new SqlCommand(queryData, sqlConn);
                SqlDataAdapter sqlAdp = new SqlDataAdapter(sqlCmd);
                DataSet ds = new DataSet();
                // The SQL Server connection is already open, so Fill runs the query on it and
                // leaves it open for finally.
                sqlAdp.Fill(ds, "tributos");

                if (ds.Tables["tributos"].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables["tributos"].Rows.Count; i++)
                    {
                        ArqTrib tributos = new ArqTrib();
                        // Convert.ToInt32 narrows ROW_NUMBER's bigint to int. The string columns
                        // use direct casts, which throw InvalidCastException on a database null,
                        // while the three numeric columns fall back to "0" before float.Parse.
                        tributos.codTrib = Convert.ToInt32(ds.Tables["tributos"].Rows[i]["CODTRIB"]);
                        tributos.estado = (string)ds.Tables["tributos"].Rows[i]["ESTADO"];
                        tributos.grTrib = (string)ds.Tables["tributos"].Rows[i]["GRTRIB"];
                        tributos.tipoCliente = (string)ds.Tables["tributos"].Rows[i]["TIPOCLIENTE"];
                        tributos.alInterna = float.Parse(ds.Tables["tributos"].Rows[i]["ALINTERNA"] == DBNull.Value ? "0" : ds.Tables["tributos"].Rows[i]["ALINTERNA"].ToString());
                        tributos.aliQDST = float.Parse(ds.Tables["tributos"].Rows[i]["ALIQDST"] == DBNull.Value ? "0" : ds.Tables["tributos"].Rows[i]["ALIQDST"].ToString());
                        tributos.margem = float.Parse(ds.Tables["tributos"].Rows[i]["MARGEM"] == DBNull.Value ? "0" : ds.Tables["tributos"].Rows[i]["MARGEM"].ToString());
                        tributos.filial = (string)ds.Tables["tributos"].Rows[i]["FILIAL"];
                        tributos.grpCli = (string)ds.Tables["tributos"].Rows[i]["GRPCLI"];
                        // Direct unboxing works because GETDATE() is a SQL Server datetime, which
                        // SqlClient returns as a DateTime.
                        tributos.dtAlteTrib = (DateTime)ds.Tables["tributos"].Rows[i]["DTALTETRIB"];
                        listaTrib.Add(tributos);
                    }

                }
            }
            catch (FbException ex)
            {
                throw ex;
            }
            finally
            {
                // Both connections are closed whether or not the read succeeded. Only FbException
                // is caught above, so a SqlException or a cast failure is not written to error.log
                // and propagates after this finally runs.
                sqlConn.Close();
                conDataBase.Close();
            }
            sqlConn.Dispose();
            conDataBase.Dispose();
            // With no qualifying rows, an empty list is returned.
            return listaTrib;
        }
        #endregion

        #endregion
        #region PARA IMPORTAÇÃO DA ARQMON
        [WebMethod]
        public List<ArqMon> GetARQMON()
        {
            ArqMonFactory factory = new ArqMonFactory();
            // Returns the ArqMon list built by ArqMonFactory.GetArqMon, without any filtering
            // here.
            return factory.GetArqMon();
        }
        #endregion
        #endregion
    }
}
