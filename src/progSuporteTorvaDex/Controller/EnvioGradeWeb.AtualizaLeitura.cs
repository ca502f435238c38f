/*
 * Writes one meter reading, taken from the first entry of the dynamic post payload's d01 array, as
 * a new row in the LEITURAS table. The cConexao and cOrgao fields shared across the partial class
 * supply the connection. Each call opens its own connection, runs a single parameterized INSERT,
 * and closes the connection in the finally block. It returns true only after the insert executes.
 * A failed connection returns false silently, while an exception shows an error dialog and returns
 * false.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace progSuporteTorvaDex.Controller
{
    public partial class EnvioGradeWeb
    {
        public bool AtualizaLeitura_Web(int operacao, String cod_ligacao, string cod_cliente, dynamic post, string data_Ref)
        {
            bool result = false;
            bool conectado = false;
            string strInsert = "";
            try
            {
                // A new ConexaoBD replaces the field on every call, and conectado records whether
                // this call's connection opened so the finally block only disconnects what was
                // actually connected.
                cConexao = new Repository.ConexaoBD();
                conectado = cConexao.conectar(cOrgao);
                if (conectado)
                {
                    // Several columns get fixed values: tipo 0, hidrometro empty, cons_medio '0'
                    // and situacao_usuario 'A'. The single @ocorrencia parameter fills ocorrencia,
                    // ocorrencia_orig and ocorrencia_aux alike.
                    strInsert = "INSERT INTO LEITURAS ";
                    strInsert += Environment.NewLine + " (cod_ligacao, data_ref, tipo, data_leitura, leitura, ocorrencia, cod_leiturista, leitura_orig, ocorrencia_orig,";
                    strInsert += Environment.NewLine + " hidrometro, cons_medio, latitude, longitude, ocorrencia_aux, consumo_faturado, consumo_medido, situacao_usuario, cod_cliente)";
                    strInsert += Environment.NewLine + " VALUES(";
                    strInsert += Environment.NewLine + " @cod_ligacao,";
                    strInsert += Environment.NewLine + " @data_ref,";
                    strInsert += Environment.NewLine + " 0,";
                    // SQL Server style 103 parses day/month/year, so the joined collection date
                    // and time must arrive in that order or the conversion fails and the exception
                    // path runs.
                    strInsert += Environment.NewLine + " Convert(datetime,@data_leitura,103),";
                    strInsert += Environment.NewLine + " @leitura,";
                    strInsert += Environment.NewLine + " @ocorrencia,";
                    strInsert += Environment.NewLine + " @cod_leiturista,";
                    strInsert += Environment.NewLine + " @leitura_orig,";
                    strInsert += Environment.NewLine + " @ocorrencia,";
                    strInsert += Environment.NewLine + " '',";
                    strInsert += Environment.NewLine + " '0',";
                    strInsert += Environment.NewLine + " @latitude,";
                    strInsert += Environment.NewLine + " @longitude,";
                    strInsert += Environment.NewLine + " @ocorrencia,";
                    strInsert += Environment.NewLine + " @consumo_faturado,";
                    strInsert += Environment.NewLine + " @consumo_medido,";
                    strInsert += Environment.NewLine + " 'A',";
                    strInsert += Environment.NewLine + " @cod_cliente)";
                    SqlCommand comandoSQL;
                    comandoSQL = new SqlCommand(strInsert, cConexao.conexaoSQL);
                    // Null ligação, reference and client codes are stored as empty strings rather
                    // than NULL.
                    comandoSQL.Parameters.AddWithValue("@cod_ligacao", cod_ligacao ?? "");
                    comandoSQL.Parameters.AddWithValue("@data_ref", data_Ref ?? "");
                    // Only d01[0] is read, and its dataColeta and horaColeta are joined with a
                    // single space to form the date-time text.
                    comandoSQL.Parameters.AddWithValue("@data_leitura", (string)(post.d01[0].dataColeta + " " + post.d01[0].horaColeta));
                    comandoSQL.Parameters.AddWithValue("@leitura", (string)Convert.ToString(post.d01[0].leituraAtual));
                    comandoSQL.Parameters.AddWithValue("@ocorrencia", (string)Convert.ToString(post.d01[0].codigoOcorrencia01));
                    comandoSQL.Parameters.AddWithValue("@cod_leiturista", (string)Convert.ToString(post.d01[0].codigoAgente));
                    comandoSQL.Parameters.AddWithValue("@leitura_orig", (string)Convert.ToString(post.d01[0].leituraCalculada));
                    // Commas become periods so a value such as -23,55 from a comma-decimal culture
                    // is sent as -23.55.
                    comandoSQL.Parameters.AddWithValue("@latitude", (string)post.d01[0].latitudeGPS.ToString().Replace(",", "."));
                    comandoSQL.Parameters.AddWithValue("@longitude", (string)post.d01[0].longitudeGPS.ToString().Replace(",", "."));
                    comandoSQL.Parameters.AddWithValue("@consumo_faturado", (string)Convert.ToString(post.d01[0].consumoFaturado));
                    comandoSQL.Parameters.AddWithValue("@consumo_medido", (string)Convert.ToString(post.d01[0].consumoReal));
                    comandoSQL.Parameters.AddWithValue("@cod_cliente", cod_cliente ?? "");
                    comandoSQL.ExecuteNonQuery();
                    comandoSQL.Dispose();
                    result = true;
                }

            }
            catch (Exception ex)
            {
                // Any failure lands here, including a payload missing d01 or one of its members,
                // because dynamic member access throws at runtime.
                System.Windows.Forms.MessageBox.Show("Erro ao gravar registro de parametrização do sistema:\n" + ex.Message, "Controle de Dados", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                result = false;
            }
            finally
            {
                // Skipped when conectar returned false, so desconectar is never called on a
                // connection that did not open.
                if (conectado)
                    cConexao.desconectar();
            }
            return result;
        }
    }
}
