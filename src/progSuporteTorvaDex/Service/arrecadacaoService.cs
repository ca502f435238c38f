/*
 * Records the outcome of an XML submission with two SQL writes on a connection supplied by the
 * caller: an audit row in auditoria and a status update on one histArrecadacao row. The
 * constructor only keeps the connection, Orgao and parameter objects, and both methods read the
 * operator, system and token values from them at call time. The connection must already be open
 * for ExecuteNonQuery to run. gravarLogProcesso reports a failure in a message box, while
 * gravaMensagemArrecadacao leaves the exception text in mensagemErro for its caller.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Service
{
    public class arrecadacaoService
    {
        private ConexaoBD conexaoBD;
        private Orgao cOrgao;
        private Parametros_XMLPrescomp cParametros;
        /// <summary>
        /// Holds the message of the last failed gravaMensagemArrecadacao call; a later success does
        /// not reset it.
        /// </summary>
        public string mensagemErro;

                      
        
        public arrecadacaoService(ConexaoBD conexaoBD, Orgao cOrgao, Parametros_XMLPrescomp cParametros)
        {
            this.conexaoBD = conexaoBD;
            this.cOrgao = cOrgao;
            this.cParametros = cParametros;
            mensagemErro = "";
        }

        /// <summary>
        /// Writes an audit row with operation 485 for form FrmEnviarXMLPrescomp. vTipo 1 also
        /// stores the trimmed tokenTorvaDex in AltCad_Novo. Any other vTipo leaves the VALUES clause
        /// off and the insert fails into the catch. Failures are shown to the user and return
        /// false.
        /// </summary>
        public bool gravarLogProcesso(string log, int vTipo = 0)
        {
            var sql = "";
            try
            {
                // Single quotes become spaces before storage, so "it's done" is saved as "it s
                // done"; the text itself still goes in through a parameter.
                log = log.Replace("'", " ");
                log = "$XML_PRESCOMP - " + log;

                sql = "INSERT INTO auditoria (Cod_Ligacao, Operacao, AltCad_CampoModif, AltCad_Antigo, AltCad_Novo, Data_operacao, Auditoria, Valor, SujeitoCobr, Id_operador, Sistema, NomeForm) ";
                // Only vTipo 0 and 1 complete the statement, and they differ only in whether
                // AltCad_Novo gets the token or an empty string.
                switch (vTipo)
                {
                    case 0:
                        sql = sql +
                              "VALUES (0, 485, '', '', '', GetDate(), @Auditoria" +
                              ", 0, 'N', @Id_operador" +
                              ", @Sistema, 'FrmEnviarXMLPrescomp')";
                        break;
                    case 1:
                        sql = sql +
                              "VALUES (0, 485, '', '', @AltCad_Novo, GetDate(), @Auditoria" +
                              ", 0, 'N', @Id_operador" +
                              ", @Sistema, 'FrmEnviarXMLPrescomp')";
                        break;

                }
            
                var consulta = new SqlCommand(sql, conexaoBD.conexaoSQL);
                consulta.Parameters.AddWithValue("@Auditoria", log.Trim());
                consulta.Parameters.AddWithValue("@Id_operador", cOrgao.OperadorSys.Trim());
                consulta.Parameters.AddWithValue("@Sistema", cParametros.Sistema.Trim());
                // Added only for vTipo 1, the one SQL text that references @AltCad_Novo.
                if (vTipo == 1)
                    consulta.Parameters.AddWithValue("@AltCad_Novo", cParametros.tokenTorvaDex.Trim());
                consulta.ExecuteNonQuery();
                consulta.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao gravar auditoria!\n" + ex.Message, "Controle de Dados",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public bool gravaMensagemArrecadacao(Response_XMLPrescomp resposta, int indice)
        {

            try
            {
                var sql = "";
                SqlCommand consulta;
                // A null message throws here, and the method returns false through the catch.
                var mensagem = resposta.message.Replace("'", " ");

                // codigo and indice are written into the SQL as number text, situacao is set to
                // 'E', and only the message and the sent XML go through parameters. An Indice with
                // no matching row updates nothing and still returns true.
                sql = "UPDATE histArrecadacao SET situacao = 'E', " +
                      "codigoMensagem = " + resposta.codigo.ToString() + ", " +
                      "mensagem = @mensagem, " +
                      "dtEnvio = getdate(), " +
                      "xmlEnvio = @xmlEnvio " +
                      "WHERE Indice = " + indice.ToString();

                consulta = new SqlCommand(sql, conexaoBD.conexaoSQL);
                consulta.Parameters.AddWithValue("@mensagem", mensagem.Trim());
                consulta.Parameters.AddWithValue("@xmlEnvio", resposta.xmlEnvio.Trim());
                consulta.ExecuteNonQuery();
                consulta.Dispose();
                return true;
            }
            catch (Exception ex)
            {

                mensagemErro = ex.Message;
                return false;
            }

        }
    }
}
