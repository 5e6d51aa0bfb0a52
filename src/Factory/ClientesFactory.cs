/*
 * Reads and writes client records and per-machine access records in a Firebird database, using the
 * connection string from clsFuncoes.bancoControleAcessos. Each database method builds its own
 * connection and shares no state with the others. Clients are found by their CHAVE key in
 * CLIENTES. Access rows in CLIENTES_ACESSOS are keyed by CHAVE plus ID_LOCAL. Several updates
 * refill a DataTable through an FbDataAdapter, edit its first row and call Update, so the
 * adapter's hand-built UpdateCommand decides which columns reach the database. GetVerIntegridade
 * calls SetVerIntegridade to clear the flag it has just reported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using System.IO;
using wsTintometrico.Interface;

namespace wsTintometrico.Factory
{
	/// <summary>
	/// Implements iClientes. It holds no instance fields, so each call is independent of any
	/// earlier call on the same instance.
	/// </summary>
	public class ClientesFactory : iClientes
	{
		public static string CLI = "CLIENTE";
		public static string ACE = "ACESSO";

		public ClientesFactory()
		{
		}

		/// <summary>
		/// Returns a list holding at most one client: the first row whose CHAVE equals sChave, or
		/// an empty list when none matches. Database and other errors are appended to error.log and
		/// rethrown, and the connection is closed in finally on every path.
		/// </summary>
		public List<clsClientes> getCliente(string sChave)
		{
			List<clsClientes> aClienteRetorno = new List<clsClientes>();
			string sSql = "";
			string sConexao = "";
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;


			clsClientes oCliente = new clsClientes();

			// COALESCE replaces nulls in the wrapped columns with 0 on the server. NOME, CNPJ,
			// TELEFONE, IDPAIS, EMPRESA, CHAVE and the date and time columns are not wrapped, and
			// the casts below expect them to hold values.
			sSql = " select IDCLIENTE, NOME, CNPJ, TELEFONE, COALESCE(EMAIL1, 0) as EMAIL1, COALESCE(EMAIL2, 0) as EMAIL2, ";
			sSql = sSql + " COALESCE(IDCIDADE, 0) as IDCIDADE, IDPAIS, EMPRESA, CHAVE, ";
			sSql = sSql + " DATACADASTRO, HORACADASTRO, ";
			sSql = sSql + " DATAULTIMOACESSO, HORAULTIMOACESSO, COALESCE(OBS, 0) as OBS, COALESCE(VERSAOBANCO, 0) as VERSAOBANCO, ";
			sSql = sSql + " COALESCE(VERSAOAPP, 0) as VERSAOAPP, COALESCE(VERSAOTIN, 0) as VERSAOTIN, ATUALIZADO ";
			sSql = sSql + " from clientes ";
			sSql = sSql + " where CHAVE = @chave ";


			// The connection is created here but opened inside the try, so a failure to open is
			// also logged and still reaches the finally block.
			FbConnection oCon = new FbConnection(sConexao);

			DataSet dsRetorno = new DataSet();

			try
			{
				oCon.Open();
				FbCommand cmd = new FbCommand(sSql, oCon);

				cmd.CommandTimeout = 120;
				FbParameter pchave = new FbParameter("@chave", FbDbType.VarChar);
				pchave.Value = sChave;
				cmd.Parameters.Add(pchave);

				FbDataAdapter da = new FbDataAdapter(cmd);
				da.Fill(dsRetorno, "clientes");

				// Only Rows[0] is mapped. If several clients shared a key, the others would be
				// ignored.
				if (dsRetorno.Tables["clientes"].Rows.Count > 0)
				{


					// Each direct cast needs the boxed value to be exactly that type. A DBNull or
					// a different numeric type throws InvalidCastException, which the generic
					// catch logs and rethrows.
					oCliente.IDCLIENTE = (int)dsRetorno.Tables["clientes"].Rows[0]["IDCLIENTE"];
					oCliente.NOME = (String)dsRetorno.Tables["clientes"].Rows[0]["NOME"];
					oCliente.CNPJ = (String)dsRetorno.Tables["clientes"].Rows[0]["CNPJ"];
					oCliente.TELEFONE = (String)dsRetorno.Tables["clientes"].Rows[0]["TELEFONE"];
					oCliente.EMAIL1 = (String)dsRetorno.Tables["clientes"].Rows[0]["EMAIL1"];
					oCliente.EMAIL2 = (String)dsRetorno.Tables["clientes"].Rows[0]["EMAIL2"];
					oCliente.IDCIDADE = (int)dsRetorno.Tables["clientes"].Rows[0]["IDCIDADE"];
					oCliente.IDPAIS = (int)dsRetorno.Tables["clientes"].Rows[0]["IDPAIS"];
					oCliente.EMPRESA = (String)dsRetorno.Tables["clientes"].Rows[0]["EMPRESA"];
					oCliente.CHAVE = (String)dsRetorno.Tables["clientes"].Rows[0]["CHAVE"];
					oCliente.DATACADASTRO = (DateTime)dsRetorno.Tables["clientes"].Rows[0]["DATACADASTRO"];
					oCliente.HORACADASTRO = (TimeSpan)dsRetorno.Tables["clientes"].Rows[0]["HORACADASTRO"];
					oCliente.DATAULTIMOACESSO = (DateTime)dsRetorno.Tables["clientes"].Rows[0]["DATAULTIMOACESSO"];
					oCliente.HORAULTIMOACESSO = (TimeSpan)dsRetorno.Tables["clientes"].Rows[0]["HORAULTIMOACESSO"];
					oCliente.OBS = (string)dsRetorno.Tables["clientes"].Rows[0]["OBS"];
					oCliente.VERSAOBANCO = (String)dsRetorno.Tables["clientes"].Rows[0]["VERSAOBANCO"];
					oCliente.VERSAOAPP = (String)dsRetorno.Tables["clientes"].Rows[0]["VERSAOAPP"];
					oCliente.VERSAOTIN = (String)dsRetorno.Tables["clientes"].Rows[0]["VERSAOTIN"];
					// Convert.ToInt16 converts any numeric value that fits in a short, unlike the
					// unboxing casts above.
					oCliente.ATUALIZADO = Convert.ToInt16(dsRetorno.Tables["clientes"].Rows[0]["ATUALIZADO"]);

					aClienteRetorno.Add(oCliente);
				}


			}
			catch (FbException sqlEx)
			{
				// File.AppendText resolves the relative name against the process's current
				// directory and creates the file if it is absent.
				using (StreamWriter w = File.AppendText("error.log"))
				{
					w.WriteLine("<-------- SQLException -------->");
					w.WriteLine(sqlEx.StackTrace);
					w.WriteLine(sqlEx.Message);
				}
				// throw; rethrows the same exception with its stack trace intact, so callers still
				// see the failure after it is logged.
				throw;
			}
			catch (Exception ex)
			{
				// Non-Firebird failures, such as a cast error from the mapping above, are logged
				// under the same header and rethrown.
				using (StreamWriter w = File.AppendText("error.log"))
				{
					w.WriteLine("<-------- SQLException -------->");
					w.WriteLine(ex.StackTrace);
					w.WriteLine(ex.Message);
				}
				throw;
			}
			finally
			{
				// Runs after success and after a rethrow, so the connection is released on every
				// path out of the try.
				if (oCon.State == ConnectionState.Open)
				{
					oCon.Close();
				}
				oCon.Dispose();
			}

			return aClienteRetorno;
		}

		/// <summary>
		/// Records an access by machine sIdHD for client key sChave. It returns false when no
		/// client has that key. Otherwise it updates the matching CLIENTES_ACESSOS row or inserts a
		/// new one, stamps the access date, time and versions onto CLIENTES, and returns true.
		/// sHora goes through TimeSpan.Parse, so "14:30:05" becomes 14h 30m 05s. Text that does not
		/// parse throws, and the exception is logged and rethrown. sIdHD must not be null because
		/// it is trimmed.
		/// </summary>
		public bool setAcessos(string sChave, string sIdHD, string sLocal, string sData, string sHora)
		{
			string sSql = "";
			string sConexao = "";
			clsFuncoes oFuncoes = new clsFuncoes();
			bool bRetorno = false;

			sConexao = oFuncoes.bancoControleAcessos;

			// This query only checks that a client with the key exists and supplies IDCLIENTE and
			// CHAVE to the insert branch.
			sSql = " select IDCLIENTE, NOME, CNPJ, TELEFONE, EMAIL1, EMAIL2, IDCIDADE, IDPAIS, EMPRESA, CHAVE, ";
			sSql = sSql + " DATACADASTRO, HORACADASTRO, ";
			sSql = sSql + " DATAULTIMOACESSO, HORAULTIMOACESSO, OBS, VERSAOBANCO, VERSAOAPP, VERSAOTIN, ATUALIZADO ";
			sSql = sSql + " from clientes ";
			sSql = sSql + " where CHAVE = @chave ";

			FbConnection oCon = new FbConnection(sConexao);

			DataSet dsCliente = new DataSet();
			DataSet dsRetorno = new DataSet();
			try
			{

				oCon.Open();
				FbCommand cmd = new FbCommand(sSql, oCon);

				cmd.CommandTimeout = 120;
				FbParameter pChave = new FbParameter("@chave", FbDbType.VarChar);
				pChave.Value = sChave;
				cmd.Parameters.Add(pChave);

				FbDataAdapter da = new FbDataAdapter(cmd);
				da.Fill(dsCliente, "clientes");


				// The access table is touched only when the key belongs to an existing client.
				// Otherwise the method falls through to false.
				if (dsCliente.Tables["clientes"].Rows.Count > 0)
				{

					sSql = " select ID_CLIENTE, CHAVE, ID_LOCAL, NOME_LOCAL, DATA_CADASTRO, HORA_CADASTRO, DATA_ACESSO, ";
					sSql = sSql + " HORA_ACESSO, VERSAO_SISCOLOR, VERSAO_TINTOMETRICO, VERSAO_BANCO ";
					sSql = sSql + " from clientes_acessos ";
					sSql = sSql + " where CHAVE = @chave ";
					// With a blank sIdHD the ID_LOCAL filter is dropped, so every access row of
					// the key is selected and the update branch acts on the first of them.
					if (sIdHD.Trim() != "")
					{
						sSql = sSql + " and ID_LOCAL = @idLocal ";
					}
					cmd = new FbCommand(sSql, oCon);

					cmd.CommandTimeout = 120;
					pChave = new FbParameter("@chave", FbDbType.VarChar);
					pChave.Value = sChave;
					cmd.Parameters.Add(pChave);


					if (sIdHD.Trim() != "")
					{
						FbParameter pIdLocal = new FbParameter("@idLocal", FbDbType.VarChar);
						pIdLocal.Value = sIdHD;
						cmd.Parameters.Add(pIdLocal);
					}

					da = new FbDataAdapter(cmd);
					// The builder attached here lets the adapter derive the INSERT for the else
					// branch from this single-table SELECT.
					FbCommandBuilder cb = new FbCommandBuilder(da);
					da.Fill(dsRetorno, "acessos");

					// A returned row means this machine already has an access record for the key.
					if (dsRetorno.Tables["acessos"].Rows.Count > 0)
					{

						da.UpdateCommand = oCon.CreateCommand();
						da.UpdateCommand.CommandText = (" UPDATE CLIENTES_ACESSOS " +
														" SET NOME_LOCAL = @nomeLocal, " +
														" DATA_ACESSO = @dataAcesso, " +
														" HORA_ACESSO = @horaAcesso " +
														" WHERE ID_CLIENTE = @idCliente " +
														" AND CHAVE = @chave and ID_LOCAL = @idLocal ");

						da.UpdateCommand.Parameters.Add("@chave", FbDbType.VarChar, 150, "CHAVE");
						// @idLocal reads the row's original ID_LOCAL, so the WHERE clause finds
						// the stored row even though ID_LOCAL is overwritten with sIdHD before
						// Update. The other parameters read current values.
						da.UpdateCommand.Parameters.Add("@idLocal", FbDbType.VarChar, 30, "ID_LOCAL").SourceVersion = DataRowVersion.Original;
						da.UpdateCommand.Parameters.Add("@idCliente", FbDbType.Integer, 0, "ID_CLIENTE");
						da.UpdateCommand.Parameters.Add("@nomeLocal", FbDbType.VarChar, 30, "NOME_LOCAL");
						da.UpdateCommand.Parameters.Add("@dataAcesso", FbDbType.Date, 0, "DATA_ACESSO");
						da.UpdateCommand.Parameters.Add("@horaAcesso", FbDbType.Time, 0, "HORA_ACESSO");

						DataTable tblPendentesCli = new DataTable();
						// Refills a separate table with the same query so its first row starts
						// Unchanged. Editing it marks it Modified, which makes da.Update run the
						// UpdateCommand for that single row.
						da.Fill(tblPendentesCli);

						DataRow rowPendentes = tblPendentesCli.Rows[0];
						rowPendentes["CHAVE"] = sChave;
						rowPendentes["ID_LOCAL"] = sIdHD;
						// ID_CLIENTE is copied from the access row already read, so the
						// UpdateCommand's ID_CLIENTE condition matches the stored value.
						rowPendentes["ID_CLIENTE"] = dsRetorno.Tables["acessos"].Rows[0]["ID_CLIENTE"];
						rowPendentes["NOME_LOCAL"] = sLocal;
						rowPendentes["DATA_ACESSO"] = DateTime.Parse(sData);
						rowPendentes["HORA_ACESSO"] = TimeSpan.Parse(sHora);

						da.Update(tblPendentesCli);

						// Copies the access date and time to CLIENTES. The three version columns
						// come from the access row as it was read before this update.
						sSql = " UPDATE CLIENTES ";
						sSql = sSql + " SET DATAULTIMOACESSO = @dataAcesso, ";
						sSql = sSql + " HORAULTIMOACESSO = @horaAcesso,  ";
						sSql = sSql + " VERSAOAPP = @app, VERSAOTIN = @tin, VERSAOBANCO = @banco";
						sSql = sSql + " WHERE IDCLIENTE = @idCliente ";
						sSql = sSql + " AND CHAVE = @chave ";

						cmd = new FbCommand(sSql, oCon);

						cmd.CommandTimeout = 120;
						FbParameter pChaveC = new FbParameter("@chave", FbDbType.VarChar, 150)
						{
							Value = sChave
						};
						FbParameter pIDC = new FbParameter("@idCliente", FbDbType.Integer, 0)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["ID_CLIENTE"]
						};
						FbParameter pDataAcessoC = new FbParameter("@dataAcesso", FbDbType.Date, 0)
						{
							Value = DateTime.Parse(sData)
						};
						FbParameter pHoraAcessoC = new FbParameter("@horaAcesso", FbDbType.Time, 0)
						{
							Value = TimeSpan.Parse(sHora)
						};
						FbParameter pVerAppC = new FbParameter("@app", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_SISCOLOR"]
						};
						FbParameter pVerTinC = new FbParameter("@tin", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_TINTOMETRICO"]
						};
						FbParameter pVerBanC = new FbParameter("@banco", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_BANCO"]
						};
						cmd.Parameters.Add(pChaveC);
						cmd.Parameters.Add(pIDC);
						cmd.Parameters.Add(pDataAcessoC);
						cmd.Parameters.Add(pHoraAcessoC);
						cmd.Parameters.Add(pVerAppC);
						cmd.Parameters.Add(pVerTinC);
						cmd.Parameters.Add(pVerBanC);

						cmd.ExecuteNonQuery();

						bRetorno = true;

					}
					else
					{
						//FAZ O INSERT NO BANCO
						DataRow oRow = dsRetorno.Tables["acessos"].NewRow();
						// Fills every selected column of the new access row. The version columns
						// start as empty strings, and the registration date and time come from the
						// clock of the machine running this code.
						oRow.BeginEdit();

						oRow["ID_CLIENTE"] = dsCliente.Tables["clientes"].Rows[0]["IDCLIENTE"];
						oRow["CHAVE"] = dsCliente.Tables["clientes"].Rows[0]["CHAVE"];
						oRow["ID_LOCAL"] = sIdHD;
						oRow["NOME_LOCAL"] = sLocal;
						oRow["DATA_CADASTRO"] = DateTime.Now;
						oRow["HORA_CADASTRO"] = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
						oRow["DATA_ACESSO"] = DateTime.Parse(sData);
						oRow["HORA_ACESSO"] = TimeSpan.Parse(sHora);
						oRow["VERSAO_SISCOLOR"] = "";
						oRow["VERSAO_TINTOMETRICO"] = "";
						oRow["VERSAO_BANCO"] = "";
						oRow.EndEdit();

						// Adding the row gives it Added state, so da.Update sends the INSERT
						// generated by the command builder.
						dsRetorno.Tables["acessos"].Rows.Add(oRow);
						String x = cb.GetInsertCommand().CommandText;
						da.Update(dsRetorno, "acessos");

						// Rows[0] is now the row just added, because the select returned none.
						// CLIENTES therefore receives that row's ID_CLIENTE and its empty version
						// strings.
						sSql = " UPDATE CLIENTES ";
						sSql = sSql + " SET DATAULTIMOACESSO = @dataAcesso, ";
						sSql = sSql + " HORAULTIMOACESSO = @horaAcesso,  ";
						sSql = sSql + " VERSAOAPP = @app, VERSAOTIN = @tin, VERSAOBANCO = @banco";
						sSql = sSql + " WHERE IDCLIENTE = @idCliente ";
						sSql = sSql + " AND CHAVE = @chave ";

						cmd = new FbCommand(sSql, oCon);

						cmd.CommandTimeout = 120;
						FbParameter pChaveC = new FbParameter("@chave", FbDbType.VarChar, 150)
						{
							Value = sChave
						};
						FbParameter pIDC = new FbParameter("@idCliente", FbDbType.Integer, 0)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["ID_CLIENTE"]
						};
						FbParameter pDataAcessoC = new FbParameter("@dataAcesso", FbDbType.Date, 0)
						{
							Value = DateTime.Parse(sData)
						};
						FbParameter pHoraAcessoC = new FbParameter("@horaAcesso", FbDbType.Time, 0)
						{
							Value = TimeSpan.Parse(sHora)
						};
						FbParameter pVerAppC = new FbParameter("@app", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_SISCOLOR"]
						};
						FbParameter pVerTinC = new FbParameter("@tin", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_TINTOMETRICO"]
						};
						FbParameter pVerBanC = new FbParameter("@banco", FbDbType.VarChar, 10)
						{
							Value = dsRetorno.Tables["acessos"].Rows[0]["VERSAO_BANCO"]
						};
						cmd.Parameters.Add(pChaveC);
						cmd.Parameters.Add(pIDC);
						cmd.Parameters.Add(pDataAcessoC);
						cmd.Parameters.Add(pHoraAcessoC);
						cmd.Parameters.Add(pVerAppC);
						cmd.Parameters.Add(pVerTinC);
						cmd.Parameters.Add(pVerBanC);

						cmd.ExecuteNonQuery();

						cmd.ExecuteNonQuery();

						bRetorno = true;
					}



				}
				else
				{
					bRetorno = false;
				}
			}

			catch (FbException sqlEx)
			{
				using (StreamWriter w = File.AppendText("error.log"))
				{
					w.WriteLine("<-------- SQLException -------->");
					w.WriteLine(sqlEx.StackTrace);
					w.WriteLine(sqlEx.Message);
				}
				throw;
			}
			catch (Exception ex)
			{
				using (StreamWriter w = File.AppendText("error.log"))
				{
					w.WriteLine("<-------- SQLException -------->");
					w.WriteLine(ex.StackTrace);
					w.WriteLine(ex.Message);
				}
				throw;
			}
			finally
			{
				if (oCon.State == ConnectionState.Open)
				{
					oCon.Close();
				}
				oCon.Dispose();
			}

			return bRetorno;
		}

		/// <summary>
		/// Updates the version columns of one access row for key sChave and machine sIdHD,
		/// returning true if a matching row existed and false otherwise. No Open call is made: the
		/// adapter's Fill and Update open the closed connection themselves and close it again, so
		/// the state check before Dispose normally finds it closed.
		/// </summary>
		public bool setVersao(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco)
		{
			string sConexao = "";
			string sSql = "";
			bool bRetorno = false;
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;

			sSql = " select ID_CLIENTE, CHAVE, ID_LOCAL, NOME_LOCAL, DATA_CADASTRO, HORA_CADASTRO, DATA_ACESSO, ";
			sSql = sSql + " HORA_ACESSO, VERSAO_SISCOLOR, VERSAO_TINTOMETRICO, VERSAO_BANCO ";
			sSql = sSql + " from clientes_acessos ";
			sSql = sSql + " where CHAVE = @chave ";
			// As in setAcessos, a blank sIdHD selects every access row of the key.
			if (sIdHD.Trim() != "")
			{
				sSql = sSql + " and ID_LOCAL = @idLocal ";
			}

			FbConnection oCon = new FbConnection(sConexao);

			FbCommand cmd = new FbCommand(sSql, oCon);

			cmd.CommandTimeout = 120;
			var pChaveC = new FbParameter("@chave", FbDbType.VarChar)
			{
				Value = sChave
			};
			cmd.Parameters.Add(pChaveC);


			if (sIdHD.Trim() != "")
			{
				FbParameter pIdLocal = new FbParameter("@idLocal", FbDbType.VarChar)
				{
					Value = sIdHD
				};
				cmd.Parameters.Add(pIdLocal);
			}
			FbDataAdapter da = new FbDataAdapter(cmd);
			FbCommandBuilder cb = new FbCommandBuilder(da);

			DataSet dsRetorno = new DataSet();
			da.Fill(dsRetorno, "acessos");

			// With no matching access row nothing is written and false is returned. This method
			// never inserts.
			if (dsRetorno.Tables["acessos"].Rows.Count > 0)
			{

				da.UpdateCommand = oCon.CreateCommand();
				// VERSAO_SISCOLOR is always written. VERSAO_TINTOMETRICO and VERSAO_BANCO join the
				// SET list only when their arguments are non-empty, so passing "" keeps the stored
				// value even though the row's column is set to "" below.
				string sSqlUpdate = " UPDATE CLIENTES_ACESSOS " +
								" SET VERSAO_SISCOLOR = @siscolor ";
				da.UpdateCommand.Parameters.Add("@siscolor", FbDbType.VarChar, 30, "VERSAO_SISCOLOR");
				if (sTintometrico != "")
				{
					sSqlUpdate = sSqlUpdate + ", VERSAO_TINTOMETRICO = @tintometrico ";
					da.UpdateCommand.Parameters.Add("@tintometrico", FbDbType.VarChar, 30, "VERSAO_TINTOMETRICO");
				}
				if (sBanco != "")
				{
					sSqlUpdate = sSqlUpdate + ", VERSAO_BANCO = @banco ";
					da.UpdateCommand.Parameters.Add("@banco", FbDbType.VarChar, 30, "VERSAO_BANCO");
				}

				sSqlUpdate = sSqlUpdate + " WHERE CHAVE = @chave AND ID_LOCAL = @idLocal  ";

				// Original version again, so the WHERE clause uses the stored ID_LOCAL rather than
				// the value assigned from sIdHD.
				da.UpdateCommand.Parameters.Add("@idLocal", FbDbType.VarChar, 30, "ID_LOCAL").SourceVersion = DataRowVersion.Original;
				da.UpdateCommand.Parameters.Add("@chave", FbDbType.VarChar, 150, "CHAVE");

				da.UpdateCommand.CommandText = sSqlUpdate;

				DataTable tblPendentesCli = new DataTable();
				// The refilled row starts Unchanged, and the assignments below make it Modified so
				// Update sends one UPDATE.
				da.Fill(tblPendentesCli);

				// With a blank sIdHD, Rows[0] is the first access row of the key. Its original
				// ID_LOCAL locates it, and the blank value is never stored because ID_LOCAL is not
				// in the SET list.
				DataRow rowPendentes = tblPendentesCli.Rows[0];
				rowPendentes["CHAVE"] = sChave;
				rowPendentes["ID_LOCAL"] = sIdHD;
				rowPendentes["VERSAO_SISCOLOR"] = sSisColor;
				rowPendentes["VERSAO_TINTOMETRICO"] = sTintometrico;
				rowPendentes["VERSAO_BANCO"] = sBanco;

				da.Update(tblPendentesCli);

				bRetorno = true;

			}

			if (oCon.State == ConnectionState.Open)
			{
				oCon.Close();
			}
			oCon.Dispose();

			return bRetorno;
		}

		/// <summary>
		/// Works as setVersao but also records SISTEMA, CPU and RESOLUCAO. Each of these, like the
		/// tintometric and database versions, is written only when its argument is non-empty.
		/// </summary>
		public bool setVersaoSis(string sChave, string sIdHD, string sSisColor, string sTintometrico, string sBanco, string sSis, string sCpu, string sRes)
		{
			string sConexao = "";
			string sSql = "";
			bool bRetorno = false;
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;

			sSql = " select ID_CLIENTE, CHAVE, ID_LOCAL, NOME_LOCAL, DATA_CADASTRO, HORA_CADASTRO, DATA_ACESSO, ";
			sSql = sSql + " HORA_ACESSO, VERSAO_SISCOLOR, VERSAO_TINTOMETRICO, VERSAO_BANCO, SISTEMA, CPU, RESOLUCAO ";
			sSql = sSql + " from clientes_acessos ";
			sSql = sSql + " where CHAVE = @chave ";
			if (sIdHD.Trim() != "")
			{
				sSql = sSql + " and ID_LOCAL = @idLocal ";
			}

			FbConnection oCon = new FbConnection(sConexao);

			FbCommand cmd = new FbCommand(sSql, oCon);

			cmd.CommandTimeout = 120;
			var pChaveC = new FbParameter("@chave", FbDbType.VarChar)
			{
				Value = sChave
			};
			cmd.Parameters.Add(pChaveC);


			if (sIdHD.Trim() != "")
			{
				FbParameter pIdLocal = new FbParameter("@idLocal", FbDbType.VarChar)
				{
					Value = sIdHD
				};
				cmd.Parameters.Add(pIdLocal);
			}
			FbDataAdapter da = new FbDataAdapter(cmd);
			FbCommandBuilder cb = new FbCommandBuilder(da);

			DataSet dsRetorno = new DataSet();
			da.Fill(dsRetorno, "acessos");

			if (dsRetorno.Tables["acessos"].Rows.Count > 0)
			{

				da.UpdateCommand = oCon.CreateCommand();
				string sSqlUpdate = " UPDATE CLIENTES_ACESSOS " +
								" SET VERSAO_SISCOLOR = @siscolor ";
				da.UpdateCommand.Parameters.Add("@siscolor", FbDbType.VarChar, 30, "VERSAO_SISCOLOR");
				if (sTintometrico != "")
				{
					sSqlUpdate = sSqlUpdate + ", VERSAO_TINTOMETRICO = @tintometrico ";
					da.UpdateCommand.Parameters.Add("@tintometrico", FbDbType.VarChar, 30, "VERSAO_TINTOMETRICO");
				}
				if (sBanco != "")
				{
					sSqlUpdate = sSqlUpdate + ", VERSAO_BANCO = @banco ";
					da.UpdateCommand.Parameters.Add("@banco", FbDbType.VarChar, 30, "VERSAO_BANCO");
				}
				// For example, with only sCpu non-empty among the optional arguments, the
				// statement becomes UPDATE CLIENTES_ACESSOS SET VERSAO_SISCOLOR = @siscolor , CPU
				// = @cpu WHERE CHAVE = @chave AND ID_LOCAL = @idLocal.
				if (sSis != "")
				{
					sSqlUpdate = sSqlUpdate + ", SISTEMA = @sistema ";
					da.UpdateCommand.Parameters.Add("@sistema", FbDbType.VarChar, 150, "SISTEMA");
				}
				if (sCpu != "")
				{
					sSqlUpdate = sSqlUpdate + ", CPU = @cpu ";
					da.UpdateCommand.Parameters.Add("@cpu", FbDbType.VarChar, 150, "CPU");
				}
				if (sRes != "")
				{
					sSqlUpdate = sSqlUpdate + ", RESOLUCAO = @resolucao ";
					da.UpdateCommand.Parameters.Add("@resolucao", FbDbType.VarChar, 150, "RESOLUCAO");
				}

				sSqlUpdate = sSqlUpdate + " WHERE CHAVE = @chave AND ID_LOCAL = @idLocal  ";


				da.UpdateCommand.Parameters.Add("@idLocal", FbDbType.VarChar, 30, "ID_LOCAL").SourceVersion = DataRowVersion.Original;
				da.UpdateCommand.Parameters.Add("@chave", FbDbType.VarChar, 150, "CHAVE");

				da.UpdateCommand.CommandText = sSqlUpdate;

				DataTable tblPendentesCli = new DataTable();
				da.Fill(tblPendentesCli);

				DataRow rowPendentes = tblPendentesCli.Rows[0];
				rowPendentes["CHAVE"] = sChave;
				rowPendentes["ID_LOCAL"] = sIdHD;
				rowPendentes["VERSAO_SISCOLOR"] = sSisColor;
				rowPendentes["VERSAO_TINTOMETRICO"] = sTintometrico;
				rowPendentes["VERSAO_BANCO"] = sBanco;
				rowPendentes["SISTEMA"] = sSis;
				rowPendentes["CPU"] = sCpu;
				rowPendentes["RESOLUCAO"] = sRes;

				da.Update(tblPendentesCli);

				bRetorno = true;

			}

			if (oCon.State == ConnectionState.Open)
			{
				oCon.Close();
			}
			oCon.Dispose();

			return bRetorno;
		}

		/// <summary>
		/// Sets CLIENTES.DATAFORMULAS for the client with key sChave and returns false when no
		/// client matches. dDataFormulas is parsed by DateTime.Parse under the current culture, and
		/// text that does not parse throws out of the method.
		/// </summary>
		public bool setDataFormulas(string sChave, string dDataFormulas)
		{
			bool bRetorno = false;

			string sConexao = "";
			string sSql = "";
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;

			sSql = " select CHAVE, DATAFORMULAS ";
			sSql = sSql + " from clientes ";
			sSql = sSql + " where CHAVE = @chave ";

			FbConnection oCon = new FbConnection(sConexao);

			FbCommand cmd = new FbCommand(sSql, oCon);

			cmd.CommandTimeout = 120;
			var pChaveC = new FbParameter("@chave", FbDbType.VarChar)
			{
				Value = sChave
			};
			cmd.Parameters.Add(pChaveC);

			FbDataAdapter da = new FbDataAdapter(cmd);
			FbCommandBuilder cb = new FbCommandBuilder(da);

			DataSet dsRetorno = new DataSet();
			// The DataSet table is named "acessos" although the query reads CLIENTES. The name
			// only labels the table inside dsRetorno.
			da.Fill(dsRetorno, "acessos");

			if (dsRetorno.Tables["acessos"].Rows.Count > 0)
			{

				da.UpdateCommand = oCon.CreateCommand();
				string sSqlUpdate = " UPDATE CLIENTES " +
								" SET DATAFORMULAS = @dataFormulas ";
				// The parameter is typed FbDbType.Date, so the value is sent as a date.
				da.UpdateCommand.Parameters.Add("@dataFormulas", FbDbType.Date, 30, "DATAFORMULAS");

				sSqlUpdate = sSqlUpdate + " WHERE CHAVE = @chave  ";

				da.UpdateCommand.Parameters.Add("@chave", FbDbType.VarChar, 150, "CHAVE");

				da.UpdateCommand.CommandText = sSqlUpdate;

				DataTable tblPendentesCli = new DataTable();
				da.Fill(tblPendentesCli);

				// Rows[0] is the first client with the key. Editing it marks it Modified so Update
				// sends the UPDATE.
				DataRow rowPendentes = tblPendentesCli.Rows[0];
				rowPendentes["CHAVE"] = sChave;
				rowPendentes["DATAFORMULAS"] = DateTime.Parse(dDataFormulas);

				da.Update(tblPendentesCli);

				bRetorno = true;

			}

			if (oCon.State == ConnectionState.Open)
			{
				oCon.Close();
			}
			oCon.Dispose();


			return bRetorno;
		}

		/// <summary>
		/// Returns a new clsClientes instance on each call. Nothing is read from the database.
		/// </summary>
		public clsClientes getClsCliente()
		{
			return new clsClientes();
		}

		/// <summary>
		/// Upserts a client by CHAVE. An existing row has its contact, version and last-access
		/// fields overwritten, and a missing key gets a new row whose IDCLIENTE is one above the
		/// current maximum. Returns true whenever no exception escapes. There is no catch, so
		/// failures propagate after the finally block closes the connection.
		/// </summary>
		public bool setClientes(clsClientes cliente)
		{

			string sConexao = "";
			string sSql = "";
			int iMaxId = 1;
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;


			FbConnection oCon = new FbConnection(sConexao);
			// Opened before the try, so if Open throws, the finally block is not entered.
			oCon.Open();
			try
			{


				sSql = " select IDCLIENTE from CLIENTES where CHAVE = @CHAVE ";


				FbCommand cmd = new FbCommand(sSql, oCon);

				cmd.CommandTimeout = 120;
				cmd.Parameters.Add(new FbParameter("@CHAVE", FbDbType.VarChar)
				{
					Size = 150,
					Value = cliente.CHAVE
				});
				FbDataAdapter da = new FbDataAdapter(cmd);
				FbCommandBuilder cb = new FbCommandBuilder(da);

				DataSet dsRetorno = new DataSet();
				da.Fill(dsRetorno, "clientes");
			
				if (dsRetorno.Tables["clientes"].Rows.Count > 0)
				{
					// EMAIL2 and IDCIDADE are not in the SET list, so an update keeps their stored
					// values. OBS is always overwritten with "" and ATUALIZADO with 0.
					sSql = " update CLIENTES set NOME = @NOME, CNPJ = @CNPJ, TELEFONE = @TELEFONE, EMAIL1 = @EMAIL1, ";
					sSql = sSql + " IDPAIS = @IDPAIS, EMPRESA = @EMPRESA, DATAULTIMOACESSO = @DATAULTIMOACESSO, ";
					sSql = sSql + " HORAULTIMOACESSO = @HORAULTIMOACESSO, OBS = @OBS, VERSAOBANCO = @VERSAOBANCO, VERSAOAPP = @VERSAOAPP, ";
					sSql = sSql + " VERSAOTIN = @VERSAOTIN, ATUALIZADO = @ATUALIZADO ";
					sSql = sSql + "  where IDCLIENTE = @IDCLIENTE and CHAVE = @CHAVE ";

					cmd = new FbCommand(sSql, oCon);
					cmd.CommandTimeout = 120;

					// IDCLIENTE comes from the row found by key, so the WHERE clause matches both
					// the stored id and the key.
					FbParameter pIDCLIENTE = new FbParameter("@IDCLIENTE", FbDbType.Integer)
					{
						Value = dsRetorno.Tables["clientes"].Rows[0]["IDCLIENTE"]
					};
					FbParameter pCHAVE = new FbParameter("@CHAVE", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.CHAVE
					};
					FbParameter NOME = new FbParameter("@NOME", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.NOME
					};
					FbParameter CNPJ = new FbParameter("@CNPJ", FbDbType.VarChar)
					{
						Size = 20,
						Value = cliente.CNPJ
					};

					FbParameter TELEFONE = new FbParameter("@TELEFONE", FbDbType.VarChar)
					{
						Size = 25,
						Value = cliente.TELEFONE,
					};

					FbParameter EMAIL1 = new FbParameter("@EMAIL1", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.EMAIL1,
					};

					FbParameter IDPAIS = new FbParameter("@IDPAIS", FbDbType.Integer)
					{
						Value = cliente.IDPAIS,
					};

					FbParameter EMPRESA = new FbParameter("@EMPRESA", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.EMPRESA,
					};

					// The last-access date and time come from this process's clock, not from the
					// cliente object.
					FbParameter DATAULTIMOACESSO = new FbParameter("@DATAULTIMOACESSO", FbDbType.Date)
					{
						Value = DateTime.Now,
					};

					FbParameter HORAULTIMOACESSO = new FbParameter("@HORAULTIMOACESSO", FbDbType.Time)
					{
						Value = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second),
					};

					FbParameter OBS = new FbParameter("@OBS", FbDbType.VarChar)
					{
						Size = 150,
						Value = "",
					};

					FbParameter VERSAOBANCO = new FbParameter("@VERSAOBANCO", FbDbType.VarChar)
					{
						Value = cliente.VERSAOBANCO,
					};

					FbParameter VERSAOAPP = new FbParameter("@VERSAOAPP", FbDbType.VarChar)
					{
						Value = cliente.VERSAOAPP,
					};

					FbParameter VERSAOTIN = new FbParameter("@VERSAOTIN", FbDbType.VarChar)
					{
						Value = cliente.VERSAOTIN,
					};

					FbParameter ATUALIZADO = new FbParameter("@ATUALIZADO", FbDbType.VarChar)
					{
						Value = 0,
					};

					cmd.Parameters.Add(pIDCLIENTE);
					cmd.Parameters.Add(pCHAVE);
					cmd.Parameters.Add(NOME);
					cmd.Parameters.Add(CNPJ);
					cmd.Parameters.Add(TELEFONE);
					cmd.Parameters.Add(EMAIL1);
					cmd.Parameters.Add(IDPAIS);
					cmd.Parameters.Add(EMPRESA);
					cmd.Parameters.Add(DATAULTIMOACESSO);
					cmd.Parameters.Add(HORAULTIMOACESSO);
					cmd.Parameters.Add(OBS);
					cmd.Parameters.Add(VERSAOBANCO);
					cmd.Parameters.Add(VERSAOAPP);
					cmd.Parameters.Add(VERSAOTIN);
					cmd.Parameters.Add(ATUALIZADO);

					cmd.ExecuteNonQuery();
				}
				else
				{
					// MAX over an empty table returns one row holding NULL, which the DBNull check
					// catches, leaving iMaxId at 1. If the largest IDCLIENTE is 41, the new client
					// gets 42.
					sSql = " SELECT MAX(IDCLIENTE) AS COD FROM CLIENTES ";

					cmd = new FbCommand(sSql, oCon);

					cmd.CommandTimeout = 120;
					da = new FbDataAdapter(cmd);
					cb = new FbCommandBuilder(da);

					dsRetorno = new DataSet();
					da.Fill(dsRetorno, "clientes");

					if (dsRetorno.Tables["clientes"].Rows.Count > 0 && dsRetorno.Tables["clientes"].Rows[0]["COD"] != DBNull.Value)
					{
						iMaxId = (int)dsRetorno.Tables["clientes"].Rows[0]["COD"] + 1;
					}

					sSql = " insert into CLIENTES (IDCLIENTE, NOME, CNPJ, TELEFONE, EMAIL1, EMAIL2, IDCIDADE, IDPAIS, ";
					sSql = sSql + " EMPRESA, CHAVE, DATACADASTRO, HORACADASTRO, DATAULTIMOACESSO, HORAULTIMOACESSO, OBS, ";
					sSql = sSql + " VERSAOBANCO, VERSAOAPP, VERSAOTIN, ATUALIZADO ) ";
					sSql = sSql + " values ";
					sSql = sSql + " ( @IDCLIENTE, @NOME, @CNPJ, @TELEFONE, @EMAIL1, @EMAIL2, @IDCIDADE, @IDPAIS, ";
					sSql = sSql + " @EMPRESA, @CHAVE, @DATACADASTRO, @HORACADASTRO, @DATAULTIMOACESSO, @HORAULTIMOACESSO, @OBS, ";
					sSql = sSql + " @VERSAOBANCO, @VERSAOAPP, @VERSAOTIN, @ATUALIZADO) ";

					// The insert runs on a fresh connection. oCon now refers to it, so the finally
					// block closes and disposes this new one.
					oCon.Close();
					oCon = new FbConnection(sConexao);
					oCon.Open();

					cmd = new FbCommand(sSql, oCon);

					cmd.CommandTimeout = 120;
					FbParameter pIDCLIENTE = new FbParameter("@IDCLIENTE", FbDbType.Integer)
					{
						Value = iMaxId,
					};
					FbParameter NOME = new FbParameter("@NOME", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.NOME,
					};
					FbParameter CNPJ = new FbParameter("@CNPJ", FbDbType.VarChar)
					{
						Size = 20,
						Value = cliente.CNPJ,
					};
					FbParameter TELEFONE = new FbParameter("@TELEFONE", FbDbType.VarChar)
					{
						Size = 25,
						Value = cliente.TELEFONE,
					};
					FbParameter EMAIL1 = new FbParameter("@EMAIL1", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.EMAIL1,
					};
					FbParameter EMAIL2 = new FbParameter("@EMAIL2", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.EMAIL2,
					};
					FbParameter IDCIDADE = new FbParameter("@IDCIDADE", FbDbType.Integer)
					{
						Value = cliente.IDCIDADE,
					};
					FbParameter IDPAIS = new FbParameter("@IDPAIS", FbDbType.Integer)
					{
						Value = cliente.IDPAIS,
					};
					FbParameter EMPRESA = new FbParameter("@EMPRESA", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.EMPRESA,
					};
					FbParameter CHAVE = new FbParameter("@CHAVE", FbDbType.VarChar)
					{
						Size = 150,
						Value = cliente.CHAVE,
					};
					// The registration and last-access stamps each read DateTime.Now separately.
					FbParameter DATACADASTRO = new FbParameter("@DATACADASTRO", FbDbType.Date)
					{
						Value = DateTime.Now,
					};
					FbParameter HORACADASTRO = new FbParameter("@HORACADASTRO", FbDbType.Time)
					{
						Value = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second),
					};

					FbParameter pDATAULTIMOACESSO = new FbParameter("@DATAULTIMOACESSO", FbDbType.Date)
					{
						Value = DateTime.Now,
					};

					FbParameter pHORAULTIMOACESSO = new FbParameter("@HORAULTIMOACESSO", FbDbType.Time)
					{
						Value = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second),
					};
					FbParameter pOBS = new FbParameter("@OBS", FbDbType.VarChar)
					{
						Size = 150,
						Value = "",
					};

					FbParameter pVERSAOBANCO = new FbParameter("@VERSAOBANCO", FbDbType.VarChar)
					{
						Value = cliente.VERSAOBANCO,
					};

					FbParameter pVERSAOAPP = new FbParameter("@VERSAOAPP", FbDbType.VarChar)
					{
						Value = cliente.VERSAOAPP,
					};

					FbParameter pVERSAOTIN = new FbParameter("@VERSAOTIN", FbDbType.VarChar)
					{
						Value = cliente.VERSAOTIN,
					};

					FbParameter pATUALIZADO = new FbParameter("@ATUALIZADO", FbDbType.VarChar)
					{
						Value = 0
					};

					cmd.Parameters.Add(pIDCLIENTE);
					cmd.Parameters.Add(NOME);
					cmd.Parameters.Add(CNPJ);
					cmd.Parameters.Add(TELEFONE);
					cmd.Parameters.Add(EMAIL1);
					cmd.Parameters.Add(EMAIL2);
					cmd.Parameters.Add(IDCIDADE);
					cmd.Parameters.Add(IDPAIS);
					cmd.Parameters.Add(EMPRESA);
					cmd.Parameters.Add(CHAVE);
					cmd.Parameters.Add(DATACADASTRO);
					cmd.Parameters.Add(HORACADASTRO);
					cmd.Parameters.Add(pDATAULTIMOACESSO);
					cmd.Parameters.Add(pHORAULTIMOACESSO);
					cmd.Parameters.Add(pOBS);
					cmd.Parameters.Add(pVERSAOBANCO);
					cmd.Parameters.Add(pVERSAOAPP);
					cmd.Parameters.Add(pVERSAOTIN);
					cmd.Parameters.Add(pATUALIZADO);
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				if (oCon.State == ConnectionState.Open)
				{
					oCon.Close();
				}
				oCon.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Returns true only when at most 20 clients have VER_INTEGRIDADE = 'Sim' and the client
		/// with key sChave is one of them. In that case it also calls SetVerIntegridade, which sets
		/// that client's flag to 'Não', so a second call for the same key returns false until the
		/// flag becomes 'Sim' again. With 21 flagged clients it returns false without reading the
		/// key's own row.
		/// </summary>
		public bool GetVerIntegridade(string sChave)
		{

			bool bRetorno = false;

			string sConexao = "";
			string sSql = "";
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;

			FbConnection oCon = new FbConnection(sConexao);
			oCon.Open();
			try
			{
				sSql = " select count(*) as ANDAMENTO from CLIENTES where VER_INTEGRIDADE = 'Sim' ";


				FbCommand cmd = new FbCommand(sSql, oCon);

				cmd.CommandTimeout = 120;
				FbDataAdapter da = new FbDataAdapter(cmd);
				FbCommandBuilder cb = new FbCommandBuilder(da);

				DataSet dsRetorno = new DataSet();
				da.Fill(dsRetorno, "clientes");

				if (dsRetorno.Tables["clientes"].Rows.Count > 0)
				{
					// The count goes through ToString and int.Parse, which accepts whichever
					// integer type the provider returns for COUNT(*).
					if (int.Parse(dsRetorno.Tables["clientes"].Rows[0]["ANDAMENTO"].ToString()) <= 20)
					{
						sSql = " select VER_INTEGRIDADE from CLIENTES where CHAVE = @CHAVE ";

						cmd = new FbCommand(sSql, oCon);

						cmd.CommandTimeout = 120;
						FbParameter pCHAVE = new FbParameter("@CHAVE", FbDbType.VarChar)
						{
							Size = 150,
							Value = sChave
						};
						cmd.Parameters.Add(pCHAVE);
						da = new FbDataAdapter(cmd);
						cb = new FbCommandBuilder(da);

						dsRetorno = new DataSet();
						bRetorno = false;
						da.Fill(dsRetorno, "clientesVer");

						if (dsRetorno.Tables["clientesVer"].Rows.Count > 0)
						{
							// The comparison is exact and case-sensitive, so only the literal text
							// Sim counts.
							if (dsRetorno.Tables["clientesVer"].Rows[0]["VER_INTEGRIDADE"].ToString() == "Sim")
							{
								bRetorno = true;
								// SetVerIntegridade opens its own connection, so it runs while
								// this method's connection is still open and does not use it.
								SetVerIntegridade(sChave);
							}
						}
					}
				}
			}
			finally
			{
				if (oCon.State == ConnectionState.Open)
				{
					oCon.Close();
				}
				oCon.Dispose();
			}
			return bRetorno;
		}

		/// <summary>
		/// Sets VER_INTEGRIDADE to 'Não' on every CLIENTES row with key sChave. If no row matches,
		/// nothing changes and no error is raised.
		/// </summary>
		public void SetVerIntegridade(string sChave)
		{
			string sConexao = "";
			string sSql = "";
			clsFuncoes oFuncoes = new clsFuncoes();

			sConexao = oFuncoes.bancoControleAcessos;

			FbConnection oCon = new FbConnection(sConexao);
			oCon.Open();
			try
			{
				sSql = " update CLIENTES set VER_INTEGRIDADE = 'Não' where CHAVE = @CHAVE";

				FbCommand cmd = new FbCommand(sSql, oCon);
				cmd.CommandTimeout = 120;

				FbParameter pCHAVE = new FbParameter("@CHAVE", FbDbType.VarChar)
				{
					Size = 150,
					Value = sChave
				};

				cmd.Parameters.Add(pCHAVE);

				cmd.ExecuteNonQuery();
			}
			finally
			{
				// Close and Dispose run whether or not the update succeeds. An exception from
				// ExecuteNonQuery still reaches the caller.
				oCon.Close();
				oCon.Dispose();
			}

		}

	}
}
