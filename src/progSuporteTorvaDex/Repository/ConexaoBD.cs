using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using progSuporteTorvaDex.Model;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Repository
{
    /// <summary>
    /// Holds one SqlConnection, pointed at the accounts or requests database depending on which
    /// connect method ran last; each connect replaces it.
    /// </summary>
    public class ConexaoBD : IDisposable
    {
        private Orgao cOrgao = new Orgao();

        /// <summary>
        /// This is public and replaced on every connect, so a reference a caller kept from before a
        /// reconnect points to a disposed connection.
        /// </summary>
        public SqlConnection conexaoSQL = new SqlConnection();
        private int nuTentativaReconexao = 0;
        private bool disposedValue = false;

        public ConexaoBD() { }

        /// <summary>
        /// Cria o repositorio ja conectado na Base de Dados de Contas.
        /// </summary>
        public ConexaoBD(Orgao cOrgao)
        {
            conectar(cOrgao);
        }

        /// <summary>
        /// Seleciona a Base de Dados de Contas
        /// </summary>
        /// <returns>Última ação realizada</returns>
        public bool conectar(Orgao cOrgao)
        {
            Boolean lbRetorno = false;
            String lsMensagem = "";
            this.cOrgao = cOrgao;

            //conectar com o banco de dados
            nuTentativaReconexao = 0;
            // Up to 20 attempts. After the nth failure it waits 6·n seconds, so 20 failures block
            // the calling thread for 6×(1+…+20) = 1260 s (21 minutes), including 120 s after the
            // last one before the error box.
            while (nuTentativaReconexao < 20) //tenta conectar 20 vezes
            {
                try
                {
                    if (conexaoSQL.State == System.Data.ConnectionState.Open)
                        desconectar();

                    // A new connection object is built each attempt, so the rebuilt connection
                    // string is set on one that has never been opened.
                    conexaoSQL.Dispose();
                    conexaoSQL = new SqlConnection();
                    // The tcp: prefix forces TCP to the server, and MultipleActiveResultSets lets
                    // readers stay open while other commands run on this same connection.
                    string cnnStr = "User ID=" +cOrgao.UID_Conn
                                + "; Password=" + cOrgao.PWD_Conn
                                + "; Initial Catalog=" + cOrgao.BDContas
                                + "; server=tcp:" + cOrgao.NomeServidor
                                + "; MultipleActiveResultSets=True;";
                    conexaoSQL.ConnectionString = cnnStr;
                    conexaoSQL.Open();

                    lbRetorno = true;

                }
                catch (Exception e)
                {
                    lsMensagem = e.Message;
                    // Logging failures are swallowed so they cannot end the retry loop early.
                    try {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de contas: " + e.Message, "conectarRequerim()", 1, null);
                    }
                    catch (Exception) { };
                }

                if (lbRetorno == false)
                {
                    nuTentativaReconexao++;
                    //espera um tempo
                    Thread.Sleep((6 * 1000) * nuTentativaReconexao);
                }
                else
                {
                    nuTentativaReconexao = 20; //sai do loop
                }
            } //while tenta conectar 20 vezes


            // Only the message from the last failed attempt is shown.
            if (lbRetorno == false)
            {
                MessageBox.Show("Erro ao conectar no banco de dados!\n" + lsMensagem, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Seleciona a Base de Dados de Requerimentos
        /// </summary>
        /// <returns>Última ação realizada</returns>
        public bool conectarRequerim(Orgao cOrgao)
        {
            Boolean lbRetorno = false;
            String lsMensagem = "";
            this.cOrgao = cOrgao;

            //conectar com o banco de dados
            nuTentativaReconexao = 0;
            while (nuTentativaReconexao < 20) //tenta conectar 20 vezes
            {
                try
                {
                    if (conexaoSQL.State == System.Data.ConnectionState.Open)
                        desconectar();

                    conexaoSQL.Dispose();
                    conexaoSQL = new SqlConnection();
                    // This matches conectar except for the requests database and no tcp: prefix on
                    // the server name.
                    string cnnStr = "User ID=" + cOrgao.UID_Conn
                                + "; Password=" + cOrgao.PWD_Conn
                                + "; Initial Catalog=" + cOrgao.BDRequerim
                                + "; Data Source=" + cOrgao.NomeServidor
                                + "; MultipleActiveResultSets=True;";
                    conexaoSQL.ConnectionString = cnnStr;
                    conexaoSQL.Open();

                    lbRetorno = true;

                }
                catch (Exception e)
                {
                    lsMensagem = e.Message;
                    try
                    {
                        Program.log_ProgSuporteTorvaDex.subGravaLOG("falha ao conectar na base de requerimentos: " + e.Message, "conectarRequerim()", 1, null);
                    }
                    catch (Exception) { };
                }

                if (lbRetorno == false)
                {
                    nuTentativaReconexao++;
                    //espera um tempo
                    Thread.Sleep((6 * 1000) * nuTentativaReconexao);
                }
                else
                {
                    nuTentativaReconexao = 20; //sai do loop
                }
            } //while tenta conectar 20 vezes


            if (lbRetorno == false)
            {
                MessageBox.Show("Erro ao conectar no banco de dados!\n" + lsMensagem, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Desconecta a Base de Dados
        /// </summary>
        /// <returns>Última ação realizada</returns>
        public bool desconectar()
        {
        
            try
            {
                // Only an open connection is closed; an already closed one still returns true.
                if (conexaoSQL.State == System.Data.ConnectionState.Open)
                    conexaoSQL.Close();

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Erro ao desconectar no banco de dados!\n" + e.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }


        /// <summary>
        /// Retorna um valor como resultado da execução do SQL que foi passado 
        /// </summary>
        /// <param name="strSQL">String com o SQL a executar</param>
        /// <param name="strPadrao">Se o script de conexão retornar Null, retorna este parametro(Opcional)</param>
        /// <returns>O campo que foi retornado pelo select do sql.</returns>
        public string funBDRetornaValor(string strSQL, string strPadrao = "")
        {
            // The default is returned when no row comes back or when the first column is DB null;
            // a failing query raises its error to the caller.
            string lsRetorno = strPadrao;
            try
            {

                SqlCommand cmd = new SqlCommand(strSQL, conexaoSQL);
                // 0 means no time limit, so the call waits as long as the query runs.
                cmd.CommandTimeout = 0;
                SqlDataReader strRead = cmd.ExecuteReader();
                if (strRead.HasRows == true)
                {
                    // Only the first column of the first row is read; further rows and columns are
                    // ignored.
                    strRead.Read();

                    if (strRead[0] is DBNull)
                        lsRetorno = strPadrao;
                    else
                        lsRetorno = strRead[0].ToString();

                }
                strRead.Close();
                strRead.Dispose();
                cmd.Dispose();

            }
            catch (Exception e)
            {
                throw e; //joga o erro para ser tratado na função anterior
            }
            return lsRetorno;
        }


        /// <summary>
        /// Retorna um dataset como resultado da execução do SQL que foi passado
        /// </summary>
        /// <param name="strSQL">SQL de execução</param>
        /// <returns>Retorna um DataSet com o resultado da análise do SQL</returns>
        public DataSet funBDRetornaDataSet(string strSQL)
        {

            // Errors go on to the caller, so a DataSet is returned only when it was filled in full.
            DataSet dtsRetorno = new DataSet();

            try
            {
                try
                {
                    SqlCommand cmd = new SqlCommand(strSQL, conexaoSQL);
                    cmd.CommandTimeout = 0;
                    SqlDataAdapter dtaRetorno = new SqlDataAdapter(cmd);
                    dtaRetorno.Fill(dtsRetorno);

                    cmd.Dispose();
                    dtaRetorno.Dispose();

                }
                catch (Exception e2)
                {
                    throw e2;
                }
            }
            finally
            {

            }
            return dtsRetorno;

        }


        /// <summary>
        /// Retorna um datareader como resultado da execução do SQL que foi passado
        /// </summary>
        /// <param name="strSQL">SQL de execução</param>
        /// <returns>Retorna um SqlDataReader com o resultado da análise do SQL</returns>
        public SqlDataReader funBDRetornaDataReader(string strSQL)
        {

            SqlDataReader dtrRetorno;

            try
            {
                try
                {
                    SqlCommand cmd = new SqlCommand(strSQL, conexaoSQL);
                    // 6 × 60 = 360 seconds before the command times out.
                    cmd.CommandTimeout = 6 * 60;
                    // The open reader goes to the caller, who must close it; errors propagate.
                    dtrRetorno = cmd.ExecuteReader();
                    cmd.Dispose();
                }
                catch (Exception e2)
                {
                    throw e2;
                }
            }
            finally
            {

            }
            return dtrRetorno;

        }



        /// <summary>
        /// Executa do Comando SQL passado no banco de dados
        /// </summary>
        /// <param name="strSQL">SQL a excetuar</param>
        public void subBDExecutar(string strSQL)
        {
            try
            {
                SqlCommand cmd = new SqlCommand(strSQL, conexaoSQL);
                cmd.CommandTimeout = 0; //indefinido
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                throw e; //joga o erro para ser tratado na função anterior
            }
        }


        /// <summary>
        /// Builds "ProgSuporteTorvaDex &lt;IPv4&gt; (&lt;host name&gt;)". With several IPv4
        /// addresses the last one listed wins; with none the IP part is empty.
        /// </summary>
        private String get_applicationName()
        {
            //onde application vai ser a maquina na qual se esta logando 
            String application = "ProgSuporteTorvaDex";
            System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            string ipUsuario = "";
            foreach (System.Net.IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ipUsuario = ip.ToString();
                }
            }

            application += " " + ipUsuario + ""; //pega ip
            application += " (" + System.Net.Dns.GetHostName() + ")"; //pega nome da máquina

            return application;
        }
                

        /// <summary>
        /// Dispose da classe corrente.
        /// </summary>
        /// <param name="disposing">Dispor o objeto atual.</param>
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Fecha a conexão com o banco.
                    desconectar();

                }

                // After this conexaoSQL is null, so any later call on this instance throws
                // NullReferenceException.
                this.conexaoSQL = null;
                this.cOrgao = null;
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Finaliza o repositorio.
        /// </summary>
        public void Dispose()
        {
            // Não altere este código. Coloque o código de limpeza em Dispose(bool descartando) acima.
            Dispose(true);
            GC.SuppressFinalize(this);
        } 
        
        
    }
}
