/*
 * Looks up one street by its code in the database chosen by the Orgao. It copies the street's
 * columns, plus those of its neighbourhood and locality, into a Logradouro_OS. A new ConexaoBD is
 * created on each call and disposed when the method returns. When the connection fails or no row
 * matches, the returned object keeps its defaults: null strings and zero numbers.
 */
using progSuporteTorvaDex.Repository;
using System;
using System.Linq;
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Model
{
    public class Logradouro_OS
    {
        public int cod_logradouro { get; set; }
        public string nome_logradouro { get; set; }
        public int cod_bairro { get; set; }
        public string tipo { get; set; }
        public string cep { get; set; }
        public string setor { get; set; }
        public string nome_bairro { get; set; }
        public int cod_localidade { get; set; }
        public decimal valor_m2 { get; set; }
        public int cod_municipio { get; set; }
        public string nome_localidade { get; set; }

        // busca na OS
        public static Logradouro_OS BuscaLogradouro(Orgao cOrgao, string cod_logradouro)
        {
            SqlCommand command;
            SqlDataReader dataReader;
            String sql;

            using ConexaoBD cBD = new ConexaoBD();
            Logradouro_OS oLogradouro = new Logradouro_OS();
            // conectar decides whether any query runs at all; on false the method falls through
            // and returns the empty object.
            if (cBD.conectar(cOrgao))
            {
                // select * over these joins returns cod_bairro and cod_localidade twice. The join
                // conditions make both copies equal, so reading them by name gives the same value
                // whichever copy the reader picks.
                sql = "select * from LOGRADOURO with(nolock) inner join BAIRRO with(nolock) on bairro.cod_bairro=LOGRADOURO.cod_bairro";
                sql = sql + Environment.NewLine + " inner join localidade with(nolock) on bairro.cod_localidade=localidade.cod_localidade";
                sql = sql + Environment.NewLine + " where LOGRADOURO.cod_logradouro= @cod_logradouro";
               
                command = new SqlCommand(sql, cBD.conexaoSQL);
                // The code is bound as a text parameter rather than spliced into the SQL.
                command.Parameters.AddWithValue("@cod_logradouro", cod_logradouro);
                dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    // If several rows come back, each one overwrites the same object, so the last
                    // row read wins.
                    while (dataReader.Read())
                    {
                        //  registro dados da os
                        oLogradouro.cod_logradouro = Convert.ToInt32(dataReader["cod_logradouro"].ToString());
                        oLogradouro.nome_logradouro = dataReader["nome_logradouro"].ToString();
                        oLogradouro.cod_bairro = Convert.ToInt32(dataReader["cod_bairro"].ToString());
                        oLogradouro.tipo = dataReader["tipo"].ToString();
                        oLogradouro.cep = dataReader["cep"].ToString();
                        oLogradouro.setor = dataReader["setor"].ToString();
                        oLogradouro.nome_bairro = dataReader["nome_bairro"].ToString();
                        oLogradouro.cod_localidade = Convert.ToInt32(dataReader["cod_localidade"].ToString());
                        // The decimal goes to text and back under the current culture, so the
                        // separator round-trips; for example, 12.50 is read as "12,50" under a
                        // comma culture and parsed back to 12.50.
                        oLogradouro.valor_m2 = Convert.ToDecimal(dataReader["valor_m2"].ToString());
                        oLogradouro.cod_municipio = Convert.ToInt32(dataReader["cod_municipio"].ToString());
                        oLogradouro.nome_localidade = dataReader["nome_localidade"].ToString();
                    }
                }
            }

            return oLogradouro;
        }
    }
}
