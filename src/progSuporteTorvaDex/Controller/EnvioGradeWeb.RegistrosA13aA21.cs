/*
 * Loads the rows of nine tables, GradeLeit_A13 through GradeLeit_A21, that belong to one reading
 * grid and turns each row into a view model list. Each BuscaDadosGrade method follows the same
 * path. It stores the grid and the log code in shared instance fields and opens a new ConexaoBD
 * for cOrgao. It then runs one parameterized SELECT filtered by Grade, Data_ref, Cod_gradeMista
 * and Indice, maps each row column by column, logs the start and the row count through gravarLog,
 * and disconnects in finally. Because the methods replace cConexao, cGradeLeit and
 * codGradeLeituraLog, two of them must not run at once on one instance. On any failure the caller
 * gets an exception rather than a partial list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using System.Data.OleDb;
using progSuporteTorvaDex.Repository;
using RestSharp;
using Newtonsoft.Json;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using Ionic.Zlib;
using progSuporteTorvaDex.Controller;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        /// <summary>
        /// Returns every GradeLeit_A13 row of the given grid as a RegistroA13ViewModel. If no rows
        /// match, it returns an empty list. A connection failure, a missing column, or a Tipo or
        /// NumeroLinha that cannot be parsed makes the method throw after it has logged the error
        /// or shown a message box. The codGradeLeituraLog argument is only stored in the instance
        /// field.
        /// </summary>
        public List<RegistroA13ViewModel> BuscaDadosGradeA13(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            // The list is filled only inside the read loop and is returned only from the success
            // path, so a caller never receives the rows read before a failure.
            List<RegistroA13ViewModel> listaRegistros = new List<RegistroA13ViewModel>();
            // A new ConexaoBD replaces the shared field on every call, so conectar and desconectar
            // below act on this call's own connection object and not on one left by an earlier
            // call.
            cConexao = new ConexaoBD();

            RegistroA13ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            // Records whether the read loop was entered, so the catch block knows whether reader
            // and cmd still need releasing. It becomes true only after HasRows reports data.
            bool sqlReaderOpen = false;
            // Counts the mapped rows for the completion log entry. When the method returns, it
            // equals listaRegistros.Count.
            int qteReg = 0;
            //=================
            
            cGradeLeit = gradeLeit;
            // Both fields are assigned before connecting, so from the first gravarLog call on the
            // instance holds this call's grid and log code.
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                // conectar reports failure by returning false. If it throws instead, conn also
                // stays false, and the error goes to the message box branch of the catch.
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    // Progress entries pass 1 as the first gravarLog argument, while the catch
                    // block logs errors with 0.
                    gravarLog(1, "Buscando dados A13", 1);

                    //Buscando os dados do registro a13
                    strSql = "SELECT * FROM GradeLeit_A13 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    // The four filter values are bound as parameters, not concatenated into the
                    // text, so the SQL string is identical for every grid. SELECT * suits the
                    // mapping below because columns are read by name: an extra column is ignored,
                    // but a renamed or missing one throws IndexOutOfRangeException.
                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    // Data_ref is turned into text before binding, and Convert.ToString formats
                    // with the current culture. The parameter therefore reaches SQL Server as a
                    // string, and the match relies on the server converting that text to the
                    // column's type.
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    // The command runs on cConexao.conexaoSQL, which conectar must already have
                    // opened.
                    reader = cmd.ExecuteReader();

                    // With no matching rows, the loop is skipped and sqlReaderOpen stays false.
                    // The method still releases the reader, logs "[0 qte reg.]" and returns an
                    // empty list.
                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA13ViewModel();
                            // CliCodigo is kept as trimmed text, so a code such as "0012" keeps
                            // its leading zeros. A NULL column becomes an empty string, because
                            // DBNull.ToString() returns "".
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            // Numeric columns pass through text and int.Parse, so " 42 " becomes
                            // 42. A NULL column gives "", and int.Parse("") throws
                            // FormatException, which stops the whole read and ends in the catch
                            // block.
                            registro.Tipo = int.Parse(reader["Tipo"].ToString().Trim());
                            registro.NumeroLinha = int.Parse(reader["NumeroLinha"].ToString().Trim());
                            registro.LinhaMensagem = reader["LinhaMensagem"].ToString().Trim();

                            // Rows are added in the order the reader returns them. The query has
                            // no ORDER BY, so that order is whatever the server produces.
                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    // The reader and command are released on the success path, and sqlReaderOpen
                    // is cleared right after. If the log call below then throws, the catch block
                    // will not release them a second time.
                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    // Three matching rows, for example, produce the entry "Concluido busca de
                    // dados A13 [3 qte reg.]".
                    gravarLog(1, "Concluido busca de dados A13 [" + qteReg.ToString() + " qte reg.]", 1);

                    // The return value is fixed here, and desconectar in finally still runs before
                    // control goes back to the caller.
                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( D18717D9-122E-463D-8EE1-62CE4F94AC4D )");
            }
            catch (Exception erro)
            {
                // conn selects how the error is reported. When conectar failed, the thrown "Falha
                // ao conectar" text goes to the message box and nothing is logged. Once connected,
                // the error goes only to gravarLog.
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        // This runs only when the failure happened inside the read loop, for
                        // instance a FormatException from int.Parse on one row. The reader and
                        // command are released before finally calls desconectar.
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // The error is logged here and not rethrown. Execution continues past finally
                    // to the throw at the end of the method, so the caller sees that closing
                    // message, not erro.Message.
                    gravarLog(0, "Erro ao gerar registro A13: " + erro.Message, 1);
                }
                else 
                {
                    MessageBox.Show("Erro ao gerar registro A13:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // finally runs after a return and after a caught error alike. After a caught error
                // it is followed by the closing throw, whose bracketed code differs from the one
                // inside try, so the two exits can be told apart by their message.
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( 67FD9D8D-5909-42C1-91A6-46CD8B15E263 )");
        }


        /// <summary>
        /// Same flow as BuscaDadosGradeA13 over GradeLeit_A14, mapping eleven columns per row into
        /// RegistroA14ViewModel. Six of them go through int.Parse and one through decimal.Parse. A
        /// NULL or non-numeric value in any of those seven columns makes the whole call fail, not
        /// just that row.
        /// </summary>
        public List<RegistroA14ViewModel> BuscaDadosGradeA14(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA14ViewModel> listaRegistros = new List<RegistroA14ViewModel>();
            // The shared connection field is replaced again here. A sibling method running at the
            // same moment on this instance would have its cConexao swapped out under it.
            cConexao = new ConexaoBD();

            RegistroA14ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A14", 1);

                    //Buscando os dados do registro a14
                    strSql = "SELECT * FROM GradeLeit_A14 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    // The WHERE clause is the same four-column filter as in every method of this
                    // class. Only the table name changes, so one GradeLeit drives all nine reads.
                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA14ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            registro.NumeroLinha = int.Parse(reader["NumeroLinha"].ToString().Trim());
                            // MesAnoReferenciaFatura and DataPagamentoFatura stay as text exactly
                            // as the column's ToString renders them, after Trim. No date parsing
                            // happens here, so if the column is a date type, the text follows the
                            // current culture.
                            registro.MesAnoReferenciaFatura = reader["MesAnoReferenciaFatura"].ToString().Trim();
                            // int.Parse accepts only whole numbers. If a column stores a value
                            // such as 12.00, its text "12.00" throws FormatException even though
                            // the value is whole.
                            registro.ConsumoMes = int.Parse(reader["ConsumoMes"].ToString().Trim());
                            registro.NumeroDiasConsumoMes = int.Parse(reader["NumeroDiasConsumoMes"].ToString().Trim());
                            // decimal.Parse uses the current culture, the same culture the
                            // column's ToString just used, so the round trip holds. Under a
                            // comma-decimal culture, 2.5 is written "2,5" and parsed back as 2.5.
                            registro.MediaConsumoDia = decimal.Parse(reader["MediaConsumoDia"].ToString().Trim());
                            registro.CodigoOcorrencia = int.Parse(reader["CodigoOcorrencia"].ToString().Trim());
                            registro.SituacaoLeitura = reader["SituacaoLeitura"].ToString().Trim();
                            registro.LeituraAnterior = int.Parse(reader["LeituraAnterior"].ToString().Trim());
                            registro.DataPagamentoFatura = reader["DataPagamentoFatura"].ToString().Trim();
                            registro.ConsumoFaturado = int.Parse(reader["ConsumoFaturado"].ToString().Trim());

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    // This is the success-path release, matching the one in the catch block, which
                    // runs only while sqlReaderOpen is still true.
                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A14 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 559A5A40-31EA-4979-A575-88F9B5084215 )");
            }
            catch (Exception erro)
            {
                // The catch chooses its branch by conn, not by exception type. A parse error and a
                // failure of the query itself are therefore logged the same way.
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // As in A13, the caught error is logged with level 0 and swallowed. The method
                    // then leaves through the closing throw after finally.
                    gravarLog(0, "Erro ao gerar registro A14: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A14:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( 0DD0922F-9DD4-41AB-AFF6-803FD4D2C776 )");
        }

        /// <summary>
        /// Reads GradeLeit_A15 rows into RegistroA15ViewModel: a client code, a service code, an
        /// upper consumption limit and a percentage per row. The method does no grouping or
        /// de-duplication, so rows that share a CliCodigo come back as separate items.
        /// </summary>
        public List<RegistroA15ViewModel> BuscaDadosGradeA15(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA15ViewModel> listaRegistros = new List<RegistroA15ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA15ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A15", 1);

                    //Buscando os dados do registro a15
                    strSql = "SELECT * FROM GradeLeit_A15 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    // The same parameter set is rebuilt on a new SqlCommand for each call. Nothing
                    // is cached between calls, so a changed grid is picked up on the next read.
                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA15ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            // ServCodigo and ConsumoLimiteSuperior must hold whole numbers that
                            // fit in an int. A value above 2147483647 gives OverflowException,
                            // which the catch block handles like any other error.
                            registro.ServCodigo = int.Parse(reader["ServCodigo"].ToString().Trim());
                            registro.ConsumoLimiteSuperior = int.Parse(reader["ConsumoLimiteSuperior"].ToString().Trim());
                            // ValorPercentual is kept as the stored number. Under a comma culture,
                            // "15,00" becomes 15.00m, and no division by 100 takes place here.
                            registro.ValorPercentual = decimal.Parse(reader["ValorPercentual"].ToString().Trim());

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A15 [" + qteReg.ToString() + " qte reg.]", 1);

                    // Reaching this line means every row parsed. A single bad row anywhere in the
                    // table slice means no A15 list is returned at all.
                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 0C4016C3-1522-461C-9C88-3985BC762107 )");
            }
            catch (Exception erro)
            {
                // With conn true, the connection was open when the error occurred, and finally
                // closes it after logging.
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A15: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A15:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( 29538F91-591C-4479-A51B-F9172B39ACE7 )");
        }


        /// <summary>
        /// Reads GradeLeit_A16 into RegistroA16ViewModel, twelve columns per row: six integers, two
        /// decimals and four text values. This is the widest mapping in the class, and each of its
        /// eight parse calls is a point where one bad row aborts the call.
        /// </summary>
        public List<RegistroA16ViewModel> BuscaDadosGradeA16(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA16ViewModel> listaRegistros = new List<RegistroA16ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA16ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A16", 1);

                    //Buscando os dados do registro a16
                    strSql = "SELECT * FROM GradeLeit_A16 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA16ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            // TipoCategoria and SubCategoria are parsed separately. Each must be a
                            // whole number on its own, so a NULL in either one fails the row.
                            registro.TipoCategoria = int.Parse(reader["TipoCategoria"].ToString().Trim());
                            registro.SubCategoria = int.Parse(reader["SubCategoria"].ToString().Trim());
                            // FracaoCategoria and PercCobrancaEsgoto use the same culture round
                            // trip as every decimal column in this class.
                            registro.FracaoCategoria = decimal.Parse(reader["FracaoCategoria"].ToString().Trim());
                            // CobraEsgotoCategoria, IsentaFaturaTarifaMinima and
                            // ImprimeFaturaIsenta are kept as trimmed text. Nothing maps them to
                            // bool here, so whatever codes the table stores reach the view model
                            // unchanged.
                            registro.CobraEsgotoCategoria = reader["CobraEsgotoCategoria"].ToString().Trim();
                            registro.TipoCobrancaEsgoto = int.Parse(reader["TipoCobrancaEsgoto"].ToString().Trim());
                            registro.PercCobrancaEsgoto = decimal.Parse(reader["PercCobrancaEsgoto"].ToString().Trim());
                            registro.TipoDescontoFaixa = int.Parse(reader["TipoDescontoFaixa"].ToString().Trim());
                            registro.TipoAcaoPrimeiraFaixa = int.Parse(reader["TipoAcaoPrimeiraFaixa"].ToString().Trim());                           
                            registro.IsentaFaturaTarifaMinima = reader["IsentaFaturaTarifaMinima"].ToString().Trim();                           
                            registro.ImprimeFaturaIsenta = reader["ImprimeFaturaIsenta"].ToString().Trim();
                            registro.TipoCriterioFaturaIsenta = int.Parse(reader["TipoCriterioFaturaIsenta"].ToString().Trim());

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    // The count logged here is the number of A16 rows for the grid. Since the
                    // query has no join, each table row yields exactly one list item.
                    gravarLog(1, "Concluido busca de dados A16 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 8247ACEF-F9C8-41E6-968B-025C02856848 )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // An A16 error leaves the method through the closing throw, like A13 to A16
                    // and A18 to A21, but unlike A17.
                    gravarLog(0, "Erro ao gerar registro A16: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A16:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( FD7A2B27-1DB1-4924-9498-01FA2F23320D )");
        }

        /// <summary>
        /// Reads GradeLeit_A17 into RegistroA17ViewModel. Unlike the other methods, once connected
        /// it rethrows from the catch block with "Falha ao carregar dados no registro A17", so a
        /// read error surfaces as a load failure and not as the connection message. The
        /// txIdEstaticoPix column may be absent from the table.
        /// </summary>
        public List<RegistroA17ViewModel> BuscaDadosGradeA17(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA17ViewModel> listaRegistros = new List<RegistroA17ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA17ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================
            
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A17", 1);

                    //Buscando os dados do registro a17
                    strSql = "SELECT * FROM GradeLeit_A17 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA17ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            registro.DataVencimento = reader["DataVencimento"].ToString().Trim();
                            // ValorTotalDebitos is the only parsed value in this mapping. All
                            // other fields, including the dates and CodigoBarras, are copied as
                            // trimmed text, so a NULL in them becomes "" instead of an error.
                            registro.ValorTotalDebitos = decimal.Parse(reader["ValorTotalDebitos"].ToString().Trim());
                            // CodigoBarras is text, so leading zeros and the full digit count are
                            // kept. An int would drop them and overflow on long codes.
                            registro.CodigoBarras = reader["CodigoBarras"].ToString().Trim();
                            registro.NumeroComunicado = reader["NumeroComunicado"].ToString().Trim();
                            registro.DataCorte = reader["DataCorte"].ToString().Trim();
                            registro.ImprimeExtratoDebito = reader["ImprimeExtratoDebito"].ToString().Trim();
                            registro.ImprimeComunicadoDebito = reader["ImprimeComunicadoDebito"].ToString().Trim();
                            // Reading a column the result set lacks throws
                            // IndexOutOfRangeException. This empty catch absorbs it, so tables
                            // without txIdEstaticoPix still load, and TxIdPixEstatico keeps the
                            // value the new view model starts with. It catches every exception
                            // type, not only the missing-column case.
                            try
                            {
                                // The column name txIdEstaticoPix and the property name
                                // TxIdPixEstatico differ in word order. A change to either one
                                // must keep this pairing.
                                registro.TxIdPixEstatico = reader["txIdEstaticoPix"].ToString().Trim();
                            }
                            catch
                            {

                            }

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A17 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 33C83887-860F-4FBF-AC63-E34E5384AC6C )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        // The reader is released before the rethrow below, because once the new
                        // exception leaves the method, nothing else holds a reference to this
                        // reader.
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A17: " + erro.Message, 1);

                    // This throw leaves the method from inside catch. finally still runs
                    // desconectar first, and the closing throw at the end is reached only on the
                    // message box path. The new exception carries no inner exception, so the
                    // details of erro survive only in the gravarLog entry.
                    throw new Exception("Falha ao carregar dados no registro A17");
                }
                else 
                {
                    MessageBox.Show("Erro ao gerar registro A17:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( A703504A-A8B7-4EC1-BD24-5E1E2DAC0B54 )");
        }

        /// <summary>
        /// Reads GradeLeit_A18 into RegistroA18ViewModel, ten columns per row, of which only
        /// ValorDebito is parsed. The other nine stay as trimmed text, so NULLs in them become
        /// empty strings and never stop the read.
        /// </summary>
        public List<RegistroA18ViewModel> BuscaDadosGradeA18(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA18ViewModel> listaRegistros = new List<RegistroA18ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA18ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================
            
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A18", 1);

                    //Buscando os dados do registro a18
                    strSql = "SELECT * FROM GradeLeit_A18 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA18ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            registro.MesAnoReferenciaDebito = reader["MesAnoReferenciaDebito"].ToString().Trim();
                            registro.DataVencimentoDebito = reader["DataVencimentoDebito"].ToString().Trim();
                            // A NULL ValorDebito gives "", and decimal.Parse("") throws
                            // FormatException. The catch block logs that error and swallows it,
                            // and the caller then receives the closing throw.
                            registro.ValorDebito = decimal.Parse(reader["ValorDebito"].ToString().Trim());
                            registro.CobraImprimeDebito = reader["CobraImprimeDebito"].ToString().Trim();
                            // IdentificadorParcelaDebito and DescricaoParcelaDebito are copied as
                            // text. Nothing here checks that rows with the same CliCodigo carry
                            // distinct installment identifiers.
                            registro.IdentificadorParcelaDebito = reader["IdentificadorParcelaDebito"].ToString().Trim();
                            registro.ImprimeDebitoComunicadoDebito = reader["ImprimeDebitoComunicadoDebito"].ToString().Trim();
                            registro.ImprimeDebitoExtratoDebito = reader["ImprimeDebitoExtratoDebito"].ToString().Trim();
                            registro.DescricaoParcelaDebito = reader["DescricaoParcelaDebito"].ToString().Trim();
                            // DataCorte is also read by BuscaDadosGradeA17 from GradeLeit_A17.
                            // Here it comes from each A18 row, so it can differ between debit rows
                            // of one client.
                            registro.DataCorte = reader["DataCorte"].ToString().Trim();                            

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A18 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 23C184B6-C713-479C-8DDA-63359EA46108 )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // This catch does not rethrow. An A18 read error and an A18 connection failure
                    // therefore both reach the caller as the same closing exception, and only the
                    // log or the message box shows which one occurred.
                    gravarLog(0, "Erro ao gerar registro A18: " + erro.Message, 1);
                }
                else 
                {
                    MessageBox.Show("Erro ao gerar registro A18:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( 8A56BD53-B86B-4C42-8BF3-939825A2229D )");
        }

        /// <summary>
        /// Reads GradeLeit_A19 into RegistroA19ViewModel: four integer codes, two descriptions, a
        /// text flag and the client code. A code column that holds text or NULL aborts the whole
        /// call.
        /// </summary>
        public List<RegistroA19ViewModel> BuscaDadosGradeA19(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA19ViewModel> listaRegistros = new List<RegistroA19ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA19ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A19", 1);

                    //Buscando os dados do registro a19
                    strSql = "SELECT * FROM GradeLeit_A19 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA19ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            // TipoConfiguracao and TipoCobranca are parsed as plain integers. No
                            // range check is made here, so any whole number the column holds,
                            // including zero or a negative value, reaches the view model.
                            registro.TipoConfiguracao = int.Parse(reader["TipoConfiguracao"].ToString().Trim());
                            registro.TipoCobranca = int.Parse(reader["TipoCobranca"].ToString().Trim());
                            // Each service code is read next to its description, but the two are
                            // not checked against each other. A code with an empty description
                            // passes through unchanged.
                            registro.CodigoServicoAguaEsgoto = int.Parse(reader["CodigoServicoAguaEsgoto"].ToString().Trim());
                            registro.DescricaoServicoAguaEsgoto = reader["DescricaoServicoAguaEsgoto"].ToString().Trim();
                            registro.CodigoServicoOutrosServicos = int.Parse(reader["CodigoServicoOutrosServicos"].ToString().Trim());
                            registro.DescricaoOutrosServicos = reader["DescricaoOutrosServicos"].ToString().Trim();
                            // ImprimeDependenteAtoLeitura is kept as text, like the other flag
                            // columns in this class.
                            registro.ImprimeDependenteAtoLeitura = reader["ImprimeDependenteAtoLeitura"].ToString().Trim();

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A19 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 0CF80D30-B8FB-43FD-BF7E-E99832CAF90B )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // The grid and log code stored at the start of the call are still in the
                    // instance fields when this error entry is written.
                    gravarLog(0, "Erro ao gerar registro A19: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A19:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( 88CE0E5A-0D4A-435B-96C2-B61EDBA1C6F7 )");
        }

        /// <summary>
        /// Reads GradeLeit_A20 into RegistroA20ViewModel. Each row links two client codes,
        /// CliCodigoMestre and CliCodigoDependente, plus an integer situation type, instead of
        /// carrying a single CliCodigo.
        /// </summary>
        public List<RegistroA20ViewModel> BuscaDadosGradeA20(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA20ViewModel> listaRegistros = new List<RegistroA20ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA20ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A20", 1);

                    //Buscando os dados do registro a20
                    strSql = "SELECT * FROM GradeLeit_A20 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA20ViewModel();
                            // Both codes stay as text, so leading zeros are kept the same way
                            // CliCodigo is kept in the other registers. Nothing here checks that
                            // either code appears in those registers.
                            registro.CliCodigoMestre = reader["CliCodigoMestre"].ToString().Trim();
                            registro.CliCodigoDependente = reader["CliCodigoDependente"].ToString().Trim();
                            // TipoSituacaoDependente is the only parsed column. A NULL there fails
                            // the whole read, even if both client codes are present.
                            registro.TipoSituacaoDependente = int.Parse(reader["TipoSituacaoDependente"].ToString().Trim());

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    // The count is the number of links, not of clients. A master with three
                    // dependents adds 3 to it.
                    gravarLog(1, "Concluido busca de dados A20 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 5F44D142-0C1D-4460-B024-79B750CDFB3C )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A20: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A20:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( A759545B-A9CA-403E-A207-928E74E748F9 )");
        }

        /// <summary>
        /// Reads GradeLeit_A21 into RegistroA21ViewModel. Every mapped column is text, so unlike
        /// the other methods no row can fail on parsing. Only a connection, query or missing-column
        /// error ends in the catch block.
        /// </summary>
        public List<RegistroA21ViewModel> BuscaDadosGradeA21(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA21ViewModel> listaRegistros = new List<RegistroA21ViewModel>();
            cConexao = new ConexaoBD();

            RegistroA21ViewModel registro;

            //Conexão com o BD
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            String strSql = "";
            bool conn = false;
            bool sqlReaderOpen = false;
            int qteReg = 0;
            //=================

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conn = cConexao.conectar(cOrgao);
                if (conn)
                {
                    gravarLog(1, "Buscando dados A21", 1);

                    //Buscando os dados do registro a21
                    strSql = "SELECT * FROM GradeLeit_A21 WHERE " +
                             "Grade = @Grade AND " +
                             "Data_ref = @Data_ref AND " +
                             "Cod_gradeMista = @Cod_gradeMista AND " +
                             "Indice = @Indice";

                    cmd = new SqlCommand(strSql, cConexao.conexaoSQL);
                    cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
                    cmd.Parameters.AddWithValue("@Data_ref", Convert.ToString((object)gradeLeit.Data_ref));
                    cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
                    cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        sqlReaderOpen = true;
                        while (reader.Read())
                        {
                            registro = new RegistroA21ViewModel();
                            registro.CliCodigo = reader["CliCodigo"].ToString().Trim();
                            // MesAnoReferencia, DataVencimento and DataPagamento are copied as
                            // text, so their format is whatever ToString gives for the stored
                            // column type under the current culture.
                            registro.MesAnoReferencia = reader["MesAnoReferencia"].ToString().Trim();
                            registro.DataVencimento = reader["DataVencimento"].ToString().Trim();
                            // A NULL in DataPagamento becomes "" rather than an error, so callers
                            // see an empty string where no value was stored.
                            registro.DataPagamento = reader["DataPagamento"].ToString().Trim();
                            registro.Descricao = reader["Descricao"].ToString().Trim();                            

                            listaRegistros.Add(registro);
                            qteReg = qteReg + 1;
                        }
                    }

                    reader.Dispose();
                    reader.Close();
                    cmd.Dispose();
                    sqlReaderOpen = false;

                    gravarLog(1, "Concluido busca de dados A21 [" + qteReg.ToString() + " qte reg.]", 1);

                    return listaRegistros;
                }

                //Se a conexão falhar dispara a exceção abaixo
                throw new Exception("Falha ao conectar ao banco de dados ( 2697D58E-4262-45F0-A0F4-EE32B9171953 )");
            }
            catch (Exception erro)
            {
                if (conn)
                {
                    //Interrompe o loop de leitura
                    if (sqlReaderOpen)
                    {
                        reader.Dispose();
                        reader.Close();
                        cmd.Dispose();
                        sqlReaderOpen = false;
                    }

                    // As in the other methods apart from A17, the error is logged and swallowed
                    // here, and the closing throw after finally reaches the caller.
                    gravarLog(0, "Erro ao gerar registro A21: " + erro.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A21:\n" + erro.Message,
                        "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // desconectar runs only when conectar returned true. After a failed connection,
                // nothing is closed, and the user has already seen the message box.
                if (conn) cConexao.desconectar();
            }

            //Se a conexão falhar dispara a exceção abaixo
            throw new Exception("Falha ao conectar ao banco de dados ( EADE2740-E554-477C-9858-BC6B9C38109A )");
        }
    }
}
