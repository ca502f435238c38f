/*
 * Reads the ControleTelas rows for one Sistema and Tela pair into objects through a
 * caller-supplied connection, which must already be open. A null sistema or tela is sent as an
 * empty string. The method returns null both when no row matches and when the query fails, the
 * second after a message box, so a null result alone does not tell the two apart.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Service
{
    public class controleTelasService
    {
        public List<ControleTelas> listaControleTelas(string sistema, string tela, ConexaoBD conexaoBD)
        {
            SqlCommand consulta;
            SqlDataReader myReader;
            List<ControleTelas> listaTemp = null;

            try
            {
                String dados;
                dados = "SELECT * FROM ControleTelas WHERE Sistema = @Sistema AND Tela = @Tela";

                consulta = new SqlCommand(dados, conexaoBD.conexaoSQL);
                consulta.Parameters.AddWithValue("@Sistema", sistema ?? "");
                consulta.Parameters.AddWithValue("@Tela", tela ?? "");
                myReader = consulta.ExecuteReader();
                if (myReader.HasRows)
                {
                    listaTemp = new List<ControleTelas>();
                    while (myReader.Read())
                    {
                        ControleTelas telas = new ControleTelas();

                        // A null or non-numeric Indice throws here, and the catch discards the
                        // rows read so far.
                        telas.Indice = int.Parse(myReader["Indice"].ToString());
                        telas.Sistema = myReader["Sistema"].ToString();
                        telas.Tela = myReader["Tela"].ToString();
                        telas.Valor = myReader["Valor"].ToString();

                        listaTemp.Add(telas);

                    }

                }

                myReader.Dispose();
                myReader.Close();
                consulta.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao selecionar dados de Controle Telas!\n" + ex.Message, "Controle de Dados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                listaTemp = null;
            }
            return listaTemp;

        }
    }
}
