/*
 * Stores the records returned from the web side for one reading grade into SGC tables, one table
 * per record type, in the fixed order D01, D02, D03, D08, D10. For each record in a list, the
 * validar method for that type gives the record to store. A lookup on that table's key then picks
 * INSERT or UPDATE, and a parameterized command writes the fields. All commands share the
 * connection held in the cConexao field, and each lookup reader is closed before the next command
 * runs. Progress and errors go through gravarLog, tagged with the record type and a step code, and
 * finally releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Ionic.Zip;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using QRCoder;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Model.Inovacao;
using progSuporteTorvaDex.Properties;
using progSuporteTorvaDex.Repository;
using System.Drawing.Imaging;
using System.Net.Http;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        /// <summary>
        /// Função que grava no DB do SGC o arquivo de retorno do web.
        /// </summary>
        /// <param name="gradeRetorno">Objeto ArquivoPadraoRecebimento preenchido</param>
        /// <param name="gradeLeit">Estrutura GradeLeit</param>
        /// <param name="codGradeLeituraLog">Codigo da linha gerada no gradeleit_log para gravar os erros</param>
        /// <returns>Retorna TRUE se a gravação é feita com êxito</returns>
        public bool gravarRegistroLeitura(ArquivoPadraoRecebimento gradeRetorno, GradeLeit gradeLeit, int codGradeLeituraLog)
        {
            //Variaveis utilizadas no processo de gravação
            cConexao = new ConexaoBD();                                 //Objeto para conectar no servidor
            // cBD is replaced by a new SqlCommand at every lookup and every write, and the
            // previous instance is disposed before that happens, so at any moment it refers only
            // to the command of the current step.
            SqlCommand cBD = null;                                  //Objeto SqlCommand preenchido com o SQL de insert/update
            SqlDataReader rdBD = null;                              //Objeto SqlDataReader para ler os resultados do SQL

            // cSQL is overwritten first by each lookup query and then by the INSERT or UPDATE text
            // chosen for the same record; no step reads an earlier value, so it carries no state
            // between records.
            string cSQL = "";                                           //String de conntrole dos SQL
            // blnConectado drives three later choices: whether the record blocks run at all,
            // whether an exception is reported through gravarLog or through a message box, and
            // whether finally calls desconectar.
            bool blnConectado = false;                                  //Variavel blnConectado esta variavel recebe o retorno da função de conexão no DB do SGC
            // The flag is set to true only after a lookup reader reports rows and is cleared right
            // after that reader is closed, so it is true only inside that short read window; the
            // catch block checks it.
            bool blnReaderAberto = false;                               //Variavel booleana utilizada para controle de abertura e fechamento do Reader para leitura dos dados do DB, esta variavel 
                                                                    //controla o fechamento do Reader somento quando é necessario,pois esta função grava varios registros D01 a D10
                                                                    //e reutiliza o objeto Reader e Command em varios registros, esta tecnica gera a necessidade de manipular
                                                                    //quando deve abrir e fechar o Reader para evitar que ocorra um erro de Reader já aberto pois ocorre constantemente 
                                                                    //que o Reader do registro anterior não foi fechado e o novo registro ainda não teve sua preparação para abertura do Reader
            bool blnExiste_TA = false;
            // i is the zero-based position of the record being written inside the current block.
            // It is reset to 0 when each block starts, goes into etapa, and after the loop equals
            // the number of records written, which the success log line prints.
            int i = 0;
            // Step codes follow one scheme in every block: "01" before the list is checked, "02"
            // or "03" once the list is taken, "03-i" when record i starts, letter suffixes between
            // its lookup, command build and execution, "04" when the block finishes and "05" when
            // its list was empty.
            string etapa = "", tipoRegistro = "";                              //Variaveis que armazenam o registro e sequencia que esta sendo gravado, a função de gravação salva todos os registros de retorno numa unica transação,caso tenha algum problema em um registro os demais registros são validados por essas variaveis ajuda muito na identificação 
                                                                    //do problema para avisar ao usuario
            cGradeLeit = gradeLeit;                                     //convertendo objeto gradeleit para modulo Gradeleit
            // Stored before the first gravarLog call, so the log row code is already on the
            // instance when logging begins, including in the catch block.
            this.codGradeLeituraLog = codGradeLeituraLog; //Campo CODIGO usado no gradeleit_log
            // Returns true only when the connection opens and all five blocks finish; returns
            // false when conectar fails or when any exception occurs. Blocks run one after
            // another, so an exception in one record ends the method and no later record or block
            // is attempted.
            try
            {
                // The organ code in the cOrgao field selects what conectar connects to; when it
                // returns false the method skips every block and returns false without writing or
                // logging anything here.
                blnConectado = cConexao.conectar(cOrgao);               //Atribuir o retorno da função Conectar a variavel blnConectado (será usado para tomar decisões de conexão e desconexão ao banco)

                if (blnConectado)
                {
                    // Every progress message in this method is sent with 1 as the first argument
                    // and 2 as the last; only the catch block passes 0 as the first argument.
                    gravarLog(1, "Gravando dados de recebimento de Grade de leitura", 2);

                    //Registro D01
                    tipoRegistro = "D01";
                    etapa = "01";
                    // The list must not be null, since Count is read directly; a null list throws,
                    // and the catch reports it under "D01 | 01". An empty list is not an error and
                    // only writes a log line.
                    if (gradeRetorno.d01.Count > 0)
                    {
                        etapa = "02";
                        List<RegistroD01> listaD01 = gradeRetorno.d01;
                        i = 0;
                        gravarLog(1, "Gravando dados de recebimento de Grade de leitura - D01", 2);
                        etapa = "03";
                        foreach (RegistroD01 registroRecebido in listaD01)
                        {
                            // Every value bound below comes from the object returned by
                            // validarRegistroD01, not from the received record, so any adjustment
                            // that method makes is what reaches the table.
                            RegistroD01 registro = validarRegistroD01(registroRecebido);
                            etapa = "03-" + i.ToString();
                            blnExiste_TA = false;
                            // The D01 key is the four grade columns plus the record codigo.
                            // COUNT(*) always yields exactly one row, even when nothing matches,
                            // so the reader normally has rows and vConta is 0 or more.
                            cSQL = "SELECT COUNT(*) vConta FROM GradeLeit_D01 WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND Codigo         = @Codigo";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@Codigo", registro.codigo));
                            // The reader must be closed before the next command runs on the same
                            // connection, because a SqlConnection allows only one open reader at a
                            // time unless multiple active result sets are enabled.
                            rdBD = cBD.ExecuteReader();
                            if (rdBD.HasRows)
                            {
                                blnReaderAberto = true;
                                if (rdBD.Read())
                                {
                                    // The count is read as text and parsed; any value above zero
                                    // selects the UPDATE path. For example vConta "1" sets
                                    // blnExiste_TA to true, and vConta "0" leaves it false so the
                                    // record is inserted.
                                    if (int.Parse(rdBD["vConta"].ToString().Trim()) > 0) blnExiste_TA = true;
                                }
                            }
                            // Command and reader are released here, before the write command is
                            // built, so the write does not run while this reader is still open on
                            // the connection.
                            cBD.Dispose();
                            rdBD.Dispose();
                            rdBD.Close();
                            blnReaderAberto = false;
                            etapa = "03-" + i.ToString() + "-a";

                            // Both statements address the same key. A new key gets a full row,
                            // while an existing key has its value columns overwritten in place;
                            // the UPDATE never changes Grade, Data_ref, Cod_gradeMista, Indice or
                            // Codigo.
                            if (!blnExiste_TA)
                                cSQL = "INSERT INTO GradeLeit_D01(Grade, Data_ref, Cod_gradeMista, Indice, codigo, efetuouVisita, leituraAtual, dataColeta, horaColeta, codigoOcorrencia01, codigoOcorrencia02, codigoOcorrencia03, impressaoConta, valorTBOAgua, valorAgua, valorTBOEsgoto, valorEsgoto, valorICMS, valorFISAN, valorTotal, consumoReal, consumoFaturado, leituraCalculada, existeFotoHidrometro, existeFotoFachada, existeFotoAdulteracaoHidrometro, existeFotoOutros, mesAnoReferenciaFatura, numeroFatura, campoLivre, clienteRecadastrado, dataVencimento, consumoRealElevado, consumoFaturadoElevado, numeroContasImpressas, codigoBarrasCalculado, calculouConta,leiCodigo, nomeFotoImpressa, calculouConsumoProporcionalNumeroDias, grupo, campoParaUsoFuturo, setor, face, subQuadranteRota, sequencia, tipoAgente, codigoAgente, isentouFaturaGrupoCalculo, imprimiuComunicadoDebito, imprimiuComunicadoConsumoAlterado,imprimiuComunicadoQuitacaoAnual, imprimiuComunicadoPorOcorrencia, tipoRepasse, codigoFonteAlternativa, longitudeGPS, latitudeGPS, codigoTipoEntregaFatura, creditoRemanescente, linhaDigitavelCalculada) VALUES(@Grade, @Data_ref, @Cod_gradeMista, @Indice, @codigo, @efetuouVisita, @leituraAtual, @dataColeta, @horaColeta, @codigoOcorrencia01, @codigoOcorrencia02, @codigoOcorrencia03, @impressaoConta, @valorTBOAgua, @valorAgua, @valorTBOEsgoto, @valorEsgoto, @valorICMS, @valorFISAN, @valorTotal, @consumoReal, @consumoFaturado, @leituraCalculada, @existeFotoHidrometro, @existeFotoFachada, @existeFotoAdulteracaoHidrometro, @existeFotoOutros, @mesAnoReferenciaFatura, @numeroFatura, @campoLivre, @clienteRecadastrado, @dataVencimento, @consumoRealElevado, @consumoFaturadoElevado, @numeroContasImpressas, @codigoBarrasCalculado, @calculouConta, @leiCodigo, @nomeFotoImpressa, @calculouConsumoProporcionalNumeroDias, @grupo, @campoParaUsoFuturo, @setor, @face, @subQuadranteRota, @sequencia, @tipoAgente, @codigoAgente, @isentouFaturaGrupoCalculo, @imprimiuComunicadoDebito, @imprimiuComunicadoConsumoAlterado, @imprimiuComunicadoQuitacaoAnual, @imprimiuComunicadoPorOcorrencia, @tipoRepasse, @codigoFonteAlternativa, @longitudeGPS, @latitudeGPS, @codigoTipoEntregaFatura, @creditoRemanescente, @linhaDigitavelCalculada )";
                            else
                                cSQL = "UPDATE GradeLeit_D01 SET efetuouVisita                     = @efetuouVisita, leituraAtual                      = @leituraAtual, dataColeta                        = @dataColeta, horaColeta                        = @horaColeta, codigoOcorrencia01                = @codigoOcorrencia01, codigoOcorrencia02                = @codigoOcorrencia02, codigoOcorrencia03                = @codigoOcorrencia03, impressaoConta                    = @impressaoConta, valorTBOAgua                      = @valorTBOAgua, valorAgua                         = @valorAgua, valorTBOEsgoto                    = @valorTBOEsgoto, valorEsgoto                       = @valorEsgoto, valorICMS                         = @valorICMS, valorFISAN                        = @valorFISAN, valorTotal                        = @valorTotal, consumoReal                       = @consumoReal, consumoFaturado                   = @consumoFaturado, leituraCalculada                  = @leituraCalculada, existeFotoHidrometro              = @existeFotoHidrometro, existeFotoFachada                 = @existeFotoFachada, existeFotoAdulteracaoHidrometro   = @existeFotoAdulteracaoHidrometro, existeFotoOutros                  = @existeFotoOutros, mesAnoReferenciaFatura            = @mesAnoReferenciaFatura, numeroFatura                      = @numeroFatura, campoLivre                        = @campoLivre, clienteRecadastrado               = @clienteRecadastrado, dataVencimento                    = @dataVencimento, consumoRealElevado                = @consumoRealElevado, consumoFaturadoElevado            = @consumoFaturadoElevado, numeroContasImpressas             = @numeroContasImpressas, codigoBarrasCalculado             = @codigoBarrasCalculado, calculouConta                     = @calculouConta, leiCodigo                         = @leiCodigo, nomeFotoImpressa                  = @nomeFotoImpressa, calculouConsumoProporcionalNumeroDias = @calculouConsumoProporcionalNumeroDias, grupo                             = @grupo, campoParaUsoFuturo                = @campoParaUsoFuturo, setor                             = @setor, face                              = @face, subQuadranteRota                  = @subQuadranteRota, sequencia                         = @sequencia, tipoAgente                        = @tipoAgente, codigoAgente                      = @codigoAgente, isentouFaturaGrupoCalculo         = @isentouFaturaGrupoCalculo, imprimiuComunicadoDebito          = @imprimiuComunicadoDebito, imprimiuComunicadoConsumoAlterado = @imprimiuComunicadoConsumoAlterado, imprimiuComunicadoQuitacaoAnual   = @imprimiuComunicadoQuitacaoAnual, imprimiuComunicadoPorOcorrencia   = @imprimiuComunicadoPorOcorrencia, tipoRepasse                       = @tipoRepasse, codigoFonteAlternativa            = @codigoFonteAlternativa, longitudeGPS                      = @longitudeGPS, latitudeGPS                       = @latitudeGPS, codigoTipoEntregaFatura           = @codigoTipoEntregaFatura, creditoRemanescente               = @creditoRemanescente, linhaDigitavelCalculada           = @linhaDigitavelCalculada WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND Codigo         = @codigo";

                            etapa = "03-" + i.ToString() + "-b";
                            // A fresh command is built for the write because the lookup command
                            // was disposed and its parameter set differs from the one this
                            // statement needs.
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            etapa = "03-" + i.ToString() + "-c";
                            // The key parameters are bound again for the write, with the same
                            // values the lookup used, so the row found by the lookup is the row
                            // the UPDATE reaches.
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@codigo", registro.codigo));
                            cBD.Parameters.Add(new SqlParameter("@efetuouVisita", registro.efetuouVisita));
                            cBD.Parameters.Add(new SqlParameter("@leituraAtual", registro.leituraAtual));
                            cBD.Parameters.Add(new SqlParameter("@dataColeta", registro.dataColeta));
                            cBD.Parameters.Add(new SqlParameter("@horaColeta", registro.horaColeta));
                            // A blank or whitespace-only occurrence code is replaced by "0000" on
                            // the registro object before binding. Trim is used only for the test,
                            // so a code such as " 12 " is bound with its spaces, while "   "
                            // becomes "0000".
                            if (registro.codigoOcorrencia01.Trim().Length == 0) registro.codigoOcorrencia01 = "0000";
                            if (registro.codigoOcorrencia02.Trim().Length == 0) registro.codigoOcorrencia02 = "0000";
                            if (registro.codigoOcorrencia03.Trim().Length == 0) registro.codigoOcorrencia03 = "0000";
                            cBD.Parameters.Add(new SqlParameter("@codigoOcorrencia01", registro.codigoOcorrencia01));
                            cBD.Parameters.Add(new SqlParameter("@codigoOcorrencia02", registro.codigoOcorrencia02));
                            cBD.Parameters.Add(new SqlParameter("@codigoOcorrencia03", registro.codigoOcorrencia03));
                            cBD.Parameters.Add(new SqlParameter("@impressaoConta", registro.impressaoConta));
                            cBD.Parameters.Add(new SqlParameter("@valorTBOAgua", registro.valorTBOAgua));
                            cBD.Parameters.Add(new SqlParameter("@valorAgua", registro.valorAgua));
                            cBD.Parameters.Add(new SqlParameter("@valorTBOEsgoto", registro.valorTBOEsgoto));
                            cBD.Parameters.Add(new SqlParameter("@valorEsgoto", registro.valorEsgoto));
                            cBD.Parameters.Add(new SqlParameter("@valorICMS", registro.valorICMS));
                            cBD.Parameters.Add(new SqlParameter("@valorFISAN", registro.valorFISAN));
                            cBD.Parameters.Add(new SqlParameter("@valorTotal", registro.valorTotal));
                            cBD.Parameters.Add(new SqlParameter("@consumoReal", registro.consumoReal));
                            cBD.Parameters.Add(new SqlParameter("@consumoFaturado", registro.consumoFaturado));
                            cBD.Parameters.Add(new SqlParameter("@leituraCalculada", registro.leituraCalculada));
                            cBD.Parameters.Add(new SqlParameter("@existeFotoHidrometro", registro.existeFotoHidrometro));
                            cBD.Parameters.Add(new SqlParameter("@existeFotoFachada", registro.existeFotoFachada));
                            cBD.Parameters.Add(new SqlParameter("@existeFotoAdulteracaoHidrometro", registro.existeFotoAdulteracaoHidrometro));
                            cBD.Parameters.Add(new SqlParameter("@existeFotoOutros", registro.existeFotoOutros));
                            cBD.Parameters.Add(new SqlParameter("@mesAnoReferenciaFatura", registro.mesAnoReferenciaFatura));
                            cBD.Parameters.Add(new SqlParameter("@numeroFatura", registro.numeroFatura));
                            cBD.Parameters.Add(new SqlParameter("@campoLivre", registro.campoLivre));
                            cBD.Parameters.Add(new SqlParameter("@clienteRecadastrado", registro.clienteRecadastrado));
                            cBD.Parameters.Add(new SqlParameter("@dataVencimento", registro.dataVencimento));
                            cBD.Parameters.Add(new SqlParameter("@consumoRealElevado", registro.consumoRealElevado));
                            cBD.Parameters.Add(new SqlParameter("@consumoFaturadoElevado", registro.consumoFaturadoElevado));
                            cBD.Parameters.Add(new SqlParameter("@numeroContasImpressas", registro.numeroContasImpressas));
                            cBD.Parameters.Add(new SqlParameter("@codigoBarrasCalculado", registro.codigoBarrasCalculado));
                            cBD.Parameters.Add(new SqlParameter("@calculouConta", registro.calculouConta));
                            cBD.Parameters.Add(new SqlParameter("@leiCodigo", registro.leiCodigo));
                            cBD.Parameters.Add(new SqlParameter("@nomeFotoImpressa", registro.nomeFotoImpressa));
                            cBD.Parameters.Add(new SqlParameter("@calculouConsumoProporcionalNumeroDias", registro.calculouConsumoProporcionalNumeroDias));
                            cBD.Parameters.Add(new SqlParameter("@grupo", registro.grupo));
                            cBD.Parameters.Add(new SqlParameter("@campoParaUsoFuturo", registro.campoParaUsoFuturo));
                            cBD.Parameters.Add(new SqlParameter("@setor", registro.setor));
                            cBD.Parameters.Add(new SqlParameter("@face", registro.face));
                            cBD.Parameters.Add(new SqlParameter("@subQuadranteRota", registro.subQuadranteRota));
                            cBD.Parameters.Add(new SqlParameter("@sequencia", registro.sequencia));
                            cBD.Parameters.Add(new SqlParameter("@tipoAgente", registro.tipoAgente));
                            cBD.Parameters.Add(new SqlParameter("@codigoAgente", registro.codigoAgente));
                            cBD.Parameters.Add(new SqlParameter("@isentouFaturaGrupoCalculo", registro.isentouFaturaGrupoCalculo));
                            cBD.Parameters.Add(new SqlParameter("@imprimiuComunicadoDebito", registro.imprimiuComunicadoDebito));
                            cBD.Parameters.Add(new SqlParameter("@imprimiuComunicadoConsumoAlterado", registro.imprimiuComunicadoConsumoAlterado));
                            cBD.Parameters.Add(new SqlParameter("@imprimiuComunicadoQuitacaoAnual", registro.imprimiuComunicadoQuitacaoAnual));
                            cBD.Parameters.Add(new SqlParameter("@imprimiuComunicadoPorOcorrencia", registro.imprimiuComunicadoPorOcorrencia));
                            cBD.Parameters.Add(new SqlParameter("@tipoRepasse", registro.tipoRepasse));
                            cBD.Parameters.Add(new SqlParameter("@codigoFonteAlternativa", registro.codigoFonteAlternativa));
                            cBD.Parameters.Add(new SqlParameter("@longitudeGPS", registro.longitudeGPS));
                            cBD.Parameters.Add(new SqlParameter("@latitudeGPS", registro.latitudeGPS));
                            cBD.Parameters.Add(new SqlParameter("@codigoTipoEntregaFatura", registro.codigoTipoEntregaFatura));
                            cBD.Parameters.Add(new SqlParameter("@creditoRemanescente", registro.creditoRemanescente));
                            cBD.Parameters.Add(new SqlParameter("@linhaDigitavelCalculada", registro.linhaDigitavelCalculada));
                            etapa = "03-" + i.ToString() + "-d";
                            // The number of affected rows is not read; the method relies on the
                            // earlier lookup to know whether the statement created or changed a
                            // row.
                            cBD.ExecuteNonQuery();
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-e";
                            // i advances only after the write has run and the command has been
                            // disposed, so a failure keeps the index of the failing record in
                            // etapa.
                            i++;
                        }
                        etapa = "04";
                        // The count is the number of records written in this block; for instance
                        // three D01 records produce "Registro D01 importado com sucesso! [3 qte
                        // reg.]".
                        gravarLog(1, "Registro D01 importado com sucesso! [" + i.ToString() + " qte reg.]", 2);
                    }
                    else
                    {
                        etapa = "05";
                        // With an empty list the block writes this line, issues no SQL, and the
                        // method continues with the D02 block.
                        gravarLog(1, "Nenhum registro D01 para gravar!", 2);
                    }

                    //Registro D02
                    tipoRegistro = "D02";
                    // tipoRegistro and etapa are reset before the list is touched, so a failure
                    // while reading the D02 list is reported as "D02 | 01" rather than with a step
                    // left over from D01.
                    etapa = "01";
                    if (gradeRetorno.d02.Count > 0)
                    {
                        List<RegistroD02> listaD02 = gradeRetorno.d02;
                        i = 0;
                        etapa = "02";
                        gravarLog(1, "Gravando dados de recebimento de Grade de leitura - D02", 2);
                        foreach (RegistroD02 registroRecebido in listaD02)
                        {
                            RegistroD02 registro = validarRegistroD02(registroRecebido);
                            etapa = "03-" + i.ToString();
                            blnExiste_TA = false;
                            // The D02 key is the four grade columns plus cliCodigo and codigo, so
                            // one client can hold several D02 rows in the same grade, one per
                            // codigo value.
                            cSQL = "SELECT COUNT(*) vConta FROM GradeLeit_D02 WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND cliCodigo      = @cliCodigo      AND codigo         = @codigo";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            cBD.Parameters.Add(new SqlParameter("@codigo", registro.codigo));
                            rdBD = cBD.ExecuteReader();
                            if (rdBD.HasRows)
                            {
                                blnReaderAberto = true;
                                if (rdBD.Read())
                                {
                                    if (int.Parse(rdBD["vConta"].ToString().Trim()) > 0) blnExiste_TA = true;
                                }
                            }
                            // In this block etapa moves to "-a" before the reader is closed,
                            // whereas the D01 block sets it after closing; a close failure
                            // therefore reports "-a" here and the bare "03-i" there.
                            etapa = "03-" + i.ToString() + "-a";
                            cBD.Dispose();
                            rdBD.Dispose();
                            rdBD.Close();
                            blnReaderAberto = false;

                            // The UPDATE rewrites only the five value columns tipo,
                            // valorCalculado, descricaoServico, stringEspecial and
                            // valorRemanescenteDesconto; the key columns stay as they were.
                            if (!blnExiste_TA)
                                cSQL = "INSERT INTO GradeLeit_D02(Grade, Data_ref, Cod_gradeMista, Indice, cliCodigo, codigo, tipo, valorCalculado, descricaoServico, stringEspecial, valorRemanescenteDesconto) VALUES(@Grade,@Data_ref,@Cod_gradeMista,@Indice,@cliCodigo,@codigo,@tipo,@valorCalculado,@descricaoServico,@stringEspecial,@valorRemanescenteDesconto)";
                            else
                                cSQL = "UPDATE GradeLeit_D02 SET tipo                         = @tipo,                        valorCalculado               = @valorCalculado,              descricaoServico             = @descricaoServico,            stringEspecial               = @stringEspecial,              valorRemanescenteDesconto    = @valorRemanescenteDesconto    WHERE Grade = @Grade AND Data_ref = @Data_ref AND Cod_gradeMista = @Cod_gradeMista AND Indice = @Indice AND cliCodigo = @cliCodigo AND codigo = @codigo";

                            etapa = "03-" + i.ToString() + "-b";
                            // All six key parameters are bound first, with the same values the
                            // lookup used, followed by the five value parameters that both
                            // statements need.
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            cBD.Parameters.Add(new SqlParameter("@codigo", registro.codigo));
                            cBD.Parameters.Add(new SqlParameter("@tipo", registro.tipo));
                            cBD.Parameters.Add(new SqlParameter("@valorCalculado", registro.valorCalculado));
                            cBD.Parameters.Add(new SqlParameter("@descricaoServico", registro.descricaoServico));
                            cBD.Parameters.Add(new SqlParameter("@stringEspecial", registro.stringEspecial));
                            cBD.Parameters.Add(new SqlParameter("@valorRemanescenteDesconto", registro.valorRemanescenteDesconto));
                            // Here "-c" marks the moment just before execution, whereas in D01 it
                            // marks the end of the command build; the letters are read per block.
                            etapa = "03-" + i.ToString() + "-c";
                            cBD.ExecuteNonQuery();
                            etapa = "03-" + i.ToString() + "-d";
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-e";
                            i++;
                        }
                        etapa = "04";
                        gravarLog(1, "Registro D02 importado com sucesso! [" + i.ToString() + " qte reg.]", 2);
                    }
                    else
                    {
                        etapa = "05";
                        gravarLog(1, "Nenhum registro D02 para gravar!", 2);
                    }

                    //Registro D03
                    tipoRegistro = "D03";
                    etapa = "01";
                    if (gradeRetorno.d03.Count > 0)
                    {
                        List<RegistroD03> listaD03 = gradeRetorno.d03;
                        etapa = "02";
                        i = 0;
                        gravarLog(1, "Gravando dados de recebimento de Grade de leitura - D03", 2);
                        foreach (RegistroD03 registroRecebido in listaD03)
                        {
                            // validarRegistroD03 supplies the record whose address, category and
                            // document fields are written below.
                            RegistroD03 registro = validarRegistroD03(registroRecebido);
                            etapa = "03-" + i.ToString();
                            blnExiste_TA = false;
                            // The D03 key is the four grade columns plus cliCodigo only, so there
                            // is at most one row per client in a grade. If a list holds two
                            // records for the same client, the second finds the row the first
                            // inserted and overwrites it through the UPDATE.
                            cSQL = "SELECT COUNT(*) vConta FROM GradeLeit_D03 WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND cliCodigo      = @cliCodigo";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            rdBD = cBD.ExecuteReader();
                            if (rdBD.HasRows)
                            {
                                blnReaderAberto = true;
                                if (rdBD.Read())
                                {
                                    if (int.Parse(rdBD["vConta"].ToString().Trim()) > 0) blnExiste_TA = true;
                                }
                            }
                            etapa = "03-" + i.ToString() + "-a";
                            cBD.Dispose();
                            rdBD.Dispose();
                            rdBD.Close();
                            blnReaderAberto = false;

                            // The INSERT names thirty-nine columns and the UPDATE sets
                            // thirty-four; the five not set by the UPDATE are the key columns used
                            // in its WHERE clause.
                            if (!blnExiste_TA)
                                cSQL = "INSERT INTO GradeLeit_D03(Grade, Data_ref, Cod_gradeMista, Indice, cliCodigo, numeroMoradores, rua, numero, complemento, bairro, nome, numeroSerieHidrometro, economiaCategoria01, economiaCategoria02, economiaCategoria03, economiaCategoria04, economiaCategoria05, observacao, telefone01, telefone02, tipoCategoria01, subCategoria01, tipoCategoria02, subCategoria02, tipoCategoria03, subCategoria03, tipoCategoria04, subCategoria04, tipoCategoria05, subCategoria05, ruaCodigo, baiCodigo, documento, subQuadranteRota, unidadeSequencia, rg, cpf, cnpj, localizacaoHidrometro )VALUES(@Grade, @Data_ref, @Cod_gradeMista, @Indice, @cliCodigo, @numeroMoradores, @rua, @numero, @complemento, @bairro, @nome, @numeroSerieHidrometro, @economiaCategoria01, @economiaCategoria02, @economiaCategoria03, @economiaCategoria04, @economiaCategoria05, @observacao, @telefone01, @telefone02, @tipoCategoria01, @subCategoria01, @tipoCategoria02, @subCategoria02, @tipoCategoria03, @subCategoria03, @tipoCategoria04, @subCategoria04, @tipoCategoria05, @subCategoria05, @ruaCodigo, @baiCodigo, @documento, @subQuadranteRota, @unidadeSequencia, @rg, @cpf, @cnpj, @localizacaoHidrometro )";
                            else
                                cSQL = "UPDATE GradeLeit_D03 SET numeroMoradores       = @numeroMoradores, rua                   = @rua, numero                = @numero, complemento           = @complemento, bairro                = @bairro, nome                  = @nome, numeroSerieHidrometro = @numeroSerieHidrometro, economiaCategoria01   = @economiaCategoria01, economiaCategoria02   = @economiaCategoria02, economiaCategoria03   = @economiaCategoria03, economiaCategoria04   = @economiaCategoria04, economiaCategoria05   = @economiaCategoria05, observacao            = @observacao, telefone01            = @telefone01, telefone02            = @telefone02, tipoCategoria01       = @tipoCategoria01, subCategoria01        = @subCategoria01, tipoCategoria02       = @tipoCategoria02, subCategoria02        = @subCategoria02, tipoCategoria03       = @tipoCategoria03, subCategoria03        = @subCategoria03, tipoCategoria04       = @tipoCategoria04, subCategoria04        = @subCategoria04, tipoCategoria05       = @tipoCategoria05, subCategoria05        = @subCategoria05, ruaCodigo             = @ruaCodigo, baiCodigo             = @baiCodigo, documento             = @documento, subQuadranteRota      = @subQuadranteRota, unidadeSequencia      = @unidadeSequencia, rg                    = @rg, cpf                   = @cpf, cnpj                  = @cnpj, localizacaoHidrometro = @localizacaoHidrometro WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND cliCodigo      = @cliCodigo ";

                            etapa = "03-" + i.ToString() + "-b";
                            // The parameter names bound below must match the placeholders of
                            // whichever statement was chosen; both statements use the same names,
                            // so one binding list serves either.
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            cBD.Parameters.Add(new SqlParameter("@numeroMoradores", registro.numeroMoradores));
                            cBD.Parameters.Add(new SqlParameter("@rua", registro.rua));
                            cBD.Parameters.Add(new SqlParameter("@numero", registro.numero));
                            cBD.Parameters.Add(new SqlParameter("@complemento", registro.complemento));
                            cBD.Parameters.Add(new SqlParameter("@bairro", registro.bairro));
                            cBD.Parameters.Add(new SqlParameter("@nome", registro.nome));
                            cBD.Parameters.Add(new SqlParameter("@numeroSerieHidrometro", registro.numeroSerieHidrometro));
                            cBD.Parameters.Add(new SqlParameter("@economiaCategoria01", registro.economiaCategoria01));
                            cBD.Parameters.Add(new SqlParameter("@economiaCategoria02", registro.economiaCategoria02));
                            cBD.Parameters.Add(new SqlParameter("@economiaCategoria03", registro.economiaCategoria03));
                            cBD.Parameters.Add(new SqlParameter("@economiaCategoria04", registro.economiaCategoria04));
                            cBD.Parameters.Add(new SqlParameter("@economiaCategoria05", registro.economiaCategoria05));
                            cBD.Parameters.Add(new SqlParameter("@observacao", registro.observacao));
                            cBD.Parameters.Add(new SqlParameter("@telefone01", registro.telefone01));
                            cBD.Parameters.Add(new SqlParameter("@telefone02", registro.telefone02));
                            cBD.Parameters.Add(new SqlParameter("@tipoCategoria01", registro.tipoCategoria01));
                            cBD.Parameters.Add(new SqlParameter("@subCategoria01", registro.subCategoria01));
                            cBD.Parameters.Add(new SqlParameter("@tipoCategoria02", registro.tipoCategoria02));
                            cBD.Parameters.Add(new SqlParameter("@subCategoria02", registro.subCategoria02));
                            cBD.Parameters.Add(new SqlParameter("@tipoCategoria03", registro.tipoCategoria03));
                            cBD.Parameters.Add(new SqlParameter("@subCategoria03", registro.subCategoria03));
                            cBD.Parameters.Add(new SqlParameter("@tipoCategoria04", registro.tipoCategoria04));
                            cBD.Parameters.Add(new SqlParameter("@subCategoria04", registro.subCategoria04));
                            cBD.Parameters.Add(new SqlParameter("@tipoCategoria05", registro.tipoCategoria05));
                            cBD.Parameters.Add(new SqlParameter("@subCategoria05", registro.subCategoria05));
                            cBD.Parameters.Add(new SqlParameter("@ruaCodigo", registro.ruaCodigo));
                            cBD.Parameters.Add(new SqlParameter("@baiCodigo", registro.baiCodigo));
                            cBD.Parameters.Add(new SqlParameter("@documento", registro.documento));
                            cBD.Parameters.Add(new SqlParameter("@subQuadranteRota", registro.subQuadranteRota));
                            cBD.Parameters.Add(new SqlParameter("@unidadeSequencia", registro.unidadeSequencia));
                            cBD.Parameters.Add(new SqlParameter("@rg", registro.rg));
                            cBD.Parameters.Add(new SqlParameter("@cpf", registro.cpf));
                            cBD.Parameters.Add(new SqlParameter("@cnpj", registro.cnpj));
                            cBD.Parameters.Add(new SqlParameter("@localizacaoHidrometro", registro.localizacaoHidrometro));
                            etapa = "03-" + i.ToString() + "-c";
                            // Values are passed as parameters, so text fields such as observacao
                            // or nome reach the table as data whatever characters they contain.
                            cBD.ExecuteNonQuery();
                            etapa = "03-" + i.ToString() + "-d";
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-e";
                            i++;
                        }
                        etapa = "04";
                        gravarLog(1, "Registro D03 importado com sucesso! [" + i.ToString() + " qte reg.]", 2);
                    }
                    else
                    {
                        etapa = "05";
                        gravarLog(1, "Nenhum registro D03 para gravar!", 2);
                    }

                    //Registro D08 (dados Pix)
                    tipoRegistro = "D08";
                    etapa = "01";
                    if (gradeRetorno.d08.Count > 0)
                    {
                        List<RegistroD08> listaD08 = gradeRetorno.d08;
                        etapa = "02";
                        i = 0;
                        gravarLog(1, "Gravando dados Pix - D08", 2);
                        foreach (RegistroD08 registroRecebido in listaD08)
                        {
                            // validarRegistroD08 returns the record whose codigoCliente, txid,
                            // tipopix and qrcode are written below.
                            RegistroD08 registro = validarRegistroD08(registroRecebido);
                            etapa = "03-" + i.ToString();
                            blnExiste_TA = false;
                            // Unlike the other blocks, the D08 lookup selects a constant from at
                            // most one row and keys only on grade, data_ref and clicodigo, without
                            // Cod_gradeMista or Indice.
                            cSQL = "select top 1 1 vdados from gradeleit_D08 where grade       = @grade and data_ref    = @data_ref and clicodigo   = @clicodigo ";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@clicodigo", registro.codigoCliente));
                            // ExecuteScalar returns the first column of the first row, or null
                            // when the query yields no rows, so a non-null result means a matching
                            // row already exists.
                            blnExiste_TA = cBD.ExecuteScalar() != null;
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-a";
                            // No reader is opened in this block, so the flag only stays false;
                            // nothing here needs closing before the write.
                            blnReaderAberto = false;

                            // The UPDATE assigns Grade, Data_ref and cliCodigo the same values
                            // used in its WHERE clause, so the key of the row does not change and
                            // only txid, tipopix and qrcode take new values.
                            if (!blnExiste_TA)
                                cSQL = "INSERT INTO GradeLeit_D08(Grade, Data_ref, cliCodigo, txid,tipopix,qrcode )VALUES(@Grade, @Data_ref, @cliCodigo, @txid, @tipopix, @qrcode )";
                            else
                                cSQL = "update GradeLeit_D08 set Grade      =@grade, Data_ref   =@data_ref, cliCodigo  =@clicodigo, txid       =@txid, tipopix    =@tipopix, qrcode     =@qrcode where Grade     =@grade      and Data_ref   =@data_ref   and cliCodigo  =@clicodigo  ";

                            etapa = "03-" + i.ToString() + "-b";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@txid", registro.txid));
                            cBD.Parameters.Add(new SqlParameter("@tipopix", registro.tipopix));
                            cBD.Parameters.Add(new SqlParameter("@qrcode", registro.qrcode));
                            // codigoCliente feeds both the cliCodigo column of the INSERT and the
                            // key of the UPDATE, so both statements identify the client the same
                            // way the lookup did.
                            cBD.Parameters.Add(new SqlParameter("@clicodigo", registro.codigoCliente));
                            etapa = "03-" + i.ToString() + "-d";
                            cBD.ExecuteNonQuery();
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-e";
                            i++;
                        }
                        etapa = "04";
                        gravarLog(1, "Registro D08 importado com sucesso! [" + i.ToString() + " qte reg.]", 2);
                    }
                    else
                    {
                        etapa = "05";
                        gravarLog(1, "Nenhum registro D08 para gravar!", 2);
                    }

                    //Registro D10
                    tipoRegistro = "D10";
                    etapa = "01";
                    if (gradeRetorno.d10.Count > 0)
                    {
                        List<RegistroD10> listaD10 = gradeRetorno.d10;
                        etapa = "02";
                        i = 0;
                        gravarLog(1, "Gravando dados de recebimento de Grade de leitura - D10", 2);
                        foreach (RegistroD10 registroRecebido in listaD10)
                        {
                            // validarRegistroD10 supplies the record; its dataHoraOperacao text is
                            // parsed into a DateTime further down before being bound.
                            RegistroD10 registro = validarRegistroD10(registroRecebido);
                            etapa = "03-" + i.ToString();
                            blnExiste_TA = false;
                            // The D10 key spans eight columns: the four grade columns plus
                            // cliCodigo, leiCodigo, tipoOperacao and linha.
                            cSQL = "SELECT COUNT(*) vConta FROM GradeLeit_D10 WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND cliCodigo      = @cliCodigo      AND leiCodigo      = @leiCodigo      AND tipoOperacao   = @tipoOperacao   AND linha          = @linha";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            // A null or blank client code is bound as "0". The write command
                            // repeats the same substitution, so lookup and write use one key; for
                            // example a null cliCodigo is looked up and stored as "0".
                            if (registro.cliCodigo != null && registro.cliCodigo.Trim().Length > 0)
                                cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            else
                                cBD.Parameters.Add(new SqlParameter("@cliCodigo", "0"));
                            cBD.Parameters.Add(new SqlParameter("@leiCodigo", registro.leiCodigo));
                            cBD.Parameters.Add(new SqlParameter("@tipoOperacao", registro.tipoOperacao));
                            cBD.Parameters.Add(new SqlParameter("@linha", registro.linha));
                            rdBD = cBD.ExecuteReader();
                            if (rdBD.HasRows)
                            {
                                blnReaderAberto = true;
                                if (rdBD.Read())
                                {
                                    if (int.Parse(rdBD["vConta"].ToString().Trim()) > 0) blnExiste_TA = true;
                                }
                            }
                            etapa = "03-" + i.ToString() + "-a";
                            cBD.Dispose();
                            rdBD.Dispose();
                            rdBD.Close();
                            blnReaderAberto = false;

                            if (!blnExiste_TA)
                                cSQL = "INSERT INTO GradeLeit_D10(Grade, Data_ref, Cod_gradeMista, Indice, cliCodigo, leiCodigo, tipoOperacao, dataHoraOperacao, leitura, ocorrencia, valorTotal, consumoReal, consumoFaturado, consumoAlterado, tempoProcessamentoImpressao, versaoDesktop, versaoColetor, prefixo, linha )VALUES(@Grade, @Data_ref, @Cod_gradeMista, @Indice, @cliCodigo, @leiCodigo, @tipoOperacao, @dataHoraOperacao, @leitura, @ocorrencia, @valorTotal, @consumoReal, @consumoFaturado, @consumoAlterado, @tempoProcessamentoImpressao, @versaoDesktop, @versaoColetor, @prefixo, @linha )";
                            else
                                cSQL = "UPDATE GradeLeit_D10 SET dataHoraOperacao            = @dataHoraOperacao, leitura                     = @leitura, ocorrencia                  = @ocorrencia, valorTotal                  = @valorTotal, consumoReal                 = @consumoReal, consumoFaturado             = @consumoFaturado, consumoAlterado             = @consumoAlterado, tempoProcessamentoImpressao = @tempoProcessamentoImpressao, versaoDesktop               = @versaoDesktop, versaoColetor               = @versaoColetor, prefixo                     = @prefixo WHERE Grade          = @Grade          AND Data_ref       = @Data_ref       AND Cod_gradeMista = @Cod_gradeMista AND Indice         = @Indice         AND cliCodigo      = @cliCodigo      AND leiCodigo      = @leiCodigo      AND tipoOperacao   = @tipoOperacao   AND linha          = @linha ";

                            etapa = "03-" + i.ToString() + "-b";
                            cBD = new SqlCommand(cSQL, cConexao.conexaoSQL);
                            cBD.Parameters.Add(new SqlParameter("@Grade", gradeLeit.Grade));
                            cBD.Parameters.Add(new SqlParameter("@Data_ref", gradeLeit.Data_ref));
                            cBD.Parameters.Add(new SqlParameter("@Cod_gradeMista", gradeLeit.Cod_gradeMista));
                            cBD.Parameters.Add(new SqlParameter("@Indice", gradeLeit.Indice));
                            if (registro.cliCodigo != null && registro.cliCodigo.Trim().Length > 0)
                                cBD.Parameters.Add(new SqlParameter("@cliCodigo", registro.cliCodigo));
                            else
                                cBD.Parameters.Add(new SqlParameter("@cliCodigo", "0"));
                            cBD.Parameters.Add(new SqlParameter("@leiCodigo", registro.leiCodigo));
                            cBD.Parameters.Add(new SqlParameter("@tipoOperacao", registro.tipoOperacao));

                            //Data e hora da operação: aceita "dd/MM/yyyyHH:mm:ss", "dd/MM/yyyy HH:mm:ss", ano com 2 digitos ou somente a data
                            DateTime dataHoraOperacao;
                            // The text length picks the format: more than ten characters means a
                            // time part is present, ten or fewer means a date alone. A text longer
                            // than ten characters whose parse fails in both branches throws, and
                            // the catch reports it under "D10 | 03-i-b".
                            if (registro.dataHoraOperacao.Trim().Length > 10)
                            {
                                try
                                {
                                    // Eighteen characters means date and time are joined without a
                                    // separator, as in "05/03/202414:30:00"; a space is inserted
                                    // at position 10 so it matches the "dd/MM/yyyy HH:mm:ss"
                                    // pattern.
                                    if (registro.dataHoraOperacao.Trim().Length == 18)
                                    {
                                        string dataHoraFormatada = registro.dataHoraOperacao.Trim().Substring(0, 10) + " " + registro.dataHoraOperacao.Trim().Substring(10, 8);
                                        dataHoraOperacao = DateTime.ParseExact(dataHoraFormatada, "dd/MM/yyyy HH:mm:ss", minhaCultura);
                                    }
                                    else
                                        dataHoraOperacao = DateTime.ParseExact(registro.dataHoraOperacao, "dd/MM/yyyy HH:mm:ss", minhaCultura);
                                }
                                catch
                                {
                                    // When the four-digit-year parse throws, the same split or
                                    // untrimmed text is parsed again with a two-digit year, which
                                    // accepts a text such as "05/03/24 14:30:00".
                                    if (registro.dataHoraOperacao.Trim().Length == 18)
                                    {
                                        string dataHoraFormatada = registro.dataHoraOperacao.Trim().Substring(0, 10) + " " + registro.dataHoraOperacao.Trim().Substring(10, 8);
                                        dataHoraOperacao = DateTime.ParseExact(dataHoraFormatada, "dd/MM/yy HH:mm:ss", minhaCultura);
                                    }
                                    else
                                        dataHoraOperacao = DateTime.ParseExact(registro.dataHoraOperacao, "dd/MM/yy HH:mm:ss", minhaCultura);
                                }
                            }
                            else
                                dataHoraOperacao = DateTime.ParseExact(registro.dataHoraOperacao, "dd/MM/yyyy", minhaCultura);

                            // The parsed DateTime is bound rather than the raw text, so the column
                            // receives a typed date and time and not a string.
                            cBD.Parameters.Add(new SqlParameter("@dataHoraOperacao", dataHoraOperacao));
                            cBD.Parameters.Add(new SqlParameter("@leitura", registro.leitura));
                            cBD.Parameters.Add(new SqlParameter("@ocorrencia", registro.ocorrencia));
                            cBD.Parameters.Add(new SqlParameter("@valorTotal", registro.valorTotal));
                            cBD.Parameters.Add(new SqlParameter("@consumoReal", registro.consumoReal));
                            cBD.Parameters.Add(new SqlParameter("@consumoFaturado", registro.consumoFaturado));
                            cBD.Parameters.Add(new SqlParameter("@consumoAlterado", registro.consumoAlterado));
                            cBD.Parameters.Add(new SqlParameter("@tempoProcessamentoImpressao", registro.tempoProcessamentoImpressao));
                            cBD.Parameters.Add(new SqlParameter("@versaoDesktop", registro.versaoDesktop));
                            cBD.Parameters.Add(new SqlParameter("@versaoColetor", registro.versaoColetor));
                            cBD.Parameters.Add(new SqlParameter("@prefixo", registro.prefixo));
                            // linha is bound last even though it is a key column; the UPDATE uses
                            // it only in its WHERE clause, while the INSERT stores it.
                            cBD.Parameters.Add(new SqlParameter("@linha", registro.linha));
                            etapa = "03-" + i.ToString() + "-c";
                            // A failure on this statement is reported with the "-c" suffix of the
                            // current record, such as "D10 | 03-2-c" for the third record.
                            cBD.ExecuteNonQuery();
                            etapa = "03-" + i.ToString() + "-e";
                            cBD.Dispose();
                            etapa = "03-" + i.ToString() + "-e";
                            i++;
                        }
                        etapa = "04";
                        gravarLog(1, "Registro D10 importado com sucesso! [" + i.ToString() + " qte reg.]", 2);
                    }
                    else
                    {
                        etapa = "05";
                        gravarLog(1, "Nenhum registro D10 para gravar!", 2);
                    }

                    // Data_ref is read as year then month: "202403" is shown as "03/2024". It
                    // needs at least six characters; a shorter value throws
                    // ArgumentOutOfRangeException after all rows are written, and the method
                    // returns false.
                    gravarLog(1, "Dados da grade de leitura gravados com sucesso (Grade: " + gradeLeit.Grade.ToString() + ", Ref.: " + gradeLeit.Data_ref.Substring(4, 2) + "/" + gradeLeit.Data_ref.Substring(0, 4) + ")", 2);
                    // This is the only path returning true; it is reached after every block has
                    // run, whether each wrote rows or only logged an empty list.
                    return true;
                }
                // Reached only when conectar returned false; no block ran and nothing was logged
                // by this method.
                return false;
            }
            catch (Exception error)
            {
                // tipoRegistro holds the record type and etapa holds the step inside it, so the message
                // pinpoints where the failure happened. For example, "D02 | 03-4-b" means the
                // fifth D02 record failed after its existence check and before its write was
                // executed. "01" means the failure came before the list was examined.
                if (blnConectado)
                {
                    // The flag is true only when the exception struck between a lookup reader
                    // reporting rows and its close; in that case the current command is disposed
                    // before the error is logged.
                    if (blnReaderAberto) { cBD.Dispose(); blnReaderAberto = false; }
                    // The message carries the record type, the step code and the exception text,
                    // so the failing record can be found in the log without re-running the import.
                    gravarLog(0, "Erro ao gravar registro de Grade de leitura de recebimento[" + tipoRegistro + " | " + etapa + "]: " + error.Message, 2);
                }
                else
                    MessageBox.Show("Erro ao gravar registro de Grade de leitura de recebimento [" + tipoRegistro + " | " + etapa + "]:\n" + error.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Any exception gives false, including one raised by gravarLog inside the try, so
                // the caller cannot tell a failed connection from a failed record by the return
                // value alone.
                return false;
            }
            finally
            {
                // finally runs after either return, so the connection opened by conectar is
                // released on success and on error, and desconectar is called only when a
                // connection was actually opened.
                if (blnConectado) cConexao.desconectar();
            }
        }
    }
}
