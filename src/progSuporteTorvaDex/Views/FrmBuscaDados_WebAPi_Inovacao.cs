/*
 * Downloads the results of service orders from a web API, stores them as fixed-width text lines in
 * GET_WEBAPI_INOVACAO, and can download the orders' photos as a zip and extract them into a
 * folder. Construction chooses the path. With an empty baixaOS, timer1 is started and its tick
 * calls Atualizar, once for chave, or once per table row when tipobaixa is "3". With a non-empty
 * baixaOS, baixa_fotos_NaoBaixadas runs and the form closes. The _numOs constructor fetches the
 * photos of one order. Atualizar gets a token, reserves a CodBusca and hands each API result to
 * insereRetornoNoBD. The photo chain runs verificaFotos or verificaFotos_Os, then
 * criaArquivoFotos, startDownload and ConcluiDonwFotos, which share arqDel, tok and donw.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using progSuporteTorvaDex.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Views
{
    public partial class FrmBuscaDados_WebAPi_Inovacao : Form
    {
        #region variaveisGlobal
        WebClient webClient = null;

        /// <summary>
        /// Connection settings filled by the public constructors; the methods pass them on as
        /// arguments to the token, order and photo calls, and ConcluiDonwFotos reads BaseUrl and
        /// cOrgao directly.
        /// </summary>
        public string username;
        public string password;
        public string BaseUrl;
        /// <summary>
        /// One or more keys separated by '*'. Each key has the month at characters 0-1, the year at
        /// characters 3-6 and the lot after the second slash, as in "07/2031/3107/..." built by
        /// timer1_Tick_1.
        /// </summary>
        public string chave;
        public string idCli;
        public Model.Orgao cOrgao;

        /// <summary>
        /// Zip name set by startDownload; ConcluiDonwFotos sends the part before the first '.' in
        /// the DELETE call for the server copy.
        /// </summary>
        public string arqDel;
        /// <summary>
        /// Bearer token kept by startDownload for the later DELETE call in ConcluiDonwFotos.
        /// </summary>
        public string tok;
        /// <summary>
        /// Order number sent as numeroOrdemServico: six zero-padded digits, then the year, then the
        /// check digit.
        /// </summary>
        public string num_os;
        /// <summary>
        /// Name of the table read by the tipobaixa "3" batch in timer1_Tick_1; it is placed into
        /// the SQL text as given.
        /// </summary>
        public string tabela;

        /// <summary>
        /// "3" selects the batch over the table rows, skips the photo step in Atualizar and writes
        /// a marker row for orders with status "00"; any other value gives the single-key path.
        /// </summary>
        public string tipobaixa;

        /// <summary>
        /// Set to true by startDownload and back to false by ConcluiDonwFotos; timer1_Tick_1 closes
        /// the form at its end only while this is false.
        /// </summary>
        bool donw = false;
        #endregion

        /// <summary>
        /// Só monta a janela: FrmBuscaFotos_ReaderWeb_Inovacao usa as mesmas chamadas de fotos.
        /// </summary>
        protected FrmBuscaDados_WebAPi_Inovacao()
        {
            // No field is set and timer1 stays disabled, so nothing runs until the caller fills
            // BaseUrl, cOrgao and the other fields and then calls the photo methods itself.
            InitializeComponent();
        }

        /// <summary>
        /// Abre o formulario
        /// </summary>
        /// <param name="_cOrgao"></param>
        /// <param name="_username"></param>
        /// <param name="_password"></param>
        /// <param name="_BaseUrl"></param>
        /// <param name="_chave"></param>
        /// <param name="_idCli"></param>
        /// <param name="baixaOS"></param>
        /// <param name="_tabela"></param>
        public FrmBuscaDados_WebAPi_Inovacao(Orgao _cOrgao, string _username, string _password, string _BaseUrl, string _chave, string _idCli, string baixaOS = "", string _tabela = "", string _tipobaixa = "")
        {
            InitializeComponent();
            // tx_visor works as a log with the newest entry on top: each message is placed in
            // front of the existing text.
            tx_visor.Text = DateTime.Now.ToString() + " - Recebendo parâmetros. \r\n" + tx_visor.Text;
            cOrgao = _cOrgao;
            username = _username;
            password = _password;
            BaseUrl = _BaseUrl;
            chave = _chave;
            idCli = _idCli;
            tabela = _tabela;
            tipobaixa = _tipobaixa;

            // Lets pending window messages run, so the form can paint before any blocking work
            // starts in this constructor.
            System.Windows.Forms.Application.DoEvents();

            // Shows the form at once, because the baixaOS branch does all its work inside the
            // constructor, before any Show call by the caller.
            this.Visible = true;

            // An empty baixaOS only arms timer1 (1000 ms), so the constructor returns and the
            // import runs from the tick; otherwise the pending photos are fetched right here,
            // synchronously.
            if (baixaOS == "")
            {
                // Replaces the whole text instead of prepending, so the earlier "Recebendo
                // parâmetros" entry is dropped.
                tx_visor.Text = DateTime.Now.ToString() + " - Iniciando Processo. \r\n";
                timer1.Enabled = true;
            }
            else
            {

                // Blocks the constructor until every order marked FotosBaixadas = 'N' has been
                // handled.
                baixa_fotos_NaoBaixadas();

                try
                {
                    // Closes the form from inside the constructor; any exception raised by Close
                    // here is ignored.
                    this.Close();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Handles every order joined from tbOs_IserviceWeb and OS with FotosBaixadas = 'N'. For
        /// each, it asks the API for photos, downloads a zip when there are some, and then sets the
        /// flag to 'S' whether or not photos were found or downloaded. When conectarRequerim fails,
        /// nothing happens.
        /// </summary>
        private void baixa_fotos_NaoBaixadas()
        {

            bool existeRegistro = false;

            ConexaoBD dContas = new ConexaoBD();

            if (dContas.conectarRequerim(cOrgao))
            {

                // Orders are read in num_os order; the join keeps only rows whose number and year
                // also exist in OS.
                String _sqlGetAll = "select tbos.num_os,tbos.ano_os,os.Dv_OS,tbos.grupo from tbOs_IserviceWeb tbos inner join OS on tbos.num_os = os.num_os and tbos.ano_os = os.ano_os where tbos.FotosBaixadas = 'N' order by num_os;";

                SqlCommand _cSql = new SqlCommand(_sqlGetAll, dContas.conexaoSQL);

                SqlDataReader reader = _cSql.ExecuteReader();

                string retorno;

                if (reader.HasRows)
                {
                    // One token is fetched for all rows, and only when at least one row exists; it
                    // is not checked for empty before use.
                    retorno = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);

                    while (reader.Read())
                    {

                        // Builds the API order number. For num_os 123, ano_os 2031 and Dv_OS 7 it
                        // gives "000123" + "2031" + "7" = "00012320317"; numbers of six or more
                        // digits stay unpadded.
                        num_os = reader["num_os"].ToString();

                        if (num_os.Length < 6)
                        {
                            num_os = num_os.PadLeft(6, '0');
                        }

                        num_os += reader["ano_os"].ToString();
                        num_os += reader["Dv_OS"].ToString();

                        // The full grupo value goes to the API as the lot, while characters 2-3 of
                        // grupo are sent as the month; a grupo shorter than four characters makes
                        // Substring throw here.
                        string lote = reader["grupo"].ToString();

                        // Replaces the log text for every row, so the screen shows only the
                        // current order's steps.
                        tx_visor.Text = DateTime.Now.ToString() + " - Iniciando Processo. \r\n";
                        tx_visor.Text = DateTime.Now.ToString() + " - Verifica se existe Fotos. \r\n" + tx_visor.Text;
                        string retornoFotos = verificaFotos_Os(BaseUrl, retorno, reader["ano_os"].ToString(), reader["grupo"].ToString().Substring(2, 2), lote, num_os);

                        // "[]" is both an empty JSON list and the value verificaFotos_Os returns
                        // on a non-OK status or an exception, so all these cases skip the zip
                        // step.
                        if (retornoFotos != "[]")
                        {
                            tx_visor.Text = DateTime.Now.ToString() + " - Zipando fotos. \r\n" + tx_visor.Text;

                            // The server answers with a quoted JSON string; removing the quotes
                            // leaves the zip file name, and an empty result means no zip was made.
                            string retornZipFotos = criaArquivoFotos(BaseUrl, retorno, retornoFotos);
                            if (retornZipFotos.Replace("\"", "") != "")
                            {
                                tx_visor.Text = DateTime.Now.ToString() + " - Aguardando donwload fotos. \r\n" + tx_visor.Text;
                                // Every path through startDownload ends in a call that closes the
                                // form.
                                startDownload(BaseUrl, retornZipFotos.Replace("\"", ""), retorno);
                            }
                        }

                        // The command text is reused for the update. It runs whether or not photos
                        // were found, so each row read here is handled at most once.
                        _sqlGetAll = "UPDATE tbOs_IserviceWeb set FotosBaixadas = 'S' where num_os = @numOs and ano_os = @anoOs;";

                        SqlCommand _cSql2 = new SqlCommand(_sqlGetAll, dContas.conexaoSQL);
                        // The order number as read, before it was padded into num_os.
                        _cSql2.Parameters.AddWithValue("@numOs", reader["num_os"].ToString());
                        // Matches on the raw year read from the row, the same value that went into
                        // num_os.
                        _cSql2.Parameters.AddWithValue("@anoOs", reader["ano_os"].ToString());
                        _cSql2.ExecuteNonQuery();
                        _cSql2.Dispose();
                    }
                }

                // Disposing the reader closes it, so the Close that follows has nothing left to
                // do.
                reader.Dispose();
                reader.Close();
                _cSql.Dispose();
            }
        }

        /// <summary>
        /// Abre o formulario
        /// </summary>
        /// <param name="_cOrgao"></param>
        /// <param name="_username"></param>
        /// <param name="_password"></param>
        /// <param name="_BaseUrl"></param>
        /// <param name="_chave"></param>
        /// <param name="_idCli"></param>
        public FrmBuscaDados_WebAPi_Inovacao(Orgao _cOrgao, string _username, string _password, string _BaseUrl, string _chave, string _idCli, string _numOs, string baixaOS = "")
        {
            // Fetches the photos of one order, num_os, inside the constructor. No timer is armed,
            // and nothing in this path closes the form except the download chain.
            InitializeComponent();
            tx_visor.Text = DateTime.Now.ToString() + " - Recebendo parâmetros. \r\n" + tx_visor.Text;
            cOrgao = _cOrgao;
            username = _username;
            password = _password;
            BaseUrl = _BaseUrl;
            chave = _chave;
            idCli = _idCli;
            num_os = _numOs;

            tx_visor.Text = DateTime.Now.ToString() + " - Iniciando Processo. \r\n";

            // The token is used as returned; an empty token leads to unauthorized calls, which the
            // photo methods turn into "[]" or "".
            string retorno = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);

            tx_visor.Text = DateTime.Now.ToString() + " - Verifica se existe Fotos. \r\n" + tx_visor.Text;
            // Splits chave by fixed offsets: "07/2031/0012" gives year "2031" (characters 3-6),
            // month "07" (characters 0-1) and lot "12" (from character 8, without leading zeros).
            string retornoFotos = verificaFotos_Os(BaseUrl, retorno, chave.Substring(3, 4), chave.Substring(0, 2), chave.Substring(8).TrimStart(new Char[] { '0' }), num_os);
            if (retornoFotos != "[]")
            {
                tx_visor.Text = DateTime.Now.ToString() + " - Zipando fotos. \r\n" + tx_visor.Text;

                string retornZipFotos = criaArquivoFotos(BaseUrl, retorno, retornoFotos);
                if (retornZipFotos.Replace("\"", "") != "")
                {
                    tx_visor.Text = DateTime.Now.ToString() + " - Aguardando donwload fotos. \r\n" + tx_visor.Text;
                    startDownload(BaseUrl, retornZipFotos.Replace("\"", ""), retorno);
                }
            }
        }

        #region timer1_Tick
        /// <summary>
        /// Disables itself first, so the tick runs once. The later DoEvents calls would otherwise
        /// let new ticks start the import again while it is still running.
        /// </summary>
        private void timer1_Tick_1(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            tx_visor.Text = DateTime.Now.ToString() + " - Fazendo comunicação. \r\n" + tx_visor.Text;
            progressProgresso.Visible = false;
            // "3" runs the batch over the rows of tabela; any other value makes a single Atualizar
            // call with the chave given to the constructor.
            if (tipobaixa == "3")
            {
                string numArq = "0";
                SqlCommand _sddCmd;
                SqlDataReader reader;
                string SQL2;

                ConexaoBD con = new ConexaoBD();
                if (con.conectarRequerim(cOrgao))
                {
                    // Selects rows of tabela whose num_os appears in tbOs_iServiceWeb with
                    // situacao 1. The count below wraps this same query, so the bar's maximum
                    // matches the rows read.
                    SQL2 = " SELECT ano_os, num_os, Dv_os, data_ref_requerimento, numarq FROM " + this.tabela + " WHERE num_os IN (select num_os FROM tbOs_iServiceWeb WHERE situacao = 1)  ";
                    var SQL2Count = "select count(1) as nuCont from ( " + SQL2 + " ) as tb1";

                    // COUNT returns an int, so the cast on ExecuteScalar holds.
                    int nuCont = (int)new SqlCommand(SQL2Count, con.conexaoSQL).ExecuteScalar();
                    int i = 0;

                    double prog = 0;

                    _sddCmd = new SqlCommand(SQL2, con.conexaoSQL);
                    reader = _sddCmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        this.progressProgresso.Visible = true;
                        this.progressProgresso.Maximum = nuCont;
                        this.progressProgresso.Value = i;
                        // The loop stops once the form has closed on an import error.
                        while (!this.IsDisposed && reader.Read())
                        {
                            // Going through Int32 drops leading zeros: a numarq of 0405 becomes
                            // "405", which fails the four-digit check below.
                            numArq = Convert.ToInt32(reader["numarq"]).ToString();
                            // Same layout as the API order number: num_os 123, year 2031, digit 7
                            // gives "00012320317".
                            var codBusca = reader["num_os"].ToString().PadLeft(6, '0') + reader["ano_os"].ToString() + reader["Dv_os"].ToString();
                            // Overwrites the chave field on every row. Atualizar gets it as an
                            // argument, and after the loop the field holds the last key built.
                            chave = "";

                            if (numArq.Length == 4)
                            {
                                // numArq "3107" gives "07/2031/3107/00012320317". The month is its
                                // last two digits, the year is "20" plus its first two, and
                                // Atualizar later takes "3107" as Lote.
                                chave = numArq.Substring(2, 2) + "/20" + numArq.Substring(0, 2) + "/" + numArq + "/" + codBusca;
                                // Processes window messages between rows, so the log and the bar
                                // repaint and a close can take effect; the IsDisposed check in the
                                // loop condition then stops the loop.
                                System.Windows.Forms.Application.DoEvents();
                                // Each row gets its own token request and its own CodBusca in
                                // Atualizar.
                                Atualizar(BaseUrl, username, password, chave, cOrgao, idCli);

                                // ProgressBar rejects a Value above Maximum, so the bar stops at
                                // the count even if more rows are read than were counted.
                                if (this.progressProgresso.Value < this.progressProgresso.Maximum)
                                {
                                    // ++i counts this record, so the last one brings the bar to
                                    // its maximum.
                                    this.progressProgresso.Value = ++i;
                                }
                            }
                            else
                            {

                                // The row is skipped without moving the bar, so after invalid rows
                                // the bar can finish below its maximum.
                                this.tx_visor.Text = DateTime.Now.ToString() + " - DADOS INVÁLIDOS NA O.S. '" + codBusca + "' NumArq  \r\n" + tx_visor.Text;

                            }

                            // Integer percentage by truncation: 3 of 8 gives 0.375, then 37.5,
                            // then 37, shown as "Registro: 3 de 8 - 37%".
                            prog = (double)this.progressProgresso.Value / this.progressProgresso.Maximum;
                            prog = prog * 100;
                            prog = (int)prog;
                            this.lblProgresso.Text = "Registro: " + this.progressProgresso.Value.ToString();
                            this.lblProgresso.Text += " de " + this.progressProgresso.Maximum.ToString();
                            this.lblProgresso.Text += " - " + prog.ToString() + "%";
                            // Forces an immediate repaint, because the loop keeps the UI thread
                            // busy between DoEvents calls.
                            this.lblProgresso.Refresh();
                        }

                        this.progressProgresso.Visible = false;
                    }
                    reader.Dispose();
                    reader.Close();
                    _sddCmd.Dispose();
                }
            }
            else
            {
                // chave may hold several '*'-separated keys; Atualizar imports them all under one
                // CodBusca.
                Atualizar(BaseUrl, username, password, chave, cOrgao, idCli);
            }
            // Closes when no download is pending; a true donw leaves the form open after the tick.
            if (!donw)
            {
                this.Close();
            }
        }
        #endregion

        #region Atualizar
        /// <summary>
        /// Gets a fresh token, reserves one CodBusca for the whole call, then fetches and stores
        /// each '*'-separated key in chave. A photo download is added only for a single key outside
        /// mode "3". An empty token shows an error, deletes the CONTROLETELAS row for Sistema
        /// 'WebApi', Tela 'Token', indice 1, and closes the form.
        /// </summary>
        private void Atualizar(string BaseUrl, string username, string password, string chave, Orgao cOrgao, string idCli)
        {
            tx_visor.Text = DateTime.Now.ToString() + " - Buscando token de acesso na API. \r\n" + tx_visor.Text;
            string retorno = Program.inovacaoIntegracao.postToken(BaseUrl, username, password, cOrgao, idCli);
            tx_visor.Text = DateTime.Now.ToString() + " - Token de acesso recebido. \r\n" + tx_visor.Text;
            if (retorno != "")
            {
                // Empty parts are counted in the logged total but skipped in the loop: "A*B*"
                // reports 3 keys and imports 2.
                string[] conj = chave.Split('*');
                tx_visor.Text = DateTime.Now.ToString() + " - Numero de chaves para consulta: " + conj.Length.ToString() + "\r\n" + tx_visor.Text;
                tx_visor.Text = DateTime.Now.ToString() + " - Chaves: " + chave.Replace("*", " ") + "\r\n" + tx_visor.Text;
                System.Windows.Forms.Application.DoEvents();

                //busca ultimo codBusca
                string nCodBusca = "0";
                string _StrSqlNF;
                SqlCommand _sddCmd;
                SqlDataReader reader;

                ConexaoBD con = new ConexaoBD();
                if (con.conectar(cOrgao))
                {

                    // The new code is the highest existing CodBusca plus one: 41 gives "42", an
                    // empty table gives "1", and a failed connection leaves "0".
                    _StrSqlNF = "select top(1)CodBusca from GET_WEBAPI_INOVACAO order by CodBusca desc;";
                    _sddCmd = new SqlCommand(_StrSqlNF, con.conexaoSQL);
                    reader = _sddCmd.ExecuteReader();
                    if (reader.HasRows)
                    {
                        if (reader.Read())
                        {
                            nCodBusca = Convert.ToString(Convert.ToInt32(reader["CodBusca"]) + 1);
                        }
                    }
                    else
                    {
                        nCodBusca = "1";
                    }
                    reader.Dispose();
                    reader.Close();
                    _sddCmd.Dispose();
                }

                // All keys in this run share the single nCodBusca reserved above. Once an import
                // error has closed the form, the keys left are not imported.
                for (int i = 0; i < conj.Length; i++)
                {
                    if (conj[i] != "" && !this.IsDisposed)
                    {

                        tx_visor.Text = DateTime.Now.ToString() + " - Buscando Dados de OS. \r\n" + tx_visor.Text;
                        // One API call per key, all with the token fetched at the start of this
                        // method.
                        RootObject dadosRetornoApi = Program.inovacaoIntegracao.GetDadosOS(retorno, BaseUrl, conj[i]);
                        tx_visor.Text = DateTime.Now.ToString() + " - Dados de OS recebido. \r\n" + tx_visor.Text;

                        // A null result only shows a message; the loop goes on with the next key.
                        if (dadosRetornoApi != null)
                        {
                            tx_visor.Text = DateTime.Now.ToString() + " - Salvando Dados no Banco de Dados. \r\n" + tx_visor.Text;
                            //salva ROOT
                            string[] chaveCompleta = conj[i].Split('/');
                            insereRetornoNoBD(dadosRetornoApi, cOrgao, chaveCompleta[2], nCodBusca);

                            if (tipobaixa != "3") /*3 línea API*/
                            {
                                //verifica e realiza o download as fotos
                                if (conj.Length == 1)
                                {
                                    tx_visor.Text = DateTime.Now.ToString() + " - Verifica se existe Fotos. \r\n" + tx_visor.Text;
                                    // Uses the same fixed offsets as the single-order constructor,
                                    // but asks for the whole lot instead of one order.
                                    string retornoFotos = verificaFotos(BaseUrl, retorno, conj[i].Substring(3, 4), conj[i].Substring(0, 2), conj[i].Substring(8).TrimStart(new Char[] { '0' }));
                                    if (retornoFotos != "[]")
                                    {
                                        tx_visor.Text = DateTime.Now.ToString() + " - Zipando fotos. \r\n" + tx_visor.Text;
                                        string retornZipFotos = criaArquivoFotos(BaseUrl, retorno, retornoFotos);
                                        if (retornZipFotos.Replace("\"", "") != "")
                                        {
                                            tx_visor.Text = DateTime.Now.ToString() + " - Aguardando donwload fotos. \r\n" + tx_visor.Text;
                                            // Downloads only when the lot, without leading zeros,
                                            // is below 1000: "0012" becomes 12 and is downloaded,
                                            // while "3107" has four digits and is not.
                                            if (Convert.ToInt32(conj[i].Substring(8).TrimStart(new Char[] { '0' })).ToString().Length < 4)
                                            {
                                                startDownload(BaseUrl, retornZipFotos.Replace("\"", ""), retorno);
                                            }
                                        }
                                    }

                                }

                            }

                        }
                        else
                        {
                            // Shown once for each key whose data could not be read.
                            MessageBox.Show("Erro ao buscar informações das Ordens de Serviço! Favor entrar em contato com o Suporte.");
                        }
                    }
                }
            }
            else
            {
                // Shown before the token row is removed and the form is closed.
                MessageBox.Show("Erro ao receber Token de acesso aos dados! Favor entrar em contato com o Suporte.");
                try
                {
                    var conexao = new ConexaoBD();
                    if (conexao.conectar(cOrgao))
                    {
                        // Deletes the CONTROLETELAS row for Sistema 'WebApi', Tela 'Token', indice
                        // 1; the number of rows deleted is not checked.
                        var cmd = new SqlCommand("delete from CONTROLETELAS where Sistema = 'WebApi' and Tela='Token' and indice = 1", conexao.conexaoSQL);
                        int rowsAffected = cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }

                    // Any exception from the delete or from Close is ignored.
                    this.Close();
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Download dos arquivos
        /// </summary>
        /// <param name="urlBase"></param>
        /// <param name="nomeZip"></param>
        /// <param name="token"></param>
        public void startDownload(string urlBase, string nomeZip, string token)
        {
            // Keeps the zip name and token in fields, because ConcluiDonwFotos needs them for the
            // DELETE call and receives no arguments.
            arqDel = nomeZip;
            tok = token;
            // The zip is fetched from the /Fotos/ path under the base URL, such as BaseUrl +
            // "/Fotos/abc.zip".
            string dwFotos = urlBase + "/Fotos/" + nomeZip;
            // A fixed file in the application folder; each download replaces it.
            var caminho = AppDomain.CurrentDomain.BaseDirectory.ToString() + "fotosDown.zip";
            // Set before the download; ConcluiDonwFotos clears it again, and on the Close path it
            // stays true.
            donw = true;
            // Returns the number of bytes written, which is 0 when the request fails before any
            // data arrives.
            int bytes = DownloadFile(dwFotos, caminho);

            // More than one byte counts as a zip and goes on to deletion and extraction; anything
            // else closes the form.
            if (bytes > 1)
            {
                ConcluiDonwFotos();
            }

            else
            {
                Close();
            }

            using (WebClient client = new WebClient()) { 
                try
                {
                    client.DownloadFile(new Uri(dwFotos), caminho);
                    ConcluiDonwFotos();
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Streams the response into localFilename in 1024-byte blocks, and File.Create replaces
        /// any existing file. Any exception is written to the console, and the bytes copied so far
        /// are returned. The finally block closes the response and both streams on every path.
        /// </summary>
        public static int DownloadFile(String remoteFilename,
                              String localFilename)
        {//https://support.microsoft.com/pt-br/help/307710/how-to-download-a-binary-file-by-using-web-request-and-web-response
           

                    int bytesProcessed = 0;
                    Stream remoteStream = null;
                    Stream localStream = null;
                    WebResponse response = null;
                    try
                    {
                        WebRequest request = WebRequest.Create(remoteFilename);
                        if (request != null)
                        {
                            response = request.GetResponse();
                            if (response != null)
                            {
                                remoteStream = response.GetResponseStream();
                                localStream = File.Create(localFilename);
                                byte[] buffer = new byte[1024];
                                int bytesRead;
                                // Read returns 0 at the end of the stream; writing that last
                                // zero-length block changes nothing.
                                do
                                {
                                    bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                                    localStream.Write(buffer, 0, bytesRead);
                                    bytesProcessed += bytesRead;
                                } while (bytesRead > 0);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure partway through can leave a partial local file behind, and its
                        // size is returned.
                        Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        // Each stream is closed only if it was opened, since a failure can happen
                        // before any of them exists.
                        if (response != null) response.Close();
                        if (remoteStream != null) remoteStream.Close();
                        if (localStream != null) localStream.Close();
                    }
                    return bytesProcessed;
               
        }

        /// <summary>
        /// Descompacta arquivo de fotos recebidos
        /// </summary>
        #region DonwloadEvent
        private void ConcluiDonwFotos()
        {
            // Clears the pending-download flag before the work, so timer1_Tick_1 may close the
            // form again.
            webClient = null;
            donw = false;
            tx_visor.Text = DateTime.Now.ToString() + " - Donwload concluído. \r\n" + tx_visor.Text;
            // Writes the current log to a new timestamped file before the delete and extraction
            // steps.
            salvaLogTxt();

            // Only the part before the first '.' is sent: "abc.zip" becomes "abc".
            string[] filename = arqDel.Split('.');

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    //Definindo o tipo de requisição
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + tok);
                    //Deletando
                    HttpResponseMessage response = client.DeleteAsync(BaseUrl + "/api/fotos/deletararquivocompactado/" + filename[0]).Result;
                }
            }
            catch
            {

            }

            // Extraction is skipped when the local zip is missing.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory.ToString() + "fotosDown.zip"))
            {
                using (ZipFile extrair = new ZipFile(AppDomain.CurrentDomain.BaseDirectory.ToString() + "fotosDown.zip"))
                {
                    var strSql = "";
                    SqlCommand _sddCmd;
                    SqlDataReader _dddrReader;
                    ConexaoBD con = new ConexaoBD();
                    var caminho = "";
                    if (con.conectar(cOrgao))
                    {

                        // Reads the destination folder from column Valor of the ControleTelas row
                        // with these keys; with no row, or a failed connection, caminho stays
                        // empty.
                        strSql = "Select top 1 * from ControleTelas where sistema = 'SysWELTENEXContas' and tela = 'CONTROLE_OS' and indice = 4";
                        _sddCmd = new SqlCommand(strSql, con.conexaoSQL);
                        _dddrReader = _sddCmd.ExecuteReader();
                        if (_dddrReader.HasRows)
                        {
                            if (_dddrReader.Read())
                            {
                                caminho = _dddrReader["Valor"].ToString();
                            }
                        }
                        _dddrReader.Dispose();
                        _dddrReader.Close();
                        _sddCmd.Dispose();
                    }

                    // An empty folder setting skips extraction without any message.
                    if (caminho != "")
                    {
                        // A missing folder throws DirectoryNotFoundException, which leaves this
                        // method; the using block still disposes the zip.
                        if (System.IO.Directory.Exists(caminho))
                        {
                            try
                            {
                                // The entries are copied into a list first, and each one is
                                // checked before it is written.
                                foreach (ZipEntry entrada in extrair.Entries.ToList())
                                {
                                    // Entries whose path resolves outside caminho are skipped, so
                                    // no file is written outside that folder.
                                    if (!entradaDentroDaPasta(caminho, entrada.FileName))
                                    {
                                        continue;
                                    }
                                    entrada.Extract(caminho);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The photos not extracted are named in a box, not dropped unseen.
                                MessageBox.Show("Erro ao extrair as fotos! Diretório (" + caminho + ")\r\n" + ex.Message);
                            }
                        }
                        else
                        {
                            throw new DirectoryNotFoundException("O arquivo destino não foi localizado. Diretório (" + caminho + ")");
                        }
                    }
                }
            }

            try
            {
                // Removes the local zip whether or not extraction succeeded; any failure to delete
                // is ignored.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\fotosDown.zip");
            }
            catch
            {

            }

            // Always the last step on the success path, so the form closes after every completed
            // download.
            this.Close();
        }
        #endregion

        /// <summary>
        /// Indica se o arquivo do zip fica dentro da pasta de destino
        /// </summary>
        private static bool entradaDentroDaPasta(string pasta, string nomeEntrada)
        {
            try
            {
                // Adds one trailing separator, so a prefix match on "C:\Fotos\" does not accept
                // "C:\Fotos2\...".
                string baseCompleta = Path.GetFullPath(pasta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // A rooted entry name replaces the base in Path.Combine, and ".." parts are
                // resolved: "../x.jpg" under "C:\Fotos" becomes "C:\x.jpg", which fails the test,
                // while "a/b.jpg" becomes "C:\Fotos\a\b.jpg", which passes.
                string destino = Path.GetFullPath(Path.Combine(baseCompleta, nomeEntrada));
                // Case is ignored, matching how Windows compares file paths.
                return destino.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Names that Path cannot handle, such as ones with invalid characters, count as
                // outside the folder.
                return false;
            }
        }

        /// <summary>
        /// Verifica se a OS tem fotos para download
        /// </summary>
        /// <param name="URLBase"></param>
        /// <param name="token"></param>
        /// <param name="anoRef"></param>
        /// <param name="mesRef"></param>
        /// <param name="lote"></param>
        /// <returns></returns>
        public String verificaFotos(string URLBase, String token, String anoRef, String mesRef, String lote)
        {
            // Starts at "[]", so a non-OK status and any exception both look like "no photos" to
            // the callers.
            string returUrlFotos = "[]";
            try
            {
                // Sends year, month and lot as form fields; the lot is the photo search scope for
                // every order in it.
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("anoReferencia", anoRef),
                    new KeyValuePair<string, string>("mesReferencia", mesRef),
                    new KeyValuePair<string, string>("grupoServico", lote),
                });

                using (HttpClient client = new HttpClient())
                {
                    //Definindo o tipo de requisição
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    //Efetuando a requisição
                    HttpResponseMessage response = client.PostAsync(URLBase + "/api/fotos/pesquisarfotos/", content).Result;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The body is returned unchanged and later sent as JSON to
                        // criaArquivoFotos.
                        returUrlFotos = response.Content.ReadAsStringAsync().Result;
                    }
                }

                return returUrlFotos;
            }
            catch
            {
                return returUrlFotos;
            }
        }

        /// <summary>
        /// Verifica se a OS tem fotos para download
        /// </summary>
        /// <param name="URLBase"></param>
        /// <param name="token"></param>
        /// <param name="anoRef"></param>
        /// <param name="mesRef"></param>
        /// <param name="lote"></param>
        /// <param name="num_os"></param>
        /// <returns></returns>
        public String verificaFotos_Os(string URLBase, String token, String anoRef, String mesRef, String lote, string num_os)
        {
            // Same as verificaFotos but limited to one order; failures also give "[]".
            string returUrlFotos = "[]";
            try 
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("anoReferencia", anoRef),
                    new KeyValuePair<string, string>("mesReferencia", mesRef),
                    new KeyValuePair<string, string>("grupoServico", lote),
                    new KeyValuePair<string, string>("numeroOrdemServico", num_os.Trim()),
                });

                using (HttpClient client = new HttpClient())
                {
                    //Definindo o tipo de requisição
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    //Efetuando a requisição
                    HttpResponseMessage response = client.PostAsync(URLBase + "/api/fotos/pesquisarfotos/", content).Result;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        returUrlFotos = response.Content.ReadAsStringAsync().Result;
                    }
                }

                return returUrlFotos;
            }
            catch
            {
                return returUrlFotos;
            }
        }
        /// <summary>
        /// Cria arquivo com as fotos para Download
        /// </summary>
        /// <param name="BaseUrl"></param>
        /// <param name="token"></param>
        /// <param name="dadosFotos"></param>
        /// <returns></returns>
        public String criaArquivoFotos(string BaseUrl, String token, String dadosFotos)
        {
            // Sends the photo list from the search back unchanged as JSON. It returns the reply
            // body, a quoted file name, or "" on a non-OK status or an exception; callers remove
            // the quotes.
            string returUrlFotos = "";
            try
            {
                StringContent content = new StringContent(dadosFotos, Encoding.UTF8, "application/json");

                using (HttpClient client = new HttpClient())
                {
                    //Definindo o tipo de requisição
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    //Efetuando a requisição
                    HttpResponseMessage response = client.PostAsync(BaseUrl + "/api/fotos/download/", content).Result;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        returUrlFotos = response.Content.ReadAsStringAsync().Result;
                    }
                }

                return returUrlFotos;
            }
            catch
            {
                return returUrlFotos;
            }
        }

        /// <summary>
        /// Preenche espaços da string
        /// </summary>
        /// <param name="espacos_antesdepois"></param>
        /// <param name="palavra"></param>
        /// <param name="numero"></param>
        /// <returns></returns>
        private string preencheespaco(string espacos_antesdepois, string palavra, int numero)
        {
            // A null word is treated as empty, so a missing API field becomes spaces only.
            if (palavra == null)
            {
                palavra = "";
            }
            string espacos = "";
            string retorno = "";

            // "espaco_antes" pads on the left (right-aligned), and any other value pads on the
            // right: ("espaco_antes", "42", 5) gives "   42" and ("espaco_depois", "AB", 4) gives
            // "AB  ".
            if (espacos_antesdepois == "espaco_antes")
            {
                // A word as long as numero or longer gets no spaces and is not cut, so a long
                // value shifts every later column of the line.
                for (int i = 0; i < numero - palavra.Length; i++)
                {
                    espacos = espacos + " ";
                }
                retorno = espacos + palavra;
            }
            else
            {
                for (int i = 0; i < numero - palavra.Length; i++)
                {
                    espacos = espacos + " ";
                }
                retorno = palavra + espacos;
            }

            return retorno;
        }

        /// <summary>
        /// Preenche os parâmetros da inserção em GET_WEBAPI_INOVACAO
        /// </summary>
        private static void adicionaParametrosInsercao(SqlCommand comando, string codBusca, string linha, string Lote, string numeroOrdemServico)
        {
            // The order number is split by position: "00012320317" gives numOs 123 (characters
            // 0-5) and anoOs 2031 (characters 6-9). A shorter value makes Substring throw, and
            // insereRetornoNoBD catches that.
            comando.Parameters.AddWithValue("@codBusca", codBusca);
            comando.Parameters.AddWithValue("@linha", linha);
            comando.Parameters.AddWithValue("@lote", Lote);
            comando.Parameters.AddWithValue("@numOs", Convert.ToInt32(numeroOrdemServico.Substring(0, 6)));
            comando.Parameters.AddWithValue("@anoOs", Convert.ToInt32(numeroOrdemServico.Substring(6, 4)));
        }

        #region insereRetornoNoBD
        /// <summary>
        /// Writes one fixed-width line per API item into GET_WEBAPI_INOVACAO. The first 3
        /// characters are the record type and the next 15 the order number. Every insert shares
        /// codBusca and has situacao 0. An exception removes the rows of codBusca and Lote, is shown
        /// and closes the form.
        /// </summary>
        private void insereRetornoNoBD(RootObject dadosRetornoApi, Orgao cOrgao, string Lote, string codBusca)
        {

            string palavra_montada = "";
            SqlCommand _ddd;
            string _StrSql;
            // One ConexaoBD serves every insert; conectar is called before each one, and a row is
            // skipped without error when it returns false.
            ConexaoBD dContas = new ConexaoBD();

            ///  
            /// Montar D.10
            ///  

            try
            {
                foreach (var documento in dadosRetornoApi.ordemServico)
                {
                    // Orders with status "00" get no D10 line; in mode "3" they get a marker row
                    // with D '0' instead.
                    if (documento.tipoStatusExecutado != "00")
                    {
                        palavra_montada = "D10";
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.tipoStatusExecutado, 2);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.retornarParaExecucao, 1);
                        // Ninety spaces fill a fixed gap between the return flag and the current
                        // reading.
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", "", 90);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraAtual, 8);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoEquipeServico, 4);

                        if (documento.dataExecucao != "" && documento.dataExecucao != null)
                        {
                            // Parsed with Convert.ToDateTime in the current culture, then written
                            // as dd/MM/yyyy; an empty or null date is written as "30/12/1899".
                            DateTime dataMostrar = Convert.ToDateTime(documento.dataExecucao);
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", dataMostrar.ToString("dd/MM/yyyy").Substring(0, 10), 10);
                        }
                        else
                        {
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", "30/12/1899", 10);
                        }

                        if (documento.horaExecucao != "" && documento.horaExecucao != null)
                        {
                            // Characters 11-18 are the time part of a value laid out as
                            // yyyy-MM-ddTHH:mm:ss; a shorter value throws and ends in the catch
                            // below.
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.horaExecucao.Substring(11, 8), 8);
                        }
                        else
                        {
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", "", 8);
                        }

                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.existeFotoCapturada, 1);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroHidrometro, 12);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroHidrometroNovo, 12);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraAnterior, 8);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroLacreNovo, 20);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoTipoServicoExecutado, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoMotivoImpedimento, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoTipoCorte, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoVeiculo, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.quilometragemVeiculo, 10);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraAtualHidrometroAntigo, 8);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.hdRetirado, 1);

                        if (documento.horaInicioExecucao != "" && documento.horaInicioExecucao != null)
                        {
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.horaInicioExecucao.Substring(11, 8), 8);
                        }
                        else
                        {
                            palavra_montada = palavra_montada + preencheespaco("espaco_depois", "00:00:00", 8);
                        }

                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.solicitarSupervisao, 1);
                        // Line breaks are removed so the record stays on one line; a null
                        // observacao makes Regex.Replace throw, which ends in the catch below.
                        var verifica_obs = Regex.Replace(documento.observacao, @"\r\n?|\n", "");
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", verifica_obs, 300);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.existeAssinatura, 1);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoTipoCorte02, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoEquipeServico, 5);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.longitudeGPS, 19);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.latitudeGPS, 19);
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.statusSupervisao, 9);
                        palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.parecerSupervisao, 500);

                        if (dContas.conectar(cOrgao))
                        {
                            // Apostrophes become spaces, which keeps the line length; only D10
                            // lines get this replacement.
                            palavra_montada = palavra_montada.Replace("'", " ");
                            // The D column repeats the record type without its "D" prefix;
                            // situacao starts at 0 for every inserted row.
                            _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'10',@lote,0,@numOs,@anoOs)";
                            _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                            adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                            int retornoSql = _ddd.ExecuteNonQuery();
                            _ddd.Dispose();
                        }
                    }
                    else if (tipobaixa == "3")
                    {
                        if (dContas.conectar(cOrgao))
                        {
                            // A marker row with the text "Consulta na api" in place of a record
                            // line, keyed by the order number like the other rows.
                            palavra_montada = "Consulta na api";
                            _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'0',@lote,0,@numOs,@anoOs)";
                            _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                            adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                            int retornoSql = _ddd.ExecuteNonQuery();
                            _ddd.Dispose();
                        }
                    }
                }

                ///  
                /// Montar D.12
                ///  
                foreach (var documento in dadosRetornoApi.servicosLancamentoOrdemServico)
                {

                    // D12 holds one service entry: code, date and three times of day formatted
                    // from the object's date values.
                    palavra_montada = "D12";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.codigoServico, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.dataExecucaoServico.ToString("dd/MM/yyyy"), 10);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.horaInicialServico.ToString("HH:mm:ss"), 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.horaFinalServico.ToString("HH:mm:ss"), 8);
                    // The time spent is written as a time of day, HH:mm:ss.
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.tempoGastoServico.ToString("HH:mm:ss"), 8);

                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'12',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.15
                ///  

                foreach (var documento in dadosRetornoApi.membrosEquipeExecucao)
                {
                    // D15 holds one team member entry: team, responsible agent and agent codes,
                    // each right-aligned in 5 characters.
                    palavra_montada = "D15";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoEquipe, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoAgenteResponsavel, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoAgente, 5);

                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'15',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.20
                ///  

                foreach (var documento in dadosRetornoApi.fraudeOrdemServico)
                {
                    // D20 holds the fraud details; one-character fields are flags and numbers are
                    // right-aligned.
                    palavra_montada = "D20";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoProvidencia, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.grupoCorte, 2);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.existeVazamentoRamal, 1);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.existeVazamentoCavalete, 1);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.localFoiPreservado, 1);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroBoletimOcorrencia, 60);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.hidrometroFoiRemovido, 1);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.existeFonteAbastecimentoAuxiliar, 1);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.valorPesquisaVazamento, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.numeroInfracao, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoImpedimentoLeitura, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.numeroMoradores, 3);

                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'20',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.30
                ///  

                foreach (var documento in dadosRetornoApi.classificacaoesOrdensServico)
                {
                    // D30 holds one classification code per line.
                    palavra_montada = "D30";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoClassificacao, 5);

                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'30',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.50
                ///  

                foreach (var documento in dadosRetornoApi.materiaisOrdemServico)
                {
                    // D50 holds one material with its quantity used, right-aligned in 8
                    // characters.
                    palavra_montada = "D50";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoMaterial, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.quantidadeUtilizada, 8);

                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'50',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.60
                ///  

                foreach (var documento in dadosRetornoApi.afericaoHidrometroTipo1)
                {
                    // D60 holds meter calibration readings, each in 8 characters, followed by a
                    // 90-character result text.
                    palavra_montada = "D60";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraInicialVLC, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraInicialVLP, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraFinalVLC, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraFinalVLP, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diferencaVLC, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diferencaVLP, 8);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.resultadoAfericao, 90);
                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'60',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }



                ///  
                /// Montar D.61
                ///  

                foreach (var documento in dadosRetornoApi.afericaoHidrometroTipo2)
                {
                    // D61 holds readings, differences and results at three flow points, each
                    // right-aligned in 12 characters.
                    palavra_montada = "D61";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraInicialQMinimo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraFinalQMinimo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diferencaQMinimo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraInicialQTransicao, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraFinalQTransicao, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diferencaQTransicao, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraInicialQMaximo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.leituraFinalQMaximo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diferencaQMaximo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.resultadoQMinimo, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.resultadoQTransicao, 12);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.resultadoQMaximo, 12);
                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'61',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }



                ///  
                /// Montar D.70
                ///  

                foreach (var documento in dadosRetornoApi.dadosTecnicos)
                {
                    // D70 holds the technical data: two-character codes padded on the right,
                    // measurements right-aligned.
                    palavra_montada = "D70";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.tipoServico, 2);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.localColeta, 2);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.lado, 2);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoLocalizacao, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.distancia, 10);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.profundidade, 10);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.diametro, 10);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoMaterial, 5);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.conservacao, 2);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.pavimentacao, 2);
                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'70',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.80
                ///  

                foreach (var documento in dadosRetornoApi.questoesVistoria)
                {
                    palavra_montada = "D80";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    // Codes below 100 get the prefix "101": "5" becomes "1015" and "42" becomes
                    // "10142"; codes of 100 and up stay as they are. A code that is not numeric
                    // throws and ends in the catch below.
                    if (int.Parse(documento.codigoCadastroVistoria) < 100)
                    {
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", "101" + documento.codigoCadastroVistoria, 5);

                    }
                    else
                    {
                        palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoCadastroVistoria, 5);
                    }
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente1, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente2, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente3, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente4, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente5, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente6, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente7, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente8, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente9, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.respostaAgente10, 20);
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.textoRespostaAberta, 100);
                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'80',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }

                ///  
                /// Montar D.90
                ///  

                foreach (var documento in dadosRetornoApi.lancamentoTipoServico)
                {
                    palavra_montada = "D90";
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", documento.numeroOrdemServico, 15);
                    palavra_montada = palavra_montada + preencheespaco("espaco_antes", documento.codigoTipoServico, 5);
                    // The requested-service note also has its line breaks removed and is padded to
                    // 100 characters.
                    var verifica_obs = Regex.Replace(documento.observacaoServicoSolicitado, @"\r\n?|\n", "");
                    palavra_montada = palavra_montada + preencheespaco("espaco_depois", verifica_obs, 100);
                    if (dContas.conectar(cOrgao))
                    {
                        _StrSql = "insert into GET_WEBAPI_INOVACAO(CodBusca,linha,D,Lote,situacao,numOs,anoOs) values (@codBusca,@linha,'90',@lote,0,@numOs,@anoOs)";
                        _ddd = new SqlCommand(_StrSql, dContas.conexaoSQL);
                        adicionaParametrosInsercao(_ddd, codBusca, palavra_montada, Lote, documento.numeroOrdemServico);
                        int retornoSql = _ddd.ExecuteNonQuery();
                        _ddd.Dispose();
                    }
                }
                tx_visor.Text = DateTime.Now.ToString() + " - Finalizando processo. \r\n" + tx_visor.Text;
                tx_visor.Text = DateTime.Now.ToString() + " - Processo finalizado. \r\n" + tx_visor.Text;
                // Each key imported without error writes its own log file.
                salvaLogTxt();
            }
            catch (Exception ex)
            {
                // The lines this key (CodBusca and Lote) already wrote are removed, so no partial
                // import stays behind, and the error is shown before the form closes.
                if (dContas.conectar(cOrgao))
                {
                    // Deletes only the rows with this CodBusca and lot. In a run with lots 3107
                    // and 3108 under CodBusca 42, a failure in 3108 leaves the 3107 rows in place;
                    // keys with the same lot lose their rows too.
                    _ddd = new SqlCommand("delete from GET_WEBAPI_INOVACAO where CodBusca = @codBusca and Lote = @lote", dContas.conexaoSQL);
                    _ddd.Parameters.AddWithValue("@codBusca", codBusca);
                    _ddd.Parameters.AddWithValue("@lote", Lote);
                    _ddd.ExecuteNonQuery();
                    _ddd.Dispose();
                }
                MessageBox.Show("Erro ao salvar os dados das Ordens de Serviço! Favor entrar em contato com o Suporte.\r\n" + ex.Message);
                // The callers' IsDisposed checks stop further keys and rows once the form has
                // closed here.
                this.Close();
            }
        }
        #endregion

        /// <summary>
        /// Gera Log
        /// </summary>
        public void salvaLogTxt()
        {
            // BaseDirectory usually ends with a separator already, so the extra one gives a
            // doubled separator, which Windows accepts.
            var sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Logs";
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            StreamWriter _testData;
            // "HH" is the 24-hour clock, so runs 12 hours apart on the same day get different names.
            var fileName = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Logs\\BuscaApi" + string.Format("{0:yyyyMMdd_HHmmss}", DateTime.Now) + ".txt";
            // Two calls in the same second get the same name, and CreateText replaces the earlier
            // file.
            _testData = File.CreateText(fileName);
            // Writes the whole log, newest entry first.
            _testData.WriteLine(tx_visor.Text);
            _testData.Close();
        }

        private void timer_finaliza_Tick(object sender, EventArgs e)
        {
            // Fires after 45000 ms (45 seconds) once the timer is enabled.
            this.Close();
        }

        private void FrmBuscaDados_WebAPi_Inovacao_Load(object sender, EventArgs e)
        {
            // Makes sure the form is visible once it loads.
            this.Visible = true;
        }
    }
}
