/*
 * Resolves a street code to its municipality data by walking logradouro, bairro, localidade and
 * municipio. It returns the street type, municipality name, Cep and uf in an OS_Municipio. A new
 * ConexaoBD is used on each call and disposed on return. When conectar fails or no row matches,
 * all four properties stay null.
 */
using progSuporteTorvaDex.Repository;
using System;
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Model
{
    public class OS_Municipio
    {
        public string nome_municipio { get; set; }
        public string tipo { get; set; }
        public string Cep { get; set; }
        public string uf { get; set; }

        // busca cidade do imóvel

        public static OS_Municipio BuscaMunicipioOS(Orgao cOrgao, string cod_logradouro)
        {
            SqlCommand command;
            SqlDataReader dataReader;
            String sql;

            using ConexaoBD cBD = new ConexaoBD();
            OS_Municipio oMunicipio = new OS_Municipio();
            if (cBD.conectar(cOrgao))
            {
                sql = "";
                // The leading empty string and newline only add whitespace, so the statement
                // effectively starts at SELECT.
                sql = sql + Environment.NewLine + " SELECT logradouro.tipo,nome_municipio, Cep, uf FROM logradouro with(nolock) ";
                sql = sql + Environment.NewLine + " INNER JOIN bairro as b with(nolock) ON b.cod_bairro = logradouro.cod_bairro";
                sql = sql + Environment.NewLine + " INNER JOIN LOCALIDADE as l with(nolock) ON l.cod_localidade = b.cod_localidade";
                sql = sql + Environment.NewLine + " INNER JOIN MUNICIPIO as m with(nolock) ON m.cod_municipio = l.cod_municipio";
                // Every join is inner, so a street whose neighbourhood, locality or municipality
                // row is absent yields no row at all.
                sql = sql + Environment.NewLine + " WHERE logradouro.cod_logradouro = @cod_logradouro";

                command = new SqlCommand(sql, cBD.conexaoSQL);
                command.Parameters.AddWithValue("@cod_logradouro", cod_logradouro);
                dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    // NULL columns become empty strings through DBNull's ToString; if several rows
                    // come back, the last one read wins.
                    while (dataReader.Read())
                    {
                        //  registro dados da os
                        oMunicipio.nome_municipio = dataReader["nome_municipio"].ToString();
                        oMunicipio.tipo = dataReader["tipo"].ToString();
                        oMunicipio.Cep = dataReader["Cep"].ToString();
                        oMunicipio.uf = dataReader["uf"].ToString();
                    }
                }
            }

            return oMunicipio;
        }


    }
} 
