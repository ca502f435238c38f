/*
 * Reads the per-grid tables GradeLeit_A22, A23, A24, A25 and A27 into view-model lists, reads one
 * ControleTelas setting, writes a log line through its own connection, and deletes child rows of
 * A12 to A19 whose customer is absent from A11. Every method builds a new ConexaoBD in the shared
 * cConexao field and opens it with cOrgao. It then runs parameterized SQL on cConexao.conexaoSQL
 * and, in finally, closes the connection only if it was opened. gravarLog is called only while
 * that connection is open. The grid loaders and the adjuster first store the grid and log code in
 * shared fields of the partial class. On failure the loaders log or show the error and throw a new
 * Exception, the setting lookup returns an empty string, the adjuster returns false, and the
 * external logger keeps the error to itself.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using progSuporteTorvaDex.Views;
using System.IO.Compression;
using System.Windows.Forms;
using progSuporteTorvaDex.Controller;
using System.Net.Http;
using Newtonsoft.Json;
using progSuporteTorvaDex.Model.Inovacao;
using RestSharp;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using Ionic.Zip;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        #region BUSCA REGISTROS PARA ENVIO WEB

        /// <summary>
        /// Loads the A22 rows of one grid, matched on Grade, Data_ref, Cod_gradeMista and Indice.
        /// It also stores the grid and log code in fields that gravarLog uses, so those fields
        /// change as a side effect. With no matching rows it returns an empty list, never null.
        /// </summary>
        public List<RegistroA22ViewModel> BuscaDadosGradeA22(progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA22ViewModel> lista = new List<RegistroA22ViewModel>();
            // cConexao is a shared field, so this replaces the connection object left by any
            // earlier call. gravarLog and desconectar below act on this new instance, and two of
            // these methods running at once on the same EnvioGradeWeb would overwrite each other's
            // connection.
            cConexao = new ConexaoBD();
            RegistroA22ViewModel registro;

            SqlCommand cmdLeituraSQL = null;
            SqlDataReader cmdSQLReader = null;
            string querySQL = "";
            // Records whether conectar succeeded. The catch reads it to choose between logging
            // through the database and a message box, and finally reads it to decide whether there
            // is a connection to close.
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            // Tells the catch whether the reader and command still need releasing. It is reset to
            // false right after the normal cleanup so they are not released twice.
            bool leitorSQLABERTO = false;
            // Counts rows only for the completion log line; when that line is reached it equals
            // lista.Count.
            int qteTotal = 0;

            // These assignments run before the connection is attempted, so the fields stay changed
            // even when connecting fails and the method throws.
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

               

            try
            {
                // If conectar throws instead of returning false, the flag is still false when the
                // catch runs, so the error goes to a message box and finally skips desconectar.
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    // gravarLog is only called inside this branch, where the connection is known
                    // to be open. Its first argument is 1 on the progress lines and 0 on the error
                    // line in the catch.
                    gravarLog(1, "Buscando dados A22", 1);

                    // SELECT * is used and columns are then read by name, so extra columns in the
                    // table are ignored. A renamed or missing column makes the reader's string
                    // indexer throw IndexOutOfRangeException, and the whole load fails.
                    querySQL = "SELECT * FROM GradeLeit_A22 WHERE Grade = @Grade" +
                            " AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista" +
                            " AND Indice = @Indice";  

                    // All four filter values travel as parameters, so the grid's values never
                    // become part of the SQL text.
                    cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                    cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                    // leitorSQLABERTO is set only after HasRows, so an exception raised while the
                    // command runs leaves the reader uncleaned in the catch, but the connection is
                    // still closed in finally.
                    if (cmdSQLReader.HasRows)
                    {
                        leitorSQLABERTO = true;

                        // There is no ORDER BY, so the order of the returned list is whatever
                        // order SQL Server delivers the rows in.
                        while(cmdSQLReader.Read()) 
                        {
                            registro = new RegistroA22ViewModel();

                            // ToString on a NULL column gives an empty string, so text fields
                            // never end up null. Trim removes leading and trailing spaces, so "
                            // 00123 " becomes "00123".
                            registro.CliCodigo = cmdSQLReader["CliCodigo"].ToString().Trim();
                            // int.Parse and decimal.Parse throw on NULL or empty columns, because
                            // a NULL becomes an empty string; the whole load then fails instead of
                            // skipping that row. decimal.Parse also uses the current culture for
                            // the decimal separator.
                            registro.Codigo = int.Parse(cmdSQLReader["Codigo"].ToString().Trim());
                            registro.Descricao = cmdSQLReader["Descricao"].ToString().Trim();
                            registro.PercentualAliquota = decimal.Parse(cmdSQLReader["PercentualAliquota"].ToString().Trim());
                            // The IncideSobre flags are kept as trimmed text, not converted to
                            // bool, so whatever marker the column holds is passed on unchanged.
                            registro.IncideSobreTarifaAgua = cmdSQLReader["IncideSobreTarifaAgua"].ToString().Trim();
                            registro.IncideSobreTarifaEsgoto = cmdSQLReader["IncideSobreTarifaEsgoto"].ToString().Trim();
                            registro.IncideSobreTarifaJuroMulta = cmdSQLReader["IncideSobreTarifaJuroMulta"].ToString().Trim();
                            registro.IncideSobreTarifaCobrança = cmdSQLReader["IncideSobreTarifaCobrança"].ToString().Trim();
                            registro.IncideSobreTarifaParcelamentoMaterial = cmdSQLReader["IncideSobreTarifaParcelamentoMaterial"].ToString().Trim();
                            registro.IncideSobreTarifaParcelamentoLigacao = cmdSQLReader["IncideSobreTarifaParcelamentoLigacao"].ToString().Trim();
                            registro.IncideSobreTarifaColetaLixo = cmdSQLReader["IncideSobreTarifaColetaLixo"].ToString().Trim();
                            registro.IncideSobreTarifaParcelamentoFatura = cmdSQLReader["IncideSobreTarifaParcelamentoFatura"].ToString().Trim();
                            registro.IncideSobreTarifaRestituicao = cmdSQLReader["IncideSobreTarifaRestituicao"].ToString().Trim();
                            
                            // Each row becomes a new view model appended at the end, so the list
                            // follows read order and duplicate rows in the table give duplicate
                            // entries.
                            lista.Add(registro);
                            qteTotal++;

                        }

                    }

                    // This is the cleanup on the success path. Setting leitorSQLABERTO to false
                    // afterwards matters because the completion gravarLog below can still throw,
                    // and the catch must not release the reader again.
                    cmdSQLReader.Dispose();
                    cmdSQLReader.Close();
                    cmdLeituraSQL.Dispose();
                    leitorSQLABERTO = false;

                    // With three matching rows the message reads "Concluido busca de dados A22 [3
                    // qte reg.]"; with none it reads "[0 qte reg.]".
                    gravarLog(1, "Concluido busca de dados A22 [" + qteTotal.ToString() + " qte reg.]", 1);

                    // Returning from inside try still runs finally, so the connection is closed
                    // before the caller receives the list.
                    return lista;

                }             
                else
                {
                    // This is thrown inside the try, so the catch below shows it in a message box
                    // and then rethrows a different identifier.
                    throw new Exception("Falha ao conectar ao banco de dados ( 19BCC2B6-6F30-4261-929E-ABDEFD0F9495 )");
                }

            }
            catch (Exception ex)
            {
                // With the connection open, the error is written through gravarLog. Otherwise the
                // only channel left is a modal message box, which waits for the user to dismiss it
                // before the exception below is thrown.
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A22: " + ex.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A22:\n" + ex.Message, "Controle de Dados",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // The new exception carries no inner exception, so callers see the same fixed text
                // for every cause, parse errors included. The original message survives only in
                // the log or the message box.
                throw new Exception("Falha ao conectar ao banco de dados ( D62B76DA-A6CB-4723-9A7F-A6F35FB7B37D )");               
            }
            finally
            {
                // The connection is closed on both the success and failure paths, but only when it
                // was actually opened.
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)                 
                    cConexao.desconectar();
            }

        }

        /// <summary>
        /// Loads the A23 rows of one grid using the same filter, field side effects and error
        /// handling as the A22 load. It returns an empty list when there are no rows.
        /// </summary>
        public List<RegistroA23ViewModel> BuscaDadosGradeA23(progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA23ViewModel> lista = new List<RegistroA23ViewModel>();
            // Each loader creates its own ConexaoBD and closes it before returning. The loaders
            // can therefore be called one after another for the same grid without sharing an open
            // connection.
            cConexao = new ConexaoBD();
            RegistroA23ViewModel registro;

            SqlCommand cmdLeituraSQL = null;
            SqlDataReader cmdSQLReader = null;
            string querySQL = "";
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            bool leitorSQLABERTO = false;

            int qteTotal = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;



            try
            {
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    gravarLog(1, "Buscando dados A23", 1);

                    querySQL = "SELECT * FROM GradeLeit_A23 WHERE Grade = @Grade" +
                            " AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista" +
                            " AND Indice = @Indice";

                    cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                    cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                    // When the query returns no rows, the loop is skipped and the reader is still
                    // released in the normal cleanup below, leaving lista empty.
                    if (cmdSQLReader.HasRows)
                    {
                        leitorSQLABERTO = true;

                        while (cmdSQLReader.Read())
                        {
                            registro = new RegistroA23ViewModel();

                            // Only Codigo and Descricao are mapped; any other column the table has
                            // is fetched by SELECT * but discarded.
                            registro.Codigo = int.Parse(cmdSQLReader["Codigo"].ToString().Trim());
                            registro.Descricao = cmdSQLReader["Descricao"].ToString().Trim();

                            lista.Add(registro);
                            qteTotal++;

                        }

                    }

                    cmdSQLReader.Dispose();
                    cmdSQLReader.Close();
                    cmdLeituraSQL.Dispose();
                    leitorSQLABERTO = false;

                    gravarLog(1, "Concluido busca de dados A23 [" + qteTotal.ToString() + " qte reg.]", 1);

                    return lista;

                }
                else
                {
                    throw new Exception("Falha ao conectar ao banco de dados ( BE2B511E-ABD2-431A-A579-078577855B90 )");
                }

            }
            catch (Exception ex)
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A23: " + ex.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A23:\n" + ex.Message, "Controle de Dados",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // As in the A22 load, the original exception is not attached, so its message is
                // kept only in the log or the box.
                throw new Exception("Falha ao conectar ao banco de dados ( BC3C0D57-FFA4-413A-83F6-2AA6D00E83AF )");
            }
            finally
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    cConexao.desconectar();
            }

        }

        /// <summary>
        /// Loads the A24 rows linking a main customer to a well customer with a service percentage.
        /// It uses the same filter and error handling as the A22 load.
        /// </summary>
        public List<RegistroA24ViewModel> BuscaDadosGradeA24(progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA24ViewModel> lista = new List<RegistroA24ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA24ViewModel registro;

            SqlCommand cmdLeituraSQL = null;
            SqlDataReader cmdSQLReader = null;
            string querySQL = "";
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            bool leitorSQLABERTO = false;

            int qteTotal = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;



            try
            {
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    gravarLog(1, "Buscando dados A24", 1);

                    // The filter is the same four-column key used by every grid table in this
                    // class, so A24 rows from other grids, dates or indices are never returned.
                    querySQL = "SELECT * FROM GradeLeit_A24 WHERE Grade = @Grade" +
                            " AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista" +
                            " AND Indice = @Indice";

                    cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                    cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                    if (cmdSQLReader.HasRows)
                    {
                        leitorSQLABERTO = true;

                        while (cmdSQLReader.Read())
                        {
                            registro = new RegistroA24ViewModel();

                            // Both customer codes are copied as text, with no check here that they
                            // differ or that either exists in A11. ajustarRegistrosEnvio does not
                            // touch this table either.
                            registro.CliCodigoLigacaoPrincipal = cmdSQLReader["CliCodigoLigacaoPrincipal"].ToString().Trim();
                            registro.CliCodigoLigacaoPoco = cmdSQLReader["CliCodigoLigacaoPoco"].ToString().Trim();
                            // CodigoServico must be integer text. A NULL becomes "" and int.Parse
                            // throws FormatException, which ends the whole load through the catch.
                            registro.CodigoServico = int.Parse(cmdSQLReader["CodigoServico"].ToString().Trim());
                            registro.DescricaoServico = cmdSQLReader["DescricaoServico"].ToString().Trim();
                            registro.ValorPercentual = decimal.Parse(cmdSQLReader["ValorPercentual"].ToString().Trim());

                            lista.Add(registro);
                            qteTotal++;

                        }

                    }

                    cmdSQLReader.Dispose();
                    cmdSQLReader.Close();
                    cmdLeituraSQL.Dispose();
                    leitorSQLABERTO = false;

                    gravarLog(1, "Concluido busca de dados A24 [" + qteTotal.ToString() + " qte reg.]", 1);

                    return lista;

                }
                else
                {
                    throw new Exception("Falha ao conectar ao banco de dados ( D301931B-E260-4596-B95B-4E23A1296915 )");
                }

            }
            catch (Exception ex)
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A24: " + ex.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A24:\n" + ex.Message, "Controle de Dados",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);

                throw new Exception("Falha ao conectar ao banco de dados ( CDDC56A4-6E57-42FB-AE7E-6AE94B76D502 )");                
            }
            finally
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    cConexao.desconectar();
            }

        }

        /// <summary>
        /// Loads the A25 quota rows of one grid. TipoCota and Consumo must be integer text, or
        /// int.Parse throws and the whole load fails.
        /// </summary>
        public List<RegistroA25ViewModel> BuscaDadosGradeA25(progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA25ViewModel> lista = new List<RegistroA25ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA25ViewModel registro;

            SqlCommand cmdLeituraSQL = null;
            SqlDataReader cmdSQLReader = null;
            string querySQL = "";
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            bool leitorSQLABERTO = false;

            int qteTotal = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;



            try
            {
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    gravarLog(1, "Buscando dados A25", 1);

                    querySQL = "SELECT * FROM GradeLeit_A25 WHERE Grade = @Grade" +
                            " AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista" +
                            " AND Indice = @Indice";

                    cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                    cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                    if (cmdSQLReader.HasRows)
                    {
                        leitorSQLABERTO = true;

                        while (cmdSQLReader.Read())
                        {
                            registro = new RegistroA25ViewModel();

                            registro.CliCodigoCotaPrincipal = cmdSQLReader["CliCodigoCotaPrincipal"].ToString().Trim();
                            registro.CliCodigoCotaDependente = cmdSQLReader["CliCodigoCotaDependente"].ToString().Trim();
                            // TipoCota is stored as its integer code; its meaning is not
                            // interpreted anywhere in these methods.
                            registro.TipoCota = int.Parse(cmdSQLReader["TipoCota"].ToString().Trim());
                            // A Consumo value beyond the int range, such as 3000000000, makes
                            // int.Parse throw OverflowException, and the load fails like any other
                            // parse error.
                            registro.Consumo = int.Parse(cmdSQLReader["Consumo"].ToString().Trim());

                            lista.Add(registro);
                            qteTotal++;

                        }

                    }

                    cmdSQLReader.Dispose();
                    cmdSQLReader.Close();
                    cmdLeituraSQL.Dispose();
                    leitorSQLABERTO = false;

                    gravarLog(1, "Concluido busca de dados A25 [" + qteTotal.ToString() + " qte reg.]", 1);

                    return lista;

                }
                else
                {
                    throw new Exception("Falha ao conectar ao banco de dados ( DEEF1841-5ED3-4590-9473-FBA5D9700C57 )");
                }

            }
            catch (Exception ex)
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A25: " + ex.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A25:\n" + ex.Message, "Controle de Dados",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);

                throw new Exception("Falha ao conectar ao banco de dados ( 9F37BA49-EB0A-4508-AA9D-F1F2EC4BC6E4 )");
            }
            finally
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    cConexao.desconectar();
            }

        }

        /// <summary>
        /// Loads the A27 rows only when the API version passed in is recent enough; otherwise it
        /// returns null, not an empty list, so callers must check for null before iterating. The
        /// object argument is cast to VersaoAPIInovacao, and a different type throws
        /// InvalidCastException. That happens before the try, so it reaches the caller directly,
        /// with no log line or message box.
        /// </summary>
        public List<RegistroA27ViewModel> BuscaDadosGradeA27(progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog, object versaoAPIInovacao)
        {
            // The call is allowed when versaoAPI is at least 9.3, or at least 9.2 with the first
            // '/'-separated part of release at least 6. Example: versaoAPI 9.2 with release "6/1"
            // passes, and 9.2 with "5/3" fails. 9.3 with "1/0" passes through the second test, but
            // release is still parsed by the first test and must be numeric. With 9.1, the &&
            // short-circuits, release is never parsed, and null is returned.
            if ((Convert.ToDouble(((VersaoAPIInovacao)versaoAPIInovacao).versaoAPI) >= 9.2 &&
                Convert.ToInt32(((VersaoAPIInovacao)versaoAPIInovacao).release.Split('/')[0]) >= 6) ||
                Convert.ToDouble(((VersaoAPIInovacao)versaoAPIInovacao).versaoAPI) >= 9.3)
            {

                //a partir do release 6 do 9.2 implementar campo da chave PIX
                List<RegistroA27ViewModel> lista = new List<RegistroA27ViewModel>();
                cConexao = new ConexaoBD();
                RegistroA27ViewModel registro;

                SqlCommand cmdLeituraSQL = null;
                SqlDataReader cmdSQLReader = null;
                string querySQL = "";
                bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
                bool leitorSQLABERTO = false;

                int qteTotal = 0;

                // Unlike the other loaders, these shared fields are only updated on the allowed
                // path; a null return leaves cGradeLeit and codGradeLeituraLog as they were.
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;

                try
                {
                    conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                    if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    {
                        gravarLog(1, "Buscando dados A27", 1);

                        querySQL = "SELECT * FROM GradeLeit_A27 WHERE Grade = @Grade" +
                                " AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista" +
                                " AND Indice = @Indice";

                        cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                        cmdLeituraSQL.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                        cmdLeituraSQL.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                        cmdLeituraSQL.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                        cmdLeituraSQL.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                        cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                        if (cmdSQLReader.HasRows)
                        {
                            leitorSQLABERTO = true;

                            while (cmdSQLReader.Read())
                            {
                                registro = new RegistroA27ViewModel();

                                // Every A27 field is copied as trimmed text with no parsing, so a
                                // NULL column yields an empty string and cannot make this load
                                // fail the way a numeric column can in A22 to A25.
                                registro.chave = cmdSQLReader["ChavePIX"].ToString().Trim();
                                registro.nomeEmpresa = cmdSQLReader["Nome_Empresa"].ToString().Trim();
                                registro.cidade = cmdSQLReader["Cidade_Recebedora"].ToString().Trim();
                                registro.enderecoApi = cmdSQLReader["EnderecoAPI_dinamico"].ToString().Trim();

                                lista.Add(registro);
                                qteTotal++;

                            }

                        }

                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;

                        gravarLog(1, "Concluido busca de dados A27 [" + qteTotal.ToString() + " qte reg.]", 1);

                        // This point is reached only for an allowed version. An empty table gives
                        // an empty list here, so for the caller an empty list and null mean
                        // different things.
                        return lista;

                    }
                    else
                    {
                        throw new Exception("Falha ao conectar ao banco de dados ( A5F24ACA-9401-409C-952B-F8C2295695DB )");
                    }

                }
                catch (Exception ex)
                {
                    if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    {
                        if (leitorSQLABERTO)
                        {
                            cmdSQLReader.Dispose();
                            cmdSQLReader.Close();
                            cmdLeituraSQL.Dispose();
                            leitorSQLABERTO = false;
                        }

                        gravarLog(0, "Erro ao gerar registro A27: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A27:\n" + ex.Message, "Controle de Dados",
                                     MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    throw new Exception("Falha ao conectar ao banco de dados ( 818D9807-955C-4DC7-80AB-2660DC8FB971 )");
                }
                finally
                {
                    if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                        cConexao.desconectar();
                }
            }
            else
                return null;

        }

        /// <summary>
        /// Opens its own connection only so that gravarLog has one to write through. If the
        /// connection cannot be opened, nothing is logged and no error is raised. Exceptions are
        /// never propagated.
        /// </summary>
        public void gravarLogExterno(int tipo, string texto, int operacao)
        {
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;


            try
            {
                // The ConexaoBD is created inside the try, so a failure while constructing or
                // opening it is caught here rather than reaching the caller.
                cConexao = new ConexaoBD();
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    // tipo, texto and operacao are passed to gravarLog unchanged, so the caller
                    // chooses the type and operation code that the grid loaders fix at 1.
                    gravarLog(tipo, texto, operacao);
                }

            }
            catch (Exception ex)
            {
                // The error is written through the same connection when it is open. If gravarLog
                // itself was what failed, this second call runs on that same connection.
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    gravarLog(0, "Erro ao gravar log externo: " + ex.Message, 1);
                else
                    MessageBox.Show("Erro ao gravar log externo:\n" + ex.Message, "Controle de Dados",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);


            }
            finally
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    cConexao.desconectar();
            }

        }

        /// <summary>
        /// Returns the valor of the first ControleTelas row for this system, screen and index,
        /// trimmed. It returns an empty string when there is no row, the connection fails, or an
        /// error occurs, so a caller cannot tell a missing setting from a failure.
        /// </summary>
        public string buscaValorTelas(string tela, int indice, int operacao)
        {
            // Starts empty and is only overwritten from a row that was read, so every path that
            // reads nothing returns "".
            string valor = "";

            string querySQL = "";
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            bool leitorSQLABERTO = false;
            SqlCommand cmdLeituraSQL = null;
            SqlDataReader cmdSQLReader = null;


            try
            {
                cConexao = new ConexaoBD();
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);


                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    // Unlike the grid loaders, this method forwards the caller's operacao to
                    // gravarLog here, at the end, and in the catch.
                    gravarLog(1, "Buscando dados em parametrização do sistema(c)", operacao);                    

                    // Example: tela " Envio " and indice 2 look up tela = 'Envio' and indice = 2
                    // within the current formOrigem.sistema, since both strings are trimmed before
                    // binding.
                    querySQL = "SELECT * FROM ControleTelas WHERE sistema = @sistema" + 
                               " AND tela = @tela" +
                               " AND indice = @indice";
                    cmdLeituraSQL = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    // formOrigem must be set before this is called; a null formOrigem or sistema
                    // throws, and that error is caught and turned into an empty result.
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@sistema", formOrigem.sistema.Trim()));
                    // A null tela makes Trim throw. That is caught like any other error, and the
                    // method returns an empty string.
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@tela", tela.Trim()));
                    cmdLeituraSQL.Parameters.Add(new SqlParameter("@indice", indice));
                    cmdSQLReader = cmdLeituraSQL.ExecuteReader();

                    if (cmdSQLReader.HasRows)
                    {
                        leitorSQLABERTO = true;

                        // Only the first row is read; any duplicate rows for the same key are
                        // ignored.
                        if (cmdSQLReader.Read())
                        {

                           valor = cmdSQLReader["valor"].ToString().Trim();
                        }

                    }

                    cmdSQLReader.Dispose();
                    cmdSQLReader.Close();
                    cmdLeituraSQL.Dispose();
                    leitorSQLABERTO = false;

                    gravarLog(1, "Concluido busca de dados de parametrização do sistema(c)", operacao);                    

                }

            }
            catch (Exception ex)
            {
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    gravarLog(0, "Erro ao buscar dados de parametrização do sistema(c): " + ex.Message, operacao);
                }
                else
                    MessageBox.Show("Erro ao buscar dados de parametrização do sistema(c):\n" + ex.Message, "Controle de Dados",
                                     MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // The reset keeps a value read before a later failure, such as one in the final
                // gravarLog, from being returned.
                valor = "";
            }
            finally
            {
                // The finally block cleans up the reader a second time if it is still marked open,
                // then always closes an opened connection, because this method does not rethrow.
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        cmdSQLReader.Dispose();
                        cmdSQLReader.Close();
                        cmdLeituraSQL.Dispose();
                        leitorSQLABERTO = false;
                    }

                    cConexao.desconectar();
                }
            }

            // The return comes after finally, so the reader and connection are already released
            // when the value is handed back.
            return valor;
        }

        /// <summary>
        /// Removes child rows in A12 to A19 that have no parent row in A11 for the given grid, so
        /// the data sent on does not refer to unknown customers. It returns false only when an
        /// exception was caught.
        /// </summary>
        public bool ajustarRegistrosEnvio(int operacao, progSuporteTorvaDex.Model.GradeLeit gradeLeit, int codGradeLeituraLog)
        {

            cConexao = new ConexaoBD();
            SqlCommand cmd = null;
            SqlDataReader sqlDR = null;
            string querySQL = "";
            // pontoTeste holds a short step code that is updated as the method advances and is
            // copied into the error message. It never changes the control flow: "01" to "10" mark
            // the main stages, and inside the loop "08 - " plus the table label marks each DELETE.
            string pontoTeste = "";
            bool conexaoBancoDadosOrgaoTorvaDexABERTA = false;
            bool leitorSQLABERTO = false;
            // Collects one entry per child table whose orphan count is positive; only these
            // entries drive the DELETE loop.
            List<RegistrosValidar> registrosInvalidos = new List<RegistrosValidar>();

            // As in the loaders, these shared fields change before connecting, even when the
            // adjustment is then skipped.
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conexaoBancoDadosOrgaoTorvaDexABERTA = cConexao.conectar(cOrgao);

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    pontoTeste = "01";
                    gravarLog(1, "Ajustando registros de envio", 1);

                    // Counts, for each child table, the rows of the current grid whose CliCodigo
                    // has no matching Codigo in GradeLeit_A11 for the same Grade, Data_ref,
                    // Cod_gradeMista and Indice. Each SELECT yields exactly one row even when
                    // nothing matches, so the reader always returns one count per branch. The
                    // Data_ref comparison is made case- and accent-insensitive with an explicit
                    // collation so tables with different column collations can still be compared.
                    // NOT IN yields no rows at all if the subquery returns a NULL Codigo, so such
                    // a grid would report zero orphans.
                    querySQL = @"SELECT 'A12' tab, COUNT(*) qte FROM GradeLeit_A12 a12
	                            WHERE a12.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a12.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a12.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a12.Cod_gradeMista AND a11.Indice=a12.Indice)
                                AND a12.Grade=@Grade AND a12.Data_ref=@Data_ref AND a12.Cod_gradeMista=@Cod_gradeMista AND a12.Indice=@Indice
                                UNION ALL
                                SELECT 'A13' tab, COUNT(*) qte FROM GradeLeit_A13 a13
	                                WHERE a13.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a13.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a13.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a13.Cod_gradeMista AND a11.Indice=a13.Indice)
                                    AND a13.Grade=@Grade AND a13.Data_ref=@Data_ref AND a13.Cod_gradeMista=@Cod_gradeMista AND a13.Indice=@Indice
                                UNION ALL
                                SELECT 'A14' tab, COUNT(*) qte  FROM GradeLeit_A14 a14
	                                    WHERE a14.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a14.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a14.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a14.Cod_gradeMista AND a11.Indice=a14.Indice)                              
                                    AND a14.Grade=@Grade AND a14.Data_ref=@Data_ref AND a14.Cod_gradeMista=@Cod_gradeMista AND a14.Indice=@Indice
                                UNION ALL
                                SELECT 'A16' tab, COUNT(*) qte FROM GradeLeit_A16 a16
	                                WHERE a16.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a16.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a16.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a16.Cod_gradeMista AND a11.Indice=a16.Indice) 
                                    AND a16.Grade=@Grade AND a16.Data_ref=@Data_ref AND a16.Cod_gradeMista=@Cod_gradeMista AND a16.Indice=@Indice
                                UNION ALL
                                SELECT 'A15' tab, COUNT(*) qte FROM GradeLeit_A15 a15
	                                WHERE a15.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a15.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a15.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a15.Cod_gradeMista AND a11.Indice=a15.Indice)
                                AND a15.Grade=@Grade AND a15.Data_ref=@Data_ref AND a15.Cod_gradeMista=@Cod_gradeMista AND a15.Indice=@Indice
                                UNION ALL
                                SELECT 'A17' tab, COUNT(*) qte FROM GradeLeit_a17 a17
	                                WHERE a17.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a17.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a17.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a17.Cod_gradeMista AND a11.Indice=a17.Indice)
                                AND a17.Grade=@Grade AND a17.Data_ref=@Data_ref AND a17.Cod_gradeMista=@Cod_gradeMista AND a17.Indice=@Indice
                                UNION ALL
                                SELECT 'A18' tab, COUNT(*) qte FROM GradeLeit_a18 a18
	                                WHERE a18.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a18.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a18.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a18.Cod_gradeMista AND a11.Indice=a18.Indice)
                                AND a18.Grade=@Grade AND a18.Data_ref=@Data_ref AND a18.Cod_gradeMista=@Cod_gradeMista AND a18.Indice=@Indice
                                UNION ALL 
                                SELECT 'A19' tab, COUNT(*) qte FROM GradeLeit_a19 a19
	                                WHERE a19.CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 WHERE a11.Grade=a19.Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=a19.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=a19.Cod_gradeMista AND a11.Indice=a19.Indice)
                                AND a19.Grade=@Grade AND a19.Data_ref=@Data_ref AND a19.Cod_gradeMista=@Cod_gradeMista AND a19.Indice=@Indice 
                                ";

                    // The same four parameters serve all eight SELECT branches, because each
                    // branch refers to @Grade, @Data_ref, @Cod_gradeMista and @Indice by name.
                    cmd = new SqlCommand(querySQL, cConexao.conexaoSQL);
                    cmd.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                    cmd.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                    cmd.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                    cmd.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                    pontoTeste = "02";
                    // The reader must be fully closed before any DELETE runs on the same
                    // connection, since SqlConnection allows only one open reader per command
                    // stream without MARS.
                    sqlDR = cmd.ExecuteReader();
                    pontoTeste = "03";
                    // Because the union always yields eight count rows, HasRows is true whenever
                    // the query succeeds.
                    if (sqlDR.HasRows)
                    {
                        pontoTeste = "04";
                        leitorSQLABERTO = true;
                       
                        // Rows arrive in the union's order: A12, A13, A14, A16, A15, A17, A18,
                        // A19. The deletes later follow the same order.
                        while (sqlDR.Read())
                        {
                            pontoTeste = "05";
                            // Only tables with a positive orphan count are queued, so the delete
                            // loop below runs just for tables that need it and an all-zero result
                            // skips every DELETE.
                            if (int.Parse(sqlDR["qte"].ToString()) > 0)
                            {
                                RegistrosValidar reg = new RegistrosValidar();
                                // tab is always one of the literal labels of the count query, so
                                // the table name built for the DELETE is always one of the eight
                                // GradeLeit tables counted above.
                                reg.tab = sqlDR["tab"].ToString();
                                reg.qte = int.Parse(sqlDR["qte"].ToString());
                                registrosInvalidos.Add(reg);
                            }
                        }

                    }
                    pontoTeste = "06";
                    // Closing here, after the loop, is what frees the connection for the DELETE
                    // commands that follow.
                    sqlDR.Dispose();
                    sqlDR.Close();
                    cmd.Dispose();
                    pontoTeste = "07";
                    // Example: counts of A12 = 0, A13 = 3 and A16 = 1 give two entries. Two DELETE
                    // commands then run, on GradeLeit_A13 and then GradeLeit_A16, and two log
                    // lines are written; A12 is never queued.
                    if (registrosInvalidos.Count > 0)
                    {
                        pontoTeste = "08";
                        // No transaction is opened around this loop: each DELETE runs as its own
                        // command, and a failure stops the loop at that table, with pontoTeste
                        // naming it in the error.
                        foreach (RegistrosValidar registroInvalido in registrosInvalidos)
                        {
                            pontoTeste = "08 - " + registroInvalido.tab;
                            // The table name is concatenated into the DELETE because identifiers
                            // cannot be SQL parameters; registroInvalido.tab only comes from the literal labels
                            // of the count query above. The delete reuses the same orphan rule as
                            // the count, with the same explicit collation on Data_ref.
                            querySQL = "DELETE FROM GradeLeit_" + registroInvalido.tab.ToString() + @" WHERE CliCodigo NOT IN (SELECT a11.Codigo FROM GradeLeit_A11 a11 
                                WHERE a11.Grade=GradeLeit_" + registroInvalido.tab.ToString() + @".Grade AND a11.Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI=GradeLeit_" + registroInvalido.tab.ToString() + @".Data_ref COLLATE SQL_Latin1_General_CP1_CI_AI AND a11.Cod_gradeMista=GradeLeit_" + registroInvalido.tab.ToString() + @".Cod_gradeMista AND a11.Indice=GradeLeit_" + registroInvalido.tab.ToString() + @".Indice)
                                AND GradeLeit_" + registroInvalido.tab.ToString() + @".Grade=@Grade AND GradeLeit_" + registroInvalido.tab.ToString() + @".Data_ref=@Data_ref AND GradeLeit_" + registroInvalido.tab.ToString() + @".Cod_gradeMista=@Cod_gradeMista AND GradeLeit_" + registroInvalido.tab.ToString() + @".Indice=@Indice";

                            // leitorSQLABERTO is not reset after the reader was closed. A failure
                            // in this loop therefore still takes the reader branch in the catch,
                            // which releases the closed reader again together with the current
                            // DELETE command.
                            cmd = new SqlCommand(querySQL, cConexao.conexaoSQL);

                            cmd.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cmd.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cmd.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cmd.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));

                            // The affected-row count returned here is discarded, and the qte
                            // stored for the table is not written to the log either. The log
                            // therefore shows which tables were cleaned but not how many rows.
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();

                            // operacao is forwarded here, while the start line and the error line
                            // pass 1.
                            gravarLog(1, "Excluindo registro(s) em " + registroInvalido.tab + " pois não possui(em) registro no A11.", operacao);
                        }
                        pontoTeste = "09";
                    }
                    pontoTeste = "10";

                }

                // Returns true also when the connection could not be opened, since that path
                // neither throws nor logs; callers cannot tell a skipped adjustment from a
                // completed one.
                return true;
            }
            catch (Exception ex)
            {

                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                {
                    if (leitorSQLABERTO)
                    {
                        sqlDR.Dispose();
                        sqlDR.Close();
                        cmd.Dispose();
                        leitorSQLABERTO = false;
                    }

                    // pontoTeste records the last step reached, so the logged code shows where the
                    // failure happened; for example "08 - A15" means the DELETE on GradeLeit_A15
                    // failed.
                    gravarLog(0, "Erro ao gerar ajustar registros de envio[" + pontoTeste.Trim() + "]: " + ex.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar ajustar registros de envio[" + pontoTeste.Trim() + "]:\n" + ex.Message, "Controle de Dados",
                                     MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // Failures are reported through the log or a message box and turned into false
                // instead of propagating, so the caller decides whether to continue sending.
                return false;
            }
            finally
            {
                // Whether the method returns true or false, finally closes the connection if it
                // was opened; it runs after the return value has already been chosen.
                if (conexaoBancoDadosOrgaoTorvaDexABERTA)
                    cConexao.desconectar();
            }

        }

        #endregion

        

    }
}
