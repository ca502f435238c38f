/*
 * Fetches the hydrometer reading from the newest OS row of tipo 1 for a connection code, using the
 * conectarRequerim connection. It returns the reading in an OS_Corte, where it stays null if
 * nothing is found or the connection fails.
 */
using System;
using System.Data.SqlClient;

using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Model
{
    public class OS_Corte
    {
        public string leitura_hidrometro { get; set; }

        // busca na OS

        public static OS_Corte BuscaOSCorte(Orgao cOrgao, string cod_ligacao)
        {
            SqlCommand command;
            SqlDataReader dataReader;
            String sql;

            using ConexaoBD cBD = new ConexaoBD();
            OS_Corte oOSCorte = new OS_Corte();
            if (cBD.conectarRequerim(cOrgao))
            {
                // top 1 with data_os_emissao in descending order keeps only the newest matching
                // OS, so the loop below runs at most once.
                sql = "select top 1 * From OS with(nolock) Where cod_ligacao = @cod_ligacao and tipo =1  order by data_os_emissao DESC";

                command = new SqlCommand(sql, cBD.conexaoSQL);
                command.Parameters.AddWithValue("@cod_ligacao", cod_ligacao);
                dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        //  registro dados da os
                        oOSCorte.leitura_hidrometro = dataReader["leitura_hidrometro"].ToString();

                    }
                }
            }
            return oOSCorte;

        }
    }
}
