/*
 * Loads one connection's customer, address, cadastral, route and latest-reading data into a
 * Usuario_OS with a single query. The query reads VW_USUARIO_CLIENTE, joins the street,
 * neighbourhood, locality and reading route, and adds two subqueries for the newest qualifying
 * reading. Every property is a string filled through ToString, so numbers and dates arrive as text
 * in the current culture's format, and NULLs become empty strings. A new ConexaoBD is used on each
 * call and disposed on return. A failed conectar or an unmatched code returns an object whose
 * properties are all null.
 */
using progSuporteTorvaDex.Repository;
using System;
using System.Linq;
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Model
{
    public class Usuario_OS
    {
        /// <summary>
        /// Every member is a string, even for counts, codes and dates, so callers must convert
        /// values themselves; an empty string means the column was NULL.
        /// </summary>
        public string nome { get; set; }
        public string cod_ligacao { get; set; }
        public string end_imo { get; set; }
        public string nome_logradouro { get; set; }
        public string num_imo { get; set; }
        public string compl_imo { get; set; }
        public string quadrante_zona { get; set; }
        public string sub_quadrante_rota { get; set; }
        public string setor { get; set; }
        public string quadra { get; set; }
        public string sub_quadra { get; set; }
        public string lote { get; set; }
        public string sub_lote { get; set; }
        public string CadSetor { get; set; }
        public string CadQuadra { get; set; }
        public string CadSubQuadra { get; set; }
        public string CadLote { get; set; }
        public string CadSubLote { get; set; }
        public string sequencia { get; set; }
        public string nome_bairro { get; set; }
        public string cep { get; set; }
        public string economia_dom { get; set; }
        public string economia_com { get; set; }
        public string economia_ind { get; set; }
        public string economia_pub { get; set; }
        public string economia_out { get; set; }
        public string telefone { get; set; }
        public string hidrometro { get; set; }
        public string Situacao { get; set; }
        public string nome_localidade { get; set; }

        /// <summary>
        /// dt_ligacao_h, area_construida, servico, cons_medio and leitura14 come straight from the
        /// view, while grade comes from rota_leitura.
        /// </summary>
        public string dt_ligacao_h { get; set; }
        public string area_construida { get; set; }
        public string servico { get; set; }
        public string grade { get; set; }
        public string cons_medio { get; set; }
        public string leitura14 { get; set; }
        /// <summary>
        /// dt_leitura and leitura_atual come from the two subqueries, not from stored columns of
        /// the view.
        /// </summary>
        public string dt_leitura { get; set; }
        public string leitura_atual { get; set; }
        public string tipo { get; set; }

        // busca na OS
        public static Usuario_OS BuscarUsuario(Orgao cOrgao, string cod_ligacao)
        {
            SqlCommand command;
            SqlDataReader dataReader;
            String sql;

            using ConexaoBD cBD = new ConexaoBD();
            Usuario_OS oUsuario = new Usuario_OS();
            if (cBD.conectar(cOrgao))
            {
                // The text is built piece by piece with Environment.NewLine between pieces. The
                // break only separates tokens, so each piece must still carry its own commas.
                sql = "Select usuario.end_imo, usuario.nome,usuario.cod_ligacao,logradouro.nome_logradouro,Usuario.num_imo,usuario.compl_imo,usuario.quadrante_zona,usuario.sub_quadrante_rota,";
                sql = sql + Environment.NewLine + " usuario.setor,usuario.quadra,usuario.sub_quadra,usuario.lote, usuario.sub_lote, usuario.CadSetor, usuario.CadQuadra, usuario.CadSubQuadra, usuario.CadLote, usuario.CadSubLote, usuario.sequencia,";
                sql = sql + Environment.NewLine + " bairro.nome_bairro,LOGRADOURO.cep,LOGRADOURO.tipo,usuario.economia_dom,usuario.economia_com,usuario.economia_ind,usuario.economia_pub,";
                sql = sql + Environment.NewLine + " Usuario.economia_out , Usuario.telefone, Usuario.hidrometro, Usuario.Situacao,localidade.nome_localidade, ";
                sql = sql + Environment.NewLine + " usuario.dt_ligacao_h,usuario.area_construida,usuario.servico,rota_leitura.grade,USUARIO.cons_medio, ";
                sql = sql + Environment.NewLine + " usuario.leitura14, ";
                // Both subqueries use the same filter (cod_servico = 1, situacao other than '0')
                // and the same newest-first order, so the date and the reading describe the same
                // newest reading. With no such reading, both return NULL and end up as empty
                // strings.
                sql = sql + Environment.NewLine + " (select top(1) data_leitura from LEITURA_E_OUTROS where usuario.cod_ligacao=LEITURA_E_OUTROS.cod_ligacao and cod_servico = 1 and situacao <> '0' order by data_leitura desc) as dt_leitura, ";
                sql = sql + Environment.NewLine + " (select top(1) leitura from LEITURA_E_OUTROS where usuario.cod_ligacao=LEITURA_E_OUTROS.cod_ligacao and cod_servico = 1 and situacao <> '0' order by data_leitura desc) as leitura_atual ";
                sql = sql + Environment.NewLine + " From VW_USUARIO_CLIENTE USUARIO with(nolock) ";
                // The street join uses end_imo as the street code. This join and every other one
                // is inner, so a connection lacking any joined row returns no row.
                sql = sql + Environment.NewLine + " inner join LOGRADOURO with(nolock) on LOGRADOURO.cod_logradouro=USUARIO.end_imo ";
                sql = sql + Environment.NewLine + " inner join BAIRRO with(nolock) on bairro.cod_bairro=LOGRADOURO.cod_bairro ";
                sql = sql + Environment.NewLine + " inner join localidade with(nolock) on bairro.cod_localidade=localidade.cod_localidade ";
                // The route must match on both quadrante_zona and sub_quadrante_rota, not on the
                // zone alone.
                sql = sql + Environment.NewLine + " inner join rota_leitura with(nolock) on usuario.quadrante_zona = rota_leitura.quadrante_zona and ";
                sql = sql + Environment.NewLine + " Usuario.sub_quadrante_rota = Rota_Leitura.sub_quadrante_rota ";
                sql = sql + Environment.NewLine + " Where Usuario.Cod_ligacao = @cod_ligacao ";
                // GROUP BY lists every selected column from the view and the joins, so rows that
                // repeat all of these values collapse into one. The subqueries are correlated on
                // the grouped cod_ligacao, so they need no grouping.
                sql = sql + Environment.NewLine + " group by usuario.nome,usuario.cod_ligacao,logradouro.nome_logradouro,Usuario.num_imo,usuario.compl_imo,";
                sql = sql + Environment.NewLine + " BAIRRO.nome_bairro,LOGRADOURO.cep,usuario.economia_dom,usuario.economia_com,usuario.economia_ind,";
                sql = sql + Environment.NewLine + " usuario.economia_pub,usuario.economia_out,Usuario.telefone,Usuario.hidrometro, Usuario.Situacao,";
                sql = sql + Environment.NewLine + " localidade.nome_localidade,USUARIO.cons_medio,usuario.dt_ligacao_h,usuario.area_construida,";
                sql = sql + Environment.NewLine + " usuario.leitura14,usuario.servico,rota_leitura.grade,USUARIO.cons_medio,usuario.quadrante_zona,usuario.sub_quadrante_rota,";
                sql = sql + Environment.NewLine + " Usuario.setor , Usuario.quadra, Usuario.sub_quadra, Usuario.lote, Usuario.sub_lote, usuario.CadSetor, usuario.CadQuadra, usuario.CadSubQuadra, usuario.CadLote, usuario.CadSubLote, Usuario.sequencia, Usuario.end_imo, Logradouro.tipo";

                command = new SqlCommand(sql, cBD.conexaoSQL);
                // The code is bound as a text parameter rather than concatenated into the SQL.
                command.Parameters.AddWithValue("@cod_ligacao", cod_ligacao);
                dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    // Rows that survive the grouping but differ in some column all write to the
                    // same object, so the last row read wins.
                    while (dataReader.Read())
                    {
                        //  registro dados da os
                        oUsuario.nome = dataReader["nome"].ToString();
                        oUsuario.end_imo = dataReader["end_imo"].ToString();
                        oUsuario.cod_ligacao = dataReader["cod_ligacao"].ToString();
                        oUsuario.nome_logradouro = dataReader["nome_logradouro"].ToString();
                        oUsuario.tipo = dataReader["tipo"].ToString();
                        oUsuario.num_imo = dataReader["num_imo"].ToString();
                        oUsuario.compl_imo = dataReader["compl_imo"].ToString();
                        oUsuario.quadrante_zona = dataReader["quadrante_zona"].ToString();
                        oUsuario.sub_quadrante_rota = dataReader["sub_quadrante_rota"].ToString();
                        oUsuario.setor = dataReader["setor"].ToString();
                        oUsuario.quadra = dataReader["quadra"].ToString();
                        oUsuario.sub_quadra = dataReader["sub_quadra"].ToString();
                        oUsuario.lote = dataReader["lote"].ToString();
                        oUsuario.sub_lote = dataReader["sub_lote"].ToString();
                        oUsuario.CadSetor = dataReader["CadSetor"].ToString();
                        oUsuario.CadQuadra = dataReader["CadQuadra"].ToString();
                        oUsuario.CadSubQuadra = dataReader["CadSubQuadra"].ToString();
                        oUsuario.CadLote = dataReader["CadLote"].ToString();
                        oUsuario.CadSubLote = dataReader["CadSubLote"].ToString();
                        oUsuario.sequencia = dataReader["sequencia"].ToString();
                        oUsuario.nome_bairro = dataReader["nome_bairro"].ToString();
                        oUsuario.cep = dataReader["cep"].ToString();
                        oUsuario.economia_dom = dataReader["economia_dom"].ToString();
                        oUsuario.economia_com = dataReader["economia_com"].ToString();
                        oUsuario.economia_ind = dataReader["economia_ind"].ToString();
                        oUsuario.economia_pub = dataReader["economia_pub"].ToString();
                        oUsuario.economia_out = dataReader["economia_out"].ToString();
                        oUsuario.telefone = dataReader["telefone"].ToString();
                        oUsuario.hidrometro = dataReader["hidrometro"].ToString();
                        oUsuario.Situacao = dataReader["Situacao"].ToString();
                        oUsuario.nome_localidade = dataReader["nome_localidade"].ToString();
                        oUsuario.dt_ligacao_h = dataReader["dt_ligacao_h"].ToString();
                        oUsuario.area_construida = dataReader["area_construida"].ToString();
                        oUsuario.servico = dataReader["servico"].ToString();
                        oUsuario.grade = dataReader["grade"].ToString();
                        oUsuario.cons_medio = dataReader["cons_medio"].ToString();
                        oUsuario.leitura14 = dataReader["leitura14"].ToString();
                        // Empty when no reading matched the subquery filter.
                        oUsuario.dt_leitura = dataReader["dt_leitura"].ToString();
                        oUsuario.leitura_atual = dataReader["leitura_atual"].ToString();
                        
                    }
                }
            }

            return oUsuario;
        }

      
    }
}
