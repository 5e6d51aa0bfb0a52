/*
 * Loads every row of the ARQMON table from the Firebird database named by the "TINTO_TESTE"
 * connection string and maps each row's codmont and montadora columns into a list of ArqMon; a
 * second method hands out a blank ArqMon.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using FirebirdSql.Data.FirebirdClient;
using wsTintometrico.Interface;

namespace wsTintometrico.Factory
{
    public class ArqMonFactory : iArqMon
    {

        public List<ArqMon> GetArqMon() {
            string _connection = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            string _query = "select * from ARQMON ";
            FbConnection _conn = new FbConnection(_connection);
            System.Data.DataSet _ds = new System.Data.DataSet();
            List<ArqMon> _listaArqMon = new List<ArqMon>();
            ArqMon _arqMon = new ArqMon();
            try
            {
                _conn.Open();

                FbCommand _command = new FbCommand(_query, _conn);
                // The timeout is in seconds, so the query may run for up to two minutes.
                _command.CommandTimeout = 120;
                FbDataAdapter _dataAdapter = new FbDataAdapter(_command);
                _dataAdapter.Fill(_ds, "arqmon");

                // With no rows, an empty list is returned rather than null.
                if (_ds.Tables["arqmon"].Rows.Count > 0)
                {
                    for (int i = 0; i < _ds.Tables["arqmon"].Rows.Count; i++)
                    {
                        // A NULL column becomes an empty string through DBNull.ToString().
                        _arqMon = new ArqMon
                        {
                            codmont = _ds.Tables["arqmon"].Rows[i]["codmont"].ToString(),
                            montadora = _ds.Tables["arqmon"].Rows[i]["montadora"].ToString()
                        };
                        _listaArqMon.Add(_arqMon);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are folded into a new plain Exception's text, and
                // the original is not attached as the inner exception.
                throw new Exception("gerARQMON - > " + ex.Message + " " + ex.StackTrace);
            }
            finally { _conn.Close(); }
            // This line runs only when no exception escaped; on failure only the Close in finally
            // runs.
            _conn.Dispose();

            return _listaArqMon;
        }

        /// <summary>
        /// Returns a fresh ArqMon with default field values, without touching the database.
        /// </summary>
        public ArqMon GetClsArqMon() {
            return new ArqMon();
        }
    }
}
