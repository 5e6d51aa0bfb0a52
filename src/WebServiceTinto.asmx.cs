/*
 * Serves stored files and their metadata from an arquivos table, plus tax rows from an ARQTRIB
 * table, as ASMX web methods. Each method reads a named connection string from configuration,
 * opens its own Firebird or SQL Server connection, fills a DataSet with a fixed query, reads the
 * first row (or every row for the tax list), then closes and disposes the connection. The
 * download* methods put the blob in the instance fields bytArq and MaxItem and then return bytArq.
 * The get* methods build a clsArquivos, clsTributos list or DateTime locally and return that value
 * or its byte array.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Services;
using FirebirdSql.Data.FirebirdClient;
using System.Data.SqlClient;

namespace wsTintometrico
{
    /// <summary>
    /// Descrição resumida de WebServiceTinto
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebServiceTinto : System.Web.Services.WebService
    {
        private int iMinItem;
        /// <summary>
        /// Written by every download* method with the length of the blob it read. It is left
        /// unchanged when the query finds no row, so it can still hold a length from an earlier
        /// load on the same instance.
        /// </summary>
        private int iMaxItem;
        private int iContItem;
        private int iContador;
        private string sErrorStackTrace;
        /// <summary>
        /// Holds the blob read by the most recent download* call, and those methods return it. When
        /// a query finds no row for its key, they return whatever this field already holds, which
        /// is null on an instance that has loaded nothing.
        /// </summary>
        private byte[] bytArq;
        private int iTamanhoArquivo;
        /// <summary>
        /// Filled only by the stringConnection setter. downloadTintometrico reads it through the
        /// getter and uses the ARQUIVOS configuration entry while it is still null.
        /// </summary>
        private string sStringConnection;

        public int MinItem
        {
            get { return iMinItem; }
            set { iMinItem = value; }
        }

        /// <summary>
        /// After a download* call this equals the returned array's length; for example, a 2048-byte
        /// blob leaves MaxItem at 2048.
        /// </summary>
        public int MaxItem
        {
            get { return iMaxItem; }
            set { iMaxItem = value; }
        }

        public int ContItem
        {
            get { return iContItem; }
            set { iContItem = value; }
        }

        public int Contador
        {
            get { return iContador; }
            set { iContador = value; }
        }

        public string errorStackTrace
        {
            get { return sErrorStackTrace; }
            set { sErrorStackTrace = value; }
        }

        /// <summary>
        /// Wraps bytArq, the same field the download* methods fill and return, so reading it after
        /// a download gives the same array instance.
        /// </summary>
        public byte[] arrArquivo
        {
            set { bytArq = value; }
            get { return bytArq; }
        }

        public int TamanhoArquivo
        {
            set { iTamanhoArquivo = value; }
            get { return iTamanhoArquivo; }
        }

        /// <summary>
        /// The setter ignores the assigned value and always stores the ARQUIVOS connection string
        /// from configuration, so assigning anything, even null, loads that entry. Before any
        /// setter call, the getter returns null.
        /// </summary>
        public string stringConnection
        {
            // Indexing a missing connection-string name yields null, and reading ConnectionString
            // from it then throws NullReferenceException.
            set { sStringConnection = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString; }
            get { return sStringConnection; }
        }



		
		/// <summary>
		/// Returns the blob stored under codigo 1 in the SQL Server database named by the
		/// tintometrico connection string, and records its length in MaxItem. Failures while
		/// opening are rethrown without logging. Failures during the query are appended to
		/// error.log and then rethrown, so the caller receives the exception in both cases.
		/// </summary>
		[WebMethod]
        public byte[] downloadTintometricoSQLServer()
        {
            string connectionString = ConfigurationManager.ConnectionStrings["tintometrico"].ConnectionString;
            SqlConnection connection = new SqlConnection(connectionString);

            try
            {
                // Opening sits in its own try, so connection failures go straight to the caller
                // and never reach the logging handlers around the query.
                connection.Open();
            }
            catch (SqlException e)
            {

                throw e;
            }
            try
            {
                // The key is fixed at 1 and only the arquivo column is selected, so the filled
                // table holds the blob and nothing else.
                string sSql = "select arquivo from arquivos where codigo = 1 ";
                SqlCommand command = new SqlCommand(sSql, connection);
                // Allows the query up to 120 seconds, instead of the SqlCommand default of 30,
                // before a timeout exception is raised.
                command.CommandTimeout = 120;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                // The connection is already open, so Fill runs the query on it and leaves it open
                // for the finally block to close. The result lands in a table named arquivos
                // inside ds.
                adapter.Fill(ds, "arquivos");
                // With no row for the key, bytArq keeps its earlier value and that value is
                // returned.
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    // A NULL arquivo arrives as DBNull, and this cast then throws
                    // InvalidCastException. The generic handler logs that exception and rethrows
                    // it.
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    MaxItem = arq.Length;

                    bytArq = arq;

                }


            }



            catch (SqlException sqe)
            {
                // The second argument true opens error.log in append mode, relative to the
                // process's current directory. The using block flushes and closes the file before
                // the rethrow.
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }
                // A bare throw rethrows the same exception object with its original stack trace.
                throw;

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                // This runs on both the success and the rethrow paths, so the connection is closed
                // even when the query fails. The state check skips Close when the connection is
                // not open.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            // Reached only when no exception escaped; on the failure paths the finally block has
            // already closed the connection.
            connection.Dispose();
            // Returns the field rather than a local, so a missing row yields the previously stored
            // array or null.
            return bytArq;
        }
		
		/// <summary>
		/// Same sequence as downloadTintometricoSQLServer against the same tintometrico database,
		/// but it reads the row with codigo 2. It shares the bytArq and MaxItem fields with every
		/// other download* method.
		/// </summary>
		[WebMethod]
        public byte[] downloadSiscolorSQL()
        {
            string connectionString = ConfigurationManager.ConnectionStrings["tintometrico"].ConnectionString;
            SqlConnection connection = new SqlConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (SqlException e)
            {

                throw e;
            }
            try
            {
                // Key 2 is also read from the Firebird ARQUIVOS database by downloadSiscolor and
                // getSisColor.
                string sSql = "select arquivo from arquivos where codigo = 2 ";
                SqlCommand command = new SqlCommand(sSql, connection);
                command.CommandTimeout = 120;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    // Overwrites the length left by any earlier download on this instance, but
                    // only when a row was found.
                    MaxItem = arq.Length;

                    bytArq = arq;

                }


            }



            catch (SqlException sqe)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }
                throw;

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            connection.Dispose();
            return bytArq;
        }
        

        /// <summary>
        /// Firebird counterpart of downloadTintometricoSQLServer for codigo 1, using the ARQUIVOS
        /// configuration entry, or the stringConnection value when it has been set. Errors while
        /// opening are rethrown unlogged. Errors during the query are logged to error.log; the
        /// Exception handler then rethrows, and the connection is closed in finally either way.
        /// </summary>
        [WebMethod]
        public byte[] downloadTintometrico()
        {

          
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;
            // stringConnection returns null unless its setter has run on this instance, in which
            // case ?? keeps the configuration value just read. After a setter call, both sides
            // hold the same ARQUIVOS entry, so the result is identical.
            connectionString = this.stringConnection ?? connectionString;
            FbConnection connection = new FbConnection(connectionString);
            
            try
            {
                // FbException from Open propagates to the caller before any query is built.
                connection.Open();
            }
            catch (FbException fbe)
            {
                
                throw fbe;
            }
          
                try
                {  
                    // The key is fixed at 1, so this and getTintometrico read the same row, but
                    // this method fetches only the blob column.
                    string sSql = "select arquivo from arquivos where codigo = 1 ";
                    FbCommand command = new FbCommand(sSql, connection);
			        // Firebird commands get the same 120-second limit used throughout this class.
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    // The adapter reuses the open connection and names the result table arquivos,
                    // which the following lines index by name.
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        MaxItem = arq.Length;

                        // Storing into the field, rather than returning the local, keeps the
                        // previous value when the table is empty.
                        bytArq = arq;
                      
                        }

                  
                    }



                    catch (SqlException sqe)
                    {
                        using (var w = new System.IO.StreamWriter("error.log", true))
                        {
                            w.WriteLine("<-------- SQLException -------->");
                            w.WriteLine(sqe.StackTrace);
                            w.WriteLine(sqe.Message);
                        }

                    }
                    catch (Exception ex)
                    {
                        // The Exception handler catches provider errors from the Firebird client
                        // during the query, such as a failed Fill, as well as cast failures, logs
                        // them, and rethrows them.
                        using (var w = new System.IO.StreamWriter("error.log", true))
                        {
                            w.WriteLine("<-------- SQLException -------->");
                            w.WriteLine(ex.StackTrace);
                            w.WriteLine(ex.Message);
                        }
                        throw;
                    }
                    finally
                    {
                        // Closes only an open connection, so a connection that failed during the
                        // query is still closed before the exception leaves the method.
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
            // Dispose runs only after a successful read or an empty result.
            connection.Dispose();
            return bytArq;
        }
        /// <summary>
        /// Firebird read of codigo 2 from the ARQUIVOS database, following the same steps as
        /// downloadTintometrico but always using the configuration entry, without the
        /// stringConnection fallback.
        /// </summary>
        [WebMethod]
        public byte[] downloadSiscolor()
        {
            
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (FbException fbe)
            {

                throw fbe;
            }

            try
            {
                // Key 2 is the same row getSisColor loads with all its columns.
                string sSql = "select arquivo from arquivos where codigo = 2 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    // MaxItem and bytArq are set together, so after a successful read they
                    // describe the same array.
                    MaxItem = arq.Length;

                    bytArq = arq;

                }


            }



            catch (SqlException sqe)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                // A bare throw preserves the original stack trace after the log lines are written.
                throw;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            connection.Dispose();
            return bytArq;
        }
        
        /// <summary>
        /// Same Firebird sequence for codigo 3. The key in the query is the only thing that differs
        /// between this and the other Firebird download* methods.
        /// </summary>
        [WebMethod]
        public byte[] downloadAnyDesk()
        {
            
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (FbException fbe)
            {
                throw fbe;
            }


      
            try
                {
                    // Key 3 matches the row getAnyDesk returns, though that method loads all
                    // columns before returning the bytes.
                    string sSql = "select arquivo from arquivos where codigo = 3 ";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        MaxItem = arq.Length;

                        // The field is shared by all download* methods on the instance, so the
                        // next successful download replaces this array.
                        bytArq = arq;

                    }


                }



                catch (SqlException sqe)
                {
                    using (var w = new System.IO.StreamWriter("error.log", true))
                    {
                        w.WriteLine("<-------- SQLException -------->");
                        w.WriteLine(sqe.StackTrace);
                        w.WriteLine(sqe.Message);
                    }

                }
                catch (Exception ex)
                {
                    using (var w = new System.IO.StreamWriter("error.log", true))
                    {
                        w.WriteLine("<-------- SQLException -------->");
                        w.WriteLine(ex.StackTrace);
                        w.WriteLine(ex.Message);
                    }
                    throw;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            connection.Dispose();
            return bytArq;
        }
        
        /// <summary>
        /// Same Firebird sequence for codigo 4. A missing row returns whatever bytArq already
        /// holds.
        /// </summary>
        [WebMethod]
        public byte[] downloadTeamViewer()
        {
            
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (FbException fbe)
            {

                throw fbe;
            }

            try
            {
                // Key 4 is read only by this method in this class.
                string sSql = "select arquivo from arquivos where codigo = 4 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    MaxItem = arq.Length;

                    // On success the returned array is this row's blob, and MaxItem holds its
                    // length.
                    bytArq = arq;

                }


            }



            catch (SqlException sqe)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            connection.Dispose();
            return bytArq;
        }
        
        /// <summary>
        /// Same Firebird sequence for codigo 5, the key getTintometricoHtml also reads.
        /// </summary>
        [WebMethod]
        public byte[] downloadInformacaoVersao()
        {
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (FbException fbe)
            {

                throw fbe;
            }

            try
            {
                // Only the blob column is fetched, while getTintometricoHtml selects every column
                // of the same row.
                string sSql = "select arquivo from arquivos where codigo = 5 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    MaxItem = arq.Length;

                    // MaxItem was set just before from the same array's length.
                    bytArq = arq;

                }


            }



            catch (SqlException sqe)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            connection.Dispose();
            return bytArq;
        }
        
        /// <summary>
        /// Same Firebird sequence for codigo 6. Opening errors propagate unlogged; query errors are
        /// logged and rethrown.
        /// </summary>
        [WebMethod]
        public byte[] downloadHelpTintometrico()
        {
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();
            }
            catch (FbException fbe)
            {

                throw fbe;
            }

            try
            {
                // Key 6 is read only by this method in this class.
                string sSql = "select arquivo from arquivos where codigo = 6 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    byte[] arq = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    MaxItem = arq.Length;

                    bytArq = arq;

                }


            }


            catch (SqlException sqe)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(sqe.StackTrace);
                    w.WriteLine(sqe.Message);
                }

            }
            catch (Exception ex)
            {
                using (var w = new System.IO.StreamWriter("error.log", true))
                {
                    w.WriteLine("<-------- SQLException -------->");
                    w.WriteLine(ex.StackTrace);
                    w.WriteLine(ex.Message);
                }
                throw;
            }
            finally
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            // Dispose is skipped when an exception leaves the method, after the finally block has
            // closed the connection.
            connection.Dispose();
            return bytArq;
        }

        /// <summary>
        /// Returns the metadata of the arquivos row whose codigo equals IdArquivo, and includes the
        /// blob only when cForma is exactly "C". If no row matches, the result is a freshly
        /// constructed clsArquivos with no row data copied into it. Open, query and casts share one
        /// try: FbException is rethrown, and other exceptions, such as InvalidCastException from a
        /// NULL column, pass through uncaught while finally still closes the connection.
        /// </summary>
        [WebMethod]
        public clsArquivos getInfoArquivo(int IdArquivo, string cForma)
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // IdArquivo is an int, so the appended text is always its decimal form; for
                    // example, IdArquivo 6 yields "select * from arquivos where codigo = 6 "-style
                    // text ending in the number.
                    string sSql = "select * from arquivos where codigo = " + IdArquivo;
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    // select * brings back every column, including the blob, even when cForma
                    // later discards it.
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        // Each unboxing cast must match the provider's column type exactly. A
                        // boxed value of another numeric type, or DBNull, throws
                        // InvalidCastException.
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        // Convert.ToInt16 accepts any numeric column type; for example, a stored
                        // int 1 becomes (short)1. It throws OverflowException for values above
                        // 32767 and InvalidCastException for DBNull.
                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        // The comparison is ordinal and case-sensitive. "C" returns the blob,
                        // while "c", null or any other value gives an empty array, so callers can
                        // fetch metadata alone.
                        if (cForma == "C")
                        {
                            arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];
                        }
                        else
                        {
                            arq.arquivos = new byte[0];
                        }
                        // tamanho must be stored as a single-precision float, because unboxing a
                        // double or decimal into Single throws.
                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    // This runs even when Open failed, and then closes a connection that never
                    // opened.
                    connection.Close();
                }
            connection.Dispose();
            // The object is returned whether or not a row was found, so callers cannot tell a
            // missing row from the returned value alone except through its default members.
            return arq;
        }
        
        /// <summary>
        /// Loads every column of the codigo 3 row into a clsArquivos but returns only its arquivos
        /// bytes. With no matching row, it returns whatever a new clsArquivos holds in that member.
        /// </summary>
        [WebMethod]
        public byte[] getAnyDesk()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // The key is fixed at 3, the same row downloadAnyDesk reads.
                    string sSql = "select * from arquivos where codigo = 3";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        // Unlike getInfoArquivo, there is no cForma switch: the blob is always
                        // copied.
                        arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    connection.Close();
                }
            connection.Dispose();

            // The other fields copied into arq are discarded, but any of their casts can still
            // throw and abort the call.
            return arq.arquivos;
        }
        
        /// <summary>
        /// Same pattern as getAnyDesk for codigo 1, the row downloadTintometrico and
        /// downloadTintometricoSQLServer also read.
        /// </summary>
        [WebMethod]
        public byte[] getTintometrico()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // The key is fixed at 1.
                    string sSql = "select * from arquivos where codigo = 1";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    connection.Close();
                }
            connection.Dispose();
            // Returns only the blob; a missing row gives the default arquivos value of a new
            // clsArquivos.
            return arq.arquivos;
        }
        
        /// <summary>
        /// Same pattern as getAnyDesk for codigo 99, a key no download* method reads.
        /// </summary>
        [WebMethod]
        public byte[] getUpdTintometrico()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // The key is fixed at 99.
                    string sSql = "select * from arquivos where codigo = 99";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    // Closes on every path, including when the query or a cast fails.
                    connection.Close();
                }
            connection.Dispose();
            return arq.arquivos;
        }
        
        /// <summary>
        /// Same pattern as getAnyDesk for codigo 5, the row downloadInformacaoVersao also reads.
        /// </summary>
        [WebMethod]
        public byte[] getTintometricoHtml()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // The key is fixed at 5.
                    string sSql = "select * from arquivos where codigo = 5 ";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    connection.Close();
                }
            connection.Dispose();
            return arq.arquivos;
        }
        
        /// <summary>
        /// Same pattern as getAnyDesk for codigo 25.
        /// </summary>
        [WebMethod]
        public byte[] getEtiquetaPadrao()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();

                // The key is fixed at 25, read only here in this class.
                string sSql = "select * from arquivos where codigo = 25 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                    arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                    arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                    arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                    arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                    arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                    arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                    arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                }


            }
            catch (FbException fbe)
            {

                throw fbe;
            }
            finally
            {
                connection.Close();
            }
            connection.Dispose();

            // Every column was cast before this point, so a NULL in any metadata column fails the
            // call even though only the bytes are returned.
            return arq.arquivos;
        }
        
        /// <summary>
        /// Same pattern as getAnyDesk for codigo 26.
        /// </summary>
        [WebMethod]
        public byte[] getEtiquetaPaisagem()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();

                // The key is fixed at 26, read only here in this class.
                string sSql = "select * from arquivos where codigo = 26 ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "arquivos");
                if (ds.Tables["arquivos"].Rows.Count > 0)
                {
                    arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                    arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                    arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                    arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                    arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                    arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                    arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                    arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                    arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                }


            }
            catch (FbException fbe)
            {

                throw fbe;
            }
            finally
            {
                connection.Close();
            }
            connection.Dispose();
            return arq.arquivos;
        }


        /// <summary>
        /// Same pattern as getAnyDesk for codigo 2, the row downloadSiscolor reads from the same
        /// database.
        /// </summary>
        [WebMethod]
        public byte[] getSisColor()
        {
            clsArquivos arq = new clsArquivos();
            string connectionString = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

                try
                {
                    connection.Open();

                    // The key is fixed at 2.
                    string sSql = "select * from arquivos where codigo = 2";
                    FbCommand command = new FbCommand(sSql, connection);
			        command.CommandTimeout = 120;
                    FbDataAdapter adapter = new FbDataAdapter(command);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds, "arquivos");
                    if (ds.Tables["arquivos"].Rows.Count > 0)
                    {
                        arq.codigo = (int)ds.Tables["arquivos"].Rows[0]["codigo"];

                        arq.nome = (string)ds.Tables["arquivos"].Rows[0]["nome"];

                        arq.nomeExecutavel = (string)ds.Tables["arquivos"].Rows[0]["nomeexecutavel"];

                        arq.ultimaAtualizacao = (DateTime)ds.Tables["arquivos"].Rows[0]["ultimaatualizacao"];

                        arq.forcarAtualizacao = Convert.ToInt16(ds.Tables["arquivos"].Rows[0]["forcaratualizacao"]);

                        arq.arquivos = (byte[])ds.Tables["arquivos"].Rows[0]["arquivo"];

                        arq.tamanho = (Single)ds.Tables["arquivos"].Rows[0]["tamanho"];

                        arq.versaoMaior = (int)ds.Tables["arquivos"].Rows[0]["versaomaior"];

                        arq.versaoMenor = (int)ds.Tables["arquivos"].Rows[0]["versaomenor"];
                    }


                }
                catch (FbException fbe)
                {

                    throw fbe;
                }
                finally
                {
                    connection.Close();
                }
            connection.Dispose();

            return arq.arquivos;
        }
        
		/// <summary>
		/// Returns the latest DTALTETRIB value in ARQTRIB from the database named by the
		/// TINTO_TESTE connection string. It returns a single DateTime, separately from
		/// getTributos, which fetches every row.
		/// </summary>
		[WebMethod]
        public DateTime getTributosDataAlteracao()
        {
            // This default DateTime is returned only if the result set has no row at all.
            DateTime data = new DateTime();
            string connectionString = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();

                // An aggregate without GROUP BY yields exactly one row even for an empty table, so
                // the row check below passes. On an empty table DATA is NULL, and the DateTime
                // cast then throws InvalidCastException.
                string sSql = "select max(DTALTETRIB) as DATA from ARQTRIB ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "tributos");
                if (ds.Tables["tributos"].Rows.Count > 0)
                {
                    // The alias DATA in the query is the column name read here.
                    data = (DateTime)ds.Tables["tributos"].Rows[0]["DATA"];
                }


            }
            catch (FbException fbe)
            {

                // Only FbException is caught and rethrown; cast failures pass through uncaught,
                // and finally still closes the connection.
                throw fbe;
            }
            finally
            {
                connection.Close();
            }
            connection.Dispose();
            return data;
        }

        /// <summary>
        /// Maps every ARQTRIB row into a clsTributos, in the order the query returns them, and
        /// returns the list. An empty table gives an empty list; a NULL in any mapped column aborts
        /// the whole call.
        /// </summary>
        [WebMethod]
        public List<clsTributos> getTributos()
        {
            List<clsTributos> lista = new List<clsTributos>();
            string connectionString = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;

            FbConnection connection = new FbConnection(connectionString);

            try
            {
                connection.Open();

                // No ORDER BY clause is given, so the list order is whatever the database returns.
                string sSql = "select * from ARQTRIB ";
                FbCommand command = new FbCommand(sSql, connection);
		        command.CommandTimeout = 120;
                FbDataAdapter adapter = new FbDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds, "tributos");
                if (ds.Tables["tributos"].Rows.Count > 0)
                {
                    // The index walks rows 0 to Count-1, for example 0, 1 and 2 for a three-row
                    // table, producing one clsTributos per row.
                    for (int i = 0; i < ds.Tables["tributos"].Rows.Count; i++)
                    {
                        clsTributos trib = new clsTributos();
                        
                        // Column names are matched case-insensitively by DataRow when no
                        // exact-case match exists, but each value's stored type must match its
                        // cast.
                        trib.codTrib = (int)ds.Tables["tributos"].Rows[i]["CODTRIB"];
                        trib.estado = (string)ds.Tables["tributos"].Rows[i]["ESTADO"];
                        trib.grTrib = (string)ds.Tables["tributos"].Rows[i]["GRTRIB"];
                        trib.tipoCliente = (string)ds.Tables["tributos"].Rows[i]["TIPOCLIENTE"];
                        // These three decimal casts require columns whose provider type maps to
                        // decimal; a double or a NULL value throws InvalidCastException.
                        trib.alInterna = (decimal)ds.Tables["tributos"].Rows[i]["ALINTERNA"];
                        trib.aliQDST = (decimal)ds.Tables["tributos"].Rows[i]["ALIQDST"];
                        trib.margem = (decimal)ds.Tables["tributos"].Rows[i]["MARGEM"];
                        trib.filial = (string)ds.Tables["tributos"].Rows[i]["FILIAL"];
                        trib.grpCli = (string)ds.Tables["tributos"].Rows[i]["GRPCLI"];
                        trib.dtAlteTrib = (DateTime)ds.Tables["tributos"].Rows[i]["DTALTETRIB"];

                        // Rows are appended as they are mapped, so an exception midway discards
                        // the partially built list.
                        lista.Add(trib);
                    }
                }


            }
            catch (FbException fbe)
            {

                throw fbe;
            }
            finally
            {
                connection.Close();
            }
            connection.Dispose();
            // Returns the list built above, which is empty rather than null when ARQTRIB has no
            // rows.
            return lista;
        }
    }
}
