/*
 * Builds the lists of RegistroA05_OS through RegistroA90_OS records that describe one service
 * order, and the lookup tables sent with it, by reading SQL Server through ConexaoBD connections.
 * Each PreencheXX method opens its connection, runs one or more queries and maps each row to a
 * record. If the connection fails, the method returns an empty list. If a query throws, the catch
 * logs the last sql text and shows a message box, and the rows added so far are still returned.
 * PreencheA10 is the only method that sets vvNumOS, which the other per-order methods copy into
 * numeroOrdemServico, so it has to run first on the same instance. The sql, comando and reader
 * fields are shared by all methods, and some helpers also reassign sql, so the logged statement is
 * whichever one was set last.
 */
using progSuporteTorvaDex.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace progSuporteTorvaDex.Model
{
    /// <summary>
    /// Every method overwrites the shared fields below, so any value read from them after a call
    /// belongs to the last call made on this instance.
    /// </summary>
    public class iServiceWeb
    {
        /// <summary>
        /// Main connection for the Preenche methods, A17_OLD and
        /// VerificaSeEmiteReaviso_IntegradoCorte. Each method calls conectarRequerim or conectar on
        /// it first and builds its commands on its conexaoSQL. Most per-order methods use
        /// conectarRequerim. PreencheA20, A25, A26, A17_OLD and
        /// VerificaSeEmiteReaviso_IntegradoCorte use conectar.
        /// </summary>
        ConexaoBD conexao = new ConexaoBD();
        //Utilizados para consultas dentro na leitura de um outro reader
        ConexaoBD conexao2 = new ConexaoBD();
        /// <summary>
        /// PreencheA45 connects this with conectar before it reads any row. The single-value
        /// MATERIALREDERAMAL lookups inside its loop run here while the main reader stays open on
        /// conexao.
        /// </summary>
        ConexaoBD conContas = new ConexaoBD();
        /// <summary>
        /// Command and reader shared by the Preenche methods and reassigned by each query. The
        /// helpers BuscaCodReferenciaRamal, HidrometrosA15, OcorrenciaA15 and OcorrenciaA15_desc
        /// declare local variables with the same names. Because of that, calling a helper inside a
        /// loop does not replace the reader the loop is walking.
        /// </summary>
        System.Data.SqlClient.SqlCommand comando;
        System.Data.SqlClient.SqlDataReader reader;
        /// <summary>
        /// Inner command and reader for PreencheA60, used while reader sits on an outer row. Each
        /// inner reader is closed before control returns to the outer loop.
        /// </summary>
        System.Data.SqlClient.SqlCommand comando2;
        System.Data.SqlClient.SqlDataReader reader2;
        /// <summary>
        /// Text of the last SQL statement assigned. BuscaCodReferenciaRamal and HidrometrosA15
        /// write this field too, so the text a catch block logs may come from a helper called
        /// inside the loop rather than from the method's main query.
        /// </summary>
        string sql;
        /// <summary>
        /// Order number built by PreencheA10: num_os padded to 6 digits, ano_os padded to 4, then
        /// dv_os. No other method assigns it. Records from PreencheA90, A60, A50, A45, A18, A17,
        /// A15 and A13 therefore carry the number of the last order PreencheA10 read on this
        /// instance, and null before any such call.
        /// </summary>
        string vvNumOS;
        /// <summary>
        /// PreencheA10 resets these per-order texts to blanks or fixed defaults for each row it
        /// reads, before it builds that row's record.
        /// </summary>
        string vOcorrenciaAnterior;
        string vCodServicoAexecutar;
        string vObsServAexecutar;
        string vNumlacreins;
        string vpriimoesquerda;
        string vsegimoesquerda;
        string vterimoesquerda;
        string vpriimodireita;
        string vsegimodireita;
        string vterimodireita;
        string vPontodeReferencia;
        /// <summary>
        /// Set to true by HidrometrosA15 when the meter's Hidrometro row has a positive
        /// QtdeDigitos. PreencheA15 clears it again right after that call and then tests it in each
        /// rollover block.
        /// </summary>
        Boolean vUtilizaCadHd;
        /// <summary>
        /// Geocoding service (XML) and its key, used by PreencheA10: appSettings GeocodingUrl and
        /// GeocodingKey, the Google address and the placeholder key when absent.
        /// </summary>
        string vEnderecoGeocodificacao = System.Configuration.ConfigurationManager.AppSettings["GeocodingUrl"] ?? "https://maps.googleapis.com/maps/api/geocode/xml";
        string vChaveGeocodificacao = System.Configuration.ConfigurationManager.AppSettings["GeocodingKey"] ?? "YOUR_GOOGLE_MAPS_API_KEY";

        /// <summary>
        /// Lists the service types linked to the order's request type. The query follows the order
        /// to its requerimento, then to the requerimento's type, then to the requerimento_os rows
        /// for that type, and each matching row becomes one record. When conectarRequerim fails,
        /// the empty list is returned without a query, as in the other Preenche methods.
        /// </summary>
        public List<RegistroA90_OS> PreencheA90(Orgao cOrgao, string num_os, string ano_os)
        {
            List<RegistroA90_OS> lista = new List<RegistroA90_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    //Selecionar OSs que retornaram do campo para serem lançados no sistema
                    sql = "";
                    // The order is matched to its requerimento on both num_requerimento and
                    // data_ref_requerimento. Every order query in this class uses the same pair,
                    // because one column alone does not identify the request here.
                    sql = sql + System.Environment.NewLine + "  SELECT requerimento_os.cod_requerimento,requerimento_os.cod_requerimento_OS FROM os with(nolock)  ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN requerimento with(nolock) ON os.num_requerimento=requerimento.num_requerimento  ";
                    sql = sql + System.Environment.NewLine + "  AND os.data_ref_requerimento=requerimento.data_ref_requerimento ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN TIPO_REQUERIMENTO with(nolock) ON requerimento.tipo_requerimento=TIPO_REQUERIMENTO.cod_requerimento  ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN requerimento_os with(nolock) ON TIPO_REQUERIMENTO.cod_requerimento=requerimento_os.cod_requerimento  ";
                    sql = sql + System.Environment.NewLine + "  WHERE os.num_os= @num_os  AND os.ano_os= @ano_os ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    // num_os and ano_os are passed as string parameters through AddWithValue, so
                    // their text goes to SQL Server unchanged and is never spliced into the
                    // statement.
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA90_OS tmpFiltro = new RegistroA90_OS();
                            // numeroOrdemServico comes from the vvNumOS field, not from num_os. It
                            // is correct only when PreencheA10 has already run for this order on
                            // this instance.
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            // A null cod_requerimento_os turns into an empty string through
                            // ToString. Convert.ToInt32 then throws a FormatException, which ends
                            // the loop in the catch and keeps the records already added.
                            tmpFiltro.codigoTipoServico = Convert.ToInt32(reader["cod_requerimento_os"].ToString());
                            tmpFiltro.observacaoServicoSolicitado = "";
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // The log entry carries the last sql text. MessageBox.Show is modal, so the
                    // run waits until the operator closes the box, and only then is the list built
                    // so far returned.
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA90 | " + sql, "PreencheA90()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists the classifications in OS_CADCLASSIF for the order's request type: one record per
        /// classification row, with its code and description.
        /// </summary>
        public List<RegistroA80_OS> PreencheA80(Orgao cOrgao, string num_os, string ano_os)
        {
            List<RegistroA80_OS> lista = new List<RegistroA80_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "";
                    sql = sql + System.Environment.NewLine + " SELECT os.num_requerimento,os.data_ref_requerimento,os.num_os,os.ano_os,OS_CADCLASSIF.cod_requerimento,OS_CADCLASSIF.cod_classif,OS_CADCLASSIF.descricao, requerimento.data_agendamentoOS ";
                    sql = sql + System.Environment.NewLine + "  FROM os with(nolock) ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN REQUERIMENTO with(nolock) ON os.num_requerimento=requerimento.num_requerimento AND  ";
                    sql = sql + System.Environment.NewLine + "  OS.data_ref_requerimento = Requerimento.data_ref_requerimento  ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN TIPO_REQUERIMENTO with(nolock) ON requerimento.tipo_requerimento=tipo_requerimento.cod_requerimento  ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN OS_CADCLASSIF with(nolock) ON requerimento.tipo_requerimento =OS_CADCLASSIF.cod_requerimento  ";
                    // The order filter sits in the ON clause of the last inner join. For an inner
                    // join this removes rows exactly as a WHERE clause would, so only
                    // classifications of this order's request type come back.
                    sql = sql + System.Environment.NewLine + "  AND os.num_os= @num_os AND os.ano_os= @ano_os ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA80_OS tmpFiltro = new RegistroA80_OS();
                            // cod_classif must be a whole number. Null or non-numeric text throws
                            // in Convert.ToInt32 and ends the method in the catch.
                            tmpFiltro.codigo = Convert.ToInt32(reader["cod_classif"].ToString());
                            tmpFiltro.descricao = reader["Descricao"].ToString();
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA80 | " + sql, "PreencheA80()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists every row of the veiculo table. No order filter is applied, so the result is the
        /// same for every order of the same organ.
        /// </summary>
        public List<RegistroA70_OS> PreencheA70(Orgao cOrgao)
        {
            List<RegistroA70_OS> lista = new List<RegistroA70_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "select * from veiculo";
                    // funBDRetornaDataReader takes the fixed SQL text and returns a reader, which
                    // replaces the shared reader field. No parameters are needed here.
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA70_OS tmpFiltro = new RegistroA70_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["cod_veiculo"].ToString());
                            // The plate is padded with eight spaces before Substring(0, 8), so
                            // plates shorter than 8 characters pass without an exception and
                            // longer ones are cut to 8. Trim then removes the padding. For example
                            // "ABC1234" becomes "ABC1234 " and trims back to "ABC1234".
                            tmpFiltro.placa = (reader["placa"].ToString() + "        ").Substring(0, 8).Trim();
                            tmpFiltro.modelo = reader["modelo"].ToString();
                            tmpFiltro.fabricante = reader["fabricante"].ToString();
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA70 | " + sql, "PreencheA70()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Builds the inspection question list for one order from three sources, in this order.
        /// First come the questions attached to the order in OS_ADICIONAL08. Next, the fixed
        /// building-exam questions when the request type's tipo_os holds code 4. Last, the user
        /// additional-data layout when the request is a triage on an existing connection and
        /// tipo_os holds code 13. The shared reader is closed between sources because all three
        /// queries use conexao.
        /// </summary>
        public List<RegistroA60_OS> PreencheA60(Orgao cOrgao, string num_os, string ano_os)
        {
            List<RegistroA60_OS> lista = new List<RegistroA60_OS>();
            string vItensOpcao;
            string vRespostaAux;
            int vPosicao;
            // Answer slot of an option question; set to 0 at the start of each one.
            int vNumResposta = 0;
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    //Preenche perguntas de vistoria do cadastro de perguntas
                    sql = " SELECT       OS_ADICIONAL08.OrdemExibicao,       OS_CADVISTORIA.*  FROM       OS_ADICIONAL08 with(nolock)       INNER JOIN OS_CADVISTORIA with(nolock) ON OS_ADICIONAL08.Cod_CadVistoria = OS_CADVISTORIA.Cod_CadVistoria  Where       num_os = @num_os       AND ano_os = @ano_os  ORDER BY       OS_ADICIONAL08.ordemexibicao ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA60_OS tmpFiltro = new RegistroA60_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            // The stored vistoria code is sent shifted by 101, so cod_CadVistoria
                            // 5 goes out as codigoCadastroVistoria 106. The layout questions in
                            // the third block are not shifted.
                            tmpFiltro.codigoCadastroVistoria = 101 + Convert.ToInt32(reader["cod_CadVistoria"].ToString());
                            tmpFiltro.ordemExibicao = Convert.ToInt32(reader["OrdemExibicao"].ToString());
                            // Pergunta is padded with 50 spaces before Substring(0, 50), so short
                            // texts pass and longer ones are cut at 50. Trim then strips the
                            // padding and any trailing spaces left from the cut.
                            tmpFiltro.textoPergunta = (reader["Pergunta"].ToString() + "                                                  ").Substring(0, 50).Trim();
                            // An answer longer than 20 characters keeps only its first 19, while
                            // one of exactly 20 is sent whole. A 25-character answer therefore
                            // goes out as 19 characters. The same rule is applied to all ten
                            // answer slots.
                            tmpFiltro.textoResposta1 = (reader["resp01"].ToString().Length > 20 ? reader["resp01"].ToString().Substring(0, 19) : reader["resp01"].ToString());
                            tmpFiltro.textoResposta2 = (reader["resp02"].ToString().Length > 20 ? reader["resp02"].ToString().Substring(0, 19) : reader["resp02"].ToString());
                            tmpFiltro.textoResposta3 = (reader["resp03"].ToString().Length > 20 ? reader["resp03"].ToString().Substring(0, 19) : reader["resp03"].ToString());
                            tmpFiltro.textoResposta4 = (reader["resp04"].ToString().Length > 20 ? reader["resp04"].ToString().Substring(0, 19) : reader["resp04"].ToString());
                            tmpFiltro.textoResposta5 = (reader["resp05"].ToString().Length > 20 ? reader["resp05"].ToString().Substring(0, 19) : reader["resp05"].ToString());
                            tmpFiltro.textoResposta6 = (reader["resp06"].ToString().Length > 20 ? reader["resp06"].ToString().Substring(0, 19) : reader["resp06"].ToString());
                            tmpFiltro.textoResposta7 = (reader["resp07"].ToString().Length > 20 ? reader["resp07"].ToString().Substring(0, 19) : reader["resp07"].ToString());
                            tmpFiltro.textoResposta8 = (reader["resp08"].ToString().Length > 20 ? reader["resp08"].ToString().Substring(0, 19) : reader["resp08"].ToString());
                            tmpFiltro.textoResposta9 = (reader["resp09"].ToString().Length > 20 ? reader["resp09"].ToString().Substring(0, 19) : reader["resp09"].ToString());
                            tmpFiltro.textoResposta10 = (reader["resp10"].ToString().Length > 20 ? reader["resp10"].ToString().Substring(0, 19) : reader["resp10"].ToString());
                            // Registered questions never allow an open answer, have no open-answer
                            // type or size, and are not printed on the notice.
                            tmpFiltro.permiteRespostaAberta = "N";
                            tmpFiltro.tipoRespostaAberta = "";
                            tmpFiltro.tamanhoMaximoRespostaAberta = "";
                            tmpFiltro.imprimirNoComunicado = "N";
                            lista.Add(tmpFiltro);
                        }
                    }
                    // Closing the reader frees the shared field before the next query on conexao
                    // assigns a new reader to it.
                    reader.Close();
                    //Preenche Vistoria da Triagem
                    sql = "";
                    // Finds the order's request type with its description and tipo_os code string.
                    // TemporarioReq3 is inner-joined with a condition on os only, so this query
                    // returns nothing when that table is empty. GROUP BY collapses the repeated
                    // rows that the join produces into one row per request type.
                    sql = sql + System.Environment.NewLine + "  Select REQUERIMENTO.TIPO_REQUERIMENTO, TIPO_REQUERIMENTO.DESCRICAO,tipo_requerimento.Tipo_OS  ";
                    sql = sql + System.Environment.NewLine + "     From Requerimento with(nolock)  ";
                    sql = sql + System.Environment.NewLine + "     INNER JOIN os with(nolock) ON requerimento.num_requerimento = OS.num_requerimento AND requerimento.data_ref_requerimento = os.data_ref_requerimento  ";
                    sql = sql + System.Environment.NewLine + "     INNER JOIN TIPO_REQUERIMENTO with(nolock) ON REQUERIMENTO.tipo_requerimento = tipo_REQUERIMENTO.COD_REQUERIMENTO  ";
                    sql = sql + System.Environment.NewLine + "     INNER JOIN TemporarioReq3 with(nolock) ON os.num_os= @num_os AND os.ano_os = @ano_os";
                    sql = sql + System.Environment.NewLine + "     GROUP BY REQUERIMENTO.TIPO_REQUERIMENTO, TIPO_REQUERIMENTO.DESCRICAO,tipo_requerimento.Tipo_OS ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // tipo_os holds two-digit codes written one after another, so "0413"
                            // is read as 4 and then 13. A blank tipo_os skips the code scan
                            // entirely.
                            if (reader["tipo_os"].ToString().Trim().Length > 0)
                            {
                                // i starts at 1 and steps by 2, so Substring(i - 1, 2) takes
                                // characters 0-1, then 2-3, and so on. Each pair is converted with
                                // Convert.ToInt32, which throws on non-digits.
                                for (int i = 1; i <= reader["tipo_os"].ToString().Trim().Length; i += 2)
                                {
                                    switch (Convert.ToInt32(reader["tipo_os"].ToString().Trim().Substring(i - 1, 2)))
                                    {
                                        case 4: //SOLICITADA VISTORIA PREDIAL
                                                //CONSULTA DADOS VISTORIA PREDIAL
                                            sql = "Select * from OS_Adicional01 where num_os = @num_os and ano_os = @ano_os ";
                                            // The predial questions are added once for each
                                            // OS_Adicional01 row of the order. With no row none
                                            // are added, and with two rows the 18 questions appear
                                            // twice.
                                            comando2 = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                                            comando2.Parameters.AddWithValue("@num_os", num_os);
                                            comando2.Parameters.AddWithValue("@ano_os", ano_os);
                                            reader2 = comando2.ExecuteReader();
                                            if (reader2.HasRows)
                                            {
                                                while (reader2.Read())
                                                {
                                                    // Codes 99981 to 99998 give 18 fixed questions. Each
                                                    // code is also used as the question's display order,
                                                    // so the building-exam questions follow one another
                                                    // in code order.
                                                    for (int vCodPergunta = 99981; vCodPergunta <= 99998; vCodPergunta++)
                                                    {
                                                        RegistroA60_OS tmpFiltro = new RegistroA60_OS();
                                                        tmpFiltro.numeroOrdemServico = vvNumOS;
                                                        tmpFiltro.codigoCadastroVistoria = vCodPergunta;
                                                        tmpFiltro.ordemExibicao = vCodPergunta;
                                                        // BuscaPerguntaExamePredial with index 0 returns the
                                                        // question text, and indexes 1 to 5 return the
                                                        // answer texts. Each text longer than 20 characters
                                                        // is cut to 19: "Imóvel lig.a rede esgoto" (24
                                                        // characters) goes out as "Imóvel lig.a rede e",
                                                        // while "Hidrômetro lacrado" (18 characters) stays
                                                        // whole.
                                                        tmpFiltro.textoPergunta = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 0).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 0).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 0));
                                                        tmpFiltro.textoResposta1 = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 1).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 1).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 1));
                                                        tmpFiltro.textoResposta2 = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 2).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 2).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 2));
                                                        tmpFiltro.textoResposta3 = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 3).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 3).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 3));
                                                        tmpFiltro.textoResposta4 = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 4).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 4).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 4));
                                                        tmpFiltro.textoResposta5 = (BuscaPerguntaExamePredial(vCodPergunta.ToString(), 5).Length > 20 ? BuscaPerguntaExamePredial(vCodPergunta.ToString(), 5).Substring(0, 19) : BuscaPerguntaExamePredial(vCodPergunta.ToString(), 5));
                                                        // Slots 6 to 10 are blanked because
                                                        // BuscaPerguntaExamePredial has no answer beyond
                                                        // index 5 for any code.
                                                        tmpFiltro.textoResposta6 = "";
                                                        tmpFiltro.textoResposta7 = "";
                                                        tmpFiltro.textoResposta8 = "";
                                                        tmpFiltro.textoResposta9 = "";
                                                        tmpFiltro.textoResposta10 = "";
                                                        tmpFiltro.permiteRespostaAberta = "N";
                                                        tmpFiltro.tipoRespostaAberta = "";
                                                        tmpFiltro.tamanhoMaximoRespostaAberta = "";
                                                        tmpFiltro.imprimirNoComunicado = "N";
                                                        lista.Add(tmpFiltro);
                                                    }
                                                }
                                            }
                                            // reader2 is closed after the building-exam rows so
                                            // the next tipo_os pair, or the next outer row, starts
                                            // with no inner reader open.
                                            reader2.Close();
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    reader.Close();
                    sql = "";
                    // Third source: the order is reloaded with its request and request type.
                    // servico_triagem and Cod_ligacao from this row decide whether the
                    // additional-data questions are added.
                    sql = "  SELECT        requerimento.Cod_ligacao,        requerimento.num_requerimento,       requerimento.data_requerimento,        requerimento.data_ref_requerimento,       requerimento.tipo_requerimento,         os.num_os,        os.ano_os,        os.dv_os,        OS.Natureza,        OS.data_os_emissao,        Tipo_requerimento.Descricao ,        Tipo_requerimento.Tipo_OS,        Tipo_requerimento.servico_triagem  From        Requerimento with(nolock),        OS with(nolock),        TIPO_REQUERIMENTO with(nolock)   Where        Requerimento.tipo_requerimento = Tipo_requerimento.cod_requerimento        AND OS.num_requerimento = Requerimento.num_requerimento        And OS.data_ref_requerimento = Requerimento.data_ref_requerimento    and os.num_os = @num_os  AND os.ano_os = @ano_os ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Only triage requests qualify. The comparison is exact, so a stored
                            // value of "S " with a trailing space does not match.
                            if (reader["servico_triagem"].ToString() == "S")
                            {
                                // Cod_ligacao must be positive: requests not tied to a connection
                                // (0) get no additional-data questions. A null value becomes an
                                // empty string, Convert.ToInt32 throws, and the method ends in the
                                // catch.
                                if (Convert.ToInt32(reader["Cod_ligacao"].ToString()) > 0)
                                {
                                    if (reader["tipo_os"].ToString().Trim().Length > 0)
                                    {
                                        for (int i = 1; i <= reader["tipo_os"].ToString().Trim().Length; i += 2)
                                        {
                                            switch (Convert.ToInt32(reader["tipo_os"].ToString().Trim().Substring(i - 1, 2)))
                                            {
                                                case 13: //PESQUISA
                                                    // The layout table is read over conexao2, opened
                                                    // here with conectar instead of through conexao.
                                                    // That connection is opened again for every code 13
                                                    // found, for each outer row.
                                                    conexao2.conectar(cOrgao);
                                                    // Every layout row becomes one question, added in
                                                    // ordemvisualizacao order, so all connections get
                                                    // the same question list.
                                                    sql = "SELECT indice, titulocampo, tipodados, itenscaixaopcao, tamanho, ordemvisualizacao from DadosAdicionaisUsuarioLayout order by ordemvisualizacao";
                                                    comando2 = new System.Data.SqlClient.SqlCommand(sql, conexao2.conexaoSQL);
                                                    reader2 = comando2.ExecuteReader();
                                                    if (reader2.HasRows)
                                                    {
                                                        while (reader2.Read())
                                                        {
                                                            RegistroA60_OS tmpFiltro = new RegistroA60_OS();
                                                            tmpFiltro.numeroOrdemServico = vvNumOS;
                                                            // Indice is sent unchanged as the question code,
                                                            // without the 101 shift used for the questions
                                                            // registered in the first block.
                                                            tmpFiltro.codigoCadastroVistoria = Convert.ToInt32(reader2["Indice"].ToString());
                                                            tmpFiltro.ordemExibicao = Convert.ToInt32(reader2["OrdemVisualizacao"].ToString());
                                                            tmpFiltro.textoPergunta = reader2["TituloCampo"].ToString();
                                                            // For option boxes, the options are taken from
                                                            // itenscaixaopcao and split on ";". Each piece has
                                                            // special characters removed and fills the next
                                                            // textoResposta slot.
                                                            if (reader2["tipoDados"].ToString() == "Caixa Opção")
                                                            {
                                                                vItensOpcao = reader2["itenscaixaopcao"].ToString();
                                                                // A value that is exactly one space means there are
                                                                // no options. An empty string also yields none,
                                                                // because the while loop never starts when Length is
                                                                // 0.
                                                                if (vItensOpcao != " ")
                                                                {
                                                                    // State of the split: vPosicao walks the text,
                                                                    // vRespostaAux collects the current piece, and
                                                                    // vNumResposta counts the pieces already stored.
                                                                    vPosicao = 1;
                                                                    vNumResposta = 0;
                                                                    vRespostaAux = "";
                                                                    while (vPosicao <= vItensOpcao.Length)
                                                                    {
                                                                        // At most ten pieces are stored. Once vNumResposta
                                                                        // reaches 10, the rest of the text is still scanned
                                                                        // but adds nothing.
                                                                        if (vNumResposta < 10)
                                                                        {
                                                                            // vPosicao runs from 1 to Length: the character is at
                                                                            // vPosicao - 1.
                                                                            if (vItensOpcao.Substring(vPosicao - 1, 1) != ";")
                                                                            {
                                                                                // Each character goes through
                                                                                // retiraCaracteresEspeciais, so characters outside
                                                                                // the allowed set drop out of the piece. For example
                                                                                // "Sim!" is collected as "Sim".
                                                                                vRespostaAux = vRespostaAux + retiraCaracteresEspeciais(vItensOpcao.Substring(vPosicao - 1, 1));
                                                                            }
                                                                            else
                                                                            {
                                                                                // A piece is stored only when its ';' is reached.
                                                                                // "Sim;Não;" fills slots 1 and 2, while in "Sim;Não"
                                                                                // the final "Não" has no ';' after it and is not
                                                                                // stored. Two ';' in a row store an empty answer.
                                                                                switch (vNumResposta)
                                                                                {
                                                                                    case 0:
                                                                                        tmpFiltro.textoResposta1 = vRespostaAux;
                                                                                        break;
                                                                                    case 1:
                                                                                        tmpFiltro.textoResposta2 = vRespostaAux;
                                                                                        break;
                                                                                    case 2:
                                                                                        tmpFiltro.textoResposta3 = vRespostaAux;
                                                                                        break;
                                                                                    case 3:
                                                                                        tmpFiltro.textoResposta4 = vRespostaAux;
                                                                                        break;
                                                                                    case 4:
                                                                                        tmpFiltro.textoResposta5 = vRespostaAux;
                                                                                        break;
                                                                                    case 5:
                                                                                        tmpFiltro.textoResposta6 = vRespostaAux;
                                                                                        break;
                                                                                    case 6:
                                                                                        tmpFiltro.textoResposta7 = vRespostaAux;
                                                                                        break;
                                                                                    case 7:
                                                                                        tmpFiltro.textoResposta8 = vRespostaAux;
                                                                                        break;
                                                                                    case 8:
                                                                                        tmpFiltro.textoResposta9 = vRespostaAux;
                                                                                        break;
                                                                                    case 9:
                                                                                        tmpFiltro.textoResposta10 = vRespostaAux;
                                                                                        break;
                                                                                }
                                                                                // Moving to the next slot and clearing the buffer
                                                                                // after each ';' keeps pieces from running into each
                                                                                // other.
                                                                                vNumResposta = vNumResposta + 1;
                                                                                vRespostaAux = "";
                                                                            }
                                                                        }
                                                                        vPosicao = vPosicao + 1;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // For types other than option boxes, "Sim/Não" gets
                                                                // the fixed answers SIM and NÃO, and every other
                                                                // type leaves the first two answers blank. Slots 3
                                                                // to 10 are blanked in both cases.
                                                                switch (reader2["tipoDados"].ToString().Trim())
                                                                {
                                                                    case "Sim/Não":
                                                                        tmpFiltro.textoResposta1 = "SIM";
                                                                        tmpFiltro.textoResposta2 = "NÃO";
                                                                        break;
                                                                    default:
                                                                        tmpFiltro.textoResposta1 = "";
                                                                        tmpFiltro.textoResposta2 = "";
                                                                        break;
                                                                }
                                                                tmpFiltro.textoResposta3 = "";
                                                                tmpFiltro.textoResposta4 = "";
                                                                tmpFiltro.textoResposta5 = "";
                                                                tmpFiltro.textoResposta6 = "";
                                                                tmpFiltro.textoResposta7 = "";
                                                                tmpFiltro.textoResposta8 = "";
                                                                tmpFiltro.textoResposta9 = "";
                                                                tmpFiltro.textoResposta10 = "";
                                                                tmpFiltro.imprimirNoComunicado = "N";
                                                            }
                                                            // The open-answer size defaults to "030" only when
                                                            // the trimmed tamanho is exactly "0". Any other text
                                                            // is used as it is, so "120" stays "120" and a null
                                                            // tamanho gives an empty size.
                                                            string vvTamanho = "030";
                                                            if (reader2["tamanho"].ToString().Trim() != "0")
                                                            {
                                                                vvTamanho = reader2["tamanho"].ToString().Trim();
                                                            }
                                                            // "Número" becomes an open answer of type 02, and
                                                            // "Texto" and "Memorando" become type 01, each with
                                                            // the size above. Every other type allows no open
                                                            // answer, including "Caixa Opção" and "Sim/Não".
                                                            switch (reader2["tipoDados"].ToString().Trim())
                                                            {
                                                                case "Número":
                                                                    tmpFiltro.permiteRespostaAberta = "S";
                                                                    tmpFiltro.tipoRespostaAberta = "02";
                                                                    tmpFiltro.tamanhoMaximoRespostaAberta = vvTamanho;
                                                                    break;
                                                                case "Texto":
                                                                    tmpFiltro.permiteRespostaAberta = "S";
                                                                    tmpFiltro.tipoRespostaAberta = "01";
                                                                    tmpFiltro.tamanhoMaximoRespostaAberta = vvTamanho;
                                                                    break;
                                                                case "Memorando":
                                                                    tmpFiltro.permiteRespostaAberta = "S";
                                                                    tmpFiltro.tipoRespostaAberta = "01";
                                                                    tmpFiltro.tamanhoMaximoRespostaAberta = vvTamanho;
                                                                    break;
                                                                default:
                                                                    tmpFiltro.permiteRespostaAberta = "N";
                                                                    tmpFiltro.tipoRespostaAberta = "01";
                                                                    tmpFiltro.tamanhoMaximoRespostaAberta = "";
                                                                    break;
                                                            }
                                                            // Set again after both branches, so every layout
                                                            // question is sent with imprimirNoComunicado "N".
                                                            tmpFiltro.imprimirNoComunicado = "N";

                                                            lista.Add(tmpFiltro);
                                                        }
                                                    }
                                                    reader2.Close();
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA60 | " + sql, "PreencheA60()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Fixed text table for the building exam, keyed by the question code written as text.
        /// Index 0 returns the question and indexes 1 and up return the answer choices. Codes 99992
        /// to 99998 have only a question. Any code or index not listed returns an empty string,
        /// which PreencheA60 sends as a blank answer.
        /// </summary>
        public string BuscaPerguntaExamePredial(string vsequencial, int vResposta)
        {
            string vReturn = "";
            switch (vsequencial)
            {
                // Most codes are yes/no questions whose answers 1 and 2 are SIM and NÃO. Indexes 3
                // to 5 fall through to the default and return empty.
                case "99981":
                    if (vResposta == 0)
                    {
                        vReturn = "Hidrômetro lacrado";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99982":
                    if (vResposta == 0)
                    {
                        vReturn = "Hidrômetro funciona";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99983":
                    if (vResposta == 0)
                    {
                        vReturn = "Existe fonte própria";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99984":
                    if (vResposta == 0)
                    {
                        vReturn = "Existe rede de esgoto";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99985":
                    if (vResposta == 0)
                    {
                        vReturn = "Imóvel lig.a rede esgoto";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99986":
                    if (vResposta == 0)
                    {
                        vReturn = "Existe caixa d'água";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // This code lists five test methods as answers 1 to 5, the most any code has. That
                // is why PreencheA60 reads up to index 5.
                case "99987":
                    if (vResposta == 0)
                    {
                        vReturn = "Testes utilizados";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SUCCAO";
                                break;
                            case 2:
                                vReturn = "BAIXA DO NÍVEL DO RESERV.";
                                break;
                            case 3:
                                vReturn = "MOV.PONTEIRO";
                                break;
                            case 4:
                                vReturn = "CINZA NO VASO SANITÁRIO";
                                break;
                            case 5:
                                vReturn = "REGISTRO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99988":
                    if (vResposta == 0)
                    {
                        vReturn = "VESTIGIO DE VAZ.ANTERIOR";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99989":
                    if (vResposta == 0)
                    {
                        vReturn = "USUÁRIO DECL TER CONSC.VAZ";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // This code has four answers: SIM, NÃO, VISIVEL and INVISIVEL.
                case "99990":
                    if (vResposta == 0)
                    {
                        vReturn = "CONSEGUIU CONSTATAR VAZ.";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            case 3:
                                vReturn = "VISIVEL";
                                break;
                            case 4:
                                vReturn = "INVISIVEL";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case "99991":
                    if (vResposta == 0)
                    {
                        vReturn = "HOUVE TROCA DE HIDRÔMETRO";
                    }
                    else
                    {
                        switch (vResposta)
                        {
                            case 1:
                                vReturn = "SIM";
                                break;
                            case 2:
                                vReturn = "NÃO";
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // From here on each code has only a question text. Indexes 1 to 5 return empty, so
                // these questions go out with every answer blank.
                case "99992":
                    if (vResposta == 0)
                    {
                        vReturn = "ECONOMIA DOMICILIAR";
                    }
                    break;
                case "99993":
                    if (vResposta == 0)
                    {
                        vReturn = "ECONOMIA COMERCIAL";
                    }
                    break;
                case "99994":
                    if (vResposta == 0)
                    {
                        vReturn = "ECONOMIA INDUSTRIAL";
                    }
                    break;
                case "99995":
                    if (vResposta == 0)
                    {
                        vReturn = "ECONOMIA PÚBLICA";
                    }
                    break;
                case "99996":
                    if (vResposta == 0)
                    {
                        vReturn = "ECONOMIA OUTROS";
                    }
                    break;
                case "99997":
                    if (vResposta == 0)
                    {
                        vReturn = "NUMERO DE PESSOAS";
                    }
                    break;
                case "99998":
                    if (vResposta == 0)
                    {
                        vReturn = "TEMPO DE MORADIA";
                    }
                    break;
                default:
                    break;

            }
            return vReturn;
        }
        /// <summary>
        /// Removes every character that is not a digit, an ASCII letter, one of the listed accented
        /// vowels, ç or whitespace. The (?i) flag makes the letter classes match either case, so
        /// "Não?" becomes "Não" and "2º" becomes "2".
        /// </summary>
        public string retiraCaracteresEspeciais(string retirar)
        {
            string vPattern = @"(?i)[^0-9a-záéíóúàèìòùâêîôûãõç\s]";
            string vReplacement = "";
            // A new Regex is built on every call. PreencheA60 calls this once for each character
            // of an option list.
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(vPattern);
            return rgx.Replace(retirar, vReplacement);
        }
        /// <summary>
        /// Lists the materials registered for the order's request type in two steps. First the
        /// request type is read from the order, then the TIPO_REQUERIMENTO_MATERIAL_OS rows for
        /// that type are returned, one record per row.
        /// </summary>
        public List<RegistroA50_OS> PreencheA50(Orgao cOrgao, string num_os, string ano_os)
        {
            List<RegistroA50_OS> lista = new List<RegistroA50_OS>();
            // Stays "0" when no order row is found, so the material query then runs for request
            // type 0.
            string vTipoRequerimento = "0";
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "";
                    sql = sql + System.Environment.NewLine + " Select os.num_os,os.ano_os,os.Dv_OS,requerimento.num_requerimento,requerimento.data_ref_requerimento,requerimento.tipo_requerimento, requerimento.data_agendamentoOS  ";
                    sql = sql + System.Environment.NewLine + "                 From Requerimento with(nolock), OS with(nolock) ";
                    sql = sql + System.Environment.NewLine + "                 Where OS.num_requerimento = Requerimento.num_requerimento And OS.data_ref_requerimento = Requerimento.data_ref_requerimento  ";
                    sql = sql + System.Environment.NewLine + "                AND os.num_os = @num_os AND os.ano_os= @ano_os ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // If several rows match, the last one read sets the type used for the
                            // material query.
                            vTipoRequerimento = reader["Tipo_requerimento"].ToString();
                        }
                    }
                    // Closed so that the shared reader field can take the material query's reader
                    // on the same connection.
                    reader.Close();
                    //Traz os materiais daquele requerimento
                    sql = "select * from TIPO_REQUERIMENTO_MATERIAL_OS where cod_requerimento= @cod_requerimento";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@cod_requerimento", vTipoRequerimento);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA50_OS tmpFiltro = new RegistroA50_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            // cod_servico_e_outros must be a whole number. Anything else throws
                            // and ends the method in the catch, keeping the materials already
                            // added.
                            tmpFiltro.codigoMaterial = Convert.ToInt32(reader["cod_servico_e_outros"].ToString());
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA50 | " + sql, "PreencheA50()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Turns the technical data of the connection behind an order into four records for each
        /// DadosAdicionaisUsuario02 row: water network, water branch, sewer network and sewer
        /// branch. tipoServico (01 water, 02 sewer) and localColeta (01 network, 02 branch) tell
        /// them apart. Measures and material codes come from the row, and the location and material
        /// codes are checked against MATERIALREDERAMAL.
        /// </summary>
        public List<RegistroA45_OS> PreencheA45(Orgao cOrgao, string num_os, string ano_os)
        {
            List<RegistroA45_OS> lista = new List<RegistroA45_OS>();
            // conContas has to be connected before the loop because the MATERIALREDERAMAL lookups
            // inside it run on conContas while reader stays open on conexao.
            conContas.conectar(cOrgao);
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    /*Serve para capturar as questões técnicas*/
                    sql = "";
                    sql = "";
                    // The table names carry the cOrgao.BDContas and cOrgao.BDRequerim prefixes, so
                    // one statement on conexao reads both databases. Only orders whose cod_ligacao
                    // is above 0 take part.
                    sql = sql + System.Environment.NewLine + " Select * FROM  " + cOrgao.BDContas + "..DadosAdicionaisUsuario02 with(nolock) WHERE cod_ligacao in";
                    sql = sql + System.Environment.NewLine + "      (SELECT REQ.cod_ligacao FROM " + cOrgao.BDRequerim + "..REQUERIMENTO AS REQ, " + cOrgao.BDRequerim + "..OS AS OSs ";
                    sql = sql + System.Environment.NewLine + "      WHERE REQ.num_requerimento = OSs.num_requerimento AND REQ.data_ref_requerimento = OSs.data_ref_requerimento AND num_os =  @num_os  AND ano_os =  @ano_os and OSs.cod_ligacao > 0 ) ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            //RedAgua
                            RegistroA45_OS tmpFiltro = new RegistroA45_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.tipoServico = "01";
                            tmpFiltro.localColeta = "01";
                            switch (reader["lado_rede_agua"].ToString())
                            {
                                case "P":
                                    tmpFiltro.lado = "01";
                                    break;
                                case "I":
                                    tmpFiltro.lado = "02";
                                    break;
                                default:
                                    tmpFiltro.lado = "03";
                                    break;
                            }

                            tmpFiltro.codigoLocalizacao = reader["Loc_Rede_Agua"].ToString();
                            // A stored location of "0" is replaced by the code of the
                            // MATERIALREDERAMAL tipo 4 row with a blank description. "0" is passed
                            // to funBDRetornaValor as its second argument.
                            if (tmpFiltro.codigoLocalizacao == "0")
                            {
                                tmpFiltro.codigoLocalizacao = conContas.funBDRetornaValor("SELECT TOP 1 codigo FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 4 AND Descricao = ''", "0");
                            }

                            // Measures at or below zero are sent as 0. A null column becomes an
                            // empty string, which throws in Convert.ToDecimal and ends the method
                            // in the catch.
                            if (Convert.ToDecimal(reader["extensao_rede_agua"].ToString()) > 0)
                            {
                                tmpFiltro.distancia = Convert.ToDecimal(reader["extensao_rede_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.distancia = 0;
                            }
                            if (Convert.ToDecimal(reader["profundidade_rede_agua"].ToString()) > 0)
                            {
                                tmpFiltro.profundidade = Convert.ToDecimal(reader["profundidade_rede_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.profundidade = 0;
                            }
                            if (Convert.ToDecimal(reader["Diametro_rede_agua"].ToString()) > 0)
                            {
                                tmpFiltro.diametro = Convert.ToDecimal(reader["Diametro_rede_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.diametro = 0;
                            }

                            // A material code is sent only when it is positive and
                            // MATERIALREDERAMAL has a non-blank description for it under tipo 1.
                            // Otherwise codigoMaterial is null, so an unknown code 57 goes out as
                            // null rather than 57.
                            if (Convert.ToDecimal(reader["Cod_RedeMat_Agua"].ToString()) > 0)
                            {
                                if (conContas.funBDRetornaValor("SELECT TOP 1 Descricao FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 1 AND codigo = " + Convert.ToInt32(reader["Cod_RedeMat_Agua"].ToString()).ToString(), "") == "")
                                {
                                    tmpFiltro.codigoMaterial = null;
                                }
                                else
                                {
                                    tmpFiltro.codigoMaterial = Convert.ToInt32(reader["Cod_RedeMat_Agua"].ToString());
                                }
                            }
                            else
                            {
                                tmpFiltro.codigoMaterial = null;
                            }
                            // The network record is added before the branch record is built.
                            // tmpFiltro then points to a new object, so the four records added for
                            // each row are separate.
                            lista.Add(tmpFiltro);


                            //RamAgua
                            tmpFiltro = new RegistroA45_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.tipoServico = "01";
                            tmpFiltro.localColeta = "02";
                            // The branch side uses other letters: E maps to 01, D to 02, M to 00,
                            // and anything else to 03.
                            switch (reader["lado_ramal_agua"].ToString())
                            {
                                case "E":
                                    tmpFiltro.lado = "01";
                                    break;
                                case "D":
                                    tmpFiltro.lado = "02";
                                    break;
                                case "M":
                                    tmpFiltro.lado = "00";
                                    break;
                                default:
                                    tmpFiltro.lado = "03";
                                    break;
                            }

                            // The branch location is found by description under MaterialRedeRamal
                            // tipo 6: ESQUERDO for E, DIREITO for D, DESCONHECIDO otherwise.
                            // BuscaCodReferenciaRamal returns "0" when no row matches and also
                            // rewrites the shared sql field.
                            switch (reader["ref_ramal_agua"].ToString())
                            {
                                case "E":
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "ESQUERDO", "6");
                                    break;
                                case "D":
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "DIREITO", "6");
                                    break;
                                default:
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "DESCONHECIDO", "6");
                                    break;
                            }

                            if (Convert.ToDecimal(reader["extensao_ramal_agua"].ToString()) > 0)
                            {
                                tmpFiltro.distancia = Convert.ToDecimal(reader["extensao_ramal_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.distancia = 0;
                            }
                            if (Convert.ToDecimal(reader["profundidade_ramal_agua"].ToString()) > 0)
                            {
                                tmpFiltro.profundidade = Convert.ToDecimal(reader["profundidade_ramal_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.profundidade = 0;
                            }
                            if (Convert.ToDecimal(reader["Diametro_ramal_agua"].ToString()) > 0)
                            {
                                tmpFiltro.diametro = Convert.ToDecimal(reader["Diametro_ramal_agua"].ToString());
                            }
                            else
                            {
                                tmpFiltro.diametro = 0;
                            }

                            if (Convert.ToDecimal(reader["Cod_RamalMat_Agua"].ToString()) > 0)
                            {
                                // The water branch material is checked under tipo 0. The sewer
                                // network uses tipo 3 and the sewer branch tipo 2, which are the
                                // same tipos PreencheA25 exports as materials.
                                if (conContas.funBDRetornaValor("SELECT TOP 1 Descricao FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 0 AND codigo = " + Convert.ToInt32(reader["Cod_RamalMat_Agua"].ToString()).ToString(), "") == "")
                                {
                                    tmpFiltro.codigoMaterial = null;
                                }
                                else
                                {
                                    tmpFiltro.codigoMaterial = Convert.ToInt32(reader["Cod_RamalMat_Agua"].ToString());
                                }
                            }
                            else
                            {
                                tmpFiltro.codigoMaterial = null;
                            }
                            lista.Add(tmpFiltro);


                            //RedEsgo
                            tmpFiltro = new RegistroA45_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.tipoServico = "02";
                            tmpFiltro.localColeta = "01";
                            switch (reader["lado_rede_esgoto"].ToString())
                            {
                                case "P":
                                    tmpFiltro.lado = "01";
                                    break;
                                case "I":
                                    tmpFiltro.lado = "02";
                                    break;
                                default:
                                    tmpFiltro.lado = "03";
                                    break;
                            }

                            // The sewer network location falls back to the blank-description row
                            // of tipo 5, where the water network uses tipo 4.
                            tmpFiltro.codigoLocalizacao = reader["Loc_Rede_Esgo"].ToString();
                            if (tmpFiltro.codigoLocalizacao == "0")
                            {
                                tmpFiltro.codigoLocalizacao = conContas.funBDRetornaValor("SELECT TOP 1 codigo FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 5 AND Descricao = ''", "0");
                            }

                            if (Convert.ToDecimal(reader["extensao_rede_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.distancia = Convert.ToDecimal(reader["extensao_rede_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.distancia = 0;
                            }
                            if (Convert.ToDecimal(reader["profundidade_rede_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.profundidade = Convert.ToDecimal(reader["profundidade_rede_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.profundidade = 0;
                            }
                            if (Convert.ToDecimal(reader["Diametro_rede_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.diametro = Convert.ToDecimal(reader["Diametro_rede_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.diametro = 0;
                            }

                            if (Convert.ToDecimal(reader["Cod_RedeMat_Esgo"].ToString()) > 0)
                            {
                                if (conContas.funBDRetornaValor("SELECT TOP 1 Descricao FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 3 AND codigo = " + Convert.ToInt32(reader["Cod_RedeMat_Esgo"].ToString()).ToString(), "") == "")
                                {
                                    tmpFiltro.codigoMaterial = null;
                                }
                                else
                                {
                                    tmpFiltro.codigoMaterial = Convert.ToInt32(reader["Cod_RedeMat_Esgo"].ToString());
                                }
                            }
                            else
                            {
                                tmpFiltro.codigoMaterial = null;
                            }
                            lista.Add(tmpFiltro);


                            //RamEsgo
                            tmpFiltro = new RegistroA45_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.tipoServico = "02";
                            tmpFiltro.localColeta = "02";
                            switch (reader["lado_ramal_esgoto"].ToString())
                            {
                                case "E":
                                    tmpFiltro.lado = "01";
                                    break;
                                case "D":
                                    tmpFiltro.lado = "02";
                                    break;
                                case "M":
                                    tmpFiltro.lado = "00";
                                    break;
                                default:
                                    tmpFiltro.lado = "03";
                                    break;
                            }

                            // Sewer branch references use the same tipo 6 descriptions as the
                            // water branch.
                            switch (reader["ref_ramal_esgoto"].ToString())
                            {
                                case "E":
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "ESQUERDO", "6");
                                    break;
                                case "D":
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "DIREITO", "6");
                                    break;
                                default:
                                    tmpFiltro.codigoLocalizacao = BuscaCodReferenciaRamal(cOrgao, "DESCONHECIDO", "6");
                                    break;
                            }
                            if (Convert.ToDecimal(reader["extensao_ramal_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.distancia = Convert.ToDecimal(reader["extensao_ramal_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.distancia = 0;
                            }
                            if (Convert.ToDecimal(reader["profundidade_ramal_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.profundidade = Convert.ToDecimal(reader["profundidade_ramal_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.profundidade = 0;
                            }
                            if (Convert.ToDecimal(reader["Diametro_ramal_esgoto"].ToString()) > 0)
                            {
                                tmpFiltro.diametro = Convert.ToDecimal(reader["Diametro_ramal_esgoto"].ToString());
                            }
                            else
                            {
                                tmpFiltro.diametro = 0;
                            }

                            if (Convert.ToDecimal(reader["Cod_RamalMat_Esgo"].ToString()) > 0)
                            {
                                if (conContas.funBDRetornaValor("SELECT TOP 1 Descricao FROM MATERIALREDERAMAL WITH(NOLOCK) WHERE tipo = 2 AND codigo = " + Convert.ToInt32(reader["Cod_RamalMat_Esgo"].ToString()).ToString(), "") == "")
                                {
                                    tmpFiltro.codigoMaterial = null;
                                }
                                else
                                {
                                    tmpFiltro.codigoMaterial = Convert.ToInt32(reader["Cod_RamalMat_Esgo"].ToString());
                                }
                            }
                            else
                            {
                                tmpFiltro.codigoMaterial = null;
                            }
                            // Four records per source row: a connection with one
                            // DadosAdicionaisUsuario02 row yields four entries, and one with two
                            // rows yields eight.
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA45 | " + sql, "PreencheA45()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists the active services of type M or S in code order. unidadeMedida is always blank.
        /// </summary>
        public List<RegistroA40_OS> PreencheA40(Orgao cOrgao)
        {
            List<RegistroA40_OS> lista = new List<RegistroA40_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "Select * from SERVICO with(nolock) where tipo in('M','S') and Situacao = 'A' order by cod_servico";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA40_OS tmpFiltro = new RegistroA40_OS();
                            // Cod_Servico must be a whole number, or the method stops in the catch
                            // with the services read so far.
                            tmpFiltro.codigo = Convert.ToInt32(reader["Cod_Servico"].ToString());
                            tmpFiltro.descricao = reader["nome_servico"].ToString();
                            tmpFiltro.unidadeMedida = "";
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA40 | " + sql, "PreencheA40()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Rede e Ramal Água e Esgoto
        public List<RegistroA26_OS> PreencheA26(Orgao cOrgao)
        {
            // Builds the location list from MATERIALREDERAMAL tipos 4, 5 and 6, leaving out code 0
            // and descriptions that are blank after trimming.
            List<RegistroA26_OS> lista = new List<RegistroA26_OS>();
            // Reads through conectar, the same connect call conContas uses in PreencheA45 for its
            // MATERIALREDERAMAL lookups.
            if (conexao.conectar(cOrgao))
            {
                try
                {
                    sql = "select * from materialrederamal with(nolock) where codigo > 0 and ltrim(rtrim(descricao)) <> '' and tipo in (4,5,6) order by codigo";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA26_OS tmpFiltro = new RegistroA26_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["codigo"].ToString());
                            tmpFiltro.descricao = reader["Descricao"].ToString();

                            if (tmpFiltro.descricao.Trim() == "")
                            {
                                tmpFiltro.descricao = "Sem descricao";
                            }

                            // tipo 6 rows are branch references and get localColeta 02 and
                            // tipoServico 03. tipo 4 is water network (01, 01) and tipo 5 sewer
                            // network (01, 02), so a tipo 5 row gets localColeta 01 and
                            // tipoServico 02.
                            if (Convert.ToInt32(reader["tipo"].ToString()) == 6)
                            {
                                tmpFiltro.localColeta = "02";
                                tmpFiltro.tipoServico = "03";
                            }
                            else
                            {
                                tmpFiltro.localColeta = "01";
                                if (Convert.ToInt32(reader["tipo"].ToString()) == 4)
                                {
                                    tmpFiltro.tipoServico = "01";
                                }
                                else
                                {
                                    tmpFiltro.tipoServico = "02";
                                }
                            }
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA26 | " + sql, "PreencheA26()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Materiais de Rede e Ramal
        public List<RegistroA25_OS> PreencheA25(Orgao cOrgao)
        {
            // Lists materials from MATERIALREDERAMAL tipos 0 to 3. PreencheA45 checks these same
            // tipos for the water branch (0), water network (1), sewer branch (2) and sewer
            // network (3).
            List<RegistroA25_OS> lista = new List<RegistroA25_OS>();
            if (conexao.conectar(cOrgao))
            {
                try
                {
                    sql = "select * from materialrederamal with(nolock) where codigo > 0 and ltrim(rtrim(descricao)) <> '' and tipo in (0,1,2,3) order by codigo";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA25_OS tmpFiltro = new RegistroA25_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["codigo"].ToString());
                            tmpFiltro.descricao = reader["Descricao"].ToString();
                            // tipoMaterial is the tipo with "0" in front, so tipo 3 becomes "03".
                            // The query's IN list keeps tipo to a single digit, so the result
                            // always has two characters.
                            tmpFiltro.tipoMaterial = ("0" + reader["tipo"].ToString());
                            if (tmpFiltro.descricao.Trim() == "")
                            {
                                tmpFiltro.descricao = "Sem descricao";
                            }
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA25 | " + sql, "PreencheA25()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Tipos de Corte
        public List<RegistroA20_OS> PreencheA20(Orgao cOrgao)
        {
            // Lists every row of tipo_corte as a code and description, read through conectar.
            List<RegistroA20_OS> lista = new List<RegistroA20_OS>();
            if (conexao.conectar(cOrgao))
            {
                try
                {
                    sql = "Select * from tipo_corte";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA20_OS tmpFiltro = new RegistroA20_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["cod_tipocorte"].ToString());
                            tmpFiltro.descricao = reader["Descricao"].ToString();
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA20 | " + sql, "PreencheA20()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Dívida Ativa
        public List<RegistroA18_OS> PreencheA18(Orgao cOrgao, string num_os, string ano_os)
        {
            // Lists the debts stored for the order in RegistroA18_OS, newest dt_lancamento first.
            List<RegistroA18_OS> lista = new List<RegistroA18_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "select * from RegistroA18_OS with(nolock) where num_os = @num_os and ano_os = @ano_os order by dt_lancamento desc ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA18_OS tmpFiltro = new RegistroA18_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.anoMesDebito = reader["anoMesDebito"].ToString();
                            // The amount is written to text and parsed back with the same current
                            // culture. A null column throws and ends the method in the catch.
                            tmpFiltro.valorDebito = Convert.ToDecimal(reader["valorDebito"].ToString());
                            // DateTime.Parse reads with the current culture, so the stored date
                            // text must be in a form that culture accepts.
                            tmpFiltro.dataVencimentoDebito = DateTime.Parse(reader["dataVencimentoDebito"].ToString());
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA18 | " + sql, "PreencheA18()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Comunicado de Débito
        public List<RegistroA17_OS> PreencheA17(Orgao cOrgao, string num_os, string ano_os)
        {
            // Returns at most one record, because of top 1: the notice with the latest
            // dt_lancamento for the order.
            List<RegistroA17_OS> lista = new List<RegistroA17_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "select top 1 * from RegistroA17_OS with(nolock) where num_os = @num_os and ano_os = @ano_os order by dt_lancamento desc ";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA17_OS tmpFiltro = new RegistroA17_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.dataVencimento = DateTime.Parse(reader["dataVencimento"].ToString());
                            tmpFiltro.valorTotalDebito = Convert.ToDecimal(reader["valorTotalDebito"].ToString());
                            tmpFiltro.codigoBarras = reader["codigoBarras"].ToString();
                            tmpFiltro.numeroComunicado = reader["numeroComunicado"].ToString();
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA17 | " + sql, "PreencheA17()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Looks up the users behind the order's requests and, for active connections marked for a
        /// cut order, may consult VerificaSeEmiteReaviso_IntegradoCorte depending on
        /// vUtilizaNotif_ParaCorte. There is no try/catch here, so a query failure reaches the
        /// caller instead of being logged.
        /// </summary>
        public List<RegistroA17_OS> PreencheA17_OLD(Orgao cOrgao, string num_os, string ano_os, string vUtilizaNotif_ParaCorte, string tipoDivAtivaReaviso, string vMesAno, string vSQLfiltro, string vSQLPeriodo)
        {
            // Local comando and reader hide the shared fields, so this method leaves them as they
            // were. It still writes the shared sql field.
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            List<RegistroA17_OS> lista = new List<RegistroA17_OS>();
            if (conexao.conectar(cOrgao))
            {
                sql = "";
                // The users come from VW_USUARIO_CLIENTE. The request and order tables are reached
                // through the cOrgao.BDRequerim prefix.
                sql = sql + System.Environment.NewLine + "  SELECT u.* FROM VW_USUARIO_CLIENTE as u with(nolock) WHERE u.Cod_ligacao IN ( ";
                sql = sql + System.Environment.NewLine + "  SELECT r.Cod_ligacao FROM " + cOrgao.BDRequerim + "..requerimento r INNER JOIN  " + cOrgao.BDRequerim + "..OS ON r.num_requerimento = os.num_requerimento AND r.data_ref_requerimento = os.data_ref_requerimento ";
                sql = sql + System.Environment.NewLine + "    WHERE os.num_os = @num_os  AND os.ano_os =  @ano_os ) ";
                comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                comando.Parameters.AddWithValue("@num_os", num_os);
                comando.Parameters.AddWithValue("@ano_os", ano_os);
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string vvGuiaReaviso = "";
                        Boolean vEmiteSRCorte = true;

                        string vvCod_Ligacao = reader["cod_ligacao"].ToString();
                        // Only active connections (Situacao "A") with sai_ordem_corte "S" go on.
                        // The first row that fails this test runs break, which ends the whole
                        // while loop, not just that row.
                        if (reader["Situacao"].ToString() == "A" && reader["sai_ordem_corte"].ToString() == "S")
                        {
                            // With "S2", a false answer from VerificaSeEmiteReaviso_IntegradoCorte
                            // also ends the loop. With "S3", the answer is only stored in
                            // vEmiteSRCorte.
                            if (vUtilizaNotif_ParaCorte == "S2")
                            {
                                if (!VerificaSeEmiteReaviso_IntegradoCorte(cOrgao, reader["Cod_ligacao"].ToString(), reader["Cod_cliente"].ToString(), vvGuiaReaviso))
                                {
                                    break;
                                }
                            }
                            else if (vUtilizaNotif_ParaCorte == "S3")
                            {
                                vEmiteSRCorte = VerificaSeEmiteReaviso_IntegradoCorte(cOrgao, reader["Cod_ligacao"].ToString(), reader["Cod_cliente"].ToString(), vvGuiaReaviso);
                            }

                        }
                        else
                        {
                            break;
                        }
                        string vSQLwhere;
                        vSQLwhere = "";
                        switch (tipoDivAtivaReaviso)
                        {
                            case "Por DA atraso (A)":
                                vSQLwhere = " and num_divAtiva in (select num_divAtiva from da_dividaativa with(nolock) where situacao = '050' AND cod_ligacao = " + vvCod_Ligacao + ")";
                                break;
                            case "Por DA atraso (J)":
                                vSQLwhere = " and num_divAtiva in (select num_divAtiva from da_dividaativa with(nolock) where situacao = '060' AND cod_ligacao = " + vvCod_Ligacao + ")";
                                break;
                            case "Por DA atraso":
                                vSQLwhere = "";
                                break;
                        }
                        string vPeriodo;
                        vPeriodo = "01/" + vMesAno;

                        RegistroA17_OS tmpFiltro = new RegistroA17_OS();
                        lista.Add(tmpFiltro);
                    }
                }
            }
            return lista;
        }
        /// <summary>
        /// Decides whether a reminder may be issued for a connection by looking at its newest
        /// notice in contaarraste (tipo 0 or 6, situacao "0" or "C"). It returns false only when
        /// that notice has a nome_notif, its modificacao contains CANCELADO, and a matching guide
        /// with an open bill exists. It returns true in every other case, including when there is
        /// no notice or conectar fails.
        /// </summary>
        public Boolean VerificaSeEmiteReaviso_IntegradoCorte(Orgao cOrgao, string vCod_Ligacao, string vvCodCliente, string vvGuiaReaviso)
        {
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            System.Data.SqlClient.SqlCommand comando2;
            System.Data.SqlClient.SqlDataReader reader2;
            Boolean vReturn = true;
            if (conexao.conectar(cOrgao))
            {
                // top 1 with Dt_Emissao DESC picks the newest notice. The loop below runs at most
                // once.
                sql = "select top 1 * from contaarraste with(nolock) where cod_ligacao = @cod_ligacao and tipo in(0, 6) and situacao in ('0','C') order by Dt_Emissao DESC";
                comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                comando.Parameters.AddWithValue("@cod_ligacao", vCod_Ligacao);
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Both conditions are needed: a notice without nome_notif, or one not
                        // marked CANCELADO, leaves the answer true.
                        if (reader["nome_notif"].ToString().Length > 0 && reader["modificacao"].ToString().Contains("CANCELADO"))
                        {
                            sql = "";
                            // The guide must match the notice on cod_ligacao, data_proc, indice
                            // and tipo, plus the caller's client code. Its data_ref must belong to
                            // an Espelho_Conta bill with situacao "0" and a value above 0, whose
                            // client equals both the notice's cod_cliente and the caller's.
                            sql = sql + System.Environment.NewLine + " SELECT data_ref FROM contaarraste_guias with(nolock) WHERE cod_ligacao = ";
                            sql = sql + System.Environment.NewLine + "    @cod_ligacao AND Cod_cliente =  @cod_cliente_param  AND data_proc = @data_proc AND indice =  @indice";
                            sql = sql + System.Environment.NewLine + "       AND tipo =  @tipo  AND tipo_reg = 0 AND origem = 0 AND data_ref in (SELECT data_Ref FROM Espelho_Conta ";
                            sql = sql + System.Environment.NewLine + "       WHERE situacao = '0' AND valor_conta > 0 AND cod_ligacao =  @cod_ligacao  AND Cod_cliente = @cod_cliente AND Cod_cliente =  @cod_cliente_param ) ";
                            comando2 = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                            comando2.Parameters.AddWithValue("@cod_ligacao", reader["cod_ligacao"].ToString());
                            comando2.Parameters.AddWithValue("@cod_cliente_param", vvCodCliente);
                            comando2.Parameters.AddWithValue("@data_proc", reader["data_proc"].ToString());
                            comando2.Parameters.AddWithValue("@indice", reader["indice"].ToString());
                            comando2.Parameters.AddWithValue("@tipo", reader["tipo"].ToString());
                            comando2.Parameters.AddWithValue("@cod_cliente", reader["cod_cliente"].ToString());
                            reader2 = comando2.ExecuteReader();
                            if (reader2.HasRows)
                            {
                                while (reader2.Read())
                                {
                                    vReturn = false;
                                    // The guide number is built from tipo, Indice padded to 2
                                    // digits, Cod_ligacao padded to 5, a dot, the last two
                                    // characters of data_proc and then its first four. Tipo "0",
                                    // Indice "3" and Cod_ligacao "42" start it as "00300042.".
                                    vvGuiaReaviso = reader["tipo"].ToString() + reader["Indice"].ToString().PadLeft(2, '0') + reader["Cod_ligacao"].ToString().PadLeft(5, '0') + "." + reader["data_proc"].ToString().Substring(reader["data_proc"].ToString().Length - 2, 2) + reader["data_proc"].ToString().Substring(0, 4);
                                }
                            }
                        }
                        else
                        {
                            vReturn = true;
                        }
                    }
                }
                else
                {
                    vReturn = true;
                }
            }
            return vReturn;
        }
        //Leitura
        public List<RegistroA15_OS> PreencheA15(Orgao cOrgao, string num_os, string ano_os)
        {
            // A local reader hides the shared field, while comando is still the shared command.
            System.Data.SqlClient.SqlDataReader reader;
            // Builds up to six reading records for each connection behind the order. They come
            // from the packed reading texts leitura14 back to leitura9, and each is compared with
            // the text before it (leitura13 down to leitura8) to get its consumption.
            List<RegistroA15_OS> lista = new List<RegistroA15_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    long vBaseVirada;
                    //Captura Valores de leitura do usuário
                    vBaseVirada = 0;
                    sql = "";
                    sql = "";
                    // The reading columns come from VW_USUARIO_CLIENTE_LEITURA under the BDContas
                    // prefix, joined to the order's request by cod_ligacao. One statement
                    // therefore reads both databases.
                    sql = sql + System.Environment.NewLine + "SELECT usu.leitura8,usu.leitura9,usu.leitura10,usu.leitura11,usu.leitura12,usu.leitura13,usu.leitura14,usu.hidrometro";
                    sql = sql + System.Environment.NewLine + "  FROM  " + cOrgao.BDRequerim + "..os with(nolock) ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN " + cOrgao.BDRequerim + "..REQUERIMENTO with(nolock) ON os.num_requerimento=requerimento.num_requerimento ";
                    sql = sql + System.Environment.NewLine + "  AND os.data_ref_requerimento=requerimento.data_ref_requerimento ";
                    sql = sql + System.Environment.NewLine + "  INNER JOIN " + cOrgao.BDContas + "..VW_USUARIO_CLIENTE_LEITURA as usu with(nolock) ON requerimento.cod_ligacao=usu.cod_ligacao  ";
                    sql = sql + System.Environment.NewLine + "  WHERE os.num_os= @num_os AND os.ano_os= @ano_os";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA15_OS tmpFiltro = new RegistroA15_OS();
                            vBaseVirada = 0;
                            // HidrometrosA15 runs for every user row, opens its own connection,
                            // and may set vUtilizaCadHd. Its return value is kept in vBaseVirada.
                            vBaseVirada = HidrometrosA15(cOrgao, reader["hidrometro"].ToString());
                            string vOcorreMudancaHidro;
                            // The occurrence codes flagged for meter rollover and for inverted
                            // meter are read again for each user row. Each keeps the last code its
                            // query returns.
                            vOcorreMudancaHidro = OcorrenciaA15(cOrgao, "select * from ocorrencias where ViradaHidr = 'S'");
                            // With no flagged occurrence the code becomes "-1", so the
                            // two-character comparisons below are made against that text.
                            if (vOcorreMudancaHidro == "") { vOcorreMudancaHidro = "-1"; };
                            string vHidroInvertido;
                            vHidroInvertido = OcorrenciaA15(cOrgao, "select * from ocorrencias where hidrInvertido = 'S'");
                            if (vHidroInvertido == "") { vHidroInvertido = "-1"; };
                            // Clears the flag that HidrometrosA15 may have just set. Each rollover
                            // block below tests this flag before choosing vBaseVirada by the meter
                            // letter.
                            vUtilizaCadHd = false;
                            string vLeitura;
                            string vDataLeitura;
                            string vNovoOcorrencia;
                            Decimal vConsumo;
                            int vOcorr;
                            //Leitura 6
                            vLeitura = "0000";
                            // vLeitura takes nine characters starting at index 1, with any "-"
                            // removed. The date is built as day/month/year from characters 11-12,
                            // 13-14 and 15-18.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura14"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura14"].ToString().Substring(11, 2) + "/" + reader["leitura14"].ToString().Substring(13, 2) + "/" + reader["leitura14"].ToString().Substring(15, 4);
                            // When the last eight characters are all zeros, the reading counts as
                            // absent: vLeitura becomes "0" and consumption stays 0, so the test
                            // below skips the record.
                            if (reader["leitura14"].ToString().Substring(reader["leitura14"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                // Characters 10-11 are compared with the rollover code. On a
                                // match, consumption is current + vBaseVirada - previous. For
                                // example, previous 9990, current 15 and base 10000 give 15 +
                                // 10000 - 9990 = 25.
                                if (reader["leitura14"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        // The base depends on the first letter of the meter
                                        // number: F gives 100000, and X, Y, A, B, C, D and E give
                                        // 10000.
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            // For any other letter the base follows the size of
                                            // the previous reading: below 10000 gives 10000, below
                                            // 100000 gives 100000, otherwise 1000000. A previous
                                            // reading of 45000 therefore gives 100000.
                                            if (Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    vConsumo = Convert.ToInt32(reader["leitura14"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    // When the code matches the inverted-meter code, consumption
                                    // is previous minus current: previous 500 and current 480 give
                                    // 20.
                                    if (reader["leitura14"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura14"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        // Normal case: consumption is current minus previous, so a
                                        // reading lower than the previous one gives a negative
                                        // value.
                                        vConsumo = Convert.ToInt32(reader["leitura14"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            // The occurrence code is also taken as the first two of the last ten
                            // characters. OcorrenciaA15_desc then turns it into "NN -
                            // description", with the code concatenated into the SQL text.
                            vOcorr = Convert.ToInt32(reader["leitura14"].ToString().Substring(reader["leitura14"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias where cod_ocorrencia = " + vOcorr.ToString());
                            // A record is kept only when consumption or the reading is positive. A
                            // reading of 0 with zero or negative consumption adds nothing.
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                // DateTime.Parse reads the "dd/MM/yyyy" text with the current
                                // culture. A culture that expects month first reads day and month
                                // the other way round, or throws.
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }

                            //Leitura 5
                            vLeitura = "0000";
                            // Same steps for leitura13, compared with leitura12. A new record
                            // object is created below only if this reading is kept.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura13"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura13"].ToString().Substring(11, 2) + "/" + reader["leitura13"].ToString().Substring(13, 2) + "/" + reader["leitura13"].ToString().Substring(15, 4);
                            if (reader["leitura13"].ToString().Substring(reader["leitura13"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                if (reader["leitura13"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            if (Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    // Example with the F meter base: previous 99950, current 30
                                    // and base 100000 give 30 + 100000 - 99950 = 80.
                                    vConsumo = Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    if (reader["leitura13"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura13"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            vOcorr = Convert.ToInt32(reader["leitura13"].ToString().Substring(reader["leitura13"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias with(nolock) where cod_ocorrencia = " + vOcorr.ToString());
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro = new RegistroA15_OS();
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }

                            //Leitura 4
                            vLeitura = "0000";
                            // Same steps for leitura12, compared with leitura11.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura12"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura12"].ToString().Substring(11, 2) + "/" + reader["leitura12"].ToString().Substring(13, 2) + "/" + reader["leitura12"].ToString().Substring(15, 4);
                            if (reader["leitura12"].ToString().Substring(reader["leitura12"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                if (reader["leitura12"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            // As in the blocks above, the size test reads the
                                            // previous reading.
                                            if (Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    vConsumo = Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    if (reader["leitura12"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura12"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            vOcorr = Convert.ToInt32(reader["leitura12"].ToString().Substring(reader["leitura12"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias with(nolock) where cod_ocorrencia = " + vOcorr.ToString());
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro = new RegistroA15_OS();
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }

                            //Leitura 3
                            vLeitura = "0000";
                            // Same steps for leitura11, compared with leitura10.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura11"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura11"].ToString().Substring(11, 2) + "/" + reader["leitura11"].ToString().Substring(13, 2) + "/" + reader["leitura11"].ToString().Substring(15, 4);
                            if (reader["leitura11"].ToString().Substring(reader["leitura11"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                if (reader["leitura11"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            if (Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    vConsumo = Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    if (reader["leitura11"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura11"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            vOcorr = Convert.ToInt32(reader["leitura11"].ToString().Substring(reader["leitura11"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias with(nolock) where cod_ocorrencia = " + vOcorr.ToString());
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro = new RegistroA15_OS();
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }

                            //Leitura 2
                            vLeitura = "0000";
                            // Same steps for leitura10, compared with leitura9.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura10"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura10"].ToString().Substring(11, 2) + "/" + reader["leitura10"].ToString().Substring(13, 2) + "/" + reader["leitura10"].ToString().Substring(15, 4);
                            if (reader["leitura10"].ToString().Substring(reader["leitura10"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                if (reader["leitura10"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            if (Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    vConsumo = Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    if (reader["leitura10"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura10"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            vOcorr = Convert.ToInt32(reader["leitura10"].ToString().Substring(reader["leitura10"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias with(nolock) where cod_ocorrencia = " + vOcorr.ToString());
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro = new RegistroA15_OS();
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }

                            //Leitura 1
                            vLeitura = "0000";
                            // Same steps for leitura9, compared with leitura8, the oldest pair
                            // read by the query.
                            vDataLeitura = "";
                            vConsumo = 0;
                            vLeitura = reader["leitura9"].ToString().Substring(1, 9).Replace("-", "");
                            vDataLeitura = reader["leitura9"].ToString().Substring(11, 2) + "/" + reader["leitura9"].ToString().Substring(13, 2) + "/" + reader["leitura9"].ToString().Substring(15, 4);
                            if (reader["leitura9"].ToString().Substring(reader["leitura9"].ToString().Length - 8, 8) == "00000000")
                            {
                                vLeitura = "0";
                            }
                            else
                            {
                                if (reader["leitura9"].ToString().Substring(10, 2) == vOcorreMudancaHidro)
                                {
                                    if (!vUtilizaCadHd)
                                    {
                                        if (reader["hidrometro"].ToString().Substring(0, 1) == "F")
                                        {
                                            vBaseVirada = 100000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "X")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "Y")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "A")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "B")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "C")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "D")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else if (reader["hidrometro"].ToString().Substring(0, 1) == "E")
                                        {
                                            vBaseVirada = 10000;
                                        }
                                        else
                                        {
                                            if (Convert.ToInt32(reader["leitura8"].ToString().Substring(0, 9)) < 10000)
                                            {
                                                vBaseVirada = 10000;
                                            }
                                            else if (Convert.ToInt32(reader["leitura8"].ToString().Substring(0, 9)) < 100000)
                                            {
                                                vBaseVirada = 100000;
                                            }
                                            else
                                            {
                                                vBaseVirada = 1000000;
                                            }
                                        }
                                    }
                                    vConsumo = Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9)) + vBaseVirada - Convert.ToInt32(reader["leitura8"].ToString().Substring(0, 9));
                                }
                                else
                                {
                                    if (reader["leitura9"].ToString().Substring(10, 2) == vHidroInvertido)
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura8"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9));
                                    }
                                    else
                                    {
                                        vConsumo = Convert.ToInt32(reader["leitura9"].ToString().Substring(0, 9)) - Convert.ToInt32(reader["leitura8"].ToString().Substring(0, 9));
                                    }
                                }
                            }
                            vOcorr = 0;
                            vNovoOcorrencia = "";
                            vOcorr = Convert.ToInt32(reader["leitura9"].ToString().Substring(reader["leitura9"].ToString().Length - 10, 10).Substring(0, 2));
                            vNovoOcorrencia = OcorrenciaA15_desc(cOrgao, "select cod_ocorrencia, descricao from ocorrencias with(nolock) where cod_ocorrencia = " + vOcorr.ToString());
                            if (vConsumo > 0 || Convert.ToInt32(vLeitura) > 0)
                            {
                                tmpFiltro = new RegistroA15_OS();
                                tmpFiltro.numeroOrdemServico = vvNumOS;
                                tmpFiltro.dataLeitura = DateTime.Parse(vDataLeitura);
                                tmpFiltro.leitura = Convert.ToInt32(vLeitura);
                                tmpFiltro.consumo = Convert.ToInt32(vConsumo);
                                tmpFiltro.ocorrencia = vNovoOcorrencia;
                                lista.Add(tmpFiltro);
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA15 | " + sql, "PreencheA15()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Returns, as text, the codigo of a MaterialRedeRamal row that matches a description and a
        /// tipo. With several matches the last row read wins. "0" comes back when nothing matches
        /// or conectar fails. It writes the shared sql field but uses its own command, reader and
        /// connection.
        /// </summary>
        public string BuscaCodReferenciaRamal(Orgao cOrgao, string vLocalizacao, string vTipo)
        {
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            string vReturn = "0";
            using ConexaoBD conCheck = new ConexaoBD();
            // conCheck is a using declaration, so it is disposed when the method returns,
            // whichever branch runs.
            if (conCheck.conectar(cOrgao))
            {
                sql = "select * from MaterialRedeRamal with(nolock) where descricao = @descricao and tipo = @tipo";
                comando = new System.Data.SqlClient.SqlCommand(sql, conCheck.conexaoSQL);
                comando.Parameters.AddWithValue("@descricao", vLocalizacao);
                comando.Parameters.AddWithValue("@tipo", vTipo);
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        vReturn = reader["codigo"].ToString();
                    }
                    conCheck.desconectar();
                }
            }
            return vReturn;
        }
        /// <summary>
        /// Looks up the meter's digit count in Hidrometro. When QtdeDigitos is above 0, it sets
        /// vUtilizaCadHd and returns the number written as "1" followed by the stored count text.
        /// It returns 0 when the meter is missing, the count is 0, or conectar fails.
        /// </summary>
        public long HidrometrosA15(Orgao cOrgao, string hidrometro)
        {
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            long vReturn;
            string vQtdeDigitos;
            vReturn = 0;
            vUtilizaCadHd = false;
            using ConexaoBD conCheck = new ConexaoBD();
            if (conCheck.conectar(cOrgao))
            {
                sql = "SELECT * FROM Hidrometro with(nolock) WHERE Hidrometro = @hidrometro";
                comando = new System.Data.SqlClient.SqlCommand(sql, conCheck.conexaoSQL);
                // The meter number is trimmed before matching, so padding from the user record
                // does not stop the lookup.
                comando.Parameters.AddWithValue("@hidrometro", hidrometro.Trim());
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        vQtdeDigitos = reader["QtdeDigitos"].ToString();
                        // A null QtdeDigitos throws in Convert.ToInt32. There is no catch here, so
                        // the exception ends PreencheA15 in its own catch.
                        if (Convert.ToInt32(vQtdeDigitos) > 0)
                        {
                            vUtilizaCadHd = true;
                            vReturn = Convert.ToInt32("1" + reader["QtdeDigitos"].ToString());
                        }
                    }
                }
            }
            return vReturn;
        }
        /// <summary>
        /// Runs the given SQL text on a fresh connection and returns "code - Descricao" for the
        /// last row, with the code padded to two digits, so code 7 gives "07 - " followed by its
        /// description. It returns an empty string when there is no row or conectar fails.
        /// </summary>
        public string OcorrenciaA15_desc(Orgao cOrgao, string query)
        {
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            string vReturn = "";
            using ConexaoBD conCheck = new ConexaoBD();
            if (conCheck.conectar(cOrgao))
            {
                // The query text is run exactly as the caller built it, without parameters.
                comando = new System.Data.SqlClient.SqlCommand(query, conCheck.conexaoSQL);
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        vReturn = reader["cod_ocorrencia"].ToString().PadLeft(2, '0') + " - " + reader["Descricao"].ToString();
                    }
                }
            }
            return vReturn;
        }
        /// <summary>
        /// Works like OcorrenciaA15_desc but returns only cod_ocorrencia of the last row, unpadded,
        /// or an empty string when there is none.
        /// </summary>
        public string OcorrenciaA15(Orgao cOrgao, string query)
        {
            System.Data.SqlClient.SqlCommand comando;
            System.Data.SqlClient.SqlDataReader reader;
            string vReturn = "";
            using ConexaoBD conCheck = new ConexaoBD();
            if (conCheck.conectar(cOrgao))
            {
                comando = new System.Data.SqlClient.SqlCommand(query, conCheck.conexaoSQL);
                reader = comando.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        vReturn = reader["cod_ocorrencia"].ToString();
                    }
                }
            }
            return vReturn;
        }
        //Solicitante
        public List<RegistroA13_OS> PreencheA13(Orgao cOrgao, string num_os, string ano_os)
        {
            // Returns up to two contact records for the requester of the order's matching request:
            // one for telefone and one for telefone_celular_requerente. Each is added only when
            // its number is not blank.
            List<RegistroA13_OS> lista = new List<RegistroA13_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    // top 1 keeps a single request row, so at most two records come back.
                    sql = "SELECT top 1 * from requerimento as r with(nolock) INNER JOIN OS with(nolock) ON r.num_requerimento = os.num_requerimento AND r.data_ref_requerimento = os.data_ref_requerimento ";
                    sql = sql + System.Environment.NewLine + " WHERE os.num_os = @num_os AND os.ano_os = @ano_os";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA13_OS tmpFiltro = new RegistroA13_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.nome = reader["nome_requerente"].ToString();
                            // Names longer than 40 characters are cut to their first 40.
                            if (tmpFiltro.nome.Length > 40)
                            {
                                tmpFiltro.nome = tmpFiltro.nome.Substring(0, 40);
                            }
                            // The length test uses the trimmed number, but the cut takes 15
                            // characters of the raw text, so leading padding counts toward the 15.
                            if (reader["telefone"].ToString().Trim().Length > 15)
                            {
                                tmpFiltro.telefone = reader["telefone"].ToString().Substring(0, 15);
                            }
                            else
                            {
                                tmpFiltro.telefone = reader["telefone"].ToString();
                            }
                            if (tmpFiltro.telefone.Trim() != "")
                            {
                                lista.Add(tmpFiltro);
                            }


                            // A new object is built for the mobile number, so the landline record
                            // already in the list is not changed.
                            tmpFiltro = new RegistroA13_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.nome = reader["nome_requerente"].ToString();
                            if (tmpFiltro.nome.Length > 40)
                            {
                                tmpFiltro.nome = tmpFiltro.nome.Substring(0, 40);
                            }
                            if (reader["telefone_celular_requerente"].ToString().Trim().Length > 15)
                            {
                                tmpFiltro.telefone = reader["telefone_celular_requerente"].ToString().Substring(0, 15);
                            }
                            else
                            {
                                tmpFiltro.telefone = reader["telefone_celular_requerente"].ToString();
                            }
                            if (tmpFiltro.telefone.Trim() != "")
                            {
                                lista.Add(tmpFiltro);
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA13 | " + sql, "PreencheA13()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Preço dos Serviços Executados
        public List<RegistroA12_OS> PreencheA12(Orgao cOrgao)
        {
            // Lists the active services of type S with their fixed price.
            List<RegistroA12_OS> lista = new List<RegistroA12_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "select * from servico with(nolock) where tipo = 'S' and Situacao='A'";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA12_OS tmpFiltro = new RegistroA12_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["Cod_Servico"].ToString());
                            tmpFiltro.descricao = reader["nome_servico"].ToString();
                            // The "." is replaced by "," before Convert.ToDecimal, which reads
                            // with the current culture. The conversion assumes that culture uses
                            // "," as its decimal separator, so that "12.50" becomes 12.50.
                            tmpFiltro.valor = Convert.ToDecimal(reader["vl_fixo"].ToString().Replace(".", ","));
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA12 | " + sql, "PreencheA12()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        //Principais Dados da OS
        public List<RegistroA10_OS> PreencheA10(Orgao cOrgao, string num_os, string ano_os, string vTipo_Rota_Leit, string vReqCorte, string vReqReligacao)
        {
            // Builds the main record for each row of the order: address, user, meter, economies,
            // requested service type and map position. The data comes from the connection's user
            // record when there is one, or from the request when cod_ligacao is 0, and the address
            // is then geocoded over HTTP. It also sets vvNumOS for the other per-order methods.
            string vSituacao, veconomia_com, veconomia_dom, veconomia_ind, veconomia_pub, veconomia_out, vhidrometro, vnome, vnum_imo, vcompl_imo, vtelefone;
            int vleitura;
            string vdt_leitura, vServico, vInfoAdicionais, vLeituraCorte;
            // These map-position texts start empty and are filled only for orders with a
            // connection.
            string vquadrante_zona = "";
            string vsub_quadrante_rota = "";
            string vsetor = "";
            string vquadra = "";
            string vsub_quadra = "";
            string vlote = "";
            string vsub_lote = "";
            string vsequencia = "";
            string vObedecerRegraEcon, vLatitude, vLongitude;
            string vservicosexecutar = "";
            List<RegistroA10_OS> lista = new List<RegistroA10_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "";
                    // LEFT JOINs keep the order even when its request or request type is missing.
                    // Those columns then come back null, and the ToString calls below turn them
                    // into empty strings.
                    sql = sql + System.Environment.NewLine + " Select os.num_os,os.ano_os,os.dv_os,OS.Natureza,OS.data_os_emissao,os.numarq,os.observacao as obsOS,requerimento.num_requerimento,requerimento.data_requerimento ,";
                    sql = sql + System.Environment.NewLine + "  requerimento.data_ref_requerimento,requerimento.tipo_requerimento,";
                    sql = sql + System.Environment.NewLine + "  requerimento.end_servico,Requerimento.nome_requerente,requerimento.end_compl_servico,requerimento.end_num_servico,";
                    sql = sql + System.Environment.NewLine + " Requerimento.Telefone,Requerimento.Cod_ligacao,Requerimento.Observacao as obsReq, ";
                    sql = sql + System.Environment.NewLine + " Requerimento.end_compl_requerente, tipo_requerimento.descricao, requerimento.data_agendamentoOS, requerimento.end_requerente, requerimento.end_num_requerente ";
                    sql = sql + System.Environment.NewLine + " From  OS with(nolock) ";
                    sql = sql + System.Environment.NewLine + " LEFT JOIN  Requerimento with(nolock) ON OS.num_requerimento = Requerimento.num_requerimento And OS.data_ref_requerimento = Requerimento.data_ref_requerimento ";
                    sql = sql + System.Environment.NewLine + " LEFT JOIN  Tipo_requerimento with(nolock) ON  Requerimento.tipo_requerimento = Tipo_requerimento.cod_requerimento";
                    sql = sql + System.Environment.NewLine + " WHERE ";
                    sql = sql + System.Environment.NewLine + "  os.num_os =@num_os AND os.ano_os=@ano_os";
                    comando = new System.Data.SqlClient.SqlCommand(sql, conexao.conexaoSQL);
                    comando.Parameters.AddWithValue("@num_os", num_os);
                    comando.Parameters.AddWithValue("@ano_os", ano_os);
                    reader = comando.ExecuteReader();
                    if (reader.HasRows)
                    {
                        Logradouro_OS modelLogradouro;
                        Usuario_OS modelUsuario;
                        OS_Corte modelVLeitura;
                        OS_Municipio modelCidade;
                        while (reader.Read())
                        {
                            modelLogradouro = new Logradouro_OS();
                            modelUsuario = new Usuario_OS();
                            modelVLeitura = new OS_Corte();
                            modelCidade = new OS_Municipio();

                            // Orders with no connection take name, number, complement and phone
                            // from the request, and the street from Logradouro_OS.BuscaLogradouro.
                            // Economies are "00" and the previous reading is 0.
                            if (reader["cod_ligacao"].ToString() == "0")
                            {
                                modelLogradouro = Logradouro_OS.BuscaLogradouro(cOrgao, reader["end_servico"].ToString());

                                vSituacao = " ";
                                veconomia_com = "00";
                                veconomia_dom = "00";
                                veconomia_ind = "00";
                                veconomia_pub = "00";
                                veconomia_out = "00";
                                vhidrometro = " ";
                                vnome = reader["nome_requerente"].ToString();
                                vnum_imo = reader["end_num_servico"].ToString();
                                vcompl_imo = reader["end_compl_servico"].ToString();
                                vtelefone = reader["telefone"].ToString();
                                vleitura = 0;
                                // "00/00/0000" does not fit the ddMMyyyy format parsed further
                                // down, so these orders are sent with a null previous-reading
                                // date.
                                vdt_leitura = "00/00/0000";
                                vInfoAdicionais = "";
                                vLeituraCorte = "";
                            }
                            else
                            {
                                // Otherwise every user field comes from Usuario_OS.BuscarUsuario
                                // for the connection, and the phone is cut to 15 characters.
                                modelUsuario = Usuario_OS.BuscarUsuario(cOrgao, reader["cod_ligacao"].ToString());
                                vhidrometro = modelUsuario.hidrometro;
                                vnome = modelUsuario.nome;
                                vnum_imo = modelUsuario.num_imo;
                                vcompl_imo = modelUsuario.compl_imo;
                                vtelefone = modelUsuario.telefone;
                                if (vtelefone.Length > 15)
                                {
                                    vtelefone = vtelefone.Substring(0, 15);
                                }
                                // The previous reading is the first nine characters of leitura14,
                                // and its date is the last eight, in the ddMMyyyy form parsed
                                // later.
                                vleitura = Convert.ToInt32(modelUsuario.leitura14.Substring(0, 9));
                                vdt_leitura = modelUsuario.leitura14.Substring((modelUsuario.leitura14.Length - 8), 8);
                                vquadrante_zona = modelUsuario.quadrante_zona;
                                vsub_quadrante_rota = modelUsuario.sub_quadrante_rota;
                                // Route type "1" takes the cadastral Cad* fields and keeps only
                                // the last two characters of sub-block and sub-lot, so
                                // CadSubQuadra "005" gives "05". Any other type uses the plain
                                // setor, quadra and lote fields.
                                if (vTipo_Rota_Leit == "1")
                                {
                                    vsetor = modelUsuario.CadSetor;
                                    vquadra = modelUsuario.CadQuadra;
                                    if (modelUsuario.CadSubQuadra.Length > 0)
                                    {
                                        vsub_quadra = modelUsuario.CadSubQuadra.Substring(modelUsuario.CadSubQuadra.Length - 2, 2);
                                    }
                                    else
                                    {
                                        vsub_quadra = modelUsuario.CadSubQuadra;
                                    }
                                    vlote = modelUsuario.CadLote;
                                    if (modelUsuario.CadSubLote.Length > 0)
                                    {
                                        vsub_lote = modelUsuario.CadSubLote.Substring(modelUsuario.CadSubLote.Length - 2, 2);
                                    }
                                    else
                                    {
                                        vsub_lote = modelUsuario.CadSubLote;
                                    }
                                }
                                else
                                {
                                    vsetor = modelUsuario.setor;
                                    vquadra = modelUsuario.quadra;
                                    vsub_quadra = modelUsuario.sub_quadra;
                                    vlote = modelUsuario.lote;
                                    vsub_lote = modelUsuario.sub_lote;
                                }
                                vsequencia = modelUsuario.sequencia;
                                vServico = "";
                                // servico 1, 2 and 3 name water, water/sewer and sewer. Any other
                                // value leaves the service blank in the info text.
                                switch (Convert.ToInt32(modelUsuario.servico))
                                {
                                    case 1:
                                        vServico = "Água";
                                        break;
                                    case 2:
                                        vServico = "Água/Esgoto";
                                        break;
                                    case 3:
                                        vServico = "Esgoto";
                                        break;
                                    default:
                                        break;
                                }
                                // The info text joins the connection date, built area, grade,
                                // service, current reading and reading date, with a dash when the
                                // date is null. It is cut to 90 characters further down.
                                vInfoAdicionais = "Dtlig:" + modelUsuario.dt_ligacao_h + "-AreaConst:" + modelUsuario.area_construida + "M2-Grade:" + modelUsuario.grade + "-Serv:" + vServico + "-Leit.Atual:" + modelUsuario.leitura_atual + " DtLeit:" + (modelUsuario.dt_leitura ?? "-");
                                modelVLeitura = OS_Corte.BuscaOSCorte(cOrgao, reader["cod_ligacao"].ToString());
                                vLeituraCorte = "";
                                // A cut reading found by OS_Corte.BuscaOSCorte is wrapped in <b>
                                // tags and sent as ocorrenciaAnterior. Null or empty leaves it
                                // blank.
                                if (modelVLeitura.leitura_hidrometro != null && modelVLeitura.leitura_hidrometro != "")
                                {
                                    vLeituraCorte = ("<b>Lt. Corte: " + modelVLeitura.leitura_hidrometro + "</b>");
                                }

                                vSituacao = "";

                                // The one-letter status is turned into a word. Unknown letters
                                // leave an empty situation.
                                switch (modelUsuario.Situacao)
                                {
                                    case "A":
                                        vSituacao = "ATIVO";
                                        break;
                                    case "D":
                                        vSituacao = "CORTADO POR FPG";
                                        break;
                                    case "P":
                                        vSituacao = "DESLIGADO A PEDIDO";
                                        break;
                                    case "C":
                                        vSituacao = "CANCELADO";
                                        break;
                                    case "T":
                                        vSituacao = "POTENCIAL";
                                        break;
                                    case "F":
                                        vSituacao = "FACTIVEL";
                                        break;
                                    case "Z":
                                        vSituacao = "CAD CLIENTE";
                                        break;
                                    default:
                                        break;
                                }
                                // Economy counts below 1 become "00". Others keep their stored
                                // text, which may be longer than two characters and so switch on
                                // the high-economies rule below.
                                if (Convert.ToInt32(modelUsuario.economia_dom) >= 1)
                                {
                                    veconomia_dom = modelUsuario.economia_dom;
                                }
                                else
                                {
                                    veconomia_dom = "00";
                                }
                                if (Convert.ToInt32(modelUsuario.economia_com) >= 1)
                                {
                                    veconomia_com = modelUsuario.economia_com;
                                }
                                else
                                {
                                    veconomia_com = "00";
                                }
                                if (Convert.ToInt32(modelUsuario.economia_ind) >= 1)
                                {
                                    veconomia_ind = modelUsuario.economia_ind;
                                }
                                else
                                {
                                    veconomia_ind = "00";
                                }
                                if (Convert.ToInt32(modelUsuario.economia_pub) >= 1)
                                {
                                    veconomia_pub = modelUsuario.economia_pub;
                                }
                                else
                                {
                                    veconomia_pub = "00";
                                }
                                if (Convert.ToInt32(modelUsuario.economia_out) >= 1)
                                {
                                    veconomia_out = modelUsuario.economia_out;
                                }
                                else
                                {
                                    veconomia_out = "00";
                                }
                            }
                            // A nature text longer than 30 characters keeps its first 29.
                            if (reader["Natureza"].ToString().Length > 30)
                            {
                                vservicosexecutar = reader["Natureza"].ToString().Substring(0, 29);
                            }
                            else
                            {
                                vservicosexecutar = reader["Natureza"].ToString();
                            }
                            vvNumOS = "";
                            vOcorrenciaAnterior = " ";
                            vCodServicoAexecutar = "00000";
                            vObsServAexecutar = " ";
                            vNumlacreins = "";
                            vpriimoesquerda = "";
                            vsegimoesquerda = "";
                            vterimoesquerda = "";
                            vpriimodireita = "";
                            vsegimodireita = "";
                            vterimodireita = "";
                            vPontodeReferencia = "";
                            vObedecerRegraEcon = "N";
                            // Any economy text longer than two characters switches on the
                            // high-economies rule: the normal counts are sent as 0 and the real
                            // counts go in the numeroElevado fields. For example, economia_dom
                            // "150" sets the rule.
                            if (veconomia_dom.Length > 2 || veconomia_com.Length > 2 || veconomia_ind.Length > 2 || veconomia_pub.Length > 2 || veconomia_out.Length > 2)
                            {
                                vObedecerRegraEcon = "S";
                            }

                            // num_os "123" with dv_os "5" gives "000123", then ano_os padded to 4
                            // digits, then "5".
                            vvNumOS = reader["Num_os"].ToString().PadLeft(6, '0') + reader["ano_os"].ToString().PadLeft(4, '0') + reader["dv_os"].ToString();
                            RegistroA10_OS tmpFiltro = new RegistroA10_OS();
                            tmpFiltro.numeroOrdemServico = vvNumOS;
                            tmpFiltro.emitirInformativoCorte = "S";
                            tmpFiltro.obrigaAssinatura = "N";
                            tmpFiltro.tipoClassificacaoHidrometro = "";
                            string vvobservacaoServicoAExecutarParte1 = "";
                            // The observation joins the request note, the order number as 6
                            // digits, a dot and 4 digits, the nature and the order note, followed
                            // by two line breaks. Anything beyond 500 characters is dropped.
                            vvobservacaoServicoAExecutarParte1 = vvobservacaoServicoAExecutarParte1 + reader["obsReq"].ToString() + "  .  OS: " + reader["Num_os"].ToString().PadLeft(6, '0') + "." + reader["ano_os"].ToString().PadLeft(4, '0') + " (" + reader["natureza"].ToString() + ") -> " + reader["obsOS"].ToString() + " " + System.Environment.NewLine + System.Environment.NewLine;
                            if (vvobservacaoServicoAExecutarParte1.Length > 500)
                            {
                                vvobservacaoServicoAExecutarParte1 = vvobservacaoServicoAExecutarParte1.Substring(0, 500);
                            }
                            tmpFiltro.observacaoServicoAExecutarParte1 = vvobservacaoServicoAExecutarParte1;
                            tmpFiltro.observacaoServicoAExecutarParte2 = "";
                            tmpFiltro.dataInstalacaoHidrometro = null;
                            tmpFiltro.dataAberturaOrdemServico = Convert.ToDateTime(reader["data_os_emissao"].ToString());
                            tmpFiltro.codigoLigacao = reader["cod_ligacao"].ToString();
                            tmpFiltro.numeroHidrometro = vhidrometro.Trim();
                            // The situation is cut to 14 characters, so "DESLIGADO A PEDIDO" goes
                            // out as "DESLIGADO A PE" and "CORTADO POR FPG" as "CORTADO POR FP".
                            if (vSituacao.Length > 14)
                            {
                                tmpFiltro.situacaoLigacao = vSituacao.Substring(0, 14);
                            }
                            else
                            {
                                tmpFiltro.situacaoLigacao = vSituacao;
                            }
                            tmpFiltro.nomeUsuario = vnome;
                            // Street, district and locality come from the user record when its
                            // field is not null, and otherwise from the request's street record.
                            if (modelUsuario.nome_logradouro == null)
                            {
                                tmpFiltro.logradouroImovel = modelLogradouro.tipo + " " + modelLogradouro.nome_logradouro;
                            }
                            else
                            {
                                tmpFiltro.logradouroImovel = modelUsuario.tipo + " " + modelUsuario.nome_logradouro;
                            }
                            tmpFiltro.numeroImovel = vnum_imo;
                            if (vcompl_imo.Length > 30)
                            {
                                tmpFiltro.complementoImovel = vcompl_imo.Substring(0, 30);
                            }
                            else
                            {
                                tmpFiltro.complementoImovel = vcompl_imo;
                            }
                            if (modelUsuario.nome_bairro == null)
                            {
                                tmpFiltro.bairroImovel = modelLogradouro.nome_bairro;
                            }
                            else
                            {
                                tmpFiltro.bairroImovel = modelUsuario.nome_bairro;
                            }
                            if (modelUsuario.nome_localidade == null)
                            {
                                tmpFiltro.localidadeImovel = modelLogradouro.nome_localidade;
                            }
                            else
                            {
                                tmpFiltro.localidadeImovel = modelUsuario.nome_localidade;
                            }
                            tmpFiltro.telefone = vtelefone;
                            tmpFiltro.leituraAnterior = vleitura;
                            tmpFiltro.ocorrenciaAnterior = vLeituraCorte;

                            // Type precedence: a non-blank vReqCorte wins, then vReqReligacao,
                            // then the request's own type. Each must be integer text.
                            if (vReqCorte.Trim() != "")
                            {
                                tmpFiltro.codigoTipoServicoSolicitado = Convert.ToInt32(vReqCorte);
                            }
                            else
                            {
                                if (vReqReligacao.Trim() != "")
                                {
                                    tmpFiltro.codigoTipoServicoSolicitado = Convert.ToInt32(vReqReligacao);
                                }
                                else
                                {
                                    tmpFiltro.codigoTipoServicoSolicitado = System.Convert.ToInt32(reader["Tipo_requerimento"].ToString());
                                }
                            }
                            tmpFiltro.observacaoLaudo = "";
                            if (vInfoAdicionais.Length > 90)
                            {
                                tmpFiltro.informacoesAdicionaisServico = vInfoAdicionais.Substring(0, 90);
                            }
                            else
                            {
                                tmpFiltro.informacoesAdicionaisServico = vInfoAdicionais;
                            }
                            // Under the normal rule the counts are sent as they are, so "03"
                            // becomes 3.
                            if (vObedecerRegraEcon == "N")
                            {
                                tmpFiltro.quantidadeEconomiasResidencial = Convert.ToInt32(veconomia_dom);
                                tmpFiltro.quantidadeEconomiasComercial = Convert.ToInt32(veconomia_com);
                                tmpFiltro.quantidadeEconomiasIndustrial = Convert.ToInt32(veconomia_ind);
                                tmpFiltro.quantidadeEconomiasPublica = Convert.ToInt32(veconomia_pub);
                                tmpFiltro.quantidadeEconomiasOutras = Convert.ToInt32(veconomia_out);
                            }
                            else
                            {
                                tmpFiltro.quantidadeEconomiasResidencial = 0;
                                tmpFiltro.quantidadeEconomiasComercial = 0;
                                tmpFiltro.quantidadeEconomiasIndustrial = 0;
                                tmpFiltro.quantidadeEconomiasPublica = 0;
                                tmpFiltro.quantidadeEconomiasOutras = 0;
                            }

                            tmpFiltro.ordemServicoPrioritaria = "N";
                            tmpFiltro.consumoMaximo = 0;
                            tmpFiltro.consumoMinimo = 0;
                            tmpFiltro.horaAberturaOrdemServico = Convert.ToDateTime(reader["data_os_emissao"].ToString());
                            string format = "ddMMyyyy";
                            DateTime dt;
                            // On failure TryParseExact leaves dt at DateTime.MinValue, which
                            // formats as 01/01/0001 and is then sent as null.
                            DateTime.TryParseExact(vdt_leitura, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
                            if (dt.ToString("dd/MM/yyyy") == "01/01/0001")
                            {
                                tmpFiltro.dataLeituraAnterior = null;
                            }
                            else
                            {
                                tmpFiltro.dataLeituraAnterior = dt.ToString("dd/MM/yyyy");
                            }
                            // vTipo_Rota_Leit must be integer text. The same value chose the Cad*
                            // or the plain map fields above.
                            tmpFiltro.tipoConfiguracaoMapaCadastral = Convert.ToInt32(vTipo_Rota_Leit);
                            tmpFiltro.quadrante = vquadrante_zona;
                            tmpFiltro.subQuadrante = vsub_quadrante_rota;
                            tmpFiltro.setor = vsetor;
                            tmpFiltro.quadra = vquadra;
                            tmpFiltro.subQuadra = vsub_quadra;
                            tmpFiltro.lote = vlote;
                            tmpFiltro.subLote = vsub_lote;
                            // A blank sequence becomes "0" so that Convert.ToInt32 does not throw.
                            if (vsequencia.Trim() == "")
                            {
                                vsequencia = "0";
                            }
                            tmpFiltro.numeroUnidade = Convert.ToInt32(vsequencia);
                            string vLink = "";
                            // Without a service address, the city and the first geocoding query
                            // use the user's address. With one, the city comes from end_servico
                            // and the query uses the request's street when it was found, otherwise
                            // the user's.
                            if (reader["end_servico"].ToString().Trim() == "")
                            {
                                modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, modelUsuario.end_imo);
                                tmpFiltro.localizacaoOSCidade = modelCidade.nome_municipio;
                                tmpFiltro.localizacaoOSCEP = modelCidade.Cep;
                                tmpFiltro.localizacaoOSUF = modelCidade.uf;
                                // The street type and number keep only ASCII letters and digits.
                                // They are joined with the street name, locality, CEP and key into
                                // the query string.
                                vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.tipo, "[^0-9a-zA-Z]+", "") + " " + modelUsuario.nome_logradouro + ", " + System.Text.RegularExpressions.Regex.Replace(modelUsuario.num_imo, "[^0-9a-zA-Z]+", "") + "+" + modelUsuario.nome_localidade + " +" + modelUsuario.cep + "&key=" + vChaveGeocodificacao;
                            }
                            else
                            {
                                modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, reader["end_servico"].ToString());
                                tmpFiltro.localizacaoOSCidade = modelCidade.nome_municipio;
                                tmpFiltro.localizacaoOSCEP = modelCidade.Cep;
                                tmpFiltro.localizacaoOSUF = modelCidade.uf;
                                if (modelLogradouro.nome_logradouro == null)
                                {
                                    vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.tipo, "[^0-9a-zA-Z]+", "") + " " + modelUsuario.nome_logradouro + ", " + System.Text.RegularExpressions.Regex.Replace(modelUsuario.num_imo, "[^0-9a-zA-Z]+", "") + "+" + modelUsuario.nome_localidade + " +" + modelUsuario.cep + "&key=" + vChaveGeocodificacao;
                                }
                                else
                                {
                                    vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelLogradouro.tipo, "[^0-9a-zA-Z]+", "") + " " + modelLogradouro.nome_logradouro + ", " + System.Text.RegularExpressions.Regex.Replace(reader["end_num_servico"].ToString().Trim(), "[^0-9a-zA-Z]+", "") + " +" + modelLogradouro.nome_localidade + " +" + modelLogradouro.cep + "&key=" + vChaveGeocodificacao;
                                }
                            }
                            vLatitude = "";
                            vLongitude = "";
                            // There are up to four geocoding attempts, each made only while no
                            // latitude has been found: full address, then street type and name,
                            // then locality, then the city's CEP.
                            using (var client = new System.Net.Http.HttpClient())
                            {
                                vLink = vLink.Trim();
                                try
                                {
                                    // Each request waits at most 5 seconds. A timeout, a network
                                    // error or unreadable XML is caught and leaves latitude and
                                    // longitude empty for the next attempt.
                                    client.Timeout = new TimeSpan(0, 0, 0, 5);
                                    // .Result blocks the calling thread until the response arrives
                                    // or the timeout ends the request.
                                    System.Net.Http.HttpResponseMessage response = client.GetAsync(vLink.Trim()).Result;
                                    // Only status 200 is parsed. Any other status leaves the
                                    // coordinates empty.
                                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                    {
                                        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                                        // With XmlResolver set to null, the loader does not fetch
                                        // external entities or DTDs named in the response.
                                        xml.XmlResolver = null;
                                        xml.Load(response.Content.ReadAsStreamAsync().Result);
                                        string xmlText = xml.InnerXml;
                                        // The coordinates are the text between the first <lat> and
                                        // <lng> tags of the serialized XML, taken with getBetween.
                                        vLatitude = getBetween(xmlText, "<lat>", "</lat>");
                                        vLongitude = getBetween(xmlText, "<lng>", "</lng>");
                                    }
                                }
                                catch (Exception)
                                {
                                    vLatitude = "";
                                    vLongitude = "";
                                }
                            }
                            if (vLatitude.Trim() == "")
                            {
                                if (reader["end_servico"].ToString().Trim() == "")
                                {
                                    // modelCidade is looked up again here because its Cep feeds
                                    // the last attempt.
                                    modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, modelUsuario.end_imo);
                                    // Second attempt: the street type and name with
                                    // non-alphanumerics removed, joined with no space, so "Av."
                                    // and "Central" give "AvCentral".
                                    vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.tipo, "[^0-9a-zA-Z]+", "") + System.Text.RegularExpressions.Regex.Replace(modelUsuario.nome_logradouro, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                }
                                else
                                {
                                    modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, reader["end_servico"].ToString());
                                    if (modelLogradouro.nome_logradouro == null)
                                    {
                                        vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.tipo, "[^0-9a-zA-Z]+", "") + System.Text.RegularExpressions.Regex.Replace(modelUsuario.nome_logradouro, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                    }
                                    else
                                    {
                                        vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelLogradouro.tipo, "[^0-9a-zA-Z]+", "") + System.Text.RegularExpressions.Regex.Replace(modelLogradouro.nome_logradouro, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                    }
                                }
                                using (var client = new System.Net.Http.HttpClient())
                                {
                                    try
                                    {
                                        client.Timeout = new TimeSpan(0, 0, 0, 5);
                                        System.Net.Http.HttpResponseMessage response = client.GetAsync(vLink).Result;
                                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                        {
                                            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                                            xml.XmlResolver = null;
                                            xml.Load(response.Content.ReadAsStreamAsync().Result);
                                            string xmlText = xml.InnerXml;
                                            vLatitude = getBetween(xmlText, "<lat>", "</lat>");
                                            vLongitude = getBetween(xmlText, "<lng>", "</lng>");
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        vLatitude = "";
                                        vLongitude = "";
                                    }
                                }
                            }
                            if (vLatitude.Trim() == "")
                            {
                                if (reader["end_servico"].ToString().Trim() == "")
                                {
                                    modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, modelUsuario.end_imo);
                                    // Third attempt: the locality name alone, with
                                    // non-alphanumerics removed.
                                    vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.nome_localidade, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                }
                                else
                                {
                                    modelCidade = OS_Municipio.BuscaMunicipioOS(cOrgao, reader["end_servico"].ToString());
                                    if (modelLogradouro.nome_logradouro == null)
                                    {
                                        vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelUsuario.nome_localidade, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                    }
                                    else
                                    {
                                        vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelLogradouro.nome_localidade, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                    }
                                }
                                using (var client = new System.Net.Http.HttpClient())
                                {
                                    try
                                    {
                                        client.Timeout = new TimeSpan(0, 0, 0, 5);
                                        System.Net.Http.HttpResponseMessage response = client.GetAsync(vLink).Result;
                                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                        {
                                            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                                            xml.XmlResolver = null;
                                            xml.Load(response.Content.ReadAsStreamAsync().Result);
                                            string xmlText = xml.InnerXml;
                                            vLatitude = getBetween(xmlText, "<lat>", "</lat>");
                                            vLongitude = getBetween(xmlText, "<lng>", "</lng>");
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        vLatitude = "";
                                        vLongitude = "";
                                    }
                                }
                            }
                            if (vLatitude.Trim() == "")
                            {
                                // Last attempt: the CEP of the city found for the address, with
                                // letters and digits only.
                                vLink = vEnderecoGeocodificacao + "?address=" + System.Text.RegularExpressions.Regex.Replace(modelCidade.Cep, "[^0-9a-zA-Z]+", "") + "&key=" + vChaveGeocodificacao;
                                using (var client = new System.Net.Http.HttpClient())
                                {
                                    try
                                    {
                                        client.Timeout = new TimeSpan(0, 0, 0, 5);
                                        System.Net.Http.HttpResponseMessage response = client.GetAsync(vLink).Result;
                                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                        {
                                            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                                            xml.XmlResolver = null;
                                            xml.Load(response.Content.ReadAsStreamAsync().Result);
                                            string xmlText = xml.InnerXml;
                                            vLatitude = getBetween(xmlText, "<lat>", "</lat>");
                                            vLongitude = getBetween(xmlText, "<lng>", "</lng>");
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        vLatitude = "";
                                        vLongitude = "";
                                    }
                                }
                            }
                            tmpFiltro.pontoReferencia = "";
                            if (vLatitude.Trim() != "")
                            {
                                // Coordinates are converted by replacing "." with "," before
                                // Convert.ToDecimal, which reads with the current culture. With no
                                // result from any attempt, both are sent as 0.
                                tmpFiltro.localizacaoOSLatitudeGPS = Convert.ToDecimal(vLatitude.Replace(".", ","));
                            }
                            else
                            {
                                tmpFiltro.localizacaoOSLatitudeGPS = Convert.ToDecimal("0");
                            }
                            if (vLongitude.Trim() != "")
                            {
                                tmpFiltro.localizacaoOSLongitudeGPS = Convert.ToDecimal(vLongitude.Replace(".", ","));
                            }
                            else
                            {
                                tmpFiltro.localizacaoOSLongitudeGPS = Convert.ToDecimal("0");
                            }
                            tmpFiltro.observacaoLaudo = "";
                            // Under the high-economies rule the real counts go here and the normal
                            // counts above stay 0. Otherwise these stay 0 with the flag "N".
                            if (vObedecerRegraEcon == "N")
                            {
                                tmpFiltro.utilizaEnvioNumeroElevadoEconomias = "N";
                                tmpFiltro.numeroElevadoEconomiasResidencial = 0;
                                tmpFiltro.numeroElevadoEconomiasComercial = 0;
                                tmpFiltro.numeroElevadoEconomiasIndustrial = 0;
                                tmpFiltro.numeroElevadoEconomiasPublica = 0;
                                tmpFiltro.numeroElevadoEconomiasOutras = 0;
                            }
                            else
                            {
                                tmpFiltro.utilizaEnvioNumeroElevadoEconomias = "S";
                                tmpFiltro.numeroElevadoEconomiasResidencial = Convert.ToInt32(veconomia_dom);
                                tmpFiltro.numeroElevadoEconomiasComercial = Convert.ToInt32(veconomia_com);
                                tmpFiltro.numeroElevadoEconomiasIndustrial = Convert.ToInt32(veconomia_ind);
                                tmpFiltro.numeroElevadoEconomiasPublica = Convert.ToInt32(veconomia_pub);
                                tmpFiltro.numeroElevadoEconomiasOutras = Convert.ToInt32(veconomia_out);
                            }
                            // The nature text, already cut to 29 characters when longer than 30,
                            // is also sent as observacaoTipoServico.
                            tmpFiltro.observacaoTipoServico = vservicosexecutar;
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA10 | " + sql, "PreencheA10()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Returns the text between the first strStart and the first strEnd after it, or "" when
        /// either tag is missing. "&lt;r&gt;&lt;lat&gt;-1.5&lt;/lat&gt;&lt;/r&gt;" with
        /// "&lt;lat&gt;" and "&lt;/lat&gt;" gives "-1.5".
        /// </summary>
        public static string getBetween(string strSource, string strStart, string strEnd)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return strSource.Substring(Start, End - Start);
            }

            return "";
        }
        /// <summary>
        /// Lists pairs of crew and executing member for crews with situacao "Z" whose executing
        /// member is active.
        /// </summary>
        public System.Collections.Generic.List<RegistroA09_OS> PreencheA09(Orgao cOrgao)
        {
            System.Collections.Generic.List<RegistroA09_OS> lista = new List<RegistroA09_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    // DISTINCT applies to both selected columns together, not to COD_EQUIPE alone.
                    sql = "SELECT  DISTINCT(EQUIPE.COD_EQUIPE),EQUIPE.cod_membro_exec";
                    sql = sql + System.Environment.NewLine + " from EQUIPE with(nolock),EQUIPE_MEMBRO with(nolock) where EQUIPE.cod_membro_exec=EQUIPE_MEMBRO.cod_membro and equipe_membro.situacao='A' and equipe.situacao ='Z' order by equipe.cod_equipe";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA09_OS tmpFiltro = new RegistroA09_OS();
                            tmpFiltro.codigoEquipe = Convert.ToInt32(reader["cod_equipe"].ToString());
                            tmpFiltro.codigoAgente = Convert.ToInt32(reader["cod_membro_exec"].ToString());
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA09 | " + sql, "PreencheA09()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Crew names and leaders, for the same crews as PreencheA09: situacao 'Z' with an active
        /// executing member.
        /// </summary>
        public System.Collections.Generic.List<RegistroA08_OS> PreencheA08(Orgao cOrgao)
        {
            System.Collections.Generic.List<RegistroA08_OS> lista = new List<RegistroA08_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    // DISTINCT covers code, description and leader together, under the same filter
                    // PreencheA09 uses.
                    sql = "SELECT  DISTINCT(EQUIPE.COD_EQUIPE),EQUIPE.descricao,EQUIPE.cod_membro";
                    sql = sql + System.Environment.NewLine + " from EQUIPE with(nolock),EQUIPE_MEMBRO with(nolock) where EQUIPE.cod_membro_exec=EQUIPE_MEMBRO.cod_membro and equipe_membro.situacao='A' and equipe.situacao ='Z' order by equipe.cod_equipe";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA08_OS tmpFiltro = new RegistroA08_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["cod_equipe"].ToString());
                            tmpFiltro.nomeEquipe = reader["Descricao"].ToString();
                            tmpFiltro.codigoResponsavel = Convert.ToInt32(reader["cod_membro"].ToString());
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA08 | " + sql, "PreencheA08()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists active crew members who are not OS supervisors.
        /// </summary>
        public System.Collections.Generic.List<RegistroA07_OS> PreencheA07(Orgao cOrgao)
        {
            System.Collections.Generic.List<RegistroA07_OS> lista = new List<RegistroA07_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    // Rows with a null supervisor_os are left out too, because a comparison with
                    // null is never true in SQL.
                    sql = "Select * from equipe_membro with(nolock) where supervisor_os <> 'S' and situacao='A'";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA07_OS tmpFiltro = new RegistroA07_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["cod_membro"].ToString());
                            tmpFiltro.nome = reader["Nome"].ToString();
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA07 | " + sql, "PreencheA07()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists impediments of tipo 0 or 2 and passes tipo through as the service type.
        /// </summary>
        public System.Collections.Generic.List<RegistroA06_OS> PreencheA06(Orgao cOrgao)
        {
            System.Collections.Generic.List<RegistroA06_OS> lista = new List<RegistroA06_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "select * from impedimento with(nolock) where tipo in(0,2)";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA06_OS tmpFiltro = new RegistroA06_OS();
                            tmpFiltro.codigo = Convert.ToInt32(reader["codimpedimento"].ToString());
                            tmpFiltro.descricao = reader["Descricao"].ToString();
                            tmpFiltro.tipoServico = Convert.ToInt32(reader["tipo"].ToString());
                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA06 | " + sql, "PreencheA06()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
        /// <summary>
        /// Lists the active request types that emit orders, with flags taken from their tipo_os
        /// code pairs and validacampos_coletor letters. The type equal to vTipoReqCorteIntegrado is
        /// sent as the cut order.
        /// </summary>
        public System.Collections.Generic.List<RegistroA05_OS> PreencheA05(Orgao cOrgao, int vTipoReqCorteIntegrado)
        {
            System.Collections.Generic.List<RegistroA05_OS> lista = new List<RegistroA05_OS>();
            if (conexao.conectarRequerim(cOrgao))
            {
                try
                {
                    sql = "";
                    sql = "select ";
                    sql += "cod_requerimento, ";
                    sql += "descricao,tipo_os, ";
                    sql += "validacampos_coletor, ";
                    sql += "supervisionar, ";
                    sql += "servico_triagem, ";
                    sql += "coletarDadosTecnicos_os ";
                    // emite_os <> "N" also drops rows whose emite_os is null, and only tipos 1, 2
                    // and 3 are taken.
                    sql += "from TIPO_REQUERIMENTO with(nolock) where emite_os <> 'N' and situacao='A' and tipo in(1,2,3)";
                    reader = conexao.funBDRetornaDataReader(sql);
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            RegistroA05_OS tmpFiltro = new RegistroA05_OS();
                            string vRealizaExamePredial = "N";
                            string vTipoAfericaoHidrometro = "0";
                            string vUtilizaQuestionario = "N";
                            // tipo_os codes: 6 sets check type 1, 10 sets type 2, 4 enables the
                            // building exam and 12 the questionnaire. With "0610" the later code
                            // wins and gives type 2.
                            if (reader["tipo_os"].ToString().Trim().Length > 0)
                            {
                                string vTipoOs;
                                vTipoOs = reader["tipo_os"].ToString().Trim();
                                for (int i = 1; i <= reader["tipo_os"].ToString().Trim().Length; i = i + 2)
                                {
                                    switch (Convert.ToInt32(vTipoOs.Substring(i - 1, 2)))
                                    {
                                        case 6: //TESTE EM HIDROMETRO
                                            vTipoAfericaoHidrometro = "1";
                                            break;
                                        case 10: //FATURAMENTO PARCIAL
                                            vTipoAfericaoHidrometro = "2";
                                            break;
                                        case 4: //SOLICITADA VISTORIA PREDIAL
                                            vRealizaExamePredial = "S";
                                            break;
                                        case 12: //SOLICITADA PESQUISA
                                            vUtilizaQuestionario = "S";
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            tmpFiltro.codigo = Convert.ToInt32(reader["Cod_requerimento"].ToString());
                            // Only the integrated cut type is renamed and classed "02". Every
                            // other type keeps its description.
                            if (vTipoReqCorteIntegrado == tmpFiltro.codigo)
                            {
                                tmpFiltro.descricao = "ORDEM DE CORTE";
                                tmpFiltro.classificacao = "02";// Manter 02 pois é falado com a integradora
                            }
                            else
                            {
                                tmpFiltro.descricao = reader["Descricao"].ToString();
                                tmpFiltro.classificacao = "99";//Outros pós instalações
                            }
                            tmpFiltro.utilizaControleMateriais = "S";
                            tmpFiltro.tipoAfericaoHidrometro = Convert.ToInt32(vTipoAfericaoHidrometro);
                            if (reader["coletarDadosTecnicos_os"].ToString() == "S")
                            {
                                tmpFiltro.coletarDadosTecnicos = "S";
                            }
                            else
                            {
                                tmpFiltro.coletarDadosTecnicos = "N";
                            }
                            tmpFiltro.realizaExamePredial = vRealizaExamePredial;
                            tmpFiltro.utilizaQuestionarioVistoria = vUtilizaQuestionario;
                            // validacampos_coletor is read one letter per flag: positions 0 to 3
                            // set the new-meter, new-meter reading, old-meter reading and vehicle
                            // checks, so "SNSN" gives S, N, S, N. A shorter text throws in
                            // Substring and ends the method in the catch.
                            for (int i = 0; i <= 4; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        if (reader["validacampos_coletor"].ToString().Substring(i, 1) == "S")
                                        {
                                            tmpFiltro.consistirHidrometroNovo = "S";
                                        }
                                        else
                                        {
                                            tmpFiltro.consistirHidrometroNovo = "N";
                                        }
                                        break;
                                    case 1:
                                        if (reader["validacampos_coletor"].ToString().Substring(i, 1) == "S")
                                        {
                                            tmpFiltro.consistirLeituraAtualHdNovo = "S";
                                        }
                                        else
                                        {
                                            tmpFiltro.consistirLeituraAtualHdNovo = "N";
                                        }
                                        break;
                                    case 2:
                                        if (reader["validacampos_coletor"].ToString().Substring(i, 1) == "S")
                                        {
                                            tmpFiltro.consistirLeituraAtualHdAntigo = "S";
                                        }
                                        else
                                        {
                                            tmpFiltro.consistirLeituraAtualHdAntigo = "N";
                                        }
                                        break;
                                    case 3:
                                        if (reader["validacampos_coletor"].ToString().Substring(i, 1) == "S")
                                        {
                                            tmpFiltro.consistirDadosVeiculo = "S";
                                        }
                                        else
                                        {
                                            tmpFiltro.consistirDadosVeiculo = "N";
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Seal checks are always sent as "N".
                            tmpFiltro.consistirLacreAntigo = "N";
                            tmpFiltro.consistirLacreNovo = "N";
                            // Flags are "S" only on an exact "S"; any other value, including null,
                            // gives "N".
                            if (reader["supervisionar"].ToString() == "S")
                            {
                                tmpFiltro.servicoSupervisionado = "S";
                            }
                            else
                            {
                                tmpFiltro.servicoSupervisionado = "N";
                            }
                            if (reader["servico_triagem"].ToString() == "S")
                            {
                                tmpFiltro.servicoTriagem = "S";
                            }
                            else
                            {
                                tmpFiltro.servicoTriagem = "N";
                            }


                            lista.Add(tmpFiltro);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Program.log_ProgSuporteTorvaDex.subGravaLOG("Erro na rotina PreencheA05 | " + sql, "PreencheA05()", 1);
                    System.Windows.Forms.MessageBox.Show("Erro ao executar progSuporteTorvaDex - iServiceWeb-" + Ex.ToString(), "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return lista;
        }
    }
}
