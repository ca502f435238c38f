/*
 * Runs SQL commands held in tbProgSuporteTorvaDexFilaSQL, selected by ids passed as string
 * arguments. For each positive id, getConsulta loads the row, and subExecutarQuery executes its
 * dsComando and then deletes the row. Any failure in that step is written back to the row by
 * subLogarErroQuery, so a failed command stays queued with its error text. All statements use the
 * one connection opened in the constructor, with no command timeout.
 */
using System;
using System.Data.SqlClient;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Service
{
    class execucaoQueryService
    {
        public Orgao cOrgao;
        private ConexaoBD conexaoBD;

        public execucaoQueryService(Orgao _cOrgao)
        {
            cOrgao = _cOrgao;
            conexaoBD = new ConexaoBD();
            // The result of conectar is ignored. When it fails, the error surfaces on the first
            // command, and an error in getConsulta goes straight to the caller.
            if (conexaoBD.conectar(cOrgao))
            {
            }
        }

        /// <summary>
        /// Loads one queued command by id. When the row is missing it returns a blank object, whose
        /// dsComando is the field's default; an error goes on to the caller.
        /// </summary>
        public tbProgSuporteTorvaDexFilaSQL getConsulta(int idProgSuporteTorvaDexFilaSQL)
        {
            var retorno = new tbProgSuporteTorvaDexFilaSQL();
            try
            {
                SqlCommand consulta;
                SqlDataReader myReader;
                var sql = @"SELECT
                                *
                            FROM
                                tbProgSuporteTorvaDexFilaSQL
                            WHERE
                                idProgSuporteTorvaDexFilaSQL = " +
                          idProgSuporteTorvaDexFilaSQL;

                consulta = new SqlCommand(sql, conexaoBD.conexaoSQL);
                // Zero means the command waits with no time limit.
                consulta.CommandTimeout = 0;
                myReader = consulta.ExecuteReader();
                // If several rows share the id, the last one read is returned.
                if (myReader.HasRows)
                    while (myReader.Read())
                    {
                        retorno = new tbProgSuporteTorvaDexFilaSQL();
                        retorno.idProgSuporteTorvaDexFilaSQL = int.Parse(myReader["idProgSuporteTorvaDexFilaSQL"].ToString());
                        retorno.dsComando = myReader["dsComando"].ToString();
                        retorno.dtInclusao = DateTime.Parse(myReader["dtInclusao"].ToString());
                    }

                myReader.Close();
                myReader.Dispose();
                consulta.Dispose();
            }
            catch (Exception)

            {
                // Rethrowing also ends subProcessarParametros, which has no catch, so ids after
                // the failing one are not processed.
                throw;
            }

            return retorno;
        }

        /// <summary>
        /// Arguments that are not positive integers are skipped, and so are ids with no queued row
        /// (null dsComando).
        /// </summary>
        public void subProcessarParametros(string[] parametros)
        {
            foreach (var parametro in parametros)
            {
                var parametroTemp = 0;
                // Text that does not parse leaves 0, so "abc", "0" and "-5" are skipped, while
                // "12" loads row 12.
                int.TryParse(parametro, out parametroTemp);
                if (parametroTemp > 0)
                {
                    var query = getConsulta(parametroTemp);
                    if (query.dsComando != null && query.dsComando.Trim() != "")
                        subExecutarQuery(query);
                }
            }
        }

        public void subExecutarQuery(tbProgSuporteTorvaDexFilaSQL query)
        {
            try
            {
                SqlCommand consulta;
                // dsComando runs exactly as stored, as one batch with no parameters.
                consulta = new SqlCommand(query.dsComando, conexaoBD.conexaoSQL);
                consulta.CommandTimeout = 0;
                consulta.ExecuteNonQuery();
                consulta.Dispose();

                // Deletion comes only after the command succeeds. If the command ran but this
                // delete fails, the catch logs the error and the row stays, so running the same id
                // again repeats the command.
                var sqlLimpar = @"delete from
                                tbProgSuporteTorvaDexFilaSQL
                            where
                                idProgSuporteTorvaDexFilaSQL = " +
                                query.idProgSuporteTorvaDexFilaSQL;

                consulta = new SqlCommand(sqlLimpar, conexaoBD.conexaoSQL);
                consulta.CommandTimeout = 0;
                consulta.ExecuteNonQuery();
                consulta.Dispose();
            }
            catch (Exception error)
            {
                subLogarErroQuery(query, error);
            }
        }

        public void subLogarErroQuery(tbProgSuporteTorvaDexFilaSQL query, Exception error)
        {
            try
            {
                // The row is kept and stamped with the local time and the exception message
                // instead of being deleted.
                var auditoria = @"update tbProgSuporteTorvaDexFilaSQL set
                                dtExecucao = @dtExecucao,
                                dsMensagemErroExecucao = @dsMensagemErroExecucao
                            where
                                idProgSuporteTorvaDexFilaSQL = " +
                                query.idProgSuporteTorvaDexFilaSQL;

                var cmd = new SqlCommand(auditoria, conexaoBD.conexaoSQL);
                cmd.Parameters.Add(new SqlParameter("@dtExecucao", DateTime.Now));
                cmd.Parameters.Add(new SqlParameter("@dsMensagemErroExecucao", error.Message));
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                
            }
            catch (Exception)
            {
            }
        }
    }
}
