/*
 * Updates and reads rows of the GradeLeit table and one token row in CONTROLETELAS through a
 * ConexaoBD connection kept in the shared field cConexao, and replaces null string fields of the
 * D01, D02, D03, D08 and D10 records with empty strings. Each database method creates a new
 * ConexaoBD, connects with cOrgao and runs its command. It disconnects in finally only when the
 * connection had opened. AtualizarDadosGradeLeit and BuscaDadosGradeLeit first store their grade
 * and log code in cGradeLeit and codGradeLeituraLog, so those fields hold the current grade while
 * the method runs. Errors go to gravarLog when connected, otherwise to a MessageBox.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using System.Data.SqlClient;
using RestSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Ionic.Zip;
using progSuporteTorvaDex.Model.Inovacao;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        /// <summary>
        /// Writes the token into the CONTROLETELAS row for Sistema 'WebApi', Tela 'Token', Indice
        /// '2', but only when buscaTokenAPICadastrado already returns a non-blank value for this
        /// operacao. When it returns blank, no row is written, yet the method still returns true
        /// once the connection opens. It returns false only on a failed connection or an exception.
        /// </summary>
        public bool AtualizarTokenAPIReaderWeb(string token, int operacao)
        {
            bool bRetorno = false;
            bool bAcessoBD = false;
            bool tokenExistente = false;
            String strSQL = "";

            // The lookup runs before this method opens its own connection, so it finishes before
            // cConexao is replaced below.
            if (buscaTokenAPICadastrado(operacao).Trim().Length > 0)
                tokenExistente = true;

            try
            {
                cConexao = new ConexaoBD();

                bAcessoBD = cConexao.conectar(cOrgao);

                if (bAcessoBD)
                {
                    if (tokenExistente)
                    {                        
                        strSQL = "UPDATE CONTROLETELAS SET Valor=@Valor WHERE Sistema='WebApi' AND Tela='Token' AND Indice='2'";

                        SqlCommand comm = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        // The stored value is the current local time, formatted by the current
                        // culture, then a space, then the token. Readers of Valor therefore see a
                        // timestamp prefix before the token text.
                        comm.Parameters.Add(new SqlParameter("@Valor", DateTime.Now.ToString() + " " + token));
                        comm.ExecuteNonQuery();
                        comm.Dispose();
                    }

                    // Set whenever the connection opened, whether or not the UPDATE ran.
                    bRetorno = true;
                }
            }
            catch (Exception exc)
            {
                // Operation 7 always gets a dialog, even when the database was reached. Other
                // operations are logged through gravarLog only when connected.
                if (bAcessoBD && operacao != 7)
                    gravarLog(0, "Erro ao gravar registro de parametriza\u00e7\u00e3o do sistema: " + exc.Message, operacao);
                else
                    MessageBox.Show("Erro ao gravar registro de parametriza\u00e7\u00e3o do sistema:\n" + exc.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                bRetorno = false;
            }
            finally
            {
                // Disconnect only when conectar succeeded, so a failed connect never leads to a
                // desconectar call.
                if (bAcessoBD)
                    cConexao.desconectar();
            }

            return bRetorno;
        }

        /// <summary>
        /// Updates one GradeLeit row, identified by Grade, Data_ref, Cod_gradeMista and Indice.
        /// tipo 0 writes the send data (reader, file name, send date, note, status, file). tipo 1
        /// writes the return data (status, return date, return file). Any other tipo matches no
        /// case, so nothing is written and false is returned. Returns true only after the UPDATE
        /// and the success log both complete.
        /// </summary>
        public bool AtualizarDadosGradeLeit(GradeLeit gradeLeit, int codGradeLeituraLog, int tipo = 0)
        {
            cConexao = new ConexaoBD();
            SqlCommand scUpdate = null;
            string strSQL = "";
            bool bAcessoBD = false;
            bool bOpenComm = false;
            bool bRetorno = false;

            // These fields stay set after the call returns, for any later code that reads them.
            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                bAcessoBD = cConexao.conectar(cOrgao);

                if (bAcessoBD)
                {
                    switch (tipo)
                    {
                        case 0:
                            // The last gravarLog argument is 1 for the send path and 2 for the
                            // return path; the catch below follows the same mapping from tipo.
                            gravarLog(1, "Gravando dados de Grade de leitura", 1);

                            bOpenComm = true;
                            strSQL = @"UPDATE GradeLeit SET " +
                                        @"Cod_leiturista = @CodLeiturista, " +
                                        @"NomeArquivo    = @NomeArquivo, " +
                                        @"Dt_Envio       = @Dt_Envio, " +
                                        @"Observacao     = @Observacao, " +
                                        @"Situacao       = @Situacao, " +
                                        @"Arquivo        = @Arquivo " +
                                        @"WHERE Grade = @Grade " +
                                        @"AND Data_ref = @Data_ref " +
                                        @"AND Cod_gradeMista = @Cod_gradeMista " +
                                        @"AND Indice = @Indice";

                            // The format is picked by length. "05/03/2024 14:30:00" has 19
                            // characters and is parsed with time. "05/03/2024" has 10 characters
                            // and is parsed as date only. Any other layout throws FormatException,
                            // which the catch logs before the UPDATE has run. A null Dt_Envio
                            // throws at Trim and is handled the same way.
                            DateTime dtEnvio = DateTime.ParseExact(gradeLeit.Dt_Envio, (gradeLeit.Dt_Envio.Trim().Length > 10 ? "dd/MM/yyyy HH:mm:ss" : "dd/MM/yyyy"), minhaCultura);

                            scUpdate = new SqlCommand(strSQL, cConexao.conexaoSQL);
                            scUpdate.Parameters.Add(new SqlParameter("@CodLeiturista", gradeLeit.Cod_leiturista));
                            scUpdate.Parameters.Add(new SqlParameter("@NomeArquivo", gradeLeit.NomeArquivo));
                            scUpdate.Parameters.Add(new SqlParameter("@Dt_Envio", dtEnvio));
                            // Observacao and Arquivo are trimmed, so a null value in either throws
                            // here and the row is not updated.
                            scUpdate.Parameters.Add(new SqlParameter("@Observacao", gradeLeit.Observacao.Trim()));
                            scUpdate.Parameters.Add(new SqlParameter("@Situacao", gradeLeit.Situacao));
                            scUpdate.Parameters.Add(new SqlParameter("@Arquivo", gradeLeit.Arquivo.Trim()));
                            scUpdate.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            scUpdate.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref.Trim()));
                            scUpdate.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            scUpdate.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            // ExecuteNonQuery does not report zero affected rows as an error. If
                            // no row matches the key, the method still logs success and returns
                            // true.
                            scUpdate.ExecuteNonQuery();
                            scUpdate.Dispose();

                            // Data_ref is read as year in the first four characters and month in
                            // the next two. For example, "202403" is logged as "03/2024". A
                            // Data_ref shorter than six characters throws here after the UPDATE
                            // has already run, so the row changes but the method returns false.
                            gravarLog(1, "Dados da grade de leitura gravados com sucesso (Grade: " + gradeLeit.Grade.ToString() + ", Ref.: " +
                                gradeLeit.Data_ref.Substring(4, 2) + "/" + gradeLeit.Data_ref.Substring(0, 4) + ")", 1);
                            bRetorno = true;
                            break;
                        case 1:
                            gravarLog(1, "Gravando dados de recebimento de Grade de leitura", 2);

                            bOpenComm = true;
                            strSQL = @"UPDATE GradeLeit SET " +
                                        @"Situacao       = @Situacao,  " +
                                        @"Dt_retorno     = @Dt_retorno, " +
                                        @"ArquivoRet     = @ArquivoRet " +
                                        @"WHERE Grade = @Grade " +
                                        @"AND Data_ref = @Data_ref " +
                                        @"AND Cod_gradeMista = @Cod_gradeMista " +
                                        @"AND Indice = @Indice";

                            // Same length rule as the send date: more than 10 characters is parsed
                            // with time, otherwise as date only.
                            DateTime dtRetorno = DateTime.ParseExact(gradeLeit.Dt_Retorno, (gradeLeit.Dt_Retorno.Trim().Length > 10 ? "dd/MM/yyyy HH:mm:ss" : "dd/MM/yyyy"), minhaCultura);

                            scUpdate = new SqlCommand(strSQL, cConexao.conexaoSQL);
                            scUpdate.Parameters.Add(new SqlParameter("@Situacao", gradeLeit.Situacao));
                            scUpdate.Parameters.Add(new SqlParameter("@Dt_retorno", dtRetorno));
                            // A missing return file is stored as a single space, not as NULL or an
                            // empty string.
                            if (gradeLeit.ArquivoRet == null)
                            {
                                scUpdate.Parameters.Add(new SqlParameter("@ArquivoRet", " "));
                            }
                            else
                            {
                                scUpdate.Parameters.Add(new SqlParameter("@ArquivoRet", gradeLeit.ArquivoRet));
                            }
                            scUpdate.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            scUpdate.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref.Trim()));
                            scUpdate.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            scUpdate.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            scUpdate.ExecuteNonQuery();
                            scUpdate.Dispose();

                            gravarLog(1, "Dados de recebimento de grade de leitura gravados com sucesso (Grade: " + gradeLeit.Grade.ToString() + ", Ref.: " +
                                gradeLeit.Data_ref.Substring(4, 2) + "/" + gradeLeit.Data_ref.Substring(0, 4) + ")", 2);
                            bRetorno = true;
                            break;
                    }
                }
                else
                    bRetorno = false;
            }
            catch (Exception exc)
            {
                // The SQL text and the object's ToString are logged only when the database was
                // reached. Without a connection the user sees a dialog with just the exception
                // message.
                if (bAcessoBD)
                {
                    if (bOpenComm && scUpdate != null)
                    {
                        scUpdate.Dispose();
                        bOpenComm = false;
                    }
                    // A null gradeLeit would throw again inside this catch, at the ToString call.
                    gravarLog(0, "Erro ao gravar registro de Grade de leitura [" + tipo.ToString() + "]: " + exc.Message + "\n Comando: " + strSQL.Trim() + "\nObjeto: " + gradeLeit.ToString(), tipo == 0 ? 1 : 2);
                }
                else
                    MessageBox.Show("Erro ao gravar registro de Grade de leitura:\n" + exc.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bRetorno = false;
            }
            finally
            {
                // Runs on both the success and the error path, so the connection opened above is
                // always closed.
                if (bAcessoBD)
                    cConexao.desconectar();
            }

            return bRetorno;
        }

        /// <summary>
        /// Loads one GradeLeit row and returns a new object. The four key fields are copied from
        /// the argument and the rest come from the first row read. When Cod_gradeMista is 0 the row
        /// is matched by Grade, Data_ref, Cod_gradeMista and Indice. Otherwise Grade is left out of
        /// the filter. The method never returns null: no connection, no row or any read error ends
        /// in the generic exception thrown from the catch.
        /// </summary>
        public GradeLeit BuscaDadosGradeLeit(GradeLeit gradeLeit, int codGradeLeituraLog, int operacao)
        {
            cConexao = new ConexaoBD();
            GradeLeit gradeLeitBusca;
            SqlCommand scBusca = null;
            SqlDataReader drBusca = null;
            String strSQL = "";
            bool btemDReader = false;
            bool bOk = false;

            cGradeLeit = gradeLeit;
            this.codGradeLeituraLog = codGradeLeituraLog;

            try
            {
                bOk = cConexao.conectar(cOrgao);

                if (bOk)
                {
                    gravarLog(1, "Buscando dados Grade de leitura", operacao);

                        // Only Data_ref is sent as a parameter. The numeric keys are written into
                        // the SQL text as their ToString values.
                        if (gradeLeit.Cod_gradeMista == 0)
                            strSQL = @"SELECT *, " +
                                      "CONVERT(NVARCHAR(10), Dt_Envio,103) vDtEnvio, " +
                                      "CONVERT(NVARCHAR(10), Dt_Retorno,103) vDtRetorno, " +
                                      "CONVERT(NVARCHAR(10), Dt_Cancelamento,103) vDtCancelamento " +
                                      "FROM GradeLeit " +
                                      "WHERE Grade = " + gradeLeit.Grade.ToString() + " AND Data_ref = @Data_ref AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " AND Indice = " + gradeLeit.Indice.ToString();
                        else
                            strSQL = @"SELECT *, " +
                                      "CONVERT(NVARCHAR(10), Dt_Envio,103) vDtEnvio, " +
                                      "CONVERT(NVARCHAR(10), Dt_Retorno,103) vDtRetorno, " +
                                      "CONVERT(NVARCHAR(10), Dt_Cancelamento,103) vDtCancelamento " +
                                      "FROM GradeLeit " +
                                      "WHERE Data_ref = @Data_ref AND Cod_gradeMista = " + gradeLeit.Cod_gradeMista.ToString() + " AND Indice = " + gradeLeit.Indice.ToString();

                        scBusca = new SqlCommand(strSQL, cConexao.conexaoSQL);
                        // A null Data_ref is sent as an empty string, which then matches only rows
                        // whose Data_ref is empty.
                        scBusca.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref ?? ""));
                        drBusca = scBusca.ExecuteReader();

                        // btemDReader marks the reader as open, so that the catch closes it if a
                        // parse below throws.
                        if (drBusca.HasRows)
                        {
                            btemDReader = true;

                            if (drBusca.Read())
                            {
                                gradeLeitBusca = new GradeLeit();
                                gradeLeitBusca.Grade = gradeLeit.Grade;
                                gradeLeitBusca.Data_ref = gradeLeit.Data_ref;
                                gradeLeitBusca.Cod_gradeMista = gradeLeit.Cod_gradeMista;
                                gradeLeitBusca.Indice = gradeLeit.Indice;
                                // Cod_leiturista and Situacao go through int.Parse on their text.
                                // A NULL column gives "", which throws FormatException and ends in
                                // the catch.
                                gradeLeitBusca.Cod_leiturista = int.Parse(drBusca["Cod_leiturista"].ToString().Trim());
                                gradeLeitBusca.NomeArquivo = drBusca["NomeArquivo"].ToString().Trim();
                                gradeLeitBusca.Dt_Envio = drBusca["vDtEnvio"].ToString().Trim();
                                gradeLeitBusca.Dt_Retorno = drBusca["vDtRetorno"].ToString().Trim();
                                gradeLeitBusca.Dt_Cancelamento = drBusca["vDtCancelamento"].ToString().Trim();
                                gradeLeitBusca.Observacao = drBusca["Observacao"].ToString().Trim();
                                gradeLeitBusca.Situacao = int.Parse(drBusca["Situacao"].ToString().Trim());
                                // The reader indexer returns DBNull.Value for a NULL column, not
                                // null. Its ToString is empty, so a NULL Arquivo also ends as "".
                                if (drBusca["Arquivo"] != null)
                                    gradeLeitBusca.Arquivo = drBusca["Arquivo"].ToString().Trim();
                                else
                                    gradeLeitBusca.Arquivo = "";

                                // The reader and command are closed before the return, and the
                                // finally still disconnects.
                                drBusca.Close();
                                scBusca.Dispose();
                                btemDReader = false;

                                gravarLog(1, "Concluido busca de dados Grade de leitura", operacao);

                                return gradeLeitBusca;
                            }
                            else
                            {
                                // Reached only if HasRows was true but Read returned false. The
                                // exception goes to the catch like any other failure.
                                btemDReader = false;
                                drBusca.Close();
                                scBusca.Dispose();
                                throw new Exception("Falha ao conectar ao banco de dados ( 92549696-CC53-44E2-8945-4390327D5014 )");                                
                            }
                        }
                        else
                        {
                            // No matching row is logged as information first, then turned into an
                            // exception. The catch logs it a second time as an error.
                            btemDReader = false;
                            drBusca.Close();
                            scBusca.Dispose();
                            gravarLog(1, "Nenhum registro encontrado para busca de dados Grade de leitura", operacao);
                            throw new Exception("Falha ao conectar ao banco de dados ( 7406F8EC-C8D0-4775-A89D-1B9CE95FEDA6 )");
                        }
                }
                else
                    throw new Exception("Falha ao conectar ao banco de dados ( 6BD62D4E-0516-495F-81CA-4726B42D2C6C )");
            }
            catch (Exception exc)
            {
                // Every failure, including the two thrown above, is logged here, or shown in a
                // dialog when there was no connection. It is then replaced by a new exception, so
                // callers never see the original exception type or message.
                if (bOk)
                {
                    if (btemDReader)
                    {
                        drBusca.Close();
                        scBusca.Dispose();
                        btemDReader = false;
                    }
                    gravarLog(0, "Erro ao gerar Grade de leitura: " + exc.Message, operacao);
                }
                else
                    MessageBox.Show("Erro ao gerar Grade de leitura:\n" + exc.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new Exception("Falha ao conectar ao banco de dados ( 66936FFF-A9CE-4412-A95E-3A74CC7B40E6 )");
            }
            finally
            {
                // Runs after the rethrow as well, so the connection is closed whether the method
                // returns or throws.
                if (bOk)
                    cConexao.desconectar();
            }

        }
        /// <summary>
        /// Replaces each null among cliCodigo, dataHoraOperacao, tempoProcessamentoImpressao,
        /// versaoDesktop, versaoColetor and prefixo with an empty string and returns
        /// objetoValidado. Fields that are not null, and fields not listed here, keep their values.
        /// </summary>
        RegistroD10 validarRegistroD10(RegistroD10 d10)
        {
            RegistroD10 objetoValidado = d10;
            if (d10.cliCodigo == null)
                objetoValidado.cliCodigo = "";

            if (d10.dataHoraOperacao == null)
                objetoValidado.dataHoraOperacao = "";

            if (d10.tempoProcessamentoImpressao == null)
                objetoValidado.tempoProcessamentoImpressao = "";

            if (d10.versaoDesktop == null)
                objetoValidado.versaoDesktop = "";

            if (d10.versaoColetor == null)
                objetoValidado.versaoColetor = "";

            if (d10.prefixo == null)
                objetoValidado.prefixo = "";

            return objetoValidado;
        }

        /// <summary>
        /// Same null-to-empty rule for the D03 customer and address fields, from cliCodigo through
        /// localizacaoHidrometro, including the phone, document, rg, cpf and cnpj fields. Non-null
        /// values are not trimmed or checked.
        /// </summary>
        RegistroD03 validarRegistroD03(RegistroD03 d03)
        {
            RegistroD03 objetoValidado = d03;
            if (d03.cliCodigo == null)
                objetoValidado.cliCodigo = "";

            if (d03.rua == null)
                objetoValidado.rua = "";

            if (d03.numero == null)
                objetoValidado.numero = "";

            if (d03.complemento == null)
                objetoValidado.complemento = "";

            if (d03.bairro == null)
                objetoValidado.bairro = "";

            if (d03.nome == null)
                objetoValidado.nome = "";

            if (d03.numeroSerieHidrometro == null)
                objetoValidado.numeroSerieHidrometro = "";

            if (d03.observacao == null)
                objetoValidado.observacao = "";

            if (d03.telefone01 == null)
                objetoValidado.telefone01 = "";

            if (d03.telefone02 == null)
                objetoValidado.telefone02 = "";

            if (d03.documento == null)
                objetoValidado.documento = "";

            if (d03.subQuadranteRota == null)
                objetoValidado.subQuadranteRota = "";

            if (d03.rg == null)
                objetoValidado.rg = "";

            if (d03.cpf == null)
                objetoValidado.cpf = "";

            if (d03.cnpj == null)
                objetoValidado.cnpj = "";

            if (d03.localizacaoHidrometro == null)
                objetoValidado.localizacaoHidrometro = "";

            return objetoValidado;
        }

        /// <summary>
        /// Same null-to-empty rule for cliCodigo, descricaoServico, stringEspecial and prefixo of a
        /// D02 record.
        /// </summary>
        RegistroD02 validarRegistroD02(RegistroD02 d02)
        {
            RegistroD02 objetoValidado = d02;
            if (d02.cliCodigo == null)
                objetoValidado.cliCodigo = "";

            if (d02.descricaoServico == null)
                objetoValidado.descricaoServico = "";

            if (d02.stringEspecial == null)
                objetoValidado.stringEspecial = "";

            if (d02.prefixo == null)
                objetoValidado.prefixo = "";

            return objetoValidado;
        }

        /// <summary>
        /// Same null-to-empty rule for every D01 field listed below, such as the visit, photo,
        /// invoice, notice and route fields. A D01 field not listed here is left as it is, null
        /// included.
        /// </summary>
        RegistroD01 validarRegistroD01(RegistroD01 d01)
        {
            RegistroD01 objetoValidado = d01;
            if (d01.codigo == null)
                objetoValidado.codigo = "";

            if (d01.efetuouVisita == null)
                objetoValidado.efetuouVisita = "";

            if (d01.dataColeta == null)
                objetoValidado.dataColeta = "";

            if (d01.horaColeta == null)
                objetoValidado.horaColeta = "";

            if (d01.codigoOcorrencia01 == null)
                objetoValidado.codigoOcorrencia01 = "";

            if (d01.codigoOcorrencia02 == null)
                objetoValidado.codigoOcorrencia02 = "";

            if (d01.codigoOcorrencia03 == null)
                objetoValidado.codigoOcorrencia03 = "";

            if (d01.impressaoConta == null)
                objetoValidado.impressaoConta = "";

            if (d01.existeFotoHidrometro == null)
                objetoValidado.existeFotoHidrometro = "";

            if (d01.existeFotoFachada == null)
                objetoValidado.existeFotoFachada = "";

            if (d01.existeFotoAdulteracaoHidrometro == null)
                objetoValidado.existeFotoAdulteracaoHidrometro = "";

            if (d01.existeFotoOutros == null)
                objetoValidado.existeFotoOutros = "";

            if (d01.mesAnoReferenciaFatura == null)
                objetoValidado.mesAnoReferenciaFatura = "";

            if (d01.numeroFatura == null)
                objetoValidado.numeroFatura = "";

            if (d01.campoLivre == null)
                objetoValidado.campoLivre = "";

            if (d01.clienteRecadastrado == null)
                objetoValidado.clienteRecadastrado = "";

            if (d01.dataVencimento == null)
                objetoValidado.dataVencimento = "";

            if (d01.codigoBarrasCalculado == null)
                objetoValidado.codigoBarrasCalculado = "";

            if (d01.calculouConta == null)
                objetoValidado.calculouConta = "";

            if (d01.nomeFotoImpressa == null)
                objetoValidado.nomeFotoImpressa = "";

            if (d01.calculouConsumoProporcionalNumeroDias == null)
                objetoValidado.calculouConsumoProporcionalNumeroDias = "";

            if (d01.grupo == null)
                objetoValidado.grupo = "";

            if (d01.campoParaUsoFuturo == null)
                objetoValidado.campoParaUsoFuturo = "";


            if (d01.setor == null)
                objetoValidado.setor = "";

            if (d01.face == null)
                objetoValidado.face = "";

            if (d01.subQuadranteRota == null)
                objetoValidado.subQuadranteRota = "";

            if (d01.tipoAgente == null)
                objetoValidado.tipoAgente = "";

            if (d01.isentouFaturaGrupoCalculo == null)
                objetoValidado.isentouFaturaGrupoCalculo = "";

            if (d01.imprimiuComunicadoDebito == null)
                objetoValidado.imprimiuComunicadoDebito = "";

            if (d01.imprimiuComunicadoConsumoAlterado == null)
                objetoValidado.imprimiuComunicadoConsumoAlterado = "";

            if (d01.imprimiuComunicadoQuitacaoAnual == null)
                objetoValidado.imprimiuComunicadoQuitacaoAnual = "";

            if (d01.imprimiuComunicadoPorOcorrencia == null)
                objetoValidado.imprimiuComunicadoPorOcorrencia = "";

            if (d01.tipoRepasse == null)
                objetoValidado.tipoRepasse = "";

            if (d01.linhaDigitavelCalculada == null)
                objetoValidado.linhaDigitavelCalculada = "";

            if (d01.prefixo == null)
                objetoValidado.prefixo = "";

            return objetoValidado;
        }

        /// <summary>
        /// Same null-to-empty rule for codigoCliente, qrcode and txid of a D08 record.
        /// </summary>
        RegistroD08 validarRegistroD08(RegistroD08 d08)
        {
            RegistroD08 objetoValidado = d08;
            if (d08.codigoCliente == null)
                objetoValidado.codigoCliente = "";

            if (d08.qrcode == null)
                objetoValidado.qrcode = "";

            if (d08.txid == null)
                objetoValidado.txid = "";

            return objetoValidado;
        }
    }
}
