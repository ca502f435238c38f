using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using progSuporteTorvaDex.Service;

namespace progSuporteTorvaDex.Views
{
    /// <summary>
    /// Busca as fotos de leitura de uma grade no mês/ano para o Inovação. Endereço, usuário e senha
    /// da API vêm de ControleTelas(tenantConfiguracao, 'WEBAPIINOVACAO', 4/5/6); pesquisa, zip,
    /// download, exclusão do zip na API e extração na pasta de fotos são as chamadas de
    /// FrmBuscaDados_WebAPi_Inovacao. O trabalho roda no construtor e o formulário se fecha no fim.
    /// </summary>
    public class FrmBuscaFotos_ReaderWeb_Inovacao : FrmBuscaDados_WebAPi_Inovacao
    {
        public FrmBuscaFotos_ReaderWeb_Inovacao(Orgao cOrgao, string grade, string mes, string ano, string prefixoTenantConfiguracao, string tenantConfiguracao)
        {
            this.cOrgao = cOrgao;
            Text = "Buscando Fotos Leitura Web ...";
            Visible = true;
            mostra("Recebendo parâmetros. Grade " + grade + " - " + mes + "/" + ano + ".");

            List<ControleTelas> telas = null;
            ConexaoBD conexao = new ConexaoBD();
            if (conexao.conectar(cOrgao))
            {
                telas = new controleTelasService().listaControleTelas(tenantConfiguracao.Trim(), "WEBAPIINOVACAO", conexao);
                conexao.desconectar();
            }
            BaseUrl = valorControleTelas(telas, 4);
            username = valorControleTelas(telas, 5);
            password = valorControleTelas(telas, 6);

            mostra("Buscando token de acesso na API.");
            string token = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, "-1");
            if (token == "")
            {
                mostra("Erro ao receber Token de acesso aos dados!");
                MessageBox.Show("Erro ao receber Token de acesso aos dados! Favor entrar em contato com o Suporte.");
                Close();
                return;
            }

            mostra("Verifica se existe Fotos.");
            string retornoFotos = verificaFotos(BaseUrl, token, ano, mes, grade);
            if (retornoFotos != "[]")
            {
                mostra("Zipando fotos.");
                string retornZipFotos = criaArquivoFotos(BaseUrl, token, retornoFotos);
                if (retornZipFotos.Replace("\"", "") != "")
                {
                    mostra("Aguardando donwload fotos.");
                    // Baixa, apaga o zip na API, extrai na pasta de fotos e fecha o formulário.
                    startDownload(BaseUrl, retornZipFotos.Replace("\"", ""), token);
                }
            }
            else
                mostra("Nenhuma foto encontrada.");

            if (!IsDisposed)
                Close();
        }

        /// <summary>
        /// Mostra um passo no visor, a linha mais nova em cima.
        /// </summary>
        private void mostra(string texto)
        {
            tx_visor.Text = DateTime.Now.ToString() + " - " + texto + " \r\n" + tx_visor.Text;
            Application.DoEvents();
        }

        /// <summary>
        /// Valor do índice nas linhas de ControleTelas, sem a barra final, como
        /// EnvioGradeWeb.buscaURLEnvio; "" quando não há.
        /// </summary>
        private static string valorControleTelas(List<ControleTelas> telas, int indice)
        {
            string valor = telas?.FirstOrDefault(t => t.Indice == indice)?.Valor.Trim() ?? "";
            return valor.EndsWith("/") ? valor.Substring(0, valor.Length - 1) : valor;
        }
    }
}
