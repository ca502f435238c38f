/*
 * Loads the settings records of one reading grade from the SQL Server tables GradeLeit_A01 to
 * GradeLeit_A07 and maps their rows into view models. While it works, it reports progress to a
 * list on the owning form and to the GradeLeit_Log table. Each public BuscaDados method first
 * stores the grade and the log code in fields. It then opens a new connection, logs the start, and
 * queries by the four grade key columns bound in adicionarParametrosGrade. After mapping the rows
 * it logs a count and disconnects in finally. gravarLog reads that shared state and writes through
 * the open connection, so it is only useful between a successful conectar and desconectar. On any
 * failure a method logs the error, or shows it in a message box if no connection exists, and
 * throws a new Exception whose message holds a fixed identifier.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using System.Globalization;
using Newtonsoft.Json;
using progSuporteTorvaDex.Views;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        /// <summary>
        /// Passed to conectar on every lookup to open the database, and supplies OperadorSys for
        /// the Operador column of each log row.
        /// </summary>
        private Orgao cOrgao;
        /// <summary>
        /// Grade key of the current lookup. Each BuscaDados method sets it before its first
        /// gravarLog call, because gravarLog reads it to fill Grade, Data_ref, Cod_gradeMista and
        /// Indice in the log row.
        /// </summary>
        private GradeLeit cGradeLeit;
        /// <summary>
        /// Written to every GradeLeit_Log row. Like cGradeLeit, it is overwritten on each lookup,
        /// so two lookups running at once on one instance would mix their log rows.
        /// </summary>
        private int codGradeLeituraLog;
        /// <summary>
        /// gravarLog writes to this form's lstMensagem list, advances its linhaLog counter and
        /// reads its idMaquina. The line counter therefore lives with the form, not with this
        /// object.
        /// </summary>
        private FrmEnvioGradeReaderWeb formOrigem;
        /// <summary>
        /// Replaced by a new ConexaoBD at the start of each lookup. gravarLog uses whichever
        /// instance is current, so it must run while that one is connected.
        /// </summary>
        private ConexaoBD cConexao;
        private bool pix;
        /// <summary>
        /// A private pt-BR culture that the constructor adjusts. The Parse and ToString calls below
        /// do not use it; they take the thread's current culture.
        /// </summary>
        private CultureInfo minhaCultura = new CultureInfo("pt-BR");

        /// <summary>
        /// Only stores references and tunes the culture; no connection is opened until a BuscaDados
        /// method runs.
        /// </summary>
        public EnvioGradeWeb(Orgao orgao, FrmEnvioGradeReaderWeb formOrigem)
        {
            cOrgao = orgao;
            this.formOrigem = formOrigem;

            // new CultureInfo gives a writable instance, so these overrides change only this copy
            // and leave the process culture untouched.
            minhaCultura.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
            minhaCultura.DateTimeFormat.ShortTimePattern = "HH:mm:ss";

            // With these settings, 1234.5 formatted with "N" gives "1234.50" instead of the pt-BR
            // default "1.234,50".
            minhaCultura.NumberFormat.NumberDecimalDigits = 2;
            minhaCultura.NumberFormat.NumberDecimalSeparator = ".";
            minhaCultura.NumberFormat.NumberGroupSeparator = "";
        }

        private void adicionarParametrosGrade(SqlCommand cmd, GradeLeit gradeLeit)
        {
            cmd.Parameters.AddWithValue("@Grade", gradeLeit.Grade);
            // A null Data_ref is sent as an empty string, so the parameter always carries a value
            // and the WHERE clause then matches rows whose Data_ref is empty.
            cmd.Parameters.AddWithValue("@Data_ref", gradeLeit.Data_ref ?? "");
            cmd.Parameters.AddWithValue("@Cod_gradeMista", gradeLeit.Cod_gradeMista);
            cmd.Parameters.AddWithValue("@Indice", gradeLeit.Indice);
        }

        /// <summary>
        /// Shows a timestamped line in the form's list, then inserts the same message into
        /// GradeLeit_Log through the open cConexao. Every call shown passes tipoEvento 1 for
        /// progress or 0 for errors, with operacao 1.
        /// </summary>
        private void gravarLog(int tipoEvento, string mensagem, int operacao)
        {
            try
            {
                // Processes pending window messages so the list can repaint during a long lookup.
                Application.DoEvents();

                formOrigem.lstMensagem.Items.Add(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + mensagem.Trim());
                // Selecting the newest item scrolls the list to it, keeping the latest message
                // visible.
                formOrigem.lstMensagem.SetSelected(formOrigem.lstMensagem.Items.Count - 1, true);

                // The list already shows the original text; only the stored copy has apostrophes
                // turned into asterisks, e.g. "can't" is logged as "can*t".
                mensagem = mensagem.Trim().Replace("'", "*");
                // Rises by one on each call, before the insert runs, so a failed insert still uses
                // up a line number.
                formOrigem.linhaLog = (formOrigem.linhaLog + 1);

                string sql = "INSERT INTO GradeLeit_Log(CodGradeLeituraLog, Linha, IdMaquina, Grade, Data_ref, Cod_gradeMista, Indice, DataEvento, TipoEvento, Mensagem, Operador, Operacao) " +
                        "VALUES(@CodGradeLeituraLog, " +
                        "@Linha, " +
                        "@IdMaquina, " +
                        "@Grade, " +
                        "@Data_ref, " +
                        "@Cod_gradeMista, " +
                        "@Indice, " +
                        "GETDATE(), " +
                        "@TipoEvento, " +
                        "@Mensagem, " +
                        "@Operador, " +
                        "@Operacao )";

                // Reuses the connection the caller opened. If it is closed, ExecuteNonQuery throws
                // and the catch below shows the error.
                SqlCommand cmd = new SqlCommand(sql, cConexao.conexaoSQL);
                cmd.Parameters.AddWithValue("@CodGradeLeituraLog", codGradeLeituraLog);
                cmd.Parameters.AddWithValue("@Linha", formOrigem.linhaLog);
                cmd.Parameters.AddWithValue("@IdMaquina", formOrigem.idMaquina.Trim());
                // The key comes from the cGradeLeit field, not from an argument, so each caller
                // must assign that field first.
                adicionarParametrosGrade(cmd, cGradeLeit);
                cmd.Parameters.AddWithValue("@TipoEvento", tipoEvento);
                cmd.Parameters.AddWithValue("@Mensagem", mensagem.Trim());
                cmd.Parameters.AddWithValue("@Operador", cOrgao.OperadorSys ?? "");
                cmd.Parameters.AddWithValue("@Operacao", operacao);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                // The error is shown and not rethrown, so a failed log write does not interrupt
                // the lookup that called gravarLog.
                MessageBox.Show("Erro ao gravar log de trabalho:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the first matching row of GradeLeit_A01. If no row matches, the returned view
        /// model keeps its default property values. Any error, including a failed connection, ends
        /// in a thrown exception after being logged or shown.
        /// </summary>
        public RegistroA01ViewModel BuscaDadosGradeA01(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            RegistroA01ViewModel a01ViewModel = new RegistroA01ViewModel();
            // A new connection object on every call. It is stored in the field rather than a local
            // so that gravarLog can write through it.
            cConexao = new ConexaoBD();
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            // Later decides two things: whether errors go to the log table or to a message box,
            // and whether finally disconnects.
            bool conectou = false;
            // Lets the catch block release the reader only when ExecuteReader succeeded and rows
            // were found.
            bool drOpen = false;

            // Must happen before the first gravarLog call, which reads both fields.
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                // When conectar returns false, the throw in the else branch is caught below with
                // conectou still false. The user then sees a message box, and the caller receives
                // the catch block's exception.
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    // Logged only after the connection is up, because gravarLog writes through it.
                    gravarLog(1, "Buscando dados A01", 1);

                    //Busca algumas configurações A01
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A01 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    // The reader holds the connection until it is closed, which is why it is
                    // released before the completion log below.
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    // HasRows is false for an empty result. In that case no property is set and
                    // the defaults are returned.
                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        // A single Read, so only the first matching row is used and any further
                        // rows are ignored.
                        if (drBuscaBD.Read())
                        {
                            // Each Parse converts the column's text. A NULL column becomes an
                            // empty string, Parse throws FormatException, and the catch block
                            // aborts the whole record.
                            a01ViewModel.TipoCategoriaPrioritaria01 = int.Parse(drBuscaBD["TipoCategoriaPrioritaria01"].ToString());
                            a01ViewModel.TipoCategoriaPrioritaria02 = int.Parse(drBuscaBD["TipoCategoriaPrioritaria02"].ToString());
                            a01ViewModel.TipoCategoriaPrioritaria03 = int.Parse(drBuscaBD["TipoCategoriaPrioritaria03"].ToString());
                            a01ViewModel.TipoCategoriaPrioritaria04 = int.Parse(drBuscaBD["TipoCategoriaPrioritaria04"].ToString());
                            a01ViewModel.TipoCategoriaPrioritaria05 = int.Parse(drBuscaBD["TipoCategoriaPrioritaria05"].ToString());
                            a01ViewModel.ImprimeContaDescontoTotal = drBuscaBD["ImprimeContaDescontoTotal"].ToString().Trim();
                            a01ViewModel.TipoAcaoOcorrencia = int.Parse(drBuscaBD["TipoAcaoOcorrencia"].ToString());
                            a01ViewModel.TipoTransmissao = drBuscaBD["TipoTransmissao"].ToString().Trim();
                            a01ViewModel.DescricaoAgua = drBuscaBD["DescricaoAgua"].ToString().Trim();
                            a01ViewModel.DescricaoEsgoto = drBuscaBD["DescricaoEsgoto"].ToString().Trim();
                            a01ViewModel.DescricaoTBOAgua = drBuscaBD["DescricaoTBOAgua"].ToString().Trim();
                            a01ViewModel.DescricaoTBOEsgoto = drBuscaBD["DescricaoTBOEsgoto"].ToString().Trim();
                            a01ViewModel.ImprimeTBOUnificada = drBuscaBD["ImprimeTBOUnificada"].ToString().Trim();
                            a01ViewModel.OmitirConsumoFaturaTarifaMinima = drBuscaBD["OmitirConsumoFaturaTarifaMinima"].ToString().Trim();
                            // decimal.Parse uses the current culture. A decimal column's ToString
                            // uses the same culture and agrees with it. Text columns must follow
                            // that culture: under pt-BR, "12.50" is read as 1250.
                            a01ViewModel.ValorMinimoConta = decimal.Parse(drBuscaBD["ValorMinimoConta"].ToString());
                            // Unlike its neighbours this value is not trimmed, so any surrounding
                            // spaces remain in it.
                            a01ViewModel.ImprimeAguaEsgotoIsento = drBuscaBD["ImprimeAguaEsgotoIsento"].ToString();
                            a01ViewModel.ImprimeCodigoBarras = drBuscaBD["ImprimeCodigoBarras"].ToString().Trim();
                            a01ViewModel.TipoAcaoFaixaConsumo = drBuscaBD["TipoAcaoFaixaConsumo"].ToString().Trim();
                            // Both limits are parsed as long, so values beyond the int range are
                            // accepted.
                            a01ViewModel.LimiteInferiorFaixa = long.Parse(drBuscaBD["LimiteInferiorFaixa"].ToString());
                            a01ViewModel.LimiteSuperiorFaixa = long.Parse(drBuscaBD["LimiteSuperiorFaixa"].ToString());
                            a01ViewModel.Percentual = decimal.Parse(drBuscaBD["Percentual"].ToString());
                            a01ViewModel.TipoCodigoBarras = int.Parse(drBuscaBD["TipoCodigoBarras"].ToString());
                            a01ViewModel.PermiteReimpressaoConta = drBuscaBD["PermiteReimpressaoConta"].ToString().Trim();
                            a01ViewModel.ImprimeMensagemAdicionalConta = drBuscaBD["ImprimeMensagemAdicionalConta"].ToString().Trim();
                            a01ViewModel.ImprimeServicoAguaEsgotoUnificado = drBuscaBD["ImprimeServicoAguaEsgotoUnificado"].ToString().Trim();
                            a01ViewModel.DescricaoAguaEsgotoUnificada = drBuscaBD["DescricaoAguaEsgotoUnificada"].ToString().Trim();
                        }
                    }

                    // Released before the completion log, because gravarLog's INSERT cannot run on
                    // this connection while a reader is still open on it.
                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    gravarLog(1, "Concluido busca de dados A01", 1);

                    // finally still runs and disconnects before the caller receives this object.
                    return a01ViewModel;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( EA7BB657-1BCA-4E93-8FA5-23FB3DFEB3B0 )");
            }
            catch (Exception e)
            {
                // Errors after a successful connection can be written to the log table; errors
                // before it can only be shown on screen.
                if (conectou)
                {
                    // Releases a reader left open when a Parse failed mid-row, so the error insert
                    // below can use the connection.
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                    }

                    // The original error text is kept only here; the exception thrown next does
                    // not include it.
                    gravarLog(0, "Erro ao gerar registro A01: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A01:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Whatever the cause, a parse error or a query error, the caller gets this new
                // exception with its fixed message and no inner exception.
                throw new Exception("Falha ao conectar ao banco de dados ( 3A2B31D1-4B5E-4AF9-97BC-0515F0463543 )");
            }
            finally
            {
                // Runs after the catch block's log write, so the error row is inserted before the
                // connection closes.
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Returns every GradeLeit_A02 row for the grade. An empty result gives an empty list, not
        /// null.
        /// </summary>
        public List<RegistroA02ViewModel> BuscaDadosGradeA02(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA02ViewModel> a02ViewModelList = new List<RegistroA02ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA02ViewModel a02ViewModel;
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            // Counts mapped rows for the completion message; it always equals
            // a02ViewModelList.Count.
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A02", 1);

                    //Busca os dados A02
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A02 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    // The query has no ORDER BY, so the list follows whatever row order the server
                    // returns. NumeroLinha travels with each item.
                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        while (drBuscaBD.Read())
                        {
                            // A new object for each row, so list entries do not share state.
                            a02ViewModel = new RegistroA02ViewModel();
                            a02ViewModel.TipoMensagem = int.Parse(drBuscaBD["TipoMensagem"].ToString());
                            a02ViewModel.NumeroLinha = int.Parse(drBuscaBD["NumeroLinha"].ToString());
                            a02ViewModel.LinhaMensagem = drBuscaBD["LinhaMensagem"].ToString().Trim();
                            a02ViewModelList.Add(a02ViewModel);
                            qteReg += 1;
                        }
                    }

                    // As in A01, the reader is closed before gravarLog because the log insert
                    // shares this connection.
                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    // For example, three matching rows log "Concluido busca de dados A02 [3 qte
                    // reg.]".
                    gravarLog(1, "Concluido busca de dados A02 [" + qteReg.ToString() + " qte reg.]", 1);

                    return a02ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( 52E8EBB4-2561-4B4E-8E32-BAB485636DA3 )");
            }
            catch (Exception e)
            {
                // Rows mapped before a failure are lost, since the method throws instead of
                // returning the partial list.
                if (conectou)
                {
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                        drOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A02: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A02:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Each record type and each of its two failure paths uses a different fixed
                // identifier, so the message alone shows which throw was reached.
                throw new Exception("Falha ao conectar ao banco de dados ( 18EC115A-88E7-4528-94D7-117502064678 )");
            }
            finally
            {
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Loads GradeLeit_A03 through a SqlDataAdapter into a DataSet instead of a reader. This
        /// lets it check which columns the result actually has before reading the optional ones.
        /// </summary>
        public List<RegistroA03ViewModel> BuscaDadosGradeA03(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA03ViewModel> a03ViewModelList = new List<RegistroA03ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA03ViewModel a03ViewModel;
            SqlCommand cmdBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A03", 1);

                    //Busca os dados A03
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A03 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);

                    // Fill reads the whole result into memory and releases its reader before the
                    // loop. Parse errors in the loop therefore leave nothing open on the
                    // connection.
                    DataSet ds = new DataSet();
                    // The adapter uses the already open connection and leaves it open after Fill,
                    // so the later log writes still work.
                    using (SqlDataAdapter daBuscaBD = new SqlDataAdapter(cmdBuscaBD))
                    {
                        daBuscaBD.Fill(ds);
                    }
                    cmdBuscaBD.Dispose();

                    // For an empty result this loop does not run, and an empty list is returned.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        drOpen = true;
                        a03ViewModel = new RegistroA03ViewModel();
                        a03ViewModel.Categoria = dr["Categoria"].ToString().Trim();
                        // Subcategoria is parsed as an int while Categoria stays text here, unlike
                        // A04, which parses both.
                        a03ViewModel.Subcategoria = Int32.Parse(dr["Subcategoria"].ToString());
                        a03ViewModel.TBOAgua = decimal.Parse(dr["TBOAgua"].ToString());
                        a03ViewModel.TBOEsgoto = decimal.Parse(dr["TBOEsgoto"].ToString());
                        // Descricao, Abreviacao and tbdLixo are optional. When the table lacks one
                        // of them, that property keeps whatever default the view model gives it.
                        if (dr.Table.Columns.Contains("Descricao"))
                        {
                            a03ViewModel.Descricao = dr["Descricao"].ToString().Trim();
                        }
                        if (dr.Table.Columns.Contains("Abreviacao"))
                        {
                            a03ViewModel.Abreviacao = dr["Abreviacao"].ToString().Trim();
                        }
                        if (dr.Table.Columns.Contains("tbdLixo"))
                        {
                            // The column is parsed only when present, but a NULL value in it still
                            // throws, as with the other decimals.
                            a03ViewModel.tbdLixo = decimal.Parse(dr["tbdLixo"].ToString());
                        }
                        a03ViewModelList.Add(a03ViewModel);
                        qteReg += 1;
                    }
                    ds.Dispose();
                    drOpen = false;

                    gravarLog(1, "Concluido busca de dados A03 [" + qteReg.ToString() + " qte reg.]", 1);

                    return a03ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( 2818B573-4E11-486F-B20F-DE6D118B3692 )");
            }
            catch (Exception e)
            {
                if (conectou)
                {
                    // Fill has already finished, so this branch only resets the flag; there is no
                    // reader to release.
                    if (drOpen)
                    {
                        drOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A03: " + e.Message, 1);
                }
                else
                {
                    MessageBox.Show("Erro ao gerar registro A03:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // As in the other methods, the caller sees only this fixed message, and the detail
                // is in the log or the message box.
                throw new Exception("Falha ao conectar ao banco de dados ( E812713C-2F6D-4AD0-A337-EED9571C6F39 )");
            }
            finally
            {
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Maps each GradeLeit_A04 row into one view model from ten columns. Every numeric column
        /// must hold parseable text, or the whole call fails.
        /// </summary>
        public List<RegistroA04ViewModel> BuscaDadosGradeA04(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA04ViewModel> a04ViewModelList = new List<RegistroA04ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA04ViewModel a04ViewModel;
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A04", 1);

                    //Busca os dados A04
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A04 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        while (drBuscaBD.Read())
                        {
                            a04ViewModel = new RegistroA04ViewModel();
                            // Parsed as int here, whereas A03 keeps Categoria as text; a
                            // non-numeric category would make this line throw.
                            a04ViewModel.Categoria = int.Parse(drBuscaBD["Categoria"].ToString());
                            a04ViewModel.Subcategoria = int.Parse(drBuscaBD["Subcategoria"].ToString());
                            a04ViewModel.TipoServico = int.Parse(drBuscaBD["TipoServico"].ToString());
                            // Parsed as long, like the range limits in A01, so limits above the
                            // int range are allowed.
                            a04ViewModel.ConsumoLimiteSuperior = long.Parse(drBuscaBD["ConsumoLimiteSuperior"].ToString());
                            a04ViewModel.Valor = decimal.Parse(drBuscaBD["Valor"].ToString());
                            a04ViewModel.Desconto = decimal.Parse(drBuscaBD["Desconto"].ToString());
                            a04ViewModel.ValorTarifaEspecialMinima = decimal.Parse(drBuscaBD["ValorTarifaEspecialMinima"].ToString());
                            a04ViewModel.ValorFixo = decimal.Parse(drBuscaBD["ValorFixo"].ToString());
                            a04ViewModel.ValorFixoFaixasAnteriores = decimal.Parse(drBuscaBD["ValorFixoFaixasAnteriores"].ToString());
                            // Kept as trimmed text, not converted to a bool.
                            a04ViewModel.CalculaConsumoProximaFaixaComoExcedente = drBuscaBD["CalculaConsumoProximaFaixaComoExcedente"].ToString().Trim();
                            a04ViewModelList.Add(a04ViewModel);
                            qteReg += 1;
                        }
                    }

                    // Same order as the other reader-based methods: release the reader, then write
                    // the completion log on the freed connection.
                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    gravarLog(1, "Concluido busca de dados A04 [" + qteReg.ToString() + " qte reg.]", 1);

                    return a04ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( 76664F73-0D74-4636-A67A-3B18BEBBB6E3 )");
            }
            catch (Exception e)
            {
                if (conectou)
                {
                    // Without this release, the open reader would block the error insert that
                    // gravarLog makes on the same connection.
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                    }

                    gravarLog(0, "Erro ao gerar registro A04: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A04:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The caller cannot tell a parse failure from a query failure by this exception;
                // only the logged message distinguishes them.
                throw new Exception("Falha ao conectar ao banco de dados ( 2CAAA5D2-EA33-456A-BA20-586E82BE4BC8 )");
            }
            finally
            {
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Reads GradeLeit_A05 rows. Its five integer columns go through int.Parse, and the
        /// remaining columns are kept as trimmed text.
        /// </summary>
        public List<RegistroA05ViewModel> BuscaDadosGradeA05(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA05ViewModel> a05ViewModelList = new List<RegistroA05ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA05ViewModel a05ViewModel;
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A05", 1);

                    //Busca os dados A05
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A05 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        while (drBuscaBD.Read())
                        {
                            // One object per row, filled with all eighteen columns before it is
                            // added.
                            a05ViewModel = new RegistroA05ViewModel();
                            a05ViewModel.Codigo = int.Parse(drBuscaBD["Codigo"].ToString());
                            a05ViewModel.Descricao = drBuscaBD["Descricao"].ToString().Trim();
                            a05ViewModel.PermiteImpressaoConta = drBuscaBD["PermiteImpressaoConta"].ToString().Trim();
                            a05ViewModel.ImprimeDescricaoConta = drBuscaBD["ImprimeDescricaoConta"].ToString().Trim();
                            a05ViewModel.TipoAcaoOcorrencia = int.Parse(drBuscaBD["TipoAcaoOcorrencia"].ToString());
                            // Parsed as int, not long, so a value above Int32.MaxValue throws
                            // OverflowException and the call fails.
                            a05ViewModel.ConsumoFixoDeterminado = int.Parse(drBuscaBD["ConsumoFixoDeterminado"].ToString());
                            a05ViewModel.DesconsideraLeitura = drBuscaBD["DesconsideraLeitura"].ToString().Trim();
                            a05ViewModel.CodigoValorFixoDeterminado = int.Parse(drBuscaBD["CodigoValorFixoDeterminado"].ToString());
                            a05ViewModel.PermiteCreditoConsumo = drBuscaBD["PermiteCreditoConsumo"].ToString().Trim();
                            a05ViewModel.GeraLeituraCalculada = drBuscaBD["GeraLeituraCalculada"].ToString().Trim();
                            a05ViewModel.AcaoOcorrenciaAnterior = int.Parse(drBuscaBD["AcaoOcorrenciaAnterior"].ToString());
                            a05ViewModel.ConsideraOcorrenciaSomenteCalculoImpressaoConta = drBuscaBD["ConsideraOcorrenciaSomenteCalculoImpressaoConta"].ToString().Trim();
                            a05ViewModel.PermiteDigitarLeitura = drBuscaBD["PermiteDigitarLeitura"].ToString().Trim();
                            a05ViewModel.ExigeCapturarFoto = drBuscaBD["ExigeCapturarFoto"].ToString().Trim();
                            a05ViewModel.ImprimeComunicadoSeparado = drBuscaBD["ImprimeComunicadoSeparado"].ToString().Trim();
                            a05ViewModel.GeraRepasse = drBuscaBD["GeraRepasse"].ToString().Trim();
                            a05ViewModel.CalculaFaturaQuandoOcorrenciaBloquear = drBuscaBD["CalculaFaturaQuandoOcorrenciaBloquear"].ToString().Trim();
                            a05ViewModel.GeraLeituraCalculadaConsumoMinimoQuandoConsumoMenorMinimo = drBuscaBD["GeraLeituraCalculadaConsumoMinimoQuandoConsumoMenorMinimo"].ToString().Trim();
                            a05ViewModelList.Add(a05ViewModel);
                            qteReg += 1;
                        }
                    }

                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    // The count in this message matches the number of list entries returned.
                    gravarLog(1, "Concluido busca de dados A05 [" + qteReg.ToString() + " qte reg.]", 1);

                    return a05ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( E26E28BB-CBAC-47EF-9638-C84E4E607D2A )");
            }
            catch (Exception e)
            {
                if (conectou)
                {
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                        drOpen = false;
                    }

                    // Logged before the throw below, while the connection is still open, because
                    // finally closes it only afterwards.
                    gravarLog(0, "Erro ao gerar registro A05: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A05:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw new Exception("Falha ao conectar ao banco de dados ( FE51F341-1C69-4CD4-8CCD-0318DA847994 )");
            }
            finally
            {
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Each GradeLeit_A06 row becomes a code plus three trimmed texts.
        /// </summary>
        public List<RegistroA06ViewModel> BuscaDadosGradeA06(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA06ViewModel> a06ViewModelList = new List<RegistroA06ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA06ViewModel a06ViewModel;
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A06", 1);

                    //Busca os dados A06
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A06 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        while (drBuscaBD.Read())
                        {
                            a06ViewModel = new RegistroA06ViewModel();
                            a06ViewModel.Codigo = int.Parse(drBuscaBD["Codigo"].ToString());
                            a06ViewModel.Descricao = drBuscaBD["Descricao"].ToString().Trim();
                            // Trim removes all leading and trailing whitespace, so blank lines at
                            // the start or end of a header or footer text are dropped.
                            a06ViewModel.Cabecalho = drBuscaBD["Cabecalho"].ToString().Trim();
                            a06ViewModel.Rodape = drBuscaBD["Rodape"].ToString().Trim();
                            a06ViewModelList.Add(a06ViewModel);
                            qteReg += 1;
                        }
                    }

                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    gravarLog(1, "Concluido busca de dados A06 [" + qteReg.ToString() + " qte reg.]", 1);

                    // An empty list is returned when no row matches the grade.
                    return a06ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( 2C865801-B9A9-472C-B42E-2D9D89D5BAF8 )");
            }
            catch (Exception e)
            {
                if (conectou)
                {
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                        drOpen = false;
                    }

                    gravarLog(0, "Erro ao gerar registro A06: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A06:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The original message is already in the log or message box; only this fixed text
                // reaches the caller.
                throw new Exception("Falha ao conectar ao banco de dados ( EE7DFFFF-9A66-455B-9755-44D50E1BE9CD )");
            }
            finally
            {
                if (conectou)
                    cConexao.desconectar();
            }
        }

        /// <summary>
        /// Reads GradeLeit_A07. Only ReservatorioCodigo, QuantidadeAnalise and
        /// QuantidadeAnaliseElevado are parsed to int; the date, value and sample-count columns are
        /// kept as trimmed text.
        /// </summary>
        public List<RegistroA07ViewModel> BuscaDadosGradeA07(GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            List<RegistroA07ViewModel> a07ViewModelList = new List<RegistroA07ViewModel>();
            cConexao = new ConexaoBD();
            RegistroA07ViewModel a07ViewModel;
            SqlCommand cmdBuscaBD = null;
            SqlDataReader drBuscaBD = null;
            string sqlBuscaBD = "";
            bool conectou = false;
            bool drOpen = false;
            int qteReg = 0;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                conectou = cConexao.conectar(cOrgao);
                if (conectou)
                {
                    gravarLog(1, "Buscando dados A07", 1);

                    //Busca os dados A07
                    sqlBuscaBD = "SELECT * FROM GradeLeit_A07 " +
                        "WHERE Grade = @Grade " +
                        "AND Data_ref = @Data_ref " +
                        "AND Cod_gradeMista = @Cod_gradeMista " +
                        "AND Indice = @Indice";
                    cmdBuscaBD = new SqlCommand(sqlBuscaBD, cConexao.conexaoSQL);
                    adicionarParametrosGrade(cmdBuscaBD, gradeLeit);
                    drBuscaBD = cmdBuscaBD.ExecuteReader();

                    if (drBuscaBD.HasRows)
                    {
                        drOpen = true;
                        while (drBuscaBD.Read())
                        {
                            a07ViewModel = new RegistroA07ViewModel();
                            // Trimmed before parsing, though int.Parse already accepts surrounding
                            // whitespace with its default style.
                            a07ViewModel.ReservatorioCodigo = int.Parse(drBuscaBD["ReservatorioCodigo"].ToString().Trim());
                            a07ViewModel.DescricaoParametroAnalise = drBuscaBD["DescricaoParametroAnalise"].ToString().Trim();
                            a07ViewModel.UnidadeParametro = drBuscaBD["UnidadeParametro"].ToString().Trim();
                            a07ViewModel.ReferenciaParametro = drBuscaBD["ReferenciaParametro"].ToString().Trim();
                            // The date is kept as the column's text. For a datetime column that
                            // text follows the current culture's format, not the dd/MM/yyyy
                            // pattern set in minhaCultura.
                            a07ViewModel.DataInicialAnalise = drBuscaBD["DataInicialAnalise"].ToString().Trim();
                            a07ViewModel.DataFinalAnalise = drBuscaBD["DataFinalAnalise"].ToString().Trim();
                            a07ViewModel.QuantidadeAnalise = int.Parse(drBuscaBD["QuantidadeAnalise"].ToString().Trim());
                            a07ViewModel.ResultadoAnalise = drBuscaBD["ResultadoAnalise"].ToString().Trim();
                            a07ViewModel.Observacoes = drBuscaBD["Observacoes"].ToString().Trim();
                            // ValorMinimo and ValorMaximo stay strings, so no decimal-separator
                            // rules are applied to them here.
                            a07ViewModel.ValorMinimo = drBuscaBD["ValorMinimo"].ToString().Trim();
                            a07ViewModel.ValorMaximo = drBuscaBD["ValorMaximo"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraPrevistaTratamento = drBuscaBD["QuantidadeAmostraPrevistaTratamento"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraRealizadaTratamento = drBuscaBD["QuantidadeAmostraRealizadaTratamento"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraForaPadraoTratamento = drBuscaBD["QuantidadeAmostraForaPadraoTratamento"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraPrevistaDistribuicao = drBuscaBD["QuantidadeAmostraPrevistaDistribuicao"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraRealizadaDistribuicao = drBuscaBD["QuantidadeAmostraRealizadaDistribuicao"].ToString().Trim();
                            a07ViewModel.QuantidadeAmostraForaPadraoDistribuicao = drBuscaBD["QuantidadeAmostraForaPadraoDistribuicao"].ToString().Trim();
                            // Like the other parsed fields, a NULL or non-numeric value throws and
                            // the whole A07 lookup fails.
                            a07ViewModel.QuantidadeAnaliseElevado = int.Parse(drBuscaBD["QuantidadeAnaliseElevado"].ToString().Trim());
                            a07ViewModelList.Add(a07ViewModel);
                            qteReg += 1;
                        }
                    }

                    drBuscaBD.Dispose();
                    drBuscaBD.Close();
                    cmdBuscaBD.Dispose();
                    drOpen = false;

                    // Logged after the reader is released, so the insert can use the connection.
                    gravarLog(1, "Concluido busca de dados A07 [" + qteReg.ToString() + " qte reg.]", 1);

                    return a07ViewModelList;
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( E886E9DA-78EF-4067-8783-01098DB9C79F )");
            }
            catch (Exception e)
            {
                if (conectou)
                {
                    if (drOpen)
                    {
                        drBuscaBD.Dispose();
                        drBuscaBD.Close();
                        cmdBuscaBD.Dispose();
                        drOpen = false;
                    }

                    // Same error path as the other record types: release the reader if open, log
                    // the message, then throw.
                    gravarLog(0, "Erro ao gerar registro A07: " + e.Message, 1);
                }
                else
                    MessageBox.Show("Erro ao gerar registro A07:" + "\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                throw new Exception("Falha ao conectar ao banco de dados ( DB510B45-22A2-4B28-BD08-04DCB634494C )");
            }
            finally
            {
                // Disconnects only when conectar succeeded, since there is nothing to close
                // otherwise.
                if (conectou)
                    cConexao.desconectar();
            }
        }
    }
}
