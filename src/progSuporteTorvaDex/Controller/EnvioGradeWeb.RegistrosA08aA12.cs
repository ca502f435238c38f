/*
 * Loads the rows of five grade tables (A08, A09, A10, A11 and A12) for one reading grade and turns
 * each row into a view-model object, giving one list per table. Every method follows the same
 * sequence: store the grade and log key on the instance, open a fresh ConexaoBD through
 * conectar(cOrgao), run a SELECT filtered by the grade's Grade, Data_ref, Cod_gradeMista and
 * Indice, map each row with Trim and Parse calls, log the row count and return the list. The
 * connection object lives in the shared cConexao field and is replaced on every call, so
 * overlapping calls on one instance would overwrite each other's connection. On any error the
 * method logs the message or shows it in a message box, then throws a new Exception with fixed
 * text, and the finally block closes the connection only when it was opened.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using progSuporteTorvaDex.Repository;
using System.Data.SqlClient;

    namespace progSuporteTorvaDex.Controller
    {
        public partial class EnvioGradeWeb
        {
            /// <summary>
            /// Returns every GradeLeit_A08 row that matches the grade's key as a
            /// RegistroA08ViewModel holding Codigo, CatTipo, CatSubCategoria and Valor. The rows
            /// come in whatever order the server returns them, because the query has no ORDER BY.
            /// An empty result gives an empty list, not null. A failed connection or any read error
            /// ends in a thrown Exception instead.
            /// </summary>
            public List<RegistroA08ViewModel> BuscaDadosGradeA08(Model.GradeLeit gradeLeit, int codGradeLeituraLog)
            {
                List<RegistroA08ViewModel> cA08 = new List<RegistroA08ViewModel>();
                // A new ConexaoBD replaces the field's previous instance on each call. The finally
                // block disconnects only this instance, and only if conectar returned true.
                cConexao = new ConexaoBD();
                RegistroA08ViewModel aux;

                // cmdSQL and dr start as null. If the SqlCommand constructor or ExecuteReader
                // throws, dr is still null, and the leitorAtivo flag keeps the catch block from
                // touching it.
                SqlCommand cmdSQL = null;
                SqlDataReader dr = null;
                string strSQL = "";

                // ok records whether the connection opened. It decides between logging and a
                // message box in the catch, and whether the finally block disconnects. leitorAtivo
                // is true only while a reader with rows is open. qte counts the mapped rows for
                // the closing log line and always ends equal to the list's Count.
                bool ok = false;
                bool leitorAtivo = false;
                int qte = 0;

                // Both values are written to instance fields before the first gravarLog call, so
                // they hold this call's grade and log key even when the call fails.
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;

                try
                {
                    // conectar reports success as a bool rather than throwing. A false result is
                    // turned into an exception further down, so both kinds of failure reach the
                    // same catch.
                    ok = cConexao.conectar(this.cOrgao);

                    if (ok)
                    {
                        gravarLog(1, "Buscando dados A08", 1);

                        // Grade, Cod_gradeMista and Indice are joined into the text, while
                        // Data_ref goes through a parameter. With Grade 5, Cod_gradeMista 0 and
                        // Indice 2 the text becomes "SELECT * FROM GradeLeit_A08 WHERE Grade = 5
                        // AND Data_ref = @Data_ref AND Cod_gradeMista = 0 AND Indice = 2". The
                        // trailing space in each fragment keeps the keywords apart.
                        strSQL = "SELECT * FROM GradeLeit_A08 WHERE Grade = " + gradeLeit.Grade.ToString() + " " +
                                                               "AND Data_ref = @Data_ref " +
                                                               "AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " " +
                                                               "AND Indice = " + gradeLeit.Indice.ToString();
                        cmdSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        // If Data_ref is null it is sent as DBNull.Value. Under SQL Server's
                        // default ANSI_NULLS setting, "Data_ref = NULL" matches no row, so the
                        // method then returns an empty list. The cast to object lets the ??
                        // operator combine the property with DBNull.
                        cmdSQL.Parameters.AddWithValue("@Data_ref", (object)gradeLeit.Data_ref ?? DBNull.Value);
                        dr = cmdSQL.ExecuteReader();

                        // When the query finds nothing, HasRows is false, so the loop is skipped
                        // and leitorAtivo stays false. The reader is still released in the steps
                        // after the loop.
                        if (dr.HasRows)
                        {
                            leitorAtivo = true;
                            while (dr.Read())
                            {
                                aux = new RegistroA08ViewModel();

                                // Each value is turned into text, trimmed and parsed. A NULL
                                // column reads as DBNull, whose text is empty, so int.Parse or
                                // decimal.Parse throws FormatException and the whole call fails
                                // rather than skipping the row. decimal.Parse and the ToString
                                // before it both use the current culture, so under a comma-decimal
                                // culture a value of 12.5 becomes "12,5" and parses back to 12.5.
                                aux.Codigo = int.Parse(dr["Codigo"].ToString().Trim());
                                aux.CatTipo = int.Parse(dr["CatTipo"].ToString().Trim());
                                aux.CatSubCategoria = int.Parse(dr["CatSubCategoria"].ToString().Trim());
                                aux.Valor = decimal.Parse(dr["Valor"].ToString().Trim());

                                cA08.Add(aux);
                                qte++;
                            }
                        }

                        // The reader and command are released before the return, and the
                        // connection itself is closed later in finally. Resetting leitorAtivo here
                        // stops the catch from releasing them a second time if the closing
                        // gravarLog call throws.
                        dr.Dispose();
                        dr.Close();
                        cmdSQL.Dispose();
                        leitorAtivo = false;

                        // The count in brackets is the number of rows added to the list; it is 0
                        // when nothing matched.
                        gravarLog(1, "Concluido busca de dados A08 [" + qte.ToString() + " qte reg.]", 1);

                        // Returning from inside try still runs finally, so the connection is
                        // closed before the caller receives the list.
                        return cA08;
                    }
                    else
                        throw new Exception("Falha ao conectar ao banco de dados ( 2AE41333-A4A5-416B-8445-E0815B769B4F )");
                }
                catch (Exception ex)
                {
                    // When the connection was open, the error goes through gravarLog, with first
                    // argument 0 here and 1 on the progress lines. Otherwise it is shown in a
                    // modal MessageBox, which blocks the calling thread until the user dismisses
                    // it.
                    if (ok)
                    {
                        // dr and cmdSQL are released here only when leitorAtivo shows that rows
                        // were being read when the failure happened. This covers, for example, a
                        // FormatException raised by one of the Parse calls inside the loop.
                        if (leitorAtivo)
                        {
                            dr.Dispose();
                            dr.Close();
                            cmdSQL.Dispose();
                            leitorAtivo = false;
                        }
                        gravarLog(0, "Erro ao gerar registro A08: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A08:\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The caller always receives a new Exception with this fixed text, whatever
                    // the cause. The original exception is not attached, so its message survives
                    // only in the log entry or the message box above.
                    throw new Exception("Falha ao conectar ao banco de dados ( 2AE41333-A4A5-416B-8445-E0815B769B4F )");
                }
                finally
                {
                    // Runs after both the return and the rethrow. The ok check keeps desconectar
                    // from being called on a connection that never opened.
                    if (ok)
                        cConexao.desconectar();
                }
            }

            /// <summary>
            /// Same flow as the A08 method, mapping Codigo and Descricao into RegistroA09ViewModel.
            /// It reads GradeLeit_A09_A10, a table shared with the A10 method, and keeps only rows
            /// with TipoTabela = 9.
            /// </summary>
            public List<RegistroA09ViewModel> BuscaDadosGradeA09(Model.GradeLeit gradeLeit, int codGradeLeituraLog)
            {
                List<RegistroA09ViewModel> cA09 = new List<RegistroA09ViewModel>();
                cConexao = new ConexaoBD();
                RegistroA09ViewModel aux;

                SqlCommand cmdSQL = null;
                SqlDataReader dr = null;
                string strSQL = "";

                bool ok = false;
                bool leitorAtivo = false;
                int qte = 0;
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;


                try
                {
                    // From here on the connection handling, reader cleanup and finally behaviour
                    // match the A08 method step for step.
                    ok = cConexao.conectar(this.cOrgao);

                    if (ok)
                    {
                        gravarLog(1, "Buscando dados A09", 1);

                        // The constant TipoTabela = 9 separates these rows from the A10 set in the
                        // same table; with 10 this query would return exactly what
                        // BuscaDadosGradeA10 returns.
                        strSQL = "SELECT * FROM GradeLeit_A09_A10 WHERE TipoTabela = 9 AND Grade = " + gradeLeit.Grade.ToString() + " " +
                                                               "AND Data_ref = @Data_ref " +
                                                               "AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " " +
                                                               "AND Indice = " + gradeLeit.Indice.ToString();
                        cmdSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        cmdSQL.Parameters.AddWithValue("@Data_ref", (object)gradeLeit.Data_ref ?? DBNull.Value);
                        dr = cmdSQL.ExecuteReader();

                        if (dr.HasRows)
                        {
                            leitorAtivo = true;
                            while (dr.Read())
                            {
                                aux = new RegistroA09ViewModel();

                                aux.Codigo = int.Parse(dr["Codigo"].ToString().Trim());
                                // Descricao is kept as trimmed text with no parsing, so a NULL
                                // becomes an empty string. Only a NULL or non-numeric value in
                                // Codigo makes the call fail.
                                aux.Descricao = dr["Descricao"].ToString().Trim();

                                cA09.Add(aux);
                                qte++;
                            }
                        }

                        dr.Dispose();
                        dr.Close();
                        cmdSQL.Dispose();
                        leitorAtivo = false;

                        // qte matches cA09.Count at this point.
                        gravarLog(1, "Concluido busca de dados A09 [" + qte.ToString() + " qte reg.]", 1);
                        return cA09;
                    }
                    else
                       throw new Exception("Falha ao conectar ao banco de dados ( EC2B2483-31A3-4E25-8ACF-2734DF9E4A53 )");
                }
                catch (Exception ex)
                {
                    if (ok)
                    {
                        if (leitorAtivo)
                        {
                            dr.Dispose();
                            dr.Close();
                            cmdSQL.Dispose();
                            leitorAtivo = false;
                        }
                        gravarLog(0, "Erro ao gerar registro A09: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A09:\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);


                    // Like the other methods, this rethrow replaces the original exception whether
                    // the connection or the reading failed.
                    throw new Exception("Falha ao conectar ao banco de dados ( B6A890D1-ABA2-42F4-9D04-03CE9B04DCBC )");
                }
                finally
                {
                    if (ok)
                        cConexao.desconectar();


                }
            }

            /// <summary>
            /// Identical to the A09 method except for the TipoTabela value 10 and the
            /// RegistroA10ViewModel type. Rows of GradeLeit_A09_A10 with any TipoTabela other than
            /// 9 or 10 appear in neither list.
            /// </summary>
            public List<RegistroA10ViewModel> BuscaDadosGradeA10(Model.GradeLeit gradeLeit, int codGradeLeituraLog)
            {
                List<RegistroA10ViewModel> cA10 = new List<RegistroA10ViewModel>();
                cConexao = new ConexaoBD();
                RegistroA10ViewModel aux;

                SqlCommand cmdSQL = null;
                SqlDataReader dr = null;
                string strSQL = "";

                bool ok = false;
                bool leitorAtivo = false;
                int qte = 0;
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;


                try
                {
                    ok = cConexao.conectar(this.cOrgao);

                    if (ok)
                    {
                        gravarLog(1, "Buscando dados A10", 1);

                        // TipoTabela = 10 is the only difference from the A09 query; the other
                        // filters are built the same way from the same grade fields.
                        strSQL = "SELECT * FROM GradeLeit_A09_A10 WHERE TipoTabela = 10 AND Grade = " + gradeLeit.Grade.ToString() + " " +
                                                               "AND Data_ref = @Data_ref " +
                                                               "AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " " +
                                                               "AND Indice = " + gradeLeit.Indice.ToString();
                        cmdSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        cmdSQL.Parameters.AddWithValue("@Data_ref", (object)gradeLeit.Data_ref ?? DBNull.Value);
                        dr = cmdSQL.ExecuteReader();

                        if (dr.HasRows)
                        {
                            leitorAtivo = true;
                            while (dr.Read())
                            {
                                aux = new RegistroA10ViewModel();

                                aux.Codigo = int.Parse(dr["Codigo"].ToString().Trim());
                                // As in A09, a NULL Descricao becomes an empty string, while
                                // Codigo must hold an integer.
                                aux.Descricao = dr["Descricao"].ToString().Trim();

                                cA10.Add(aux);
                                qte++;
                            }
                        }

                        dr.Dispose();
                        dr.Close();
                        cmdSQL.Dispose();
                        leitorAtivo = false;

                        gravarLog(1, "Concluido busca de dados A10 [" + qte.ToString() + " qte reg.]", 1);

                        return cA10;
                    }
                    else
                        throw new Exception("Falha ao conectar ao banco de dados ( F2F41562-49D2-44B8-BE87-E705EF1AB66E )");
                }
                catch (Exception ex)
                {
                    if (ok)
                    {
                        if (leitorAtivo)
                        {
                            dr.Dispose();
                            dr.Close();
                            cmdSQL.Dispose();
                            leitorAtivo = false;
                        }
                        gravarLog(0, "Erro ao gerar registro A10: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A10:\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The catch's text differs from the one thrown for a failed connection, but
                    // the caller only ever sees this one.
                    throw new Exception("Falha ao conectar ao banco de dados ( F984A8DC-ECB2-4091-9AA6-2CD535500ACF )");
                }
                finally
                {
                    if (ok)
                        cConexao.desconectar();
                }
            }

            /// <summary>
            /// Returns the A11 rows for the grade, joined with the vw_usuario_cliente_leitura view
            /// and rota_leitura so they come back in reading-route order, and maps them column by
            /// column into RegistroA11ViewModel. The versaoAPIInovacao argument must be a
            /// Model.VersaoAPIInovacao; its version and release decide whether three PIX columns
            /// are read. Connection, logging and error handling follow the A08 method.
            /// </summary>
            public List<RegistroA11ViewModel> BuscaDadosGradeA11(Model.GradeLeit gradeLeit, int codGradeLeituraLog, object versaoAPIInovacao)
            {
                List<RegistroA11ViewModel> cA11 = new List<RegistroA11ViewModel>();
                cConexao = new ConexaoBD();
                RegistroA11ViewModel aux;

                SqlCommand cmdSQL = null;
                SqlDataReader dr = null;
                string strSQL = "";

                bool ok = false;
                bool leitorAtivo = false;
                int qte = 0;
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;

                try
                {
                    ok = cConexao.conectar(this.cOrgao);

                    if (ok)
                    {
                        gravarLog(1, "Buscando dados A11", 1);
                        // The statement is built from fragments that each begin with spaces, so
                        // the end of one fragment and the keyword of the next never run together.
                        // The "\t" after ON and after "order by" does the same job.
                        strSQL = "";
                        strSQL += " select";
                        // Only gradeleit_A11 columns are selected; the view and rota_leitura are
                        // used only for filtering and ordering. Every column named in the mapping
                        // below must therefore exist in gradeleit_A11 itself.
                        strSQL += "     gradeleit_A11.* ";
                        strSQL += " FROM ";
                        strSQL += "     gradeleit_A11";
                        // Because these are INNER JOINs, an A11 row is left out when its Codigo
                        // has no matching cod_ligacao in the view, or when its location has no
                        // rota_leitura row. If a location matches several rota_leitura rows, the
                        // A11 row is returned once for each match.
                        strSQL += "     INNER JOIN vw_usuario_cliente_leitura usuario ON gradeleit_A11.Codigo = usuario.cod_ligacao";
                        // A rota_leitura row must agree with the view row on all four of
                        // quadrante_zona, sub_quadrante_rota, setor and quadra.
                        strSQL += "     INNER JOIN rota_leitura ON" + "\t" + "usuario.quadrante_zona = rota_leitura.quadrante_zona ";
                        strSQL += "                                AND usuario.sub_quadrante_rota = rota_leitura.sub_quadrante_rota ";
                        strSQL += "                                AND usuario.setor = rota_leitura.setor ";
                        strSQL += "                                AND usuario.quadra = rota_leitura.quadra";
                        strSQL += " WHERE ";
                        // Qualifying the filter columns ties them to gradeleit_A11 rather than to
                        // the joined view or rota_leitura. The values are built the same way as in
                        // the A08 query.
                        strSQL += "     gradeleit_A11.grade  = " + gradeLeit.Grade.ToString() + " ";
                        strSQL += "     AND gradeleit_A11.data_ref = @Data_ref";
                        strSQL += "     AND gradeleit_A11.Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " ";
                        strSQL += "     AND gradeleit_A11.Indice = " + gradeLeit.Indice.ToString();

                        // Rows are sorted by route grade and seq_grade first, then by the address
                        // hierarchy down to sequencia, so the list follows the reading route. Rows
                        // that tie on every one of these columns have no fixed order among
                        // themselves.
                        strSQL += " order by" + "\t";
                        strSQL += "     rota_leitura.grade, ";
                        strSQL += "     rota_leitura.seq_grade, ";
                        strSQL += "     usuario.quadrante_zona, ";
                        strSQL += "     usuario.sub_quadrante_rota, ";
                        strSQL += "     usuario.setor, ";
                        strSQL += "     usuario.quadra, ";
                        strSQL += "     usuario.sub_quadra, ";
                        strSQL += "     usuario.lote, ";
                        strSQL += "     usuario.sub_lote, ";
                        strSQL += "     usuario.sequencia";

                        // Only @Data_ref is a parameter here, handled with the same DBNull rule as
                        // the other queries.
                        cmdSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        cmdSQL.Parameters.AddWithValue("@Data_ref", (object)gradeLeit.Data_ref ?? DBNull.Value);
                        dr = cmdSQL.ExecuteReader();

                        if (dr.HasRows)
                        {
                            leitorAtivo = true;
                            while (dr.Read())
                            {
                                aux = new RegistroA11ViewModel();

                                // Unlike A08, Codigo is kept as text here. The text fields become
                                // empty strings on NULL; only the fields assigned through
                                // int.Parse or decimal.Parse can make the call fail.
                                aux.Codigo = dr["Codigo"].ToString().Trim();
                                aux.ExportacaoGrupo = dr["ExportacaoGrupo"].ToString().Trim();
                                aux.QuadranteZona = dr["QuadranteZona"].ToString().Trim();
                                aux.SubQuadranteRota = dr["SubQuadranteRota"].ToString().Trim();
                                aux.Setor = dr["Setor"].ToString().Trim();
                                aux.Quadra = dr["Quadra"].ToString().Trim();
                                aux.SubQuadra = dr["SubQuadra"].ToString().Trim();
                                aux.Lote = dr["Lote"].ToString().Trim();
                                aux.SubLote = dr["SubLote"].ToString().Trim();
                                // Sequencia and the numeric fields below it throw FormatException
                                // on NULL or on non-numeric text, and OverflowException on values
                                // outside the int range. Either one aborts the whole method, not
                                // just the row.
                                aux.Sequencia = int.Parse(dr["Sequencia"].ToString().Trim());
                                aux.CodigoLigacao = dr["CodigoLigacao"].ToString().Trim();
                                aux.DigitoLigacao = dr["DigitoLigacao"].ToString().Trim();
                                aux.Hidrometro = dr["Hidrometro"].ToString().Trim();
                                aux.SituacaoUsuario = dr["SituacaoUsuario"].ToString().Trim();
                                aux.Servico = dr["Servico"].ToString().Trim();
                                aux.Nome = dr["Nome"].ToString().Trim();
                                aux.Documento = dr["Documento"].ToString().Trim();
                                aux.NomeUsuario = dr["NomeUsuario"].ToString().Trim();
                                aux.Rua = dr["Rua"].ToString().Trim();
                                aux.Numero = dr["Numero"].ToString().Trim();
                                aux.Complemento = dr["Complemento"].ToString().Trim();
                                aux.Bairro = dr["Bairro"].ToString().Trim();
                                aux.Cidade = dr["Cidade"].ToString().Trim();
                                aux.UF = dr["UF"].ToString().Trim();
                                // The column is read as "Cep". SqlDataReader looks a name up
                                // case-sensitively first and then case-insensitively, so a column
                                // spelled "CEP" would also resolve.
                                aux.CEP = dr["Cep"].ToString().Trim();
                                // The five category groups are read as Tipo, Economia and
                                // SubCategoria triples with suffixes 01 to 05. Every one is parsed
                                // to int, so unused groups still need a numeric value in the row.
                                aux.TipoCategoria01 = int.Parse(dr["TipoCategoria01"].ToString().Trim());
                                aux.EconomiaCategoria01 = int.Parse(dr["EconomiaCategoria01"].ToString().Trim());
                                aux.SubCategoria01 = int.Parse(dr["SubCategoria01"].ToString().Trim());
                                aux.TipoCategoria02 = int.Parse(dr["TipoCategoria02"].ToString().Trim());
                                aux.EconomiaCategoria02 = int.Parse(dr["EconomiaCategoria02"].ToString().Trim());
                                aux.SubCategoria02 = int.Parse(dr["SubCategoria02"].ToString().Trim());
                                aux.TipoCategoria03 = int.Parse(dr["TipoCategoria03"].ToString().Trim());
                                aux.EconomiaCategoria03 = int.Parse(dr["EconomiaCategoria03"].ToString().Trim());
                                aux.SubCategoria03 = int.Parse(dr["SubCategoria03"].ToString().Trim());
                                aux.TipoCategoria04 = int.Parse(dr["TipoCategoria04"].ToString().Trim());
                                aux.EconomiaCategoria04 = int.Parse(dr["EconomiaCategoria04"].ToString().Trim());
                                aux.SubCategoria04 = int.Parse(dr["SubCategoria04"].ToString().Trim());
                                aux.TipoCategoria05 = int.Parse(dr["TipoCategoria05"].ToString().Trim());
                                aux.EconomiaCategoria05 = int.Parse(dr["EconomiaCategoria05"].ToString().Trim());
                                aux.SubCategoria05 = int.Parse(dr["SubCategoria05"].ToString().Trim());
                                aux.LeituraAnterior = int.Parse(dr["LeituraAnterior"].ToString().Trim());
                                aux.CodigoOcorrenciaAnterior = int.Parse(dr["CodigoOcorrenciaAnterior"].ToString().Trim());
                                aux.ConsumoMinimo = int.Parse(dr["ConsumoMinimo"].ToString().Trim());
                                aux.ConsumoMaximo = int.Parse(dr["ConsumoMaximo"].ToString().Trim());
                                aux.ConsumoMedio = int.Parse(dr["ConsumoMedio"].ToString().Trim());
                                // Rates and factors go through decimal.Parse, which reads the text
                                // in the current culture, the same culture ToString used to write
                                // it.
                                aux.AliquotaICMS = decimal.Parse(dr["AliquotaICMS"].ToString().Trim());
                                aux.AliquotaFISAN = decimal.Parse(dr["AliquotaFISAN"].ToString().Trim());
                                aux.TipoServico = int.Parse(dr["TipoServico"].ToString().Trim());
                                aux.UtilizaDebitoAutomatico = dr["UtilizaDebitoAutomatico"].ToString().Trim();
                                aux.NumeroAtendimentoInternet = dr["NumeroAtendimentoInternet"].ToString().Trim();
                                aux.NumeroFatura = dr["NumeroFatura"].ToString().Trim();
                                aux.CodigoBarras = dr["CodigoBarras"].ToString().Trim();
                                // These values are copied as the text that ToString produces. If
                                // the underlying column is a date type, the text follows the
                                // current culture's date format rather than being kept as a
                                // DateTime.
                                aux.DataVencimento = dr["DataVencimento"].ToString().Trim();
                                aux.MesAnoReferenciaFatura = dr["MesAnoReferenciaFatura"].ToString().Trim();
                                aux.DataLeituraAnterior = dr["DataLeituraAnterior"].ToString().Trim();
                                aux.DataProximaLeitura = dr["DataProximaLeitura"].ToString().Trim();
                                aux.Vazao = dr["Vazao"].ToString().Trim();
                                aux.Diametro = dr["Diametro"].ToString().Trim();
                                aux.AreaConstruida = dr["AreaConstruida"].ToString().Trim();
                                aux.DataInstalacao = dr["DataInstalacao"].ToString().Trim();
                                aux.Excecao = dr["Excecao"].ToString().Trim();
                                aux.TipoCalculo = int.Parse(dr["TipoCalculo"].ToString().Trim());
                                aux.TipoAplicacaoTabela = int.Parse(dr["TipoAplicacaoTabela"].ToString().Trim());
                                aux.TipoCobrancaEsgoto = int.Parse(dr["TipoCobrancaEsgoto"].ToString().Trim());
                                aux.PercCobrancaEsgoto = decimal.Parse(dr["PercCobrancaEsgoto"].ToString().Trim());
                                aux.NumeroDigitoHidrometro = int.Parse(dr["NumeroDigitoHidrometro"].ToString().Trim());
                                aux.ValorConsumoEstimadoAgua = decimal.Parse(dr["ValorConsumoEstimadoAgua"].ToString().Trim());
                                aux.ValorConsumoEstimadoEsgoto = decimal.Parse(dr["ValorConsumoEstimadoEsgoto"].ToString().Trim());
                                aux.ConsumoEstimado = int.Parse(dr["ConsumoEstimado"].ToString().Trim());
                                aux.ImprimeSomenteConsumo = dr["ImprimeSomenteConsumo"].ToString().Trim();
                                aux.ContaRetida = dr["ContaRetida"].ToString().Trim();
                                aux.NaoImprimeConta = dr["NaoImprimeConta"].ToString().Trim();
                                aux.ResCodigo = int.Parse(dr["ResCodigo"].ToString().Trim());
                                aux.Observacao = dr["Observacao"].ToString().Trim();
                                aux.ConsumoCredito = int.Parse(dr["ConsumoCredito"].ToString().Trim());
                                aux.ConsumoDebito = int.Parse(dr["ConsumoDebito"].ToString().Trim());
                                aux.IsentaEsgotoTarifaMinima = dr["IsentaEsgotoTarifaMinima"].ToString().Trim();
                                aux.CampoLivre = dr["CampoLivre"].ToString().Trim();
                                aux.NumeroMoradores = int.Parse(dr["NumeroMoradores"].ToString().Trim());

                                // Flag-like fields such as these are passed on as trimmed text,
                                // unchanged.
                                aux.CalculaConsumoEstimado = dr["CalculaConsumoEstimado"].ToString().Trim();
                                aux.GeraAltoConsumo = dr["GeraAltoConsumo"].ToString().Trim();
                                aux.ConsumoMinimoElevado = int.Parse(dr["ConsumoMinimoElevado"].ToString().Trim());
                                aux.ConsumoMedioElevado = int.Parse(dr["ConsumoMedioElevado"].ToString().Trim());
                                aux.ConsumoMaximoElevado = int.Parse(dr["ConsumoMaximoElevado"].ToString().Trim());
                                aux.UtilizaCalculoProporcional = dr["UtilizaCalculoProporcional"].ToString().Trim();
                                aux.DataCorte = dr["DataCorte"].ToString().Trim();
                                aux.DataReligacao = dr["DataReligacao"].ToString().Trim();
                                aux.Telefone01 = dr["Telefone01"].ToString().Trim();
                                aux.Telefone02 = dr["Telefone02"].ToString().Trim();
                                aux.ImprimeContaUnicaCondominio = dr["ImprimeContaUnicaCondominio"].ToString().Trim();
                                aux.UtilizaGrupoCalculo = dr["UtilizaGrupoCalculo"].ToString().Trim();
                                aux.CalculaTipoAcaoOcorrenciaAnterior = dr["CalculaTipoAcaoOcorrenciaAnterior"].ToString().Trim();


                                // RuaCodigo and BaiCodigo are parsed to int, while the address
                                // text fields above stay as strings.
                                aux.RuaCodigo = int.Parse(dr["RuaCodigo"].ToString().Trim());
                                aux.BaiCodigo = int.Parse(dr["BaiCodigo"].ToString().Trim());
                                aux.ContaUnificada = dr["ContaUnificada"].ToString().Trim();
                                aux.UtilizaTarifaEspecialConsumoMinimo = dr["UtilizaTarifaEspecialConsumoMinimo"].ToString().Trim();
                                aux.VinculadoLigacaoMestre = dr["VinculadoLigacaoMestre"].ToString().Trim();
                                aux.CodigoSequenciaQuebrada = dr["CodigoSequenciaQuebrada"].ToString().Trim();
                                aux.RoteirizacaoEspecial = dr["RoteirizacaoEspecial"].ToString().Trim();
                                aux.EnderecoEspecial = dr["EnderecoEspecial"].ToString().Trim();
                                aux.CobraSomenteEsgotoExcecao = dr["CobraSomenteEsgotoExcecao"].ToString().Trim();
                                aux.EnderecoEntrega = dr["EnderecoEntrega"].ToString().Trim();
                                aux.NumeroDocumentoReferenciaBoleto = dr["NumeroDocumentoReferenciaBoleto"].ToString().Trim();
                                aux.NossoNumeroBoleto = dr["NossoNumeroBoleto"].ToString().Trim();
                                aux.CampoFuturo = dr["CampoFuturo"].ToString().Trim();
                                aux.Face = dr["Face"].ToString().Trim();
                                aux.CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader = dr["CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader"].ToString().Trim();
                                aux.ConsumoMedioAlternativo = int.Parse(dr["ConsumoMedioAlternativo"].ToString().Trim());
                                aux.LimiteConsumoCobrado = int.Parse(dr["LimiteConsumoCobrado"].ToString().Trim());
                                aux.ImprimeComunicadoQuitacaoAnualDebito = dr["ImprimeComunicadoQuitacaoAnualDebito"].ToString().Trim();

                                aux.ClienteComIsencaoAgua = dr["ClienteComIsencaoAgua"].ToString().Trim();
                                aux.ClienteComIsencaoEsgoto = dr["ClienteComIsencaoEsgoto"].ToString().Trim();
                                aux.UtilizaLeituraPorTelemetria = dr["UtilizaLeituraPorTelemetria"].ToString().Trim();
                                aux.CalculaFaturaSemImpressao = dr["CalculaFaturaSemImpressao"].ToString().Trim();
                                aux.RG = dr["RG"].ToString().Trim();
                                aux.CPF = dr["CPF"].ToString().Trim();
                                aux.CNPJ = dr["CNPJ"].ToString().Trim();
                                aux.CodigoEquipamentoRadioTelemetria = int.Parse(dr["CodigoEquipamentoRadioTelemetria"].ToString().Trim());
                                aux.VinculadoLigacaoPrincipalPoco = dr["VinculadoLigacaoPrincipalPoco"].ToString().Trim();
                                aux.IsentaAguaEsgotoCreditoMaiorIgualConsumo = dr["IsentaAguaEsgotoCreditoMaiorIgualConsumo"].ToString().Trim();
                                aux.LocalizacaoHidrometro = dr["LocalizacaoHidrometro"].ToString().Trim();
                                aux.ConsumoFixo = int.Parse(dr["ConsumoFixo"].ToString().Trim());
                                aux.NumeroAtendimentoInternetAlternativo = dr["NumeroAtendimentoInternetAlternativo"].ToString().Trim();
                                aux.TipoDeClassificacaoDeHidrometro = dr["TipoDeClassificacaoDeHidrometro"].ToString().Trim();
                                aux.VinculadoLigacaoCota = dr["VinculadoLigacaoCota"].ToString().Trim();
                                // FatorConversao and FatorCorrecao are decimals and follow the
                                // same culture rule as the other decimal.Parse calls.
                                aux.FatorConversao = decimal.Parse(dr["FatorConversao"].ToString().Trim());
                                aux.FatorCorrecao = decimal.Parse(dr["FatorCorrecao"].ToString().Trim());

                                // Worked cases: versaoAPI 9.2 with release "6/1" passes, since 9.2
                                // ≥ 9.2 and 6 ≥ 6. Version 9.2 with "5/3" fails, 9.3 passes with
                                // any release, and 9.1 with "7/0" fails. && binds before ||, and
                                // short-circuiting means release is parsed only when versaoAPI is
                                // at least 9.2. A release without "/" is parsed whole. The cast
                                // throws InvalidCastException for any other argument type, and the
                                // test is repeated for every row.
                                if ((Convert.ToDouble(((Model.VersaoAPIInovacao)versaoAPIInovacao).versaoAPI) >= 9.2) && (Convert.ToInt32(((Model.VersaoAPIInovacao)versaoAPIInovacao).release.Split('/')[0]) >= 6) || Convert.ToDouble(((Model.VersaoAPIInovacao)versaoAPIInovacao).versaoAPI) >= 9.3)
                                {
                                    // When the version test fails, these three columns are never
                                    // accessed. A result set without TxIDEstatico, TxIDDinamico
                                    // and InfoAdicPIX then raises no error, and the three
                                    // properties keep whatever value the view model starts with.
                                    aux.txIdEstaticoPix = dr["TxIDEstatico"].ToString().Trim();
                                    aux.txIdDinamicoPix = dr["TxIDDinamico"].ToString().Trim();
                                    aux.informacoesAdicionaisPix = dr["InfoAdicPIX"].ToString().Trim();
                                }

                                cA11.Add(aux);
                                qte++;
                            }
                        }

                        // Reaching this point means every row mapped without error; any exception
                        // in the loop skips to the catch, where leitorAtivo triggers the release
                        // instead.
                        dr.Dispose();
                        dr.Close();
                        cmdSQL.Dispose();
                        leitorAtivo = false;

                        // The logged count is the number of joined rows. Because of the joins, it
                        // can differ from the number of matching rows in gradeleit_A11 alone.
                        gravarLog(1, "Concluido busca de dados A11 [" + qte.ToString() + " qte reg.]", 1);

                        return cA11;
                    }
                    else
                        throw new Exception("Falha ao conectar ao banco de dados ( 246B05BA-080D-4F1B-8DB7-FC6CEB7D2ADD )");
                }
                catch (Exception ex)
                {
                    if (ok)
                    {
                        if (leitorAtivo)
                        {
                            dr.Dispose();
                            dr.Close();
                            cmdSQL.Dispose();
                            leitorAtivo = false;
                        }
                        // A failure in any single row, including the version check, is logged here
                        // with its original message before the fixed-text rethrow.
                        gravarLog(0, "Erro ao gerar registro A11: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A11:\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    throw new Exception("Falha ao conectar ao banco de dados ( 4629FF46-B799-4821-957F-F9A87EB1F2C6 )");
                }
                finally
                {
                    if (ok)
                        cConexao.desconectar();
                }
            }

            /// <summary>
            /// Returns GradeLeit_A12 rows for the grade as RegistroA12ViewModel, in no set order.
            /// CliCodigo and the flag fields stay as text, while Codigo, the type codes, the value
            /// fields and ConsumoLimite are parsed. Connection, logging and error flow match the
            /// A08 method.
            /// </summary>
            public List<RegistroA12ViewModel> BuscaDadosGradeA12(Model.GradeLeit gradeLeit, int codGradeLeituraLog)
            {
                List<RegistroA12ViewModel> cA12 = new List<RegistroA12ViewModel>();
                cConexao = new ConexaoBD();
                RegistroA12ViewModel aux;

                SqlCommand cmdSQL = null;
                SqlDataReader dr = null;
                string strSQL = "";

                bool ok = false;
                bool leitorAtivo = false;
                int qte = 0;
                cGradeLeit = gradeLeit;
                this.codGradeLeituraLog = codGradeLeituraLog;


                try
                {
                    ok = cConexao.conectar(this.cOrgao);

                    if (ok)
                    {
                        gravarLog(1, "Buscando dados A12", 1);

                        // The same four filters are written as one string. With Grade 5,
                        // Cod_gradeMista 0 and Indice 2, the WHERE clause is identical to the A08
                        // example.
                        strSQL = "SELECT * FROM GradeLeit_A12 WHERE Grade = " + gradeLeit.Grade.ToString() + " AND Data_ref = @Data_ref AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " AND Indice = " + gradeLeit.Indice.ToString();
                        cmdSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        cmdSQL.Parameters.AddWithValue("@Data_ref", (object)gradeLeit.Data_ref ?? DBNull.Value);
                        dr = cmdSQL.ExecuteReader();

                        if (dr.HasRows)
                        {
                            leitorAtivo = true;
                            while (dr.Read())
                            {
                                aux = new RegistroA12ViewModel();
                                // A NULL CliCodigo becomes an empty string, whereas a NULL in
                                // Codigo, Tipo, TipoAplicacao, TipoValor or any parsed value field
                                // throws and fails the whole call.
                                aux.CliCodigo = dr["CliCodigo"].ToString().Trim();
                                aux.Codigo = int.Parse(dr["Codigo"].ToString().Trim());
                                aux.DescricaoServico = dr["DescricaoServico"].ToString().Trim();
                                aux.Tipo = int.Parse(dr["Tipo"].ToString().Trim());
                                aux.TipoAplicacao = int.Parse(dr["TipoAplicacao"].ToString().Trim());
                                aux.TipoValor = int.Parse(dr["TipoValor"].ToString().Trim());
                                aux.ValorPercentualConsumo = decimal.Parse(dr["ValorPercentualConsumo"].ToString().Trim());
                                aux.ImprimeServicoDiscriminado = dr["ImprimeServicoDiscriminado"].ToString().Trim();
                                aux.ServicoVinculado = dr["ServicoVinculado"].ToString().Trim();
                                aux.ConsideraServicoCalculoPercentualTotalConta = dr["ConsideraServicoCalculoPercentualTotalConta"].ToString().Trim();
                                aux.ConsideraServicoCalculoEsgotoGrupoCalculo = dr["ConsideraServicoCalculoEsgotoGrupoCalculo"].ToString().Trim(); 
                                aux.FaturaValorOutrosServicosMaiorZero = dr["FaturaValorOutrosServicosMaiorZero"].ToString().Trim();
                                aux.StringEspecial = dr["StringEspecial"].ToString().Trim();
                                aux.ConsideraServicoCalculoTotalConta = dr["ConsideraServicoCalculoTotalConta"].ToString().Trim();
                                aux.CobraServicoVinculadoValorServicosIgualA0 = dr["CobraServicoVinculadoValorServicosIgualA0"].ToString().Trim();
                                aux.CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader = dr["CampoReservadoExclusivamenteExportacaoMultiplosArquivosReader"].ToString().Trim();
                                // ValorMaximoAcrescimoDesconto and ValorPercentualConsumo follow
                                // the decimal culture rule described for the other methods.
                                aux.ValorMaximoAcrescimoDesconto = decimal.Parse(dr["ValorMaximoAcrescimoDesconto"].ToString().Trim());
                                aux.UtilizaDescontoCalculoValorMinimo = dr["UtilizaDescontoCalculoValorMinimo"].ToString().Trim();
                                aux.TipoServicoImposto = int.Parse(dr["TipoServicoImposto"].ToString().Trim());
                                aux.DesconsideraCobrancaQuandoConsumoMenorTarifaMinima = dr["DesconsideraCobrancaQuandoConsumoMenorTarifaMinima"].ToString().Trim();
                                aux.ConsumoLimite = int.Parse(dr["ConsumoLimite"].ToString().Trim());
                                aux.CobraServicoApenasQuandoHouverLeituraDigitada = dr["CobraServicoApenasQuandoHouverLeituraDigitada"].ToString().Trim();
                                cA12.Add(aux);
                                qte++;
                            }
                        }

                        // As in the other methods, the reader and command are released here and
                        // leitorAtivo is reset before the closing log call.
                        dr.Dispose();
                        dr.Close();
                        cmdSQL.Dispose();
                        leitorAtivo = false;
                        gravarLog(1, "Concluido busca de dados A12 [" + qte.ToString() + " qte reg.]", 1);
                        return cA12;
                    }
                    else
                        throw new Exception("Falha ao conectar ao banco de dados ( A28B89DF-CD86-413E-9791-BA76C034690E )");
                }
                catch (Exception ex)
                {
                    // The same split applies: log when connected, message box when the connection
                    // never opened.
                    if (ok)
                    {
                        if (leitorAtivo)
                        {
                            dr.Dispose();
                            dr.Close();
                            cmdSQL.Dispose();
                            leitorAtivo = false;
                        }
                        gravarLog(0, "Erro ao gerar registro A12: " + ex.Message, 1);
                    }
                    else
                        MessageBox.Show("Erro ao gerar registro A12:\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The caller sees only this fixed text; the cause is in the log or the message
                    // box.
                    throw new Exception("Falha ao conectar ao banco de dados ( 9D9B814E-B9D7-4859-A3AF-0D2406FF9ED0 )");
                }
                finally
                {
                    // The connection is closed on success and on failure whenever conectar
                    // succeeded, and left alone when it did not.
                    if (ok)
                        cConexao.desconectar();
                }
            }
        }
    }
