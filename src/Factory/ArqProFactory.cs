/*
 * Reads paint product records from the ARQPRO table of the Firebird database named by the
 * TINTO_TESTE connection string and returns them as ArqPro lists, as a raw DataSet, as the latest
 * change date or as checksum records. GetArqPro, GetArqProEspec and GetArqProDS first call
 * getAtualizaSisColor, which reads the AGENDA_ATUALIZACAO table through the ARQUIVOS connection;
 * when that lookup says the item is not to be updated, they return an empty result without
 * querying ARQPRO. Each public method opens its own connection, fills a DataSet through an
 * FbDataAdapter, closes the connection in a finally block and rethrows failures as a plain
 * Exception carrying the original message and stack trace text. GetArqProCheckSum runs two queries
 * on one open connection, first the product row and then its ARQEPR rows, and hashes those rows
 * with GetMd5Hash.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using wsTintometrico.Interface;


namespace wsTintometrico.Factory
{
    /// <summary>
    /// Implements IArqPro and keeps no fields, so no state is shared between calls and each method
    /// can be called on its own in any order.
    /// </summary>
    public class ArqProFactory : IArqPro
    {

        #region "gerARQPRO"
        /// <summary>
        /// Returns every ARQPRO row whose ORIGEM equals sOrigem and whose DTALTEPR is on or after
        /// sData, sorted by DTALTEPR ascending, one ArqPro per row; sData is a string given as the
        /// value of a Date-typed parameter, so turning it into a date is left to the provider.
        /// </summary>
        public List<ArqPro> GetArqPro(string sData, string sOrigem)
        {

            // Looked up on every call, so a change to the configured TINTO_TESTE connection string
            // applies to the next call.
            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            String selectCommand = "select * from ARQPRO where (ORIGEM = @origem) and DTALTEPR >= @data ORDER BY DTALTEPR";

            FbConnection sqlCon = new FbConnection(connTinto);


            DataSet resultSet = new DataSet();
            List<ArqPro> lstArq = new List<ArqPro>();

            // The update schedule is checked under the item key "ARQPRO"; when it answers false
            // the caller gets an empty list, not null, and the connection object, never opened, is
            // only closed and disposed.
            if (!getAtualizaSisColor("ARQPRO"))
            {
                sqlCon.Close();
                sqlCon.Dispose();
                return lstArq;
            }

            ArqPro TabArqPro = new ArqPro();
            try
            {

                sqlCon.Open();


                // CommandTimeout is in seconds, so a slow query on a large table is allowed two
                // minutes before the provider gives up.
                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

                FbParameter paramPro = new FbParameter("@origem", FbDbType.VarChar)
                {
                    Value = sOrigem
                };

                FbParameter paramPro2 = new FbParameter("@data", FbDbType.Date)
                {
                    Value = sData
                };

                sqlComPro.Parameters.Add(paramPro);
                sqlComPro.Parameters.Add(paramPro2);



                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);
                // The rows land in a table named "arqpro", and every later lookup in this method
                // reads that table by that exact name.
                adapPro.Fill(resultSet, "arqpro");


                // With no matching rows the loop is skipped and the empty list is returned.
                if (resultSet.Tables["arqpro"].Rows.Count > 0)
                {

                    for (int i = 0; i < resultSet.Tables["arqpro"].Rows.Count; i++)
                    {

                        // Each row maps column by column to a new ArqPro: text columns go through
                        // ToString, so a NULL becomes an empty string; numeric columns that are
                        // NULL are replaced by "0" before float.Parse or int.Parse, so DBNull in
                        // DENSIDADE gives 0. DATACAD and DTALTEPR have no NULL guard, so a NULL
                        // there makes DateTime.Parse throw and the whole call fails through the
                        // catch below. The same mapping is repeated in GetArqProEspec, so a column
                        // change must be made in both.
                        TabArqPro = new ArqPro
                        {
                            codigo = resultSet.Tables["arqpro"].Rows[i]["CODIGO"].ToString(),
                            diluido = resultSet.Tables["arqpro"].Rows[i]["DILUIDO"].ToString(),
                            origem = resultSet.Tables["arqpro"].Rows[i]["ORIGEM"].ToString(),
                            descricao = resultSet.Tables["arqpro"].Rows[i]["DESCRICAO"].ToString(),
                            densidade = float.Parse(resultSet.Tables["arqpro"].Rows[i]["DENSIDADE"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["DENSIDADE"].ToString()),
                            custo = float.Parse(resultSet.Tables["arqpro"].Rows[i]["CUSTO"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["CUSTO"].ToString()),
                            qtdest = float.Parse(resultSet.Tables["arqpro"].Rows[i]["QTDEST"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["QTDEST"].ToString()),
                            estmin = float.Parse(resultSet.Tables["arqpro"].Rows[i]["ESTMIN"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["ESTMIN"].ToString()),
                            setor = resultSet.Tables["arqpro"].Rows[i]["SETOR"].ToString(),
                            linha = resultSet.Tables["arqpro"].Rows[i]["LINHA"].ToString(),
                            tipo = resultSet.Tables["arqpro"].Rows[i]["TIPO"].ToString(),
                            cor = resultSet.Tables["arqpro"].Rows[i]["COR"].ToString(),
                            codbase = resultSet.Tables["arqpro"].Rows[i]["CODBASE"].ToString(),
                            estmax = float.Parse(resultSet.Tables["arqpro"].Rows[i]["ESTMAX"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["ESTMAX"].ToString()),
                            embcompra = resultSet.Tables["arqpro"].Rows[i]["EMBCOMPRA"].ToString(),
                            compra = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA"] == DBNull.Value ? "0" :resultSet.Tables["arqpro"].Rows[i]["COMPRA"].ToString()),
                            ipi = float.Parse(resultSet.Tables["arqpro"].Rows[i]["IPI"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["IPI"].ToString()),
                            substituicao = float.Parse(resultSet.Tables["arqpro"].Rows[i]["SUBSTITUICAO"] == DBNull.Value ? "0" :resultSet.Tables["arqpro"].Rows[i]["SUBSTITUICAO"].ToString()),
                            compra18 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA18"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA18"].ToString()),
                            compra3_6 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA3_6"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA3_6"].ToString()),
                            compra198 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA198"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA198"].ToString()),
                            descesp = resultSet.Tables["arqpro"].Rows[i]["DESCESP"].ToString(),
                            prg = resultSet.Tables["arqpro"].Rows[i]["PRG"].ToString(),
                            ano = resultSet.Tables["arqpro"].Rows[i]["ANO"].ToString(),
                            oem = resultSet.Tables["arqpro"].Rows[i]["OEM"].ToString(),
                            montadora = resultSet.Tables["arqpro"].Rows[i]["MONTADORA"].ToString(),
                            tipoproduto = resultSet.Tables["arqpro"].Rows[i]["TIPOPRODUTO"].ToString(),
                            ncm = resultSet.Tables["arqpro"].Rows[i]["NCM"].ToString(),
                            obsform = resultSet.Tables["arqpro"].Rows[i]["OBSFORM"].ToString(),
                            datacad = DateTime.Parse(resultSet.Tables["arqpro"].Rows[i]["DATACAD"].ToString()),
                            dtaltepr = DateTime.Parse(resultSet.Tables["arqpro"].Rows[i]["DTALTEPR"].ToString()),
                            resulta1 = resultSet.Tables["arqpro"].Rows[i]["RESULTA1"].ToString(),
                            resulta2 = resultSet.Tables["arqpro"].Rows[i]["RESULTA2"].ToString(),
                            catalisa = resultSet.Tables["arqpro"].Rows[i]["CATALISA"].ToString(),
                            relmist = resultSet.Tables["arqpro"].Rows[i]["RELMIST"].ToString(),
                            diluente = resultSet.Tables["arqpro"].Rows[i]["DILUENTE"].ToString(),
                            diluicao = resultSet.Tables["arqpro"].Rows[i]["DILUICAO"].ToString(),
                            e_diluente = resultSet.Tables["arqpro"].Rows[i]["E_DILUENTE"].ToString(),
                            cod_master = resultSet.Tables["arqpro"].Rows[i]["COD_MASTER"].ToString(),
                            base_conversao = resultSet.Tables["arqpro"].Rows[i]["BASE_CONVERSAO"].ToString(),
                            converte_basemix = int.Parse(resultSet.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"].ToString()),
                            mva = int.Parse(resultSet.Tables["arqpro"].Rows[i]["MVA"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["MVA"].ToString()),
                            per_cobertura = float.Parse(resultSet.Tables["arqpro"].Rows[i]["PER_COBERTURA"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["PER_COBERTURA"].ToString()),
                            perdesconto = float.Parse(resultSet.Tables["arqpro"].Rows[i]["PERDESCONTO"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["PERDESCONTO"].ToString()),
                            catalisa2 = resultSet.Tables["arqpro"].Rows[i]["CATALISA2"].ToString(),
                            relmist2 = resultSet.Tables["arqpro"].Rows[i]["RELMIST2"].ToString(),
                            grtrib0_9 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB0_9"].ToString(),
                            grtrib3_6 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB3_6"].ToString(),
                            grtrib18 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB18"].ToString(),
                            grtrib198 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB198"].ToString(),
                            tipo_or0_9 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR0_9"].ToString(),
                            tipo_or3_6 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR3_6"].ToString(),
                            tipo_or18 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR18"].ToString(),
                            tipo_or198 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR198"].ToString(),
                            atualizar = resultSet.Tables["arqpro"].Rows[i]["ATUALIZAR"].ToString(),
                            checksum = resultSet.Tables["arqpro"].Rows[i]["CHECKSUM"].ToString(),
                            flag = resultSet.Tables["arqpro"].Rows[i]["FLAG"].ToString()



                        };

                        // Rows are added in query order, so the list stays sorted by DTALTEPR.
                        lstArq.Add(TabArqPro);
                    }

                }




            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection to a parse error on one row, ends the
                // call; no partial list is returned, and the caller sees only this message text
                // prefixed with "gerARQPRO - > ".
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                // Runs on success and on failure, so the connection is closed even when the
                // exception above is thrown.
                sqlCon.Close();
            }

            // Dispose is reached only on the normal path, after the finally block has closed the
            // connection.
            sqlCon.Dispose();

            return lstArq;


        }
        #endregion "gerARQPRO"

        /// <summary>
        /// Tells the read methods whether an item may be served: it returns true when
        /// AGENDA_ATUALIZACAO has no row for sITEM, true when the first row's ATUALIZA is exactly
        /// "S" and false for any other value. For example, a row for "ARQPRO" with ATUALIZA "N"
        /// gives false, and GetArqPro then returns an empty list; a lowercase "s" also gives false
        /// because the comparison is exact.
        /// </summary>
        public Boolean getAtualizaSisColor(String sITEM)
        {
            bool bRetorno = false;
            String sAtualiza = "";
            // Uses the ARQUIVOS connection string, a second database separate from the TINTO_TESTE
            // one that holds ARQPRO.
            String connArquivos = ConfigurationManager.ConnectionStrings["ARQUIVOS"].ConnectionString;



            FbConnection dbArquivos = new FbConnection(connArquivos);

            try
            {
                dbArquivos.Open();

                //Seleciona o item a ser atualizado na Agenda
                FbCommand cmdArquivos = new FbCommand("Select ITEM, ATUALIZA from AGENDA_ATUALIZACAO where ITEM = @item", dbArquivos);
                cmdArquivos.Parameters.Add(new FbParameter("@item", FbDbType.VarChar) { Value = sITEM });
                // Same two-minute timeout, in seconds, as the ARQPRO queries.
                cmdArquivos.CommandTimeout = 120;
                FbDataAdapter dadArquivos = new FbDataAdapter(cmdArquivos);
                DataSet dsArquivos = new DataSet();
                dadArquivos.Fill(dsArquivos, "arquivos");

                //Caso exista verifica se o item deve ser atualizado
                if (dsArquivos.Tables["arquivos"].Rows.Count > 0)
                {
                    // Only the first row is read, so extra rows for the same ITEM are ignored; the
                    // direct cast to String throws InvalidCastException if ATUALIZA is NULL, and
                    // that exception is not an FbException, so it leaves the method uncaught after
                    // the finally block runs.
                    sAtualiza = (String)dsArquivos.Tables["arquivos"].Rows[0]["ATUALIZA"];
                    if (sAtualiza == "S")
                    {
                        bRetorno = true;
                    }
                    else
                    {
                        bRetorno = false;
                    }
                }
                else
                {
                    // An item missing from the schedule is treated as allowed, so new item keys
                    // work without adding a row.
                    bRetorno = true;
                }

            }
            catch (FbException e)
            {
                // Database errors go back to the caller unchanged in type, so the read methods
                // wrap them again inside their own catch blocks.
                throw e;
            }
            finally
            {
                // Closes the connection whether the lookup succeeded or threw.
                dbArquivos.Close();
            }
            dbArquivos.Dispose();

            return bRetorno;

        }
        #region "gerARQPROESPEC"
        /// <summary>
        /// Returns the ARQPRO rows that match all four keys CODIGO, DILUIDO, PRG and ORIGEM, mapped
        /// to ArqPro exactly as GetArqPro does; the update schedule is checked under the separate
        /// item key "ARQPROESPEC", so this lookup can be switched off on its own.
        /// </summary>
        public List<ArqPro> GetArqProEspec(string sCodigo, string sDiluido, string sOrigem, string sPRG)
        {

            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            // No ORDER BY, so when several rows match, their order in the list is whatever the
            // database returns.
            String selectCommand = "select * from ARQPRO ";
            selectCommand += " where CODIGO = @codigo and DILUIDO = @diluido and PRG = @prg and ORIGEM = @origem ";

            FbConnection sqlCon = new FbConnection(connTinto);

            DataSet resultSet = new DataSet();
            List<ArqPro> lstArq = new List<ArqPro>();

            // A false schedule answer returns an empty list without opening the connection.
            if (!getAtualizaSisColor("ARQPROESPEC"))
            {
                sqlCon.Close();
                sqlCon.Dispose();
                return lstArq;
            }

            ArqPro TabArqPro = new ArqPro();
            try
            {

                sqlCon.Open();


                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

                FbParameter paramPro = new FbParameter("@CODIGO", FbDbType.VarChar)
                {
                    Value = sCodigo
                };

                FbParameter paramPro2 = new FbParameter("@DILUIDO", FbDbType.VarChar)
                {
                    Value = sDiluido
                };

                FbParameter paramPro3 = new FbParameter("@ORIGEM", FbDbType.VarChar)
                {
                    Value = sOrigem
                };

                FbParameter paramPro4 = new FbParameter("@PRG", FbDbType.VarChar)
                {
                    Value = sPRG
                };

                sqlComPro.Parameters.Add(paramPro);
                sqlComPro.Parameters.Add(paramPro2);
                sqlComPro.Parameters.Add(paramPro3);
                sqlComPro.Parameters.Add(paramPro4);



                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);
                // Fills the table "arqpro", which the loop below reads by name.
                adapPro.Fill(resultSet, "arqpro");


                // With no match the list stays empty.
                if (resultSet.Tables["arqpro"].Rows.Count > 0)
                {

                    for (int i = 0; i < resultSet.Tables["arqpro"].Rows.Count; i++)
                    {

                        // Same field-by-field mapping and NULL handling as in GetArqPro: NULL
                        // numbers become 0, NULL text becomes an empty string, and a NULL DATACAD
                        // or DTALTEPR makes the call throw.
                        TabArqPro = new ArqPro
                        {
                            codigo = resultSet.Tables["arqpro"].Rows[i]["CODIGO"].ToString(),
                            diluido = resultSet.Tables["arqpro"].Rows[i]["DILUIDO"].ToString(),
                            origem = resultSet.Tables["arqpro"].Rows[i]["ORIGEM"].ToString(),
                            descricao = resultSet.Tables["arqpro"].Rows[i]["DESCRICAO"].ToString(),
                            densidade = float.Parse(resultSet.Tables["arqpro"].Rows[i]["DENSIDADE"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["DENSIDADE"].ToString()),
                            custo = float.Parse(resultSet.Tables["arqpro"].Rows[i]["CUSTO"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["CUSTO"].ToString()),
                            qtdest = float.Parse(resultSet.Tables["arqpro"].Rows[i]["QTDEST"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["QTDEST"].ToString()),
                            estmin = float.Parse(resultSet.Tables["arqpro"].Rows[i]["ESTMIN"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["ESTMIN"].ToString()),
                            setor = resultSet.Tables["arqpro"].Rows[i]["SETOR"].ToString(),
                            linha = resultSet.Tables["arqpro"].Rows[i]["LINHA"].ToString(),
                            tipo = resultSet.Tables["arqpro"].Rows[i]["TIPO"].ToString(),
                            cor = resultSet.Tables["arqpro"].Rows[i]["COR"].ToString(),
                            codbase = resultSet.Tables["arqpro"].Rows[i]["CODBASE"].ToString(),
                            estmax = float.Parse(resultSet.Tables["arqpro"].Rows[i]["ESTMAX"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["ESTMAX"].ToString()),
                            embcompra = resultSet.Tables["arqpro"].Rows[i]["EMBCOMPRA"].ToString(),
                            compra = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA"].ToString()),
                            ipi = float.Parse(resultSet.Tables["arqpro"].Rows[i]["IPI"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["IPI"].ToString()),
                            substituicao = float.Parse(resultSet.Tables["arqpro"].Rows[i]["SUBSTITUICAO"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["SUBSTITUICAO"].ToString()),
                            compra18 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA18"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA18"].ToString()),
                            compra3_6 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA3_6"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA3_6"].ToString()),
                            compra198 = float.Parse(resultSet.Tables["arqpro"].Rows[i]["COMPRA198"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["COMPRA198"].ToString()),
                            descesp = resultSet.Tables["arqpro"].Rows[i]["DESCESP"].ToString(),
                            prg = resultSet.Tables["arqpro"].Rows[i]["PRG"].ToString(),
                            ano = resultSet.Tables["arqpro"].Rows[i]["ANO"].ToString(),
                            oem = resultSet.Tables["arqpro"].Rows[i]["OEM"].ToString(),
                            montadora = resultSet.Tables["arqpro"].Rows[i]["MONTADORA"].ToString(),
                            tipoproduto = resultSet.Tables["arqpro"].Rows[i]["TIPOPRODUTO"].ToString(),
                            ncm = resultSet.Tables["arqpro"].Rows[i]["NCM"].ToString(),
                            obsform = resultSet.Tables["arqpro"].Rows[i]["OBSFORM"].ToString(),
                            datacad = DateTime.Parse(resultSet.Tables["arqpro"].Rows[i]["DATACAD"].ToString()),
                            dtaltepr = DateTime.Parse(resultSet.Tables["arqpro"].Rows[i]["DTALTEPR"].ToString()),
                            resulta1 = resultSet.Tables["arqpro"].Rows[i]["RESULTA1"].ToString(),
                            resulta2 = resultSet.Tables["arqpro"].Rows[i]["RESULTA2"].ToString(),
                            catalisa = resultSet.Tables["arqpro"].Rows[i]["CATALISA"].ToString(),
                            relmist = resultSet.Tables["arqpro"].Rows[i]["RELMIST"].ToString(),
                            diluente = resultSet.Tables["arqpro"].Rows[i]["DILUENTE"].ToString(),
                            diluicao = resultSet.Tables["arqpro"].Rows[i]["DILUICAO"].ToString(),
                            e_diluente = resultSet.Tables["arqpro"].Rows[i]["E_DILUENTE"].ToString(),
                            cod_master = resultSet.Tables["arqpro"].Rows[i]["COD_MASTER"].ToString(),
                            base_conversao = resultSet.Tables["arqpro"].Rows[i]["BASE_CONVERSAO"].ToString(),
                            converte_basemix = int.Parse(resultSet.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["CONVERTE_BASEMIX"].ToString()),
                            mva = int.Parse(resultSet.Tables["arqpro"].Rows[i]["MVA"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["MVA"].ToString()),
                            per_cobertura = float.Parse(resultSet.Tables["arqpro"].Rows[i]["PER_COBERTURA"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["PER_COBERTURA"].ToString()),
                            perdesconto = float.Parse(resultSet.Tables["arqpro"].Rows[i]["PERDESCONTO"] == DBNull.Value ? "0" : resultSet.Tables["arqpro"].Rows[i]["PERDESCONTO"].ToString()),
                            catalisa2 = resultSet.Tables["arqpro"].Rows[i]["CATALISA2"].ToString(),
                            relmist2 = resultSet.Tables["arqpro"].Rows[i]["RELMIST2"].ToString(),
                            grtrib0_9 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB0_9"].ToString(),
                            grtrib3_6 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB3_6"].ToString(),
                            grtrib18 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB18"].ToString(),
                            grtrib198 = resultSet.Tables["arqpro"].Rows[i]["GRTRIB198"].ToString(),
                            tipo_or0_9 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR0_9"].ToString(),
                            tipo_or3_6 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR3_6"].ToString(),
                            tipo_or18 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR18"].ToString(),
                            tipo_or198 = resultSet.Tables["arqpro"].Rows[i]["TIPO_OR198"].ToString(),
                            atualizar = resultSet.Tables["arqpro"].Rows[i]["ATUALIZAR"].ToString(),
                            checksum = resultSet.Tables["arqpro"].Rows[i]["CHECKSUM"].ToString(),
                            flag = resultSet.Tables["arqpro"].Rows[i]["FLAG"].ToString()
                        };
                        lstArq.Add(TabArqPro);
                    }
                }


            }
            catch (Exception ex)
            {
                // Wrapped with the same "gerARQPRO - > " prefix as the other methods.
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                // Closes the connection on both success and failure paths.
                sqlCon.Close();
            }

            sqlCon.Dispose();

            return lstArq;


        }
        #endregion "gerARQPROESPEC"

        /// <summary>
        /// Returns the ARQPRO rows as a raw DataSet with one table, "arqpro", limited to ORIGEM
        /// 'FMM' and DTALTEPR on or after sData, sorted by DTALTEPR; no column conversion is done,
        /// so NULLs stay as DBNull for the caller to handle.
        /// </summary>
        public DataSet GetArqProDS(string sData)
        {

            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            // The origin is fixed in the SQL text, unlike GetArqPro, which takes it as a
            // parameter.
            String selectCommand = "select * from ARQPRO where ORIGEM = 'FMM' and DTALTEPR >= @data ORDER BY DTALTEPR ";

            FbConnection sqlCon = new FbConnection(connTinto);

            
            DataSet resultSet = new DataSet();

            // Checked under the item key "ARQPRODS"; when false, the returned DataSet has no
            // tables at all, so a caller must check Tables.Contains("arqpro") before reading it.
            if (!getAtualizaSisColor("ARQPRODS"))
            {
                sqlCon.Close();
                sqlCon.Dispose();
                return resultSet;
            }

            try
            {

                sqlCon.Open();


                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

                FbParameter paramPro = new FbParameter("@data", FbDbType.Date)
                {
                    Value = sData
                };

                sqlComPro.Parameters.Add(paramPro);
                 

                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);
                // After this fill the DataSet holds the "arqpro" table even when no row matches,
                // so an empty table and a switched-off item can be told apart.
                adapPro.Fill(resultSet, "arqpro");

            }
            catch (Exception ex)
            {
                // Failures are wrapped the same way as in the list methods.
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                sqlCon.Close();
            }

            sqlCon.Dispose();

            return resultSet;


        }

        /// <summary>
        /// Returns the latest DTALTEPR over the whole ARQPRO table, with no origin filter and no
        /// update-schedule check, for example to pass back as the sData of a later GetArqPro or
        /// GetArqProDS call.
        /// </summary>
        public DateTime GetArqProDataMax()
        {

            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            String selectCommand = "select MAX(DTALTEPR) as UltimaData from ARQPRO  ";

            FbConnection sqlCon = new FbConnection(connTinto);


            DataSet resultSet = new DataSet();
            // Starts as default(DateTime), which is DateTime.MinValue; that value is returned when
            // the table is empty.
            DateTime UltimaData = new DateTime();
             

            try
            {

                sqlCon.Open();


                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

               
                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);
                adapPro.Fill(resultSet, "arqpro");


                // An aggregate query returns one row even on an empty table, with MAX giving NULL,
                // so the DBNull test is what catches the empty case.
                if (resultSet.Tables["arqpro"].Rows.Count > 0 && resultSet.Tables["arqpro"].Rows[0]["UltimaData"] != DBNull.Value)
                  {

                    // The value is turned into text and parsed back, both under the current
                    // culture, so the round trip stays in one format.
                    UltimaData = DateTime.Parse(resultSet.Tables["arqpro"].Rows[0]["UltimaData"].ToString());

                }

            }
            catch (Exception ex)
            {
                // Wrapped like the other methods; the connection is closed below in either case.
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                sqlCon.Close();
            }

            sqlCon.Dispose();

            return UltimaData;


        }

        #region "gerArqProCheckSum"
        /// <summary>
        /// Looks up one product by CODIGO, DILUIDO, ORIGEM and PRG and, if found, returns its keys
        /// with a checksum computed from its composition rows in ARQEPR. When no product matches,
        /// the returned ArqProCheckSum has none of these fields set. Only the first matching row is
        /// used.
        /// </summary>
        public ArqProCheckSum GetArqProCheckSum(string sCodigo, string sDiluido, string sOrigem, string sPRG, String sCheckSum)
        {

            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            // First of two queries; the second, on ARQEPR, is built only after this one finds a
            // row.
            String selectCommand = "select * from ARQPRO where CODIGO = @codigo and DILUIDO = @diluido and ORIGEM = @origem and PRG = @prg ";


            String sCheckAll = "";

            String sCheck;

            decimal quant;


            FbConnection sqlCon = new FbConnection(connTinto);


            DataSet resultSet = new DataSet();
            DataSet resultChecksum = new DataSet();

            // Created before the query so the same object is returned whether or not a row is
            // found.
            ArqProCheckSum TabArqPro = new ArqProCheckSum();
            try
            {

                sqlCon.Open();


                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

                FbParameter paramPro = new FbParameter("@codigo", FbDbType.VarChar)
                {
                    Value = sCodigo
                };

                FbParameter paramPro2 = new FbParameter("@diluido", FbDbType.VarChar)
                {
                    Value = sDiluido
                };

                FbParameter paramPro3 = new FbParameter("@origem", FbDbType.VarChar)
                {
                    Value = sOrigem
                };

                FbParameter paramPro4 = new FbParameter("@prg", FbDbType.VarChar)
                {
                    Value = sPRG
                };

                sqlComPro.Parameters.Add(paramPro);
                sqlComPro.Parameters.Add(paramPro2);
                sqlComPro.Parameters.Add(paramPro3);
                sqlComPro.Parameters.Add(paramPro4);



                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);
                FbDataAdapter adapCheckSum = new FbDataAdapter(sqlComPro);

                adapPro.Fill(resultSet, "arqpro");


                
                // Without a product row nothing else runs, so no checksum is computed and the
                // object comes back with its fields unset.
                if (resultSet.Tables["arqpro"].Rows.Count > 0)
                {
                    // The keys are copied from the database row, and the composition query below
                    // uses these copies rather than the caller's arguments.
                    TabArqPro.codigo = resultSet.Tables["arqpro"].Rows[0]["CODIGO"].ToString();
                    TabArqPro.diluido = resultSet.Tables["arqpro"].Rows[0]["DILUIDO"].ToString();
                    TabArqPro.origem = resultSet.Tables["arqpro"].Rows[0]["ORIGEM"].ToString();
                    TabArqPro.prg = resultSet.Tables["arqpro"].Rows[0]["PRG"].ToString();


                    // Sorting by CODMAT and then SEQ fixes the order in which rows are joined into
                    // the hashed text, so the same composition always yields the same checksum.
                    selectCommand = " select CODMAT, QUANT from ARQEPR where CODPRO = @CODIGO and DILUIDO = @DILUIDO ";
                    selectCommand += " and ORIGEM = @ORIGEM and PRG = @PRG ";
                    selectCommand += " order by CODMAT, SEQ";


                    // Reuses the connection opened above, which stays open until the finally
                    // block, so this query must run inside the try.
                    sqlComPro = new FbCommand(selectCommand, sqlCon)
                    {
                        CommandTimeout = 120
                    };

                    paramPro = new FbParameter("@CODIGO", FbDbType.VarChar)
                    {
                        Value = TabArqPro.codigo
                    };

                    paramPro2 = new FbParameter("@DILUIDO", FbDbType.VarChar)
                    {
                        Value = TabArqPro.diluido
                    };

                    paramPro3 = new FbParameter("@ORIGEM", FbDbType.VarChar)
                    {
                        Value = TabArqPro.origem
                    };

                    paramPro4 = new FbParameter("@PRG", FbDbType.VarChar)
                    {
                        Value = TabArqPro.prg
                    };

                    sqlComPro.Parameters.Add(paramPro);
                    sqlComPro.Parameters.Add(paramPro2);
                    sqlComPro.Parameters.Add(paramPro3);
                    sqlComPro.Parameters.Add(paramPro4);

                    adapCheckSum = new FbDataAdapter(sqlComPro);
                    resultChecksum = new DataSet();

                    // The MD5 instance is created here and handed to GetMd5Hash, which does the
                    // hashing.
                    MD5 md5Hash = MD5.Create();

                    adapCheckSum.Fill(resultChecksum, "checkSum");
                   

                    if (resultChecksum.Tables["checkSum"].Rows.Count > 0)
                    {
                        // Reset so the text holds only this product's composition.
                        sCheckAll = "";
                        for (int i = 0; i < resultChecksum.Tables["checkSum"].Rows.Count; i++)
                        {
                            // QUANT is cast straight to decimal, so a NULL or a column of another
                            // type throws and the whole call fails through the catch.
                            quant = (decimal)resultChecksum.Tables["checkSum"].Rows[i]["QUANT"];

                            // Each row gives CODMAT followed by QUANT written with exactly four
                            // decimals under the invariant culture, so the text never depends on
                            // the server's locale. Example: CODMAT "A12" with QUANT 1.5 gives
                            // "A121.5000".
                            sCheck = resultChecksum.Tables["checkSum"].Rows[i]["CODMAT"] + String.Format(CultureInfo.InvariantCulture, "{0:0.0000}", quant);
                            // Removes every dot, including any inside CODMAT, so the example above
                            // becomes "A1215000".
                            sCheck = sCheck.Replace(".", "");
                            // Pieces are joined without a separator, in the order set by the ORDER
                            // BY.
                            sCheckAll += sCheck;
                        }
                    }


                    // Runs even when ARQEPR has no rows for the product, so such a product still
                    // gets a 32-character hash, made from empty input.
                    sCheckAll = GetMd5Hash(md5Hash, sCheckAll);

                    // The computed hash replaces the checksum field; no value is read from
                    // ARQPRO's CHECKSUM column here.
                    TabArqPro.checksum = sCheckAll;

                }


            }
            catch (Exception ex)
            {
                // Errors from either query, the cast or the hashing are wrapped the same way as in
                // the other methods.
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                sqlCon.Close();
            }

            sqlCon.Dispose();

            return TabArqPro;


        }
        #endregion "gerArqProCheckSum"

        #region "gerArqProCheckSumAll"
        /// <summary>
        /// Returns one page of ARQPRO keys with their stored CHECKSUM column, for ORIGEM 'FMM'
        /// products that have at least one ARQEPR row. The checksum is returned as stored, whereas
        /// GetArqProCheckSum computes one from ARQEPR. There is no update-schedule check.
        /// </summary>
        public List<ArqProCheckSum> GetArqProCheckSumAll(int iInicial, int iFinal)
        {

            String connTinto = ConfigurationManager.ConnectionStrings["TINTO_TESTE"].ConnectionString;
            String selectCommand = "select CODIGO, DILUIDO, ORIGEM, PRG, CHECKSUM from ARQPRO ";
            // The EXISTS test matches ARQEPR only on CODPRO equal to CODIGO, not on DILUIDO,
            // ORIGEM or PRG as the composition query in GetArqProCheckSum does. Firebird's ROWS m
            // TO n is 1-based and inclusive, so iInicial 1 and iFinal 100 give the first 100 rows
            // and 101 to 200 give the next page; the ORDER BY keeps pages in a fixed order while
            // the data is unchanged.
            selectCommand += " where exists( select 1 from ARQEPR where ARQPRO.CODIGO = ARQEPR.CODPRO) and  ARQPRO.ORIGEM = 'FMM' order by ARQPRO.CODIGO, ARQPRO.DILUIDO rows @INICIO to @FIM ";




            FbConnection sqlCon = new FbConnection(connTinto);


            DataSet resultSet = new DataSet();

            List<ArqProCheckSum> lstCheckSum = new List<ArqProCheckSum>();

            ArqProCheckSum TabArqPro = new ArqProCheckSum();
            try
            {

                sqlCon.Open();


                FbCommand sqlComPro = new FbCommand(selectCommand, sqlCon)
                {
                    CommandTimeout = 120
                };

                // Both bounds are sent as integers; values are passed through without a range
                // check, so the caller picks the page size.
                FbParameter paramPro = new FbParameter("@INICIO", FbDbType.Integer)
                {
                    Value = iInicial
                };

                FbParameter paramPro2 = new FbParameter("@FIM", FbDbType.Integer)
                {
                    Value = iFinal
                };


                sqlComPro.Parameters.Add(paramPro);
                sqlComPro.Parameters.Add(paramPro2);



                FbDataAdapter adapPro = new FbDataAdapter(sqlComPro);

                adapPro.Fill(resultSet, "arqpro");



                // An empty page, for example one past the last row, returns an empty list.
                if (resultSet.Tables["arqpro"].Rows.Count > 0)
                {
                    for(int i = 0; i < resultSet.Tables["arqpro"].Rows.Count; i++)
                    {
                        // Only the five selected columns are mapped, and text NULLs, including a
                        // NULL CHECKSUM, become empty strings.
                        TabArqPro = new ArqProCheckSum
                        {
                            codigo = resultSet.Tables["arqpro"].Rows[i]["CODIGO"].ToString(),
                            diluido = resultSet.Tables["arqpro"].Rows[i]["DILUIDO"].ToString(),
                            origem = resultSet.Tables["arqpro"].Rows[i]["ORIGEM"].ToString(),
                            prg = resultSet.Tables["arqpro"].Rows[i]["PRG"].ToString(),
                    checksum = resultSet.Tables["arqpro"].Rows[i]["CHECKSUM"].ToString()

                };
                        lstCheckSum.Add(TabArqPro);
                    }
                    
                }


            }
            catch (Exception ex)
            {
                // Wrapped like the other methods; no partial page is returned on failure.
                throw new Exception("gerARQPRO - > " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                sqlCon.Close();
            }

            sqlCon.Dispose();

            return lstCheckSum;


        }
        #endregion "gerArqProCheckSumAll"


        /// <summary>
        /// Returns a new, empty ArqPro without touching any database, so callers get the record
        /// shape with no data.
        /// </summary>
        public ArqPro GetClsArqPro()
        {
            return new ArqPro();
        }

        /// <summary>
        /// Encodes the input as UTF-8, hashes it with the given MD5 instance into 16 bytes, and
        /// writes each byte as two lowercase hex digits, giving a 32-character string; for example
        /// the byte 0x0A is written as "0a".
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            // The "x2" format pads single-digit bytes with a leading zero, which keeps every hash
            // exactly 32 characters long.
            for (int i = 0; i < data.Length; i++)
                sBuilder.Append(data[i].ToString("x2"));

            return sBuilder.ToString();
        }
    }
}
