/*
 * Writes the program's log rows and per-order web-service records to SQL Server tables, tagging
 * each row with a GUID that is created once per instance. The constructor opens two connections,
 * creates tbLOG_progSuporteTorvaDex if it is missing and adds the status_code and cdEnviaOS
 * columns. subGravaLOG inserts into that table using the instance's session id and current
 * cdEnviaOS. subGrava_Os_LOG_iServiceWeb inserts into tbOs_LOG_iServiceWeb through the second
 * connection. Errors during inserts are swallowed, so logging never interrupts the caller.
 */
using RestSharp;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace progSuporteTorvaDex.Service
{
    class LOG_ProgSuporteTorvaDex
    {
        /// <summary>
        /// conexaoContas holds the general log table, and conexaoRequerim is switched to
        /// conectarRequerim before each order-log insert.
        /// </summary>
        private Repository.ConexaoBD conexaoContas;
        private Repository.ConexaoBD conexaoRequerim;
        Model.Orgao cOrgao;
        private string idSessao = "";
        /// <summary>
        /// Copied into every subGravaLOG row, so callers set it before logging to link entries to
        /// an order-sending record.
        /// </summary>
        public int cdEnviaOS = 0;

        public LOG_ProgSuporteTorvaDex(Model.Orgao _cOrgao)
        {
            string sSQL = "";

            cOrgao = _cOrgao;

            conexaoContas = new Repository.ConexaoBD();
            conexaoContas.conectar(cOrgao);

            conexaoRequerim = new Repository.ConexaoBD();
            conexaoRequerim.conectar(cOrgao);

            idSessao = Guid.NewGuid().ToString();

            // The table is created only when the lookup yields the "0" default, which depends on
            // funBDRetornaValor falling back to it when OBJECT_ID returns NULL.
            if (conexaoContas.funBDRetornaValor("SELECT OBJECT_ID('tbLOG_progSuporteTorvaDex')", "0") == "0")
            {
                sSQL = "CREATE TABLE tbLOG_progSuporteTorvaDex (";
                sSQL += "     cdLOG_progSuporteTorvaDex INT IDENTITY NOT NULL PRIMARY KEY,";
                sSQL += "     idSessao UNIQUEIDENTIFIER,";
                sSQL += "     dtLog DATETIME,";
                sSQL += "     dsLog VARCHAR(4000),";
                sSQL += "     dsProcesso varchar(300),";
                sSQL += "     nuTipoLog INT ";
                sSQL += " )";
                conexaoContas.subBDExecutar(sSQL);
            }
            try
            {
                // Each ALTER has its own try so that an error on one, such as the column already
                // existing, does not stop the other or the constructor.
                conexaoContas.subBDExecutar("alter table tbLOG_progSuporteTorvaDex add status_code int");
            }
            catch (Exception) { }
            try
            {
                conexaoContas.subBDExecutar("alter table tbLOG_progSuporteTorvaDex add cdEnviaOS int null");
            }
            catch (Exception) { }
        }

        public void subGrava_Os_LOG_iServiceWeb(string _num_os, string _ano_os, string _Data_ref, string _Json_gerado, string _retorno, int _nuStatusWeb)
        {
            conexaoRequerim.conectarRequerim(cOrgao);

            string sSQL;
            try
            {
                conexaoRequerim.subBDExecutar("alter table tbOs_LOG_iServiceWeb add idSessao UNIQUEIDENTIFIER");
            }
            catch (Exception) { }
            // Truncates to 6 characters and then strips leading zeros, e.g. "00012345" becomes
            // "000123" and then "123". Text that is not numeric keeps its truncated form.
            if (_num_os.Length > 6) _num_os = _num_os.Substring(0, 6);

            try
            {   // Retira zeros a esquerda
                _num_os = int.Parse(_num_os).ToString();
            }
            catch (Exception) { }

            sSQL = " insert into tbOs_LOG_iServiceWeb ";
            sSQL += "(";
            sSQL += "    Num_os,";
            sSQL += "    Ano_os,";
            sSQL += "   grupo,";
            sSQL += "    Json_gerado,";
            sSQL += "    Dt_arquivo,";
            sSQL += "   retorno,";
            sSQL += "    nuStatusWeb,";
            sSQL += "    idSessao ";
            sSQL += " ) Values ";
            sSQL += "(";
            sSQL += "    @Num_os,";
            sSQL += "    @Ano_os,";
            sSQL += "   @grupo,";
            sSQL += "    @Json_gerado,";
            sSQL += "    @Dt_arquivo,";
            sSQL += "   @retorno,";
            sSQL += "    @nuStatusWeb,";
            sSQL += "    @idSessao ";
            sSQL += " ) ";

            try
            {
                SqlCommand cmm = new SqlCommand(sSQL, conexaoRequerim.conexaoSQL);
                cmm.Parameters.AddWithValue("@Num_os", _num_os);
                cmm.Parameters.AddWithValue("@Ano_os", _ano_os);
                cmm.Parameters.AddWithValue("@grupo", _Data_ref);
                // Single quotes are removed from the stored JSON, so the logged text can differ
                // from what was sent.
                cmm.Parameters.AddWithValue("@Json_gerado", _Json_gerado.Replace("'", ""));
                cmm.Parameters.AddWithValue("@Dt_arquivo", DateTime.Now);
                cmm.Parameters.AddWithValue("@retorno", _retorno);
                cmm.Parameters.AddWithValue("@nuStatusWeb", _nuStatusWeb);
                // The session id comes from the global Program.log_ProgSuporteTorvaDex instance,
                // not from this instance's idSessao.
                cmm.Parameters.AddWithValue("@idSessao", Program.log_ProgSuporteTorvaDex.get_idSessao());
                cmm.ExecuteNonQuery();
                cmm.Dispose();
            }
            catch (Exception) { }
        }

        public string get_idSessao()
        {
            return idSessao;
        }

        /// <summary>
        /// response is optional; without it, or if reading its status fails, status_code is stored
        /// as 0.
        /// </summary>
        public void subGravaLOG(string dsLog, string dsProcesso, int nuTipoLog = 0, IRestResponse response = null)
        {
            int statusCode = 0;
            try
            {
                if (response != null)
                {
                    statusCode = (int)response.StatusCode;
                }
            }
            catch (Exception) { }
            // The connection is reopened on every call before the insert uses conexaoSQL.
            conexaoContas.conectar(cOrgao);

            string sSQL = " insert into tbLOG_progSuporteTorvaDex ";
            sSQL += "(";
            sSQL += "    idSessao, ";
            sSQL += "  dtLog, ";
            sSQL += "    dsLog, ";
            sSQL += "    dsProcesso,";
            sSQL += "   nuTipoLog, ";
            sSQL += "    status_code, ";
            sSQL += "    cdEnviaOS ";
            sSQL += " ) Values ";
            sSQL += "(";
            sSQL += "    @idSessao,";
            sSQL += "    getdate(),";
            sSQL += "   @dsLog,";
            sSQL += "    @dsProcesso,";
            sSQL += "    @nuTipoLog,";
            sSQL += "    @status_code,";
            sSQL += "    @cdEnviaOS ";
            sSQL += " ) ";

            try
            {
                // Limits the text to the column sizes, VARCHAR(4000) and varchar(300), e.g. a
                // 5000-character message keeps its first 3999 characters, trimmed.
                if (dsLog.Length > 4000) dsLog = dsLog.Substring(0, 3999).Trim();
                if (dsProcesso.Length > 300) dsProcesso = dsProcesso.Substring(0, 299).Trim();
                SqlCommand cmm = new SqlCommand(sSQL, conexaoContas.conexaoSQL);
                cmm.Parameters.AddWithValue("@idSessao", idSessao);
                cmm.Parameters.AddWithValue("@dsLog", dsLog.Trim());
                cmm.Parameters.AddWithValue("@dsProcesso", dsProcesso.Trim());
                cmm.Parameters.AddWithValue("@nuTipoLog", nuTipoLog);
                cmm.Parameters.AddWithValue("@status_code", statusCode);
                cmm.Parameters.AddWithValue("@cdEnviaOS", cdEnviaOS);
                cmm.ExecuteNonQuery();
                cmm.Dispose();
            }
            catch (Exception) { }
        }
    }
}
