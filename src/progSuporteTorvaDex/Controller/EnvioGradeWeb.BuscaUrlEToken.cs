/*
 * Reads one setting from the ControleTelas table and returns it trimmed, without a trailing slash.
 * Each call stores a new ConexaoBD in the shared cConexao field and connects it to cOrgao. It
 * disconnects in finally only if that connect succeeded. Operation 7 queries the fixed system
 * 'SysMGFContas' without logging, while other operations filter by formOrigem.sistema and log
 * start and end. Any exception yields an empty string.
 */
using System;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        /// <summary>
        /// Busca no banco de dados a URL de envio na tabela de ControleTelas.
        /// </summary>
        public string buscaURLEnvio(int operacao, int indice = 4)
        {
            string strRetorno = "";
            string strSQL = "";
            bool bAberto = false;
            bool bConectado = false;
            SqlCommand cmSQL = null;
            SqlDataReader drSQL = null;

            try
            {
                // Efetua a conexão com o servidor de banco de dados do cliente
                cConexao = new ConexaoBD();
                bConectado = cConexao.conectar(cOrgao);
                if (bConectado == true)
                {
                    // Both operacao == 7 checks must stay in step, because only the non-7 query
                    // text contains @sistema, which the parameter added below fills.
                    if (operacao == 7)
                        strSQL = "SELECT * FROM ControleTelas WHERE sistema = 'SysMGFContas' AND tela = 'WEBAPIINOVACAO' AND indice = " + indice.ToString();
                    else
                    {
                        gravarLog(1, "Buscando dados em parametrização do sistema(a)", operacao);
                        strSQL = "SELECT * FROM ControleTelas WHERE sistema = @sistema AND tela = 'WEBAPIINOVACAO' AND indice = " + indice.ToString();
                    }
                    cmSQL = new SqlCommand(strSQL, cConexao.conexaoSQL);
                    if (operacao != 7)
                        cmSQL.Parameters.AddWithValue("@sistema", formOrigem.sistema.Trim());
                    // Only the first matching row is read, so duplicate rows for the same sistema,
                    // tela and indice return whichever the server yields first.
                    drSQL = cmSQL.ExecuteReader();
                    if (drSQL.HasRows == true)
                    {
                        // bAberto marks the reader as open so that catch or finally disposes it if
                        // reading the value throws.
                        bAberto = true;
                        if (drSQL.Read() == true)
                        {
                            strRetorno = drSQL["valor"].ToString().Trim();
                            // A value such as "base/api/" becomes "base/api", so callers can
                            // append paths starting with a slash.
                            if (strRetorno.EndsWith("/"))
                                strRetorno = strRetorno.Substring(0, strRetorno.Length - 1);
                        }
                    }
                    drSQL.Dispose();
                    drSQL.Close();
                    cmSQL.Dispose(); 
                    // Clearing the flag stops finally from disposing the reader a second time
                    // after normal completion.
                    bAberto = false;
                    if (operacao != 7)
                        gravarLog(1, "Concluido busca de dados de parametrização do sistema(a)", operacao);
                }
            }
            catch (Exception ex)
            {
                // When the connection never opened there is no log target here, so the error is
                // shown to the user instead.
                if (bConectado == true)
                {
                    if (bAberto == true)
                    {
                        drSQL.Dispose();
                        drSQL.Close();
                        cmSQL.Dispose(); 
                        bAberto = false;
                    }
                    gravarLog(0, "Erro ao buscar dados de parametrização do sistema(a): " + ex.Message, operacao);
                }
                else
                    MessageBox.Show("Erro ao buscar dados de parametrização do sistema(a):\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Resetting keeps a value read before the failure from being returned.
                strRetorno = "";
            }
            finally
            {
                if (bConectado == true)
                {
                    if (bAberto == true)
                    {
                        drSQL.Dispose();
                        drSQL.Close();
                        cmSQL.Dispose(); 
                        bAberto = false;
                    }
                    cConexao.desconectar();
                }
            }
            return strRetorno;
        } // Fim buscaURLEnvio

        public string buscaTokenAPICadastrado(int operacao)
        {
            return "";
        } // Fim buscaTokenAPICadastrado
    } // fim classe
}
