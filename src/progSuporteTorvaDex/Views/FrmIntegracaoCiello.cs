/*
 * Runs one operation against an HTTP order service for a single guia and card machine, and keeps
 * the SQL tables cielo and cieloBaixa in step with each order. The constructor stores the
 * credentials and settings, splits the guia into the shared fields tipo, indice, codLig_numReq,
 * data_ref, data_ref_BD and dv, and starts timer1; the first tick runs the method chosen by tipoOP
 * and then closes the form. The creation methods build a Pedido_Cielo from billing tables chosen
 * by tipo, POST it, insert or repoint the cielo row, and then PLACE the order. The other
 * operations look up the cielo row for the guia and machine and then CLOSE, DELETE or query that
 * order. situacaoCielo is set to 1 on insert, 2 after PLACE, 3 after DELETE, 4 when an order is
 * settled and 5 when BaixarMaquina closes an unpaid order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Forms;

using Newtonsoft.Json;

using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;

namespace progSuporteTorvaDex.Views
{
    public partial class FrmIntegracaoCiello : Form
    {
        // os dados abaixo são fixos
        // criação de pedido
        public Orgao cOrgao;
        /// <summary>
        /// client_id, access_token and merchant_id are sent as the client-id, access-token and
        /// merchant-id request headers on every HTTP call this form makes. None of them is checked
        /// or changed here, so whatever the caller passes to the constructor goes to the service as
        /// it is.
        /// </summary>
        public string client_id;
        public string access_token;
        public string merchant_id;
        /// <summary>
        /// Chooses which single method timer1_Tick runs: 1 PostCriarPedido, 2 Put_finalizarPedido,
        /// 3 delete_pedido, 4 LiberarPagamento, 5 BaixarMaquina, 9 EnviaEmBloco. Any other value
        /// runs nothing, and the form only closes.
        /// </summary>
        public int tipoOP;
        /// <summary>
        /// Prefix of every request URL. The methods join it directly with "/orders/" and an order
        /// id, and they add or trim no separator.
        /// </summary>
        public string urlBase;
        /// <summary>
        /// Key that links this form to its row in the cielo table through the guia column. For
        /// tipoOP 9 it instead holds the name of the table that EnviaEmBloco reads, and
        /// EnviaEmBloco then overwrites it with each row's guia.
        /// </summary>
        public string NumGuia;
        /// <summary>
        /// Every lookup and insert on the cielo table filters on or stores this machine name. A
        /// null value is sent as an empty string, so it matches only rows stored with an empty
        /// name.
        /// </summary>
        public string nomeMaqCartao;
        /// <summary>
        /// Numeric first character of the guia. It picks the branch in PostCriarPedido and
        /// PostCriarPedido_simpl: 0 reads faturamento and espelho_conta (or CONTAARRASTE for a
        /// non-"00" indice in PostCriarPedido), 1 reads CONTAARRASTE, 5 reads the requerimento
        /// tables, and 3 or 4 read DA_ESPELHO_CONTA.
        /// </summary>
        public int tipo;
        /// <summary>
        /// Characters 1 and 2 of the guia, kept as text. PostCriarPedido compares it with "00", and
        /// the queries convert it with Convert.ToInt32, which throws on text that is not numeric.
        /// </summary>
        public string indice;
        /// <summary>
        /// Characters 3 to 7 of the guia. They are placed into the order number and reference, and
        /// are converted to an int for the cod_ligacao or num_requerimento filters.
        /// </summary>
        public string codLig_numReq;
        public string data_ref;
        /// <summary>
        /// The same six characters with the first two moved to the end, which is the form matched
        /// against data_ref, data_proc and data_ref_requerimento after Convert.ToInt32. For
        /// example, "123456" becomes "345612".
        /// </summary>
        public string data_ref_BD;
        /// <summary>
        /// Everything from character 14 of the guia to its end. It may be empty when the guia is
        /// exactly 14 characters long.
        /// </summary>
        public string dv;

        /// <summary>
        /// Only stores the settings and prepares the guia fields. No network or database work
        /// happens here, because timer1 starts the operation after its 15000 ms interval, set in
        /// InitializeComponent, has passed.
        /// </summary>
        public FrmIntegracaoCiello(string _urlbase, int _tipoOP, Orgao _cOrgao, string _client_id, string _access_token, string _merchant_id, string guia, string _nomeMaqCartao)
        {
            InitializeComponent();
            client_id = _client_id;
            access_token = _access_token;
            merchant_id = _merchant_id;
            cOrgao = _cOrgao;
            tipoOP = _tipoOP;
            urlBase = _urlbase;
            nomeMaqCartao = _nomeMaqCartao;
            NumGuia = guia;
            // A guia whose first character is "t" is stored without being split, so tipo keeps 0
            // and the string fields stay null. Any other guia must be at least 14 characters long
            // and begin with a digit; otherwise Substring or Convert.ToInt16 throws and the
            // constructor fails.
            if (guia.Substring(0,1) != "t")
            {
                // Worked split: for the guia "0001234512345 67" without the space, that is
                // "000123451234567", tipo is 0, indice is "00", codLig_numReq is "12345", data_ref
                // is "123456", data_ref_BD is "345612" and dv is "7".
                tipo = Convert.ToInt16(guia.Substring(0,1));
                indice = guia.Substring(1,2);
                codLig_numReq = guia.Substring(3, 5);
                data_ref = guia.Substring(8, 6);
                data_ref_BD = data_ref.Substring(2, 4) + data_ref.Substring(0, 2);
                dv = guia.Substring(14);
            }
            // Enabling the timer is the only thing that starts the operation. Once it is enabled,
            // the chosen method runs on the UI thread about fifteen seconds after construction.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Runs the operation once and then closes the form. Every method called here blocks on
        /// HTTP calls through .Result on the UI thread, so the window does not respond until the
        /// method returns.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is turned off before any work starts. MessageBox.Show pumps window
            // messages, so if the timer stayed on, a later tick could begin the same operation
            // again while a dialog from the first one is open.
            timer1.Enabled = false;

            switch (tipoOP)
            {
                case 1:
                    PostCriarPedido();
                    break;
                case 2:
                    // Only this case uses the returned value. A successful finalize writes the
                    // guia into tx_visor just before the form closes.
                    if (Put_finalizarPedido())
                    {
                        tx_visor.Text = NumGuia + "\r\n";
                    }
                    break;
                case 3:
                    delete_pedido();
                    break;
                case 4:
                    LiberarPagamento();
                    break;
                case 5:
                    BaixarMaquina();
                    break;
                case 9:
                    // Here NumGuia holds a table name, not a guia. EnviaEmBloco reads that table
                    // and replaces NumGuia with each row's guia as it goes.
                    EnviaEmBloco(NumGuia);
                    break;
                default:
                    break;
            }
            // The form closes after every branch, including unknown tipoOP values and failures.
            // Results reach the user only through the message boxes that the called methods show
            // before this line.
            this.Close();
        }

        /// <summary>
        /// Settles every open order for nomeMaqCartao in one pass. For each cielo row it asks the
        /// service whether the order is paid, closes the order there, and updates the row. Paid
        /// orders also get a cieloBaixa record. Orders whose lookup fails are left as they are for
        /// a later run.
        /// </summary>
        public bool BaixarMaquina()
        {
            bool rfinalizarpedido = false;
            bool rgravaarquivo = false;
            SqlCommand cmd;
            SqlDataReader dr;
            string str;
            // conc holds the reader over the cielo rows for the whole loop, while conu carries the
            // inserts and updates for each row. This is needed because the reader on conc is still
            // open while the writes run.
            ConexaoBD conc = new ConexaoBD();
            ConexaoBD conu = new ConexaoBD();
            if (conc.conectar(cOrgao))
            {
                // Rows already at situacaoCielo 4 or 5 are left out, so orders that this method or
                // Put_finalizarPedido has already finished are not queried or closed again.
                str = "select * from cielo where situacaoCielo not in (4,5) and nomeMaqCartao=@maq";
                cmd = new SqlCommand(str, conc.conexaoSQL);
                cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // The outer reader stays open on conc while this loop makes HTTP calls.
                        // The updates go through conu.conectar, which is called again for each
                        // row.
                        switch (Get_VerificaPagamento_Simp(dr["idPedidoCielo"].ToString()))
                        {
                            // A return of 0 means the service reports the order PAID. The order is
                            // closed first, and the local records change only after that CLOSE
                            // succeeds, so a failed CLOSE leaves the row open for the next run.
                            case 0:
                                if (Put_situacaoPedido("CLOSE", dr["idPedidoCielo"].ToString()))
                                {

                                    // Everything inside this try reads dr for the current row. It
                                    // must run before the loop calls dr.Read() again, or the guia
                                    // written to cieloBaixa would belong to another row.
                                    try
                                    {
                                        //gravar no sql

                                        string idp = dr["idPedidoCielo"].ToString();
                                        // The cieloBaixa row records a payment against the guia
                                        // of the order being settled, together with its id.
                                        if (conu.conectar(cOrgao))
                                        {
                                            // The row is written with situacao 0 and the server's
                                            // GETDATE() as its time. Its guia comes from the cielo
                                            // row being read, not from NumGuia, because this
                                            // method works on every guia of the machine.
                                            str = "insert into cieloBaixa(guia, idPedidoCielo, data, situacao) values(@guia, @id, GETDATE(), 0)";
                                            cmd = new SqlCommand(str, conu.conexaoSQL);
                                            cmd.Parameters.AddWithValue("@guia", dr["guia"].ToString());
                                            cmd.Parameters.AddWithValue("@id", idp);
                                            int iid = cmd.ExecuteNonQuery();
                                            if (iid > 0)
                                            {
                                                rgravaarquivo = true;
                                            }
                                            cmd.Dispose();
                                        }
                                        //finalizar o pedido em caso de baixa na bd da prefeitura
                                        if (rgravaarquivo)
                                        {
                                            // The status change to situacaoCielo 4 and situacao 1
                                            // depends on rgravaarquivo, which only the insert
                                            // above sets. Because the update filters on
                                            // idPedidoCielo, every cielo row that carries this
                                            // order id is updated.
                                            if (conu.conectar(cOrgao))
                                            {
                                                str = "update cielo set situacaoCielo=4, situacao=1, data=getdate() where idPedidoCielo=@id";
                                                cmd = new SqlCommand(str, conu.conexaoSQL);
                                                cmd.Parameters.AddWithValue("@id", idp);
                                                cmd.ExecuteNonQuery();
                                                cmd.Dispose();
                                                // tx_visor.Text is replaced rather than appended to,
                                                // so after the loop it shows only the guia of the
                                                // last row that was settled.
                                                tx_visor.Text = dr["guia"].ToString() + "\r\n";
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Any database exception after a successful CLOSE ends up
                                        // here. The order is then closed on the service, but the
                                        // row keeps its old situacaoCielo and stays eligible for
                                        // the next run.
                                        tx_visor.Text = dr["guia"].ToString() + " -Pago na cielo, erro ao finalizar(situacaoCielo=4) tabela sql. \r\n";
                                    }
                                }

                                break;
                            // A return of 1 means the service answered but the status was not
                            // PAID. The order is closed anyway and the row moves to situacaoCielo
                            // 5 with situacao 4, and no cieloBaixa record is written.
                            case 1:
                                if (Put_situacaoPedido("CLOSE", dr["idPedidoCielo"].ToString()))
                                {
                                    try
                                    {
                                        //finalizar o pedido em caso de baixa na bd da prefeitura
                                        if (conu.conectar(cOrgao))
                                        {
                                            str = "update cielo set situacaoCielo=5, situacao=4, data=getdate() where idPedidoCielo=@id";
                                            cmd = new SqlCommand(str, conu.conexaoSQL);
                                            cmd.Parameters.AddWithValue("@id", dr["idPedidoCielo"].ToString());
                                            cmd.ExecuteNonQuery();
                                            cmd.Dispose();
                                        }
                                    }
                                    catch
                                    {
                                        tx_visor.Text = dr["guia"].ToString() + " -Não Pago na cielo, erro ao finalizar(situacaoCielo=5) tabela sql. \r\n";
                                    }
                                }

                                //retorno false aqui siginifca pedido não pago na maquina; ai certo fechar o pedido

                                break;
                            // A return of 2 means the service lookup failed or threw. The row and
                            // the order are both left untouched.
                            default:
                                break;
                        }
                    }
                }
                // The reader is closed before the connections are disposed. This cleanup runs only
                // when conc managed to connect.
                dr.Close();
                conu.Dispose();
                conc.Dispose();
            }
            return rfinalizarpedido;
        }

        /// <summary>
        /// Creates one order for each guia listed in column campo01 of the table named by
        /// nome_temp. It reuses PostCriarPedido_simpl for each row and stops at the first failure;
        /// orders already created stay in place. It returns false on the first failure, on an
        /// exception, or when the table has no rows.
        /// </summary>
        public bool EnviaEmBloco(string nome_temp)
        {
            SqlCommand cmd;
            SqlDataReader dr;
            string str;
            ConexaoBD con = new ConexaoBD();
            if (con.conectar(cOrgao))
            {
                // The table name cannot be passed as a SQL parameter, so it is put into the query
                // text through QuoteTableName, which brackets each dotted part. For example,
                // "dbo.lote" becomes "[dbo].[lote]".
                str = "select campo01 from " + QuoteTableName(nome_temp) + " ";
                cmd = new SqlCommand(str, con.conexaoSQL);
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    try
                    {
                        while (dr.Read())
                        {
                            // PostCriarPedido_simpl takes no arguments and reads NumGuia and the
                            // parsed fields instead, so each row overwrites them first. The split
                            // follows the same rules as the constructor, except that a value
                            // starting with "t" is not skipped. After the loop, the fields hold
                            // the last row's values.
                            NumGuia = dr["campo01"].ToString();
                            tipo = Convert.ToInt16(NumGuia.Substring(0, 1));
                            indice = NumGuia.Substring(1, 2);
                            codLig_numReq = NumGuia.Substring(3, 5);
                            data_ref = NumGuia.Substring(8, 6);
                            data_ref_BD = data_ref.Substring(2, 4) + data_ref.Substring(0, 2);
                            dv = NumGuia.Substring(14);

                            //rotina de postar pedido cielo
                            if (PostCriarPedido_simpl() == false)
                            {
                                MessageBox.Show("Erro ao enviar Debitos em bloco!");
                                dr.Close();
                                cmd.Dispose();
                                return false;
                            }
                        }
                    }
                    catch
                    {
                        // A campo01 value shorter than 14 characters, or one whose first character
                        // is not a digit, throws during the split above and ends the batch here
                        // with the same message as a failed post.
                        MessageBox.Show("Erro ao enviar Debitos em bloco!");
                        dr.Close();
                        cmd.Dispose();
                        return false;
                    }
                }
                else
                {
                    // An existing table with no rows is reported as its own case, with a message
                    // that differs from the post failure.
                    MessageBox.Show("Tabela temporaria vazia! - envio em bloco.");
                    dr.Close();
                    cmd.Dispose();
                    return false;
                }
                dr.Dispose();
                dr.Close();
                cmd.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Builds a bracketed multi-part identifier by splitting on "." and quoting each part with
        /// SqlCommandBuilder.QuoteIdentifier. That method wraps the part in brackets and doubles
        /// any "]" inside it, so "a]b" becomes "[a]]b]".
        /// </summary>
        private static string QuoteTableName(string name)
        {
            using (var builder = new SqlCommandBuilder())
            {
                string[] parts = name.Split('.');
                for (int i = 0; i < parts.Length; i++)
                {
                    // Empty parts are kept as they are, so the dots stay in place. For example,
                    // "db..t" becomes "[db]..[t]".
                    if (parts[i].Length > 0)
                    {
                        parts[i] = builder.QuoteIdentifier(parts[i]);
                    }
                }
                return string.Join(".", parts);
            }
        }

        /// <summary>
        /// Cancels the order recorded for NumGuia and nomeMaqCartao. It sends DELETE only when the
        /// row's situacaoCielo is not 3 or 4, then sets the row to situacaoCielo 3 and situacao 0.
        /// It returns true only when the service accepted the delete.
        /// </summary>
        public bool delete_pedido()
        {

            try
            {
                string id_ped = "";
                string sit = "";
                bool retorno_pedido = false;
                SqlCommand cmd;
                SqlDataReader dr;
                string str;
                ConexaoBD con = new ConexaoBD();
                if (con.conectar(cOrgao))
                {
                    // Only rows whose situacao is below 4 are considered. If several rows match,
                    // the first one the reader returns decides both the order id and the state.
                    str = "select * from cielo where guia=@guia and nomeMaqCartao = @maq and situacao < 4 ";
                    cmd = new SqlCommand(str, con.conexaoSQL);
                    cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                    cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                    dr = cmd.ExecuteReader();
                    if (dr.HasRows)
                    {
                        if (dr.Read())
                        {
                            id_ped = dr["idPedidoCielo"].ToString();
                            sit = dr["situacaoCielo"].ToString();
                        }
                    }
                    dr.Dispose();
                    dr.Close();
                    cmd.Dispose();
                }
                // sit stays "" when no row matched or the connection failed. The switch compares
                // the situacaoCielo text, so a value such as "1" or "2" falls through to the
                // delete branch.
                switch (sit)
                {
                    case "":
                        retorno_pedido = false;// não encontrado
                        MessageBox.Show("Situação null!");
                        break;
                    // A row that is already cancelled shows the same text as a successful cancel,
                    // but the method returns false because it sends no request.
                    case "3":
                        retorno_pedido = false;// não encontrado
                        MessageBox.Show("Pedido cancelado com sucesso!");
                        break;

                    case "4":
                        retorno_pedido = false;// ja esta pago e fechado / *consulta na sql*
                        MessageBox.Show("Pedido se encontra Finalizado!");
                        break;

                    // This branch covers situacaoCielo 1, 2 and any other value not listed above,
                    // such as 5. All of them are sent to the service for deletion.
                    default:
                        using (var httpClient = new HttpClient())
                        {
                            httpClient.DefaultRequestHeaders.Add("client-id", client_id);
                            httpClient.DefaultRequestHeaders.Add("access-token", access_token);
                            httpClient.DefaultRequestHeaders.Add("merchant-id", merchant_id);
                            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            // ServicePointManager.SecurityProtocol is a process-wide setting. The
                            // |= adds TLS 1.0, 1.1 and 1.2 to the protocols already enabled, so it
                            // also affects every other connection the process opens after this
                            // line.
                            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                            HttpResponseMessage result = httpClient.DeleteAsync(urlBase + "/orders/" + id_ped).Result;

                            if (result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string body = result.Content.ReadAsStringAsync().Result;
                                // A 200 reply counts as a cancel only when its body is empty. A
                                // 200 with any content is reported as an error, and the row is
                                // left unchanged.
                                if (body == "")
                                {
                                    retorno_pedido = true;
                                    //*atualiza bd
                                    if (con.conectar(cOrgao))
                                    {
                                        // The update filters on the order id, so it changes every
                                        // cielo row that carries this id and resets situacao to 0.
                                        str = "update cielo set situacaoCielo=3, data=getdate(), situacao=0 where idPedidoCielo=@id";
                                        cmd = new SqlCommand(str, con.conexaoSQL);
                                        cmd.Parameters.AddWithValue("@id", id_ped);
                                        cmd.ExecuteNonQuery();
                                        cmd.Dispose();
                                    }
                                    MessageBox.Show("Pedido cancelado com sucesso!");
                                    //-------
                                }
                                else
                                {
                                    MessageBox.Show("Erro ao cancelar Pedido!");
                                    retorno_pedido = false;
                                }
                            }
                            else
                            {
                                //pedido nao encontrado na cielo
                                // !!!!- Pedido não encontrado na Cielo, provável que foi digitalizada errado ou que já foi cancelado
                                MessageBox.Show("Erro ao consultar pedido na Cielo!");
                                // Any status other than 200, such as 404 for an unknown id, lands
                                // here. The local row is left as it was.
                                retorno_pedido = false;
                            }
                        }
                        break;
                }

                return retorno_pedido;
            }
            catch (Exception _erro)
            {
                // This catch also covers failures in the database lookup and the HTTP call,
                // because the whole method runs inside one try.
                MessageBox.Show(_erro.Message);
                return false;
            }
        }

        /// <summary>
        /// Settles the order for NumGuia on this machine. If the service reports it paid, the
        /// method closes it, records it in cieloBaixa and sets the row to 4 and 1. If not, it
        /// offers to close the order and sets the row to 4 and 4. It returns true only on the paid
        /// path once CLOSE succeeds.
        /// </summary>
        public bool Put_finalizarPedido()
        {
            try
            {
                SqlCommand cmd;
                SqlDataReader dr;
                string str;
                ConexaoBD con = new ConexaoBD();
                bool gravaarquivo = false;
                string idpPed = "";
                if (con.conectar(cOrgao))
                {
                    // The lookup matches the one in delete_pedido. idpPed stays "" when no row
                    // matches, and that empty id is then used in the service calls below.
                    str = "select * from cielo where guia=@guia and nomeMaqCartao = @maq and situacao < 4 ";
                    cmd = new SqlCommand(str, con.conexaoSQL);
                    cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                    cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                    dr = cmd.ExecuteReader();
                    if (dr.HasRows)
                    {
                        if (dr.Read())
                        {
                            idpPed = dr["idPedidoCielo"].ToString();
                        }
                    }
                    dr.Dispose();
                    dr.Close();
                    cmd.Dispose();
                }

                // Get_VerificaPagamento repeats the lookup on its own. It returns true only when
                // the row is at situacaoCielo 2 and the service reports PAID, and it shows its own
                // message for every other known state before the prompt below can appear.
                if (Get_VerificaPagamento())
                {
                    // The order is closed on the service before anything is written locally. A
                    // failed CLOSE returns false and leaves both tables as they were.
                    if (Put_situacaoPedido("CLOSE", idpPed))
                    {
                        //libera a maquina do pedido
                         //gravar no sql
                        if (con.conectar(cOrgao))
                        {
                            // The cieloBaixa insert records the payment. The status update below
                            // runs only when the insert reports at least one row written.
                            str = "insert into cieloBaixa(guia, idPedidoCielo, data, situacao) values(@guia, @id, GETDATE(), 0)";
                            cmd = new SqlCommand(str, con.conexaoSQL);
                            cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                            cmd.Parameters.AddWithValue("@id", idpPed);
                            int iid = cmd.ExecuteNonQuery();
                            if (iid > 0)
                            {
                                gravaarquivo = true;
                            }
                            cmd.Dispose();
                        }
                        //finalizar o pedido em caso de baixa na bd da prefeitura
                        if (gravaarquivo)
                        {
                            if (con.conectar(cOrgao))
                            {
                                // situacaoCielo 4 with situacao 1 is the state for a settled, paid
                                // order, the same one BaixarMaquina sets in its paid case.
                                str = "update cielo set situacaoCielo=4, situacao=1, data=getdate() where idPedidoCielo=@id";
                                cmd = new SqlCommand(str, con.conexaoSQL);
                                cmd.Parameters.AddWithValue("@id", idpPed);
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                                MessageBox.Show("Pedido finalizado com sucesso!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }

                        // The method returns true once CLOSE has succeeded, even when a connection
                        // could not be opened and one or both writes were skipped.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // The prompt defaults to No (Button2), so pressing Enter leaves the order open
                    // on the service and the row unchanged.
                    if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show("Conta ainda não foi pago na maquina Cielo. Deseja cancelar conta na Cielo?", "Confirmação", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    {
                        if (Put_situacaoPedido("CLOSE", idpPed))
                        {
                            //libera a maquina do pedido
                            //finalizar o pedido em caso de baixa na bd da prefeitura
                            if (con.conectar(cOrgao))
                            {
                                // This update filters on guia, machine and situacao below 4 rather
                                // than on the order id. It therefore updates every open row for
                                // this guia on this machine to situacaoCielo 4 and situacao 4.
                                str = "update cielo set situacaoCielo=4, situacao=4, data=getdate() where guia=@guia and nomeMaqCartao = @maq and situacao < 4 ";
                                cmd = new SqlCommand(str, con.conexaoSQL);
                                cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                                cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                        }
                    }
                    // The unpaid path returns false whether or not the user chose to close the
                    // order, so callers cannot tell those two outcomes apart.
                    return false;
                }

            }
            catch (Exception er)
            {
                // A database or HTTP exception at any step ends here. Steps that have already run,
                // such as a CLOSE on the service, are not undone.
                MessageBox.Show("Erro ao finalizar Pedido - " + er.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Asks the service for one order's status without reading the database. It returns 0 when
        /// the status is "PAID", 1 for any other status in a 200 reply, and 2 for a status other
        /// than 200 or for any exception. BaixarMaquina relies on these three codes.
        /// </summary>
        public int Get_VerificaPagamento_Simp(string ID_ped)
        {
            try
            {
                // The starting value of 1 means any answer that arrives but is not "PAID" is
                // reported as not paid.
                int situacaoPagamento = 1;
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("client-id", client_id);
                    httpClient.DefaultRequestHeaders.Add("access-token", access_token);
                    httpClient.DefaultRequestHeaders.Add("merchant-id", merchant_id);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    HttpResponseMessage result = httpClient.GetAsync(urlBase + "/orders/" + ID_ped).Result;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string body = result.Content.ReadAsStringAsync().Result;
                        Pedido_Cielo p;
                        p = JsonConvert.DeserializeObject<Pedido_Cielo>(body);
                        // The comparison is exact and case-sensitive, so a status of "paid" in
                        // lower case is treated as not paid.
                        if (p.status == "PAID")
                        {
                            situacaoPagamento = 0;// maquina da cielo esta pago.
                        }
                    }
                    else
                    {
                        //erro ao consultar pedido*
                        MessageBox.Show("Erro ao consultar pedido na Cielo!");
                        // Unlike the exception path, a status other than 200 also shows a message
                        // box. In BaixarMaquina that message can appear once for each row.
                        return 2;
                    }
                }

                return situacaoPagamento;
            }
            catch
            {
                // Errors in the request or in deserializing the reply, including a body that
                // parses to null, all return 2 without any message.
                return 2;
            }
        }
        
        /// <summary>
        /// Returns true only when the cielo row for NumGuia and nomeMaqCartao is at situacaoCielo 2
        /// and the service reports the order as "PAID". Every other state shows a message and
        /// returns false. The one exception is when no row or an unlisted state is found, which
        /// returns false with no message.
        /// </summary>
        public bool Get_VerificaPagamento()
        {
            try
            {
                string id_ped = "";
                string sit = "";
                bool pago = false;
                SqlCommand cmd;
                SqlDataReader dr;
                string str;
                ConexaoBD con = new ConexaoBD();
                if (con.conectar(cOrgao))
                {
                    str = "select * from cielo where guia=@guia and nomeMaqCartao = @maq and situacao < 4 ";
                    cmd = new SqlCommand(str, con.conexaoSQL);
                    cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                    cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                    dr = cmd.ExecuteReader();
                    if (dr.HasRows)
                    {
                        if (dr.Read())
                        {
                            id_ped = dr["idPedidoCielo"].ToString();
                            sit = dr["situacaoCielo"].ToString();
                        }
                    }
                    dr.Dispose();
                    dr.Close();
                    cmd.Dispose();
                }

                // The row's situacaoCielo decides whether the service is queried at all. Only
                // state 2, an order that PLACE has released, leads to an HTTP call.
                switch (sit)
                {
                    // State 1 is an order that has been created but not yet PLACEd.
                    // LiberarPagamento has to move it to 2 before this check can succeed.
                    case "1":
                        //situacao 1 = NaoPodeSerPago pois esta situação faz parte do BD da Prefeitura;
                        MessageBox.Show("Favor liberar pedido para pagamento!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        pago = false;
                        break;
                    case "2":
                        using (var httpClient = new HttpClient())
                        {
                            httpClient.DefaultRequestHeaders.Add("client-id",client_id);
                            httpClient.DefaultRequestHeaders.Add("access-token",access_token);
                            httpClient.DefaultRequestHeaders.Add("merchant-id",merchant_id);
                            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                            // The GET uses the order id taken from the row. If the query found
                            // several rows, the first one returned is the one checked.
                            HttpResponseMessage result = httpClient.GetAsync(urlBase + "/orders/" + id_ped).Result;
                            if (result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                string body = result.Content.ReadAsStringAsync().Result;
                                Pedido_Cielo p;
                                p = JsonConvert.DeserializeObject<Pedido_Cielo>(body);
                                if (p.status == "PAID")
                                {
                                    pago = true;
                                }
                                else
                                {
                                    //ainda não foi pago
                                    MessageBox.Show("Pedido ainda não foi pago na maquina da Cielo / ou ainda não foi atualizado!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    pago = false;
                                }
                            }
                            else
                            {
                                //erro ao consultar pedido*
                                MessageBox.Show("Erro ao consultar pedido na Cielo!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                pago = false;
                            }
                        }
                        break;
                    case "3":
                        //cancelado, não se aplica
                        MessageBox.Show("Pedido encontra-se cancelado na Cielo!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        pago = false;
                        break;
                    case "4":
                        //finalizado, não se aplica
                        MessageBox.Show("Pedido finalizado!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        pago = false;
                        break;
                    // Reached when no row matched, so sit is still "", or when the state is 5 or
                    // any other value. The method then returns false with no message.
                    default:
                        break;
                } 
                return pago;
            }
            catch (Exception _erro)
            {
                MessageBox.Show("Erro ao fazer Get - " + _erro.Message);
                return false;
            }
      
            
        }

        /// <summary>
        /// Does the same work as PostCriarPedido for the batch in EnviaEmBloco, with some
        /// differences. Tipo 0 always reads faturamento, whatever the indice. No extra item is
        /// added for cod_servico 92. The CONTAARRASTE query has no tipo filter. Failures go to
        /// tx_envio or to the return value instead of message boxes. It returns true only when the
        /// order was created, recorded and PLACEd.
        /// </summary>
        public bool PostCriarPedido_simpl()
        {
            bool aProcessar = false;
            Pedido_Cielo pedido;
            SqlCommand cmd;
            SqlDataReader dr;
            string str;

            try
            {
                pedido = new Pedido_Cielo();
                decimal valr;
                ConexaoBD cona = new ConexaoBD();
                ConexaoBD cond = new ConexaoBD();
                List<ItemPedido_Cielo> items_ped = new List<ItemPedido_Cielo>();
                ItemPedido_Cielo item_ped;
                // tipo values other than 0, 1, 3, 4 and 5 set no field of the order here before it
                // is posted.
                switch (tipo)
                {
                    case 0:
                        // Worked example: with codLig_numReq "12345" and data_ref "123456", number
                        // becomes "cc12345123456" and both reference and notes become "CC 12345
                        // 123456".
                        pedido.number = "cc" + codLig_numReq + data_ref;
                        pedido.reference = "CC " + codLig_numReq + " " + data_ref;
                        pedido.status = "DRAFT";
                        if (cona.conectar(cOrgao))
                        {
                            // Each faturamento row for the connection and period becomes one order
                            // item, named after its SERVICO.nome_servico.
                            str = "select serv.nome_servico, f.* from faturamento f inner join SERVICO serv on serv.cod_servico = f.cod_servico where cod_ligacao=@cod and data_ref=@data";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    item_ped = new ItemPedido_Cielo();
                                    item_ped.sku = dr["cod_servico"].ToString();
                                    item_ped.name = dr["nome_servico"].ToString();//descrição que contém o serviço q esta sendo cobrado da fatura.
                                    // Amounts become text digits with the separator removed.
                                    // Math.Round uses banker's rounding and keeps two decimals,
                                    // then both "." and "," are stripped whatever the culture, so
                                    // 12.34 becomes "1234".
                                    valr = Convert.ToDecimal(dr["vr_servico"]);
                                    valr = Math.Round(valr, 2);
                                    item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                    item_ped.quantity = "1";//padrão.
                                    item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                    items_ped.Add(item_ped);
                                    //se for agua, inserir serviço de esgoto agregado
                                    //agua
                                    if (dr["cod_servico"].ToString() == "1")
                                    {
                                        //esgoto
                                        item_ped = new ItemPedido_Cielo();
                                        // A row with cod_servico "1" also adds a second item with
                                        // sku "2" whose price comes from the same row's
                                        // vr_auxiliar column.
                                        item_ped.sku = "2";
                                        item_ped.name = "Esgoto";
                                        valr = Convert.ToDecimal(dr["vr_auxiliar"]);
                                        valr = Math.Round(valr, 2);
                                        item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                        item_ped.quantity = "1";//padrão.
                                        item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                        items_ped.Add(item_ped);
                                    }
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }

                        pedido.items = items_ped;
                        pedido.notes = "CC " + codLig_numReq + " " + data_ref;
                        cona = new ConexaoBD();
                        if (cona.conectar(cOrgao))
                        {
                            // The order total comes from espelho_conta.valor_conta, not from the
                            // sum of the items. If no row matches, this code does not set
                            // pedido.price.
                            str = "select * from espelho_conta where cod_ligacao=@cod and data_ref=@data";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                if (dr.Read())
                                {
                                    valr = Convert.ToDecimal(dr["valor_conta"]);
                                    valr = Math.Round(valr, 2);
                                    pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }
                        break;
                    case 5:
                        pedido.number = "req" + codLig_numReq + data_ref;
                        pedido.reference = "REQ " + codLig_numReq + " " + data_ref;
                        pedido.status = "DRAFT";
                        // The requerimento branch opens its connections through conectarRequerim
                        // instead of conectar. Its queries also filter on indice.
                        if (cond.conectarRequerim(cOrgao))
                        {
                            str = "select serv.nome_servico, f.* from faturamento f inner join SERVICO serv on serv.cod_servico = f.cod_servico where indice=@indice and num_requerimento=@cod and data_ref_requerimento=@data";
                            cmd = new SqlCommand(str, cond.conexaoSQL);
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    item_ped = new ItemPedido_Cielo();
                                    item_ped.sku = dr["cod_servico"].ToString();
                                    item_ped.name = dr["nome_servico"].ToString();//descrição que contém o serviço q esta sendo cobrado da fatura.
                                    valr = Convert.ToDecimal(dr["valor"]);
                                    valr = Math.Round(valr, 2);
                                    item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                    item_ped.quantity = "1";//padrão.
                                    item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", ""); 
                                    items_ped.Add(item_ped);
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }

                        pedido.items = items_ped;
                        pedido.notes = "REQ " + codLig_numReq + " " + data_ref;
                        cond = new ConexaoBD();
                        if (cond.conectarRequerim(cOrgao))
                        {
                            str = "select * from espelho_conta where num_requerimento=@cod and data_ref_requerimento=@data and indice=@indice";
                            cmd = new SqlCommand(str, cond.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                if (dr.Read())
                                {
                                    valr = Convert.ToDecimal(dr["valor"]);
                                    valr = Math.Round(valr, 2);
                                    pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }
                        break;
                    case 1:
                        pedido.number = "res" + codLig_numReq + data_ref;
                        pedido.reference = "RES " + codLig_numReq + " " + data_ref;
                        pedido.status = "DRAFT";
                        pedido.notes = "RES " + codLig_numReq + " " + data_ref;
                        cona = new ConexaoBD();
                        if (cona.conectar(cOrgao))
                        {
                            // In this method the CONTAARRASTE query matches on connection, period
                            // and indice only. PostCriarPedido also filters on tipo.
                            str = "select * from CONTAARRASTE where cod_ligacao=@cod and data_proc=@data and indice=@indice";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                if (dr.Read())
                                {
                                    valr = Convert.ToDecimal(dr["vr_contaarraste"]);
                                    valr = Math.Round(valr, 2);
                                    pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }
                        //criando pedido de 1 item para teste
                        item_ped = new ItemPedido_Cielo();
                        // The order carries one item whose price equals the whole total. If the
                        // total query found no row, the item's price is whatever pedido.price held
                        // before.
                        item_ped.sku = "0000000";
                        item_ped.name = "guia resumida";
                        item_ped.unit_price = pedido.price;
                        item_ped.quantity = "1";//padrão.
                        item_ped.unit_of_measure = pedido.price;
                        items_ped.Add(item_ped);
                        pedido.items = items_ped;
                        break;
                    default:
                        // tipo 3 and tipo 4 share one branch that reads DA_ESPELHO_CONTA, and both
                        // produce a single "DivAtiva" item.
                        if (tipo == 3 || tipo == 4)
                        {
                            pedido.number = "da" + codLig_numReq + data_ref;
                            pedido.reference = "DA " + codLig_numReq + " " + data_ref;
                            pedido.status = "DRAFT";
                            pedido.notes = "DA " + codLig_numReq + " " + data_ref;
                            cona = new ConexaoBD();
                            if (cona.conectar(cOrgao))
                            {
                                str = "select * from DA_ESPELHO_CONTA where Cod_ligacao=@cod and Data_proc=@data and Indice=@indice";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                                cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                                cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                                dr = cmd.ExecuteReader();
                                if (dr.HasRows)
                                {
                                    if (dr.Read())
                                    {
                                        valr = Convert.ToDecimal(dr["Valor"]);
                                        valr = Math.Round(valr, 2);
                                        pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                    }
                                }
                                dr.Dispose();
                                dr.Close();
                                cmd.Dispose();
                            }
                            //criando pedido de 1 item para teste
                            item_ped = new ItemPedido_Cielo();
                            item_ped.sku = "0000000";
                            item_ped.name = "DivAtiva";
                            item_ped.unit_price = pedido.price;
                            item_ped.quantity = "1";//padrão.
                            item_ped.unit_of_measure = pedido.price;
                            items_ped.Add(item_ped);
                            pedido.items = items_ped;
                        }
                        break;
                }

                //post de pedido (valor 017)
                string resp_ped = postPedido_(pedido);
                // The response is expected to be a small JSON object whose first colon is followed
                // by the new order id. For example, {"id":"abc"} gives abc. A reply without a
                // colon, such as "0", is kept whole and the method returns false.
                var dayJson = JsonConvert.DeserializeObject<object>(resp_ped);
                // The reply is parsed by plain string splitting after the JSON check above it.
                // That check throws when the body is not valid JSON, and the catch at the end of
                // this method then returns false.
                string[] resp = resp_ped.Split(':');
                if (resp.Length > 1)
                    resp_ped = resp[1].Replace("\"", "").Replace("}", "");
                string idpPed = "";
                // On "0" or "-1" this method returns false and writes nothing to tx_envio. For
                // "-1", postPedido_ has already shown a message box.
                if (resp_ped != "0" && resp_ped != "-1")
                {
                    bool achouguia = false;
                    if (cona.conectar(cOrgao))
                    {
                        //gravar no sql
                        str = "select * from cielo where guia=@guia and nomeMaqCartao=@maq and situacao < 3 "; //aqui pega guias que não foram canceladas.
                        // A matching row is reused instead of adding a second row for the same
                        // guia. The query filters on the situacao column, so rows reset to
                        // situacao 0 by delete_pedido are matched as well.
                        cmd = new SqlCommand(str, cona.conexaoSQL);
                        cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                        cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                        dr = cmd.ExecuteReader();
                        if (dr.HasRows)
                        {
                            if (dr.Read())
                            {
                                achouguia = true;
                                idpPed = dr["idPedidoCielo"].ToString();
                            }
                        }
                        dr.Dispose();
                        dr.Close();
                        cmd.Dispose();
                    }

                    if (cona.conectar(cOrgao))
                    {
                        if (achouguia == false)
                        {
                            // A new row starts at situacaoCielo 1 and situacao 0 and stores the id
                            // the service just returned.
                            str = "insert into cielo(guia,idPedidoCielo,situacaoCielo, nomeMaqCartao, data, situacao) values (@guia, @id, 1, @maq, getdate(),0)";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                            cmd.Parameters.AddWithValue("@id", resp_ped);
                            cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        else
                        {
                            //situacao em caso de guia já existir e necessitar atualização.
                            if (Put_situacaoPedido("CLOSE", idpPed))
                            {
                                // The existing row is repointed to the new id only after its old
                                // order has been closed on the service. This keeps a single row
                                // for each guia and machine.
                                str = "update cielo set idPedidoCielo=@novoId, situacaoCielo=1, data=getdate() where idPedidoCielo=@id";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@novoId", resp_ped);
                                cmd.Parameters.AddWithValue("@id", idpPed);
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                            else
                            {
                                // When CLOSE of the old order fails, the new order exists on the
                                // service but no row points to it, so it is never PLACEd.
                                tx_envio.Text = NumGuia + " -Pedido criado na cielo(" + resp_ped + "), mais nao alterado no sql. \r\n";
                                return false;
                            }
                        }
                    }

                    // PLACE is sent only after the row holds the new id, so the update to
                    // situacaoCielo 2 below can find that row by its id.
                    if (Put_situacaoPedido("PLACE", resp_ped))
                    {
                        if (cona.conectar(cOrgao))
                        {
                            //situacao de enviado para pagamento no pinpad
                            str = "update cielo set situacaoCielo=2, data=getdate() where idPedidoCielo=@id";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@id", resp_ped);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        aProcessar = true;
                    }
                    else
                    {
                        // When PLACE fails, the row remains at situacaoCielo 1. LiberarPagamento
                        // can later send PLACE again for that state.
                        tx_envio.Text = NumGuia + " - Pedido criado na Cielo, mais nao liberado para pagamento(verificar). \r\n";

                    }
                }

            }
            catch (Exception)
            {
                // Any exception returns false with no message, including a Convert.ToInt32 failure
                // on a non-numeric indice or codLig_numReq.
                aProcessar = false;
            }

            return aProcessar;
        }


        /// <summary>
        /// Builds an order for the guia in the shared fields, posts it, records it in the cielo
        /// table and PLACEs it. Each failure is reported in a message box. It returns true only
        /// when PLACE succeeds.
        /// </summary>
        public bool PostCriarPedido()
        {
            bool retorno = false;
            Pedido_Cielo pedido;
            SqlCommand cmd;
            SqlDataReader dr;
            string str;
    
            try 
            {
                pedido = new Pedido_Cielo();
                decimal valr;
                ConexaoBD cona = new ConexaoBD();
                ConexaoBD cond = new ConexaoBD();
                List<ItemPedido_Cielo> items_ped = new List<ItemPedido_Cielo>();
                ItemPedido_Cielo item_ped;
                switch (tipo)
                {
                    case 0:
                        // For tipo 0, indice "00" builds an itemized order from faturamento. Any
                        // other indice builds a single-item order from CONTAARRASTE with the
                        // "REAV" prefix.
                        if (indice == "00")
                        {
                            pedido.number = "cc" + codLig_numReq + data_ref;
                            pedido.reference = "CC " + codLig_numReq + " " + data_ref;
                            pedido.status = "DRAFT";
                            if (cona.conectar(cOrgao))
                            {
                                str = "select serv.nome_servico, f.* from faturamento f inner join SERVICO serv on serv.cod_servico = f.cod_servico where cod_ligacao=@cod and data_ref=@data";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                                cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                                dr = cmd.ExecuteReader();
                                if (dr.HasRows)
                                {
                                    while (dr.Read())
                                    {
                                        item_ped = new ItemPedido_Cielo();
                                        item_ped.sku = dr["cod_servico"].ToString();
                                        item_ped.name = dr["nome_servico"].ToString();//descrição que contém o serviço q esta sendo cobrado da fatura.
                                        valr = Convert.ToDecimal(dr["vr_servico"]);
                                        valr = Math.Round(valr, 2);
                                        item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                        item_ped.quantity = "1";//padrão.
                                        item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                        items_ped.Add(item_ped);
                                        //se for agua, inserir serviço de esgoto agregado
                                        //agua
                                        if (dr["cod_servico"].ToString() == "1")
                                        {
                                            //esgoto
                                            item_ped = new ItemPedido_Cielo();
                                            item_ped.sku = "2";
                                            item_ped.name = "Esgoto";
                                            valr = Convert.ToDecimal(dr["vr_auxiliar"]);
                                            valr = Math.Round(valr, 2);
                                            item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                            item_ped.quantity = "1";//padrão.
                                            item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                            items_ped.Add(item_ped);
                                        }

                                        // A row with cod_servico "92" adds an extra item with sku
                                        // "93" priced from vr_auxiliar, in the same way that
                                        // cod_servico "1" adds sku "2".
                                        if (dr["cod_servico"].ToString() == "92")
                                        {
                                            //tbo esgoto
                                            item_ped = new ItemPedido_Cielo();
                                            item_ped.sku = "93";
                                            item_ped.name = "TBO de Esgoto";
                                            valr = Convert.ToDecimal(dr["vr_auxiliar"]);
                                            valr = Math.Round(valr, 2);
                                            item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                            item_ped.quantity = "1";//padrão.
                                            item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                            items_ped.Add(item_ped);
                                        }
                                    }
                                }
                                dr.Dispose();
                                dr.Close();
                                cmd.Dispose();
                            }

                            pedido.items = items_ped;
                            pedido.notes = "CC " + codLig_numReq + " " + data_ref;
                            cona = new ConexaoBD();
                            if (cona.conectar(cOrgao))
                            {
                                str = "select * from espelho_conta where cod_ligacao=@cod and data_ref=@data";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                                cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                                dr = cmd.ExecuteReader();
                                if (dr.HasRows)
                                {
                                    if (dr.Read())
                                    {
                                        valr = Convert.ToDecimal(dr["valor_conta"]);
                                        valr = Math.Round(valr, 2);
                                        pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                    }
                                }
                                dr.Dispose();
                                dr.Close();
                                cmd.Dispose();
                            }
                        }
                        else if (indice != "00")
                        {
                            // Worked example: with codLig_numReq "12345", data_ref "123456" and
                            // indice "01", number is "REAV12345123456", and the CONTAARRASTE row
                            // is looked up with indice 1 and data_proc 345612.
                            pedido.number = "REAV" + codLig_numReq + data_ref;
                            pedido.reference = "REAV " + codLig_numReq + " " + data_ref;
                            pedido.status = "DRAFT";
                            pedido.notes = "REAV " + codLig_numReq + " " + data_ref;
                            cona = new ConexaoBD();
                            if (cona.conectar(cOrgao))
                            {
                                //existe as duas guias, o indice é relativo ao REAV. estou usando a tabela contaarraste, mais nada impede de usar a tabela de reaviso de bloqueio tb.
                                str = "select * from CONTAARRASTE where cod_ligacao=@cod and data_proc=@data and tipo = " + tipo + " and indice=@indice";
                                // tipo is written straight into the query text. In this branch it
                                // is always 0, so the query requires CONTAARRASTE.tipo = 0.
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                                cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                                cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                                dr = cmd.ExecuteReader();
                                if (dr.HasRows)
                                {
                                    if (dr.Read())
                                    {
                                        valr = Convert.ToDecimal(dr["vr_contaarraste"]);
                                        valr = Math.Round(valr, 2);
                                        pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                    }
                                }
                                dr.Dispose();
                                dr.Close();
                                cmd.Dispose();
                            }
                            // The single "reaviso" item copies pedido.price, so it is set only
                            // when the CONTAARRASTE query found a row.
                            item_ped = new ItemPedido_Cielo();
                            item_ped.sku = "0000000";
                            item_ped.name = "reaviso";
                            item_ped.unit_price = pedido.price;
                            item_ped.quantity = "1";//padrão.
                            item_ped.unit_of_measure = pedido.price;
                            items_ped.Add(item_ped);
                            pedido.items = items_ped;


                        }
                        break;
                    case 5:
                        pedido.number = "req" + codLig_numReq + data_ref;
                        pedido.reference = "REQ " + codLig_numReq + " " + data_ref;
                        pedido.status = "DRAFT";
                        // Both requerimento queries go through conectarRequerim and filter on
                        // indice, num_requerimento and data_ref_requerimento.
                        if (cond.conectarRequerim(cOrgao))
                        {
                            str = "select serv.nome_servico, f.* from faturamento f inner join SERVICO serv on serv.cod_servico = f.cod_servico where indice=@indice and num_requerimento=@cod and data_ref_requerimento=@data";
                            cmd = new SqlCommand(str, cond.conexaoSQL);
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    item_ped = new ItemPedido_Cielo();
                                    item_ped.sku = dr["cod_servico"].ToString();
                                    item_ped.name = dr["nome_servico"].ToString();//descrição que contém o serviço q esta sendo cobrado da fatura.
                                    valr = Convert.ToDecimal(dr["valor"]);
                                    valr = Math.Round(valr, 2);
                                    item_ped.unit_price = valr.ToString().Replace(".", "").Replace(",", "");
                                    item_ped.quantity = "1";//padrão.
                                    item_ped.unit_of_measure = valr.ToString().Replace(".", "").Replace(",", "");
                                    items_ped.Add(item_ped);
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }

                        pedido.items = items_ped;
                        pedido.notes = "REQ " + codLig_numReq + " " + data_ref;
                        cond = new ConexaoBD();
                        if (cond.conectarRequerim(cOrgao))
                        {
                            str = "select * from espelho_conta where num_requerimento=@cod and data_ref_requerimento=@data and indice=@indice";
                            cmd = new SqlCommand(str, cond.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                if (dr.Read())
                                {
                                    valr = Convert.ToDecimal(dr["valor"]);
                                    valr = Math.Round(valr, 2);
                                    pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }
                        break;
                    case 1:
                        pedido.number = "res" + codLig_numReq + data_ref;
                        pedido.reference = "RES " + codLig_numReq + " " + data_ref;
                        pedido.status = "DRAFT";
                        pedido.notes = "RES " + codLig_numReq + " " + data_ref;
                        cona = new ConexaoBD();
                        if (cona.conectar(cOrgao))
                        {
                            //o indice aqui é relativo a guia resumida, logo indice sempre deve ser zero
                            str = "select * from CONTAARRASTE where cod_ligacao=@cod and data_proc=@data and tipo = " + tipo +" and indice=@indice";
                            // In this branch tipo is 1, so the query requires CONTAARRASTE.tipo =
                            // 1 in addition to connection, period and indice.
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                            cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                            cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                            dr = cmd.ExecuteReader();
                            if (dr.HasRows)
                            {
                                if (dr.Read())
                                {
                                    valr = Convert.ToDecimal(dr["vr_contaarraste"]);
                                    valr = Math.Round(valr, 2);
                                    pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                }
                            }
                            dr.Dispose();
                            dr.Close();
                            cmd.Dispose();
                        }
                        //criando pedido de 1 item para teste
                        item_ped = new ItemPedido_Cielo();
                        item_ped.sku = "0000000";
                        item_ped.name = "guia resumida";
                        item_ped.unit_price = pedido.price;
                        item_ped.quantity = "1";//padrão.
                        item_ped.unit_of_measure = pedido.price;
                        items_ped.Add(item_ped);
                        pedido.items = items_ped;
                        break;
                    default:
                        // tipo 3 and tipo 4 read DA_ESPELHO_CONTA and post a single "DivAtiva"
                        // item that carries the total.
                        if (tipo == 3 || tipo == 4)
                        {
                            pedido.number = "da" + codLig_numReq + data_ref;
                            pedido.reference = "DA " + codLig_numReq + " " + data_ref;
                            pedido.status = "DRAFT";
                            pedido.notes = "DA " + codLig_numReq + " " + data_ref;
                            cona = new ConexaoBD();
                            if (cona.conectar(cOrgao))
                            {
                                str = "select * from DA_ESPELHO_CONTA where Cod_ligacao=@cod and Data_proc=@data and Indice=@indice";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@cod", Convert.ToInt32(codLig_numReq));
                                cmd.Parameters.AddWithValue("@data", Convert.ToInt32(data_ref_BD));
                                cmd.Parameters.AddWithValue("@indice", Convert.ToInt32(indice));
                                dr = cmd.ExecuteReader();
                                if (dr.HasRows)
                                {
                                    if (dr.Read())
                                    {
                                        valr = Convert.ToDecimal(dr["Valor"]);
                                        valr = Math.Round(valr, 2);
                                        pedido.price = valr.ToString().Replace(".", "").Replace(",", "");
                                    }
                                }
                                dr.Dispose();
                                dr.Close();
                                cmd.Dispose();
                            }
                            //criando pedido de 1 item para teste
                            item_ped = new ItemPedido_Cielo();
                            item_ped.sku = "0000000";
                            item_ped.name = "DivAtiva";
                            item_ped.unit_price = pedido.price;
                            item_ped.quantity = "1";//padrão.
                            item_ped.unit_of_measure = pedido.price;
                            items_ped.Add(item_ped);
                            pedido.items = items_ped;
                        }
                        break;
                }

                //post de pedido (valor 017)
                string resp_ped = postPedido_(pedido);
                // A body that is not valid JSON throws here and goes to the catch at the end of
                // this method, which shows "Erro Rotina Post" and returns false.
                var dayJson = JsonConvert.DeserializeObject<object>(resp_ped);
                string[] resp = resp_ped.Split(':');
                if (resp.Length > 1)
                    resp_ped = resp[1].Replace("\"", "").Replace("}", "");
                // "0" and "-1" have no colon, so they are kept whole for the error branch below.
                if (resp_ped != "0" && resp_ped != "-1")
                {
                    bool achouguia = false;
                    string idpPed = "";
                    // The lookup filters on situacao below 3. If it finds a row, that row's old
                    // order is closed and the row is repointed to the new id instead of a second
                    // row being inserted.
                    if (cona.conectar(cOrgao))
                    {
                        //gravar no sql
                        str = "select * from cielo where guia=@guia and nomeMaqCartao=@maq and situacao < 3 "; //aqui pega guias que não foram canceladas.
                        cmd = new SqlCommand(str, cona.conexaoSQL);
                        cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                        cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                        dr = cmd.ExecuteReader();
                        if (dr.HasRows)
                        {
                            if (dr.Read())
                            {
                                achouguia = true;
                                idpPed = dr["idPedidoCielo"].ToString();
                            }
                        }
                        dr.Dispose();
                        dr.Close();
                        cmd.Dispose();
                    }
                    
                    if (cona.conectar(cOrgao))
                    {
                        if (achouguia == false)
                        {
                            // A new row starts at situacaoCielo 1 and situacao 0 with the id the
                            // service just returned.
                            str = "insert into cielo(guia,idPedidoCielo,situacaoCielo, nomeMaqCartao, data, situacao) values (@guia, @id, 1, @maq, getdate(),0)";
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                            cmd.Parameters.AddWithValue("@id", resp_ped);
                            cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        else
                        {
                            //situacao em caso de guia já existir e necessitar atualização.
                            if(Put_situacaoPedido("CLOSE",idpPed)){
                                // This runs only after the previous order was closed on the
                                // service, so the guia and machine never have two live orders
                                // recorded in one row.
                                str = "update cielo set idPedidoCielo=@novoId, situacaoCielo=1, data=getdate() where idPedidoCielo=@id";
                                cmd = new SqlCommand(str, cona.conexaoSQL);
                                cmd.Parameters.AddWithValue("@novoId", resp_ped);
                                cmd.Parameters.AddWithValue("@id", idpPed);
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                            else
                            {
                                // The new order exists on the service but is not recorded
                                // locally, so it is not released to the terminal.
                                MessageBox.Show("Pedido criado na Cielo (" + resp_ped + "), mas não alterado no sql.");
                                return false;
                            }
                        }
                    }

                    // The PLACE call uses the id just created, not the id of any row found
                    // earlier. Only after it succeeds does the row move to situacaoCielo 2.
                    if (Put_situacaoPedido("PLACE",resp_ped))
                    {
                        if (cona.conectar(cOrgao))
                        {
                           //situacao de enviado para pagamento no pinpad
                            str = "update cielo set situacaoCielo=2, data=getdate() where idPedidoCielo=@id"; 
                            cmd = new SqlCommand(str, cona.conexaoSQL);
                            cmd.Parameters.AddWithValue("@id", resp_ped);
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                        }
                        retorno = true;
                    }
                    else
                    {
                        // The order exists and is recorded at situacaoCielo 1. LiberarPagamento
                        // can send PLACE again later.
                        MessageBox.Show("Erro ao liberar pedido para pagamento.");
                        retorno = false;
                    }
                }
                else
                {
                    //Erros possíveis
                    switch (resp_ped)
                    {
                        // "0" is returned by postPedido_ for any status other than 201 or 200.
                        // "-1" means the request itself threw.
                        case "0":
                            // retorno diferente de 200 Successfull
                            MessageBox.Show("Retorno de post diferente de 200(OK).-criação pedido Cielo.");
                            break;
                        case "-1":
                            //erro
                            MessageBox.Show("Erro ao efetuar post de criacao de pedido Cielo.");
                            break;
                        default:
                            retorno = true;
                            break;
                    }
                    
                }

            }
            catch (Exception erro)
            {
                // Exceptions from the billing queries, the conversions, the JSON check or the
                // cielo table writes all end here. Steps that have already run, such as an order
                // created on the service, are not undone.
                MessageBox.Show("Erro Rotina Post = - " + erro.Message);
                retorno = false;
            }

            return retorno;
             
        }

        /// <summary>
        /// POSTs the order as JSON to urlBase + "/orders/". It returns the reply body on 201 or
        /// 200, the text "0" on any other status, and "-1" after showing a message when the request
        /// throws. Both creation methods rely on these three forms of result.
        /// </summary>
        public string postPedido_(Pedido_Cielo pedido)
        {
            try
            {
                // muda protocolo de segurança para aceitar ssl (erro rotina n funciona sem isso)
                string retorno = "0";
                // A new HttpClient with its own default headers is created for each call and
                // disposed when the using block ends.
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("client-id", client_id);
                    httpClient.DefaultRequestHeaders.Add("access-token", access_token);
                    httpClient.DefaultRequestHeaders.Add("merchant-id", merchant_id);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    // The order is serialized with Newtonsoft.Json using default settings, so
                    // property names go out exactly as Pedido_Cielo declares them.
                    string itemJsonString = JsonConvert.SerializeObject(pedido);
                    var content = new StringContent(itemJsonString, Encoding.UTF8, "application/json");
                    HttpResponseMessage result = httpClient.PostAsync(urlBase + "/orders/", content).Result;
                    // Both 201 and 200 count as success. The body is returned unparsed, and the
                    // callers pull the id out of it.
                    if (result.StatusCode == System.Net.HttpStatusCode.Created || result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        retorno = result.Content.ReadAsStringAsync().Result;
                        return retorno;
                    }
                    else
                    {
                        return retorno;
                    }
                }
            }
            catch (Exception erro)
            {
                // "-1" is distinct from the "0" returned for a bad status, so callers can tell a
                // failed request from a refused one.
                MessageBox.Show("Erro Post - " + erro.Message);
                return "-1";
            }

        }

        /// <summary>
        /// Sends an operation such as "PLACE" or "CLOSE" to one order. It returns true only when
        /// the reply is 200 with an empty body. Every caller changes the cielo table only after
        /// this returns true.
        /// </summary>
        public bool Put_situacaoPedido(string situacao, string idpedido)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("client-id", client_id);
                    httpClient.DefaultRequestHeaders.Add("access-token", access_token);
                    httpClient.DefaultRequestHeaders.Add("merchant-id", merchant_id);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    // The PUT carries an empty JSON body, because the operation travels in the
                    // query string.
                    var content = new StringContent("", Encoding.UTF8, "application/json");
                    // Worked example: with idpedido "abc" and situacao "CLOSE", the request goes
                    // to urlBase + "/orders/abc?operation=CLOSE". Neither value is URL-encoded.
                    HttpResponseMessage result = httpClient.PutAsync(urlBase + "/orders/" + idpedido + "?operation=" + situacao, content).Result;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string body = result.Content.ReadAsStringAsync().Result;
                        // A 200 with any content is treated as a refusal, the same as a status
                        // other than 200.
                        if (body == "")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception er)
            {
                // A failed request shows the exception text and returns false, so callers leave
                // their rows unchanged.
                MessageBox.Show(er.Message);
                return false;
            }

        }

        /// <summary>
        /// Sends PLACE for an order recorded at situacaoCielo 1 and moves the row to 2. It returns
        /// true when the order was released or was already at 2, and false for cancelled, finalized
        /// or missing rows.
        /// </summary>
        public bool LiberarPagamento()
        {
            try
            {
                string id_ped = "";
                string sit = "";
                bool liberado = false;
                SqlCommand cmd;
                SqlDataReader dr;
                string str;
                ConexaoBD con = new ConexaoBD();
                if (con.conectar(cOrgao))
                {
                    // The lookup matches the one in Put_finalizarPedido. The first row with
                    // situacao below 4 for this guia and machine decides the state.
                    str = "select * from cielo where guia=@guia and nomeMaqCartao=@maq and situacao < 4 ";
                    cmd = new SqlCommand(str, con.conexaoSQL);
                    cmd.Parameters.AddWithValue("@guia", NumGuia ?? "");
                    cmd.Parameters.AddWithValue("@maq", nomeMaqCartao ?? "");
                    dr = cmd.ExecuteReader();
                    if (dr.HasRows)
                    {
                        if (dr.Read())
                        {
                            id_ped = dr["idPedidoCielo"].ToString();
                            sit = dr["situacaoCielo"].ToString();
                        }
                    }
                    dr.Dispose();
                    dr.Close();
                    cmd.Dispose();
                }

                switch (sit)
                {
                    case "1":
                        // pode ser liberado para pagamento
                        liberado = Put_situacaoPedido("PLACE", id_ped);
                        if (liberado)
                        {
                            if (con.conectar(cOrgao))
                            {
                                //atualiza o bd com nova situação e atualiza o id_pedido.
                                str = "update cielo set situacaoCielo=2, data=getdate() where idPedidoCielo=@id";
                                cmd = new SqlCommand(str, con.conexaoSQL);
                                cmd.Parameters.AddWithValue("@id", id_ped);
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                        }
                        break;
                    case "2":
                        // A row already at 2 counts as released without any call to the service.
                        liberado = true;// não pode liberar pedido para pagamento pois ja consta como pedido para pagamento no pinpad
                        break;
                    case "3":
                        liberado = false;// não pode liberar pedido para pagamento pois esta cancelado
                        MessageBox.Show("Não é possivel! Pedido se encontra Cancelado! Favor criar Outro.");
                        break;
                    case "4":
                        // não pode ser liberado para pagamento ja que foi pago e finalizado
                        liberado = false;
                        MessageBox.Show("Não é possivel! Pedido se encontra Finalizado!");
                        break;
                    // A missing row, or a state such as 5, returns false with no message.
                    default:
                        break;

                }


                return liberado;
            }
            catch (Exception erro)
            {
                MessageBox.Show(erro.Message);
                return false;
            }

        }

 


    }
}
