/*
 * Generates PIX payment QR codes for rows of account-mirror tables and stores them back on the
 * same rows. subProcessarParametros splits its arguments into one "database.table" name and
 * '-'-separated key tuples. For each tuple it picks a query branch from the database and table
 * names and reads PIX settings from CONTROLETELAS along with the matching rows. For each row it
 * fills the payload fields through the setters and builds the TLV string with getPayload. QRCoder
 * then renders that string, and an UPDATE writes the text and the JPEG bytes back. The payload
 * fields and the conexaoBD connection are shared instance state across all rows, and every step is
 * appended to a log file that the constructor deletes first.
 */
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace progSuporteTorvaDex.Service
{
    /// <summary>
    /// An instance keeps one database connection and one set of payload fields. Each processed row
    /// overwrites those fields before its payload is built, so they only ever describe the current
    /// row.
    /// </summary>
    class pixService
    {
        public Orgao cOrgao;
        private ConexaoBD conexaoBD;

        /// <summary>
        /// Two-character field tags of the payload. getValue writes each field as tag + two-digit
        /// length + value. Tags 00, 01 and 02 under MERCHANT_ACCOUNT_INFORMATION nest inside field
        /// 26, and the TXID tag 05 nests inside field 62.
        /// </summary>
        private string ID_PAYLOAD_FORMAT_INDICATOR = "00";
        private string ID_MERCHANT_ACCOUNT_INFORMATION = "26";
        private string ID_MERCHANT_ACCOUNT_INFORMATION_GUI = "00";
        private string ID_MERCHANT_ACCOUNT_INFORMATION_KEY = "01";
        private string ID_MERCHANT_ACCOUNT_INFORMATION_DESCRIPTION = "02";
        private string ID_MERCHANT_CATEGORY_CODE = "52";
        private string ID_TRANSACTION_CURRENCY = "53";
        private string ID_TRANSACTION_AMOUNT = "54";
        private string ID_COUNTRY_CODE = "58";
        private string ID_MERCHANT_NAME = "59";
        private string ID_MERCHANT_CITY = "60";
        private string ID_ADDITIONAL_DATA_FIELD_TEMPLATE = "62";
        private string ID_ADDITIONAL_DATA_FIELD_TEMPLATE_TXID = "05";
        private string ID_CRC16 = "63";

        /// <summary>
        /// Payload fields. The setters fill them from one database row, and getPayload reads them.
        /// They keep the previous row's values until overwritten.
        /// </summary>
        private string pixKey;
        private string informacoesAdicionais;
        private string titularNome;
        private string titularCidade;
        private string txid;
        /// <summary>
        /// Amount already formatted by setValor as text with a dot and two decimals, for example
        /// 12.5 becomes "12.50".
        /// </summary>
        private string valor;
        private string amount;

        //Logs e execução
        public pixService(Orgao _cOrgao)
        {

            //Limpando o anterior
            try {
                // Removes the previous run's log so each instance starts a fresh file. Any IO
                // error is swallowed. logExecucao recreates the file on its first append.
                if (File.Exists(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\Logs\\pisService_LOG.txt"))
                {
                    File.Delete(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + "\\Logs\\pisService_LOG.txt");
                }
            } catch (Exception ex) { }
            
            
            //Recebendo o orgão
            this.cOrgao = _cOrgao;

            //Instanciando o banco
            conexaoBD = new ConexaoBD();
            // A null _cOrgao makes ToString throw NullReferenceException here, before any
            // connection is attempted.
            logExecucao("Conectando (this.cOrgao): " + this.cOrgao.ToString() + " ");
            // The result does not change the flow. The requerimento branch disconnects and
            // reconnects, and the CONTAS branch calls conectar again before querying.
            if (conexaoBD.conectar(this.cOrgao))
            {

            }
            
                        
        }

        public void subProcessarParametros(string[] parametros)
        {
            int i;
            string strBanco = "";
            string banco_tabela = "";
            string strBancoEspelho = "";
            string strComando;
            string strPayLoad;

            // The tuple length must cover the @item placeholders of the chosen branch: four for
            // requerimento and CONTAARRASTE, two for the CONTAS ESPELHO_CONTA and DA_ESPELHO_CONTA
            // queries. Extra parts are still bound as parameters. Missing ones make the query
            // fail, which is logged and yields no rows.
            List<string[]> iEspelhos = new List<string[]>();//[requerimento, data_ref, tipo, indice] 

            //Passa por todos os parametros
            foreach(string s in parametros)
            {
                // Logs every raw parameter before classification, so the log shows tuples and the
                // database.table name alike.
                logExecucao("Processando parametro ( " + s + " ): ");
                // The test is a case-insensitive substring match. If several parameters match, the
                // last one wins, and matching parameters never become tuples.
                if (s.ToUpper().Contains("ESPELHO_CONTA") || 
                    s.ToUpper().Contains("DA_ESPELHO_CONTA") || 
                    s.ToUpper().Contains("CONTAARRASTE")
                    )
                {
                    strBanco = s;
                    continue;
                }

                // Every other parameter, including an empty string, becomes a tuple. "" splits
                // into one empty item.
                iEspelhos.Add(s.Split('-'));
            }

            // Without a database.table parameter nothing is queried, and desconectar is not
            // reached in this method.
            if(strBanco != "")
            {
                //Separando os dados por [BANCO_DE_DADOS_PVV].[TABELA]
                string[] temp = strBanco.Split('.');

                //Pegando o banco do espelho
                if (temp.Length > 1)
                {
                    // With no dot, strBancoEspelho stays "" and no branch matches, so every tuple
                    // is skipped. A three-part name such as DB.dbo.ESPELHO_CONTA puts "dbo" in
                    // temp[1], which matches no table.
                    strBancoEspelho = temp[0];
                }
                
                banco_tabela = "";

                //Processando os itens de espelhos
                foreach (string[] item in iEspelhos)
                {
                    //Se for requierimento
                    if (strBancoEspelho.ToUpper().Contains("REQUERIM") || strBancoEspelho.ToUpper().Contains("REQ"))
                    {
                        // The branch is chosen by substrings of the database name and checked per
                        // tuple. "REQ" already covers "REQUERIM". A name containing both REQ and
                        // CONTAS or CC takes this requerimento branch because it is tested first.
                        logExecucao("Banco ( " + strBancoEspelho + " ): ");
                        if (temp[1].ToUpper() == "ESPELHO_CONTA")
                        {
                            logExecucao("Tabela ( " + temp[1] + " ): ");
                            if (temp[1].ToUpper() == "ESPELHO_CONTA")
                            {
                                
                                // Each tuple in this branch gets its own requerimento connection:
                                // disconnect, conectarRequerim, query and update, then disconnect
                                // again below.
                                conexaoBD.desconectar();
                                logExecucao("conectarRequerim ( this.cOrgao: " + this.cOrgao.ToString() + " ) ");
                                conexaoBD.conectarRequerim(this.cOrgao);

                                // Four scalar subqueries read the PIX settings (Indice 3 to 6 for
                                // @Sistema) from CONTROLETELAS in cOrgao.BDContas, repeating them
                                // on every row. The mirror database name is bracketed with ']'
                                // doubled so it stays one identifier. Key values arrive only as
                                // @item0 to @item3. If a subquery matches several rows, SQL Server
                                // raises an error, and the caller sees an empty DataSet.
                                strComando = "SELECT " +
                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tCONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\t" + cOrgao.BDContas + "..CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 3" +
                                        "\n\t) AS chavePIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tCONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\t" + cOrgao.BDContas + "..CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 4" +
                                        "\n\t) AS convenioPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tCONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\t" + cOrgao.BDContas + "..CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 5" +
                                        "\n\t) AS recebedorPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tCONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\t" + cOrgao.BDContas + "..CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 6" +
                                        "\n\t) AS cidadeRecebedorPIX," +
                                        "\n\t" +

                                        "\n\tESPELHO_CONTA.InfoAdicPIX," +
                                        "\n\tESPELHO_CONTA.TxIDEstatico," +
                                        "\n\tESPELHO_CONTA.valor AS [valor], " +
                                        "\n\t" +
                                        "\n\t@BancoDeDados as [BancoDeDados], " +
                                        "\n\t@TabelaDeDados as [TabelaDeDados], " +
                                        "\n\tESPELHO_CONTA.num_requerimento, " +
                                        "\n\tESPELHO_CONTA.data_ref_requerimento, " +
                                        "\n\tESPELHO_CONTA.tipo, " +
                                        "\n\tESPELHO_CONTA.indice" +
                                        "\n\t" +
                                        "\nFROM " +
                                        "\n\t" + "[" + temp[0].Replace("]", "]]") + "]..ESPELHO_CONTA as ESPELHO_CONTA " +
                                        "\nWHERE" +
                                        "\n     ESPELHO_CONTA.num_requerimento\t    = @item0\t" +
                                        "\n     and ESPELHO_CONTA.data_ref_requerimento\t= @item1\t" +
                                        "\n     and ESPELHO_CONTA.tipo\t    = @item2\t" +
                                        "\n     and ESPELHO_CONTA.indice\t    = @item3\t\n";


                                // Logs the full SQL text. Parameter values are not included, only
                                // their placeholders.
                                logExecucao("Consultando: " + strComando);
                                // Never returns null. On any failure the DataSet has no tables, so
                                // the tuple is skipped after the error is logged.
                                DataSet oDados = funBDRetornaDataSetParametros(strComando, item, temp[0], temp[1]);
                                if (oDados.Tables.Count > 0)
                                {
                                    foreach (DataRow w in oDados.Tables[0].Rows)
                                    {

                                        // Rows with a blank or NULL TxIDEstatico are left
                                        // unchanged, because DBNull.ToString() gives "".
                                        if (w["TxIDEstatico"].ToString().Trim().Length > 0)
                                        {
                                            //Setando os parametros do payload
                                            setPixKey(w["chavePIX"].ToString());
                                            setInformacoesAdicionais(w["InfoAdicPIX"].ToString());
                                            setValor(Convert.ToDouble(w["valor"]));
                                            setTitularNome(w["recebedorPIX"].ToString());
                                            setTitularCidade(w["cidadeRecebedorPIX"].ToString());
                                            // All six setters run before getPayload so that no
                                            // field carries over from the previous row. Their
                                            // order among themselves does not matter.
                                            setTxid(w["TxIDEstatico"].ToString());

                                            //Gerando o PayLoad
                                            strPayLoad = getPayload();
                                            // Logs the complete payload text, including the PIX
                                            // key and the txid.
                                            logExecucao("PayLoad gerado: " + strPayLoad);

                                            //Gerando o qrcode
                                            QRCodeGenerator qrGenerator = new QRCodeGenerator();
                                            // Error correction level M. Renders 8 pixels per QR
                                            // module in the bitmap below.
                                            QRCodeData qrCodeData = qrGenerator.CreateQrCode(strPayLoad, QRCodeGenerator.ECCLevel.M);
                                            QRCode qrCode = new QRCode(qrCodeData);
                                            Bitmap qrCodeImage = qrCode.GetGraphic(8);
                                            // Logged after the bitmap exists. A QR failure in this
                                            // branch throws before this line and propagates out of
                                            // the method.
                                            logExecucao("QRCode gerado");

                                            //Atualizando o registro
                                            strComando = "update ESPELHO_CONTA SET ";
                                            // The table name is unqualified, so it resolves in the
                                            // database the requerimento connection opened, not
                                            // necessarily in temp[0]. The key comes from the row
                                            // values, not the tuple strings.
                                            strComando += "     QRCode = @QRCode, ";
                                            strComando += "     imgQRCode = @imgQRCode ";
                                            strComando += " where ";
                                            strComando += "     ESPELHO_CONTA.num_requerimento = @num_requerimento";
                                            strComando += "     and ESPELHO_CONTA.data_ref_requerimento = @data_ref_requerimento";
                                            strComando += "     and ESPELHO_CONTA.tipo = @tipo ";
                                            strComando += "     and ESPELHO_CONTA.indice = @indice ";
                                            logExecucao("Atualizando QRCode, comando: " + strComando);

                                            // A new command per row on the shared connection.
                                            // CommandTimeout 0 means ADO.NET waits without a
                                            // limit.
                                            SqlCommand oSQLCommand = new SqlCommand(strComando, conexaoBD.conexaoSQL);
                                            oSQLCommand.CommandTimeout = 0;
                                            oSQLCommand.Parameters.AddWithValue("@QRCode", strPayLoad);
                                            // The image column receives JPEG-encoded bytes, and
                                            // the QRCode column receives the same payload text
                                            // that was rendered.
                                            oSQLCommand.Parameters.AddWithValue("@imgQRCode", ImageToByteArray(qrCodeImage));
                                            oSQLCommand.Parameters.AddWithValue("@num_requerimento", w["num_requerimento"]);
                                            oSQLCommand.Parameters.AddWithValue("@data_ref_requerimento", w["data_ref_requerimento"]);
                                            oSQLCommand.Parameters.AddWithValue("@tipo", w["tipo"]);
                                            oSQLCommand.Parameters.AddWithValue("@indice", w["indice"]);
                                            // The affected-row count is ignored. If no row matches
                                            // the key, nothing happens and nothing is logged.
                                            oSQLCommand.ExecuteNonQuery();
                                            oSQLCommand.Dispose();
                                            qrCodeImage.Dispose();
                                        }
                                    }
                                }
                                // The DataSet is released after all its rows are updated, whether
                                // or not it held a table.
                                oDados.Dispose();

                                // Closes this tuple's requerimento connection. The final
                                // desconectar after the loop calls it once more.
                                conexaoBD.desconectar();
                                logExecucao("Desconectado do banco");


                            }
                        }
                    }

                    else if (strBancoEspelho.ToUpper().Contains("CONTAS") || strBancoEspelho.ToUpper().Contains("CC"))
                    {
                        // Reconnects with conectar for every tuple. Disconnection happens only
                        // once, after all tuples.
                        logExecucao("Banco ( " + strBancoEspelho + " ): ");
                        conexaoBD.conectar(this.cOrgao);

                        //Verificando a tabela
                        if (temp[1].ToUpper() == "ESPELHO_CONTA")
                        {
                            logExecucao("Tabela ( " + temp[1] + " ): ");

                            // Here CONTROLETELAS is read from dbo of the current connection
                            // instead of BDContas. Only cod_ligacao and data_ref filter the rows,
                            // so several rows may return, each updated by its own full five-column
                            // key.
                            strComando = "SELECT " +
                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 3" +
                                        "\n\t) AS chavePIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 4" +
                                        "\n\t) AS convenioPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 5" +
                                        "\n\t) AS recebedorPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 6" +
                                        "\n\t) AS cidadeRecebedorPIX," +
                                        "\n\t" +

                                        "\n\tESPELHO_CONTA.InfoAdicPIX," +
                                        "\n\tESPELHO_CONTA.TxIDEstatico," +
                                        "\n\tESPELHO_CONTA.valor_conta AS [valor], " +
                                        "\n\t" +
                                        "\n\t@BancoDeDados as [BancoDeDados], " +
                                        "\n\t@TabelaDeDados as [TabelaDeDados], " +
                                        "\n\tESPELHO_CONTA.cod_ligacao, " +
                                        "\n\tESPELHO_CONTA.data_ref, " +
                                        "\n\tESPELHO_CONTA.tipo_conta, " +
                                        "\n\tESPELHO_CONTA.indice_conta, " +
                                        "\n\tESPELHO_CONTA.Cod_cliente " +
                                        "\n\t" +
                                        "\nFROM " +
                                        "\n\t" + "[" + temp[0].Replace("]", "]]") + "]..ESPELHO_CONTA as ESPELHO_CONTA WITH(NOLOCK) " +
                                        "\nWHERE" +
                                        "\n     ESPELHO_CONTA.cod_ligacao\t    = @item0\t" +
                                        "\n     and ESPELHO_CONTA.data_ref\t= @item1\t" +
                                        "\n";

                            // Logs the SQL text before it runs, so a failing query can be matched
                            // against the error logged by funBDRetornaDataSetParametros.
                            logExecucao("Consultando: " + strComando);
                            // Only @item0 and @item1 are referenced here. Extra tuple parts are
                            // bound but unused.
                            DataSet oDados = funBDRetornaDataSetParametros(strComando, item, temp[0], temp[1]);
                            // A count of 0 means the query failed and its error was logged just
                            // before.
                            logExecucao("oDados.Tables.Count: " + oDados.Tables.Count.ToString());
                            if (oDados.Tables.Count > 0)
                            {
                                foreach (DataRow w in oDados.Tables[0].Rows)
                                {

                                    // Only rows with a non-blank static txid get a payload. Other
                                    // rows keep their stored QR code.
                                    if (w["TxIDEstatico"].ToString().Trim().Length > 0)
                                    {
                                        strPayLoad = "";
                                        Bitmap qrCodeImage = null;

                                        // Only this branch isolates payload and QR failures. A
                                        // failed payload skips the row, so its stored QR code is
                                        // kept; a failed QR leaves the image null, which makes
                                        // ImageToByteArray throw.
                                        try
                                        {
                                            //Setando os parametros do payload
                                            setPixKey(w["chavePIX"].ToString());
                                            setInformacoesAdicionais(w["InfoAdicPIX"].ToString());
                                            setValor(Convert.ToDouble(w["valor"]));
                                            setTitularNome(w["recebedorPIX"].ToString());
                                            setTitularCidade(w["cidadeRecebedorPIX"].ToString());
                                            setTxid(w["TxIDEstatico"].ToString());

                                            //Gerando o PayLoad
                                            strPayLoad = getPayload();
                                            logExecucao("PayLoad gerado: " + strPayLoad);
                                        }
                                        catch (Exception ex)
                                        {
                                            logExecucao("Erro ao gerar o PayLoad: " + ex.Message);
                                            continue;
                                        }

                                        try
                                        {
                                            //Gerando o qrcode
                                            QRCodeGenerator qrGenerator = new QRCodeGenerator();
                                            QRCodeData qrCodeData = qrGenerator.CreateQrCode(strPayLoad, QRCodeGenerator.ECCLevel.M);
                                            QRCode qrCode = new QRCode(qrCodeData);
                                            qrCodeImage = qrCode.GetGraphic(8);
                                            logExecucao("QRCode gerado");
                                            // Also writes this event to the program-wide log
                                            // through Program.log_ProgSuporteTorvaDex, in addition
                                            // to the local file.
                                            Program.log_ProgSuporteTorvaDex.subGravaLOG("QRCode gerado", "subProcessarParametros", 0, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The row still goes on to the UPDATE with a null
                                            // image.
                                            logExecucao("Erro ao gerar o QRCode: " + ex.Message);
                                        }

                                        //Atualizando o registro
                                        strComando = "update ESPELHO_CONTA SET ";
                                        // The UPDATE key has five columns, including Cod_cliente,
                                        // matching the columns the SELECT returned for each row.
                                        strComando += "     QRCode = @QRCode, ";
                                        strComando += "     imgQRCode = @imgQRCode ";
                                        strComando += " where ";
                                        strComando += "     ESPELHO_CONTA.cod_ligacao = @cod_ligacao";
                                        strComando += "     and ESPELHO_CONTA.data_ref = @data_ref";
                                        strComando += "     and ESPELHO_CONTA.tipo_conta = @tipo_conta ";
                                        strComando += "     and ESPELHO_CONTA.indice_conta = @indice_conta ";
                                        strComando += "     and ESPELHO_CONTA.Cod_cliente = @Cod_cliente";
                                        logExecucao("Atualizando QRCode, comando: " + strComando);

                                        // Uses the connection opened by conectar for this tuple.
                                        // The UPDATE is unqualified, so it targets ESPELHO_CONTA
                                        // in that connection's database.
                                        SqlCommand oSQLCommand = new SqlCommand(strComando, conexaoBD.conexaoSQL);
                                        oSQLCommand.CommandTimeout = 0;
                                        oSQLCommand.Parameters.AddWithValue("@QRCode", strPayLoad);
                                        oSQLCommand.Parameters.AddWithValue("@imgQRCode", ImageToByteArray(qrCodeImage));
                                        oSQLCommand.Parameters.AddWithValue("@cod_ligacao", w["cod_ligacao"]);
                                        oSQLCommand.Parameters.AddWithValue("@data_ref", w["data_ref"]);
                                        oSQLCommand.Parameters.AddWithValue("@tipo_conta", w["tipo_conta"]);
                                        oSQLCommand.Parameters.AddWithValue("@indice_conta", w["indice_conta"]);
                                        oSQLCommand.Parameters.AddWithValue("@Cod_cliente", w["Cod_cliente"]);
                                        oSQLCommand.ExecuteNonQuery();
                                        oSQLCommand.Dispose();
                                        // Disposes the bitmap after the write. The command is
                                        // disposed just before it.
                                        qrCodeImage.Dispose();
                                    }
                                }
                            }
                            oDados.Dispose();
                        }
                        //Contaarraste
                        else if(temp[1].ToUpper() == "CONTAARRASTE")
                        {
                            // CONTAARRASTE branch: same settings lookup and payload steps, with a
                            // four-part key.
                            logExecucao("Tabela ( " + temp[1] + " ): ");

                            // vr_contaarraste is aliased to valor so the row-reading code matches
                            // the other branches. The WHERE uses all four tuple parts:
                            // cod_ligacao, data_proc, tipo and INDICE.
                            strComando = "SELECT " +
                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 3" +
                                        "\n\t) AS chavePIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 4" +
                                        "\n\t) AS convenioPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 5" +
                                        "\n\t) AS recebedorPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 6" +
                                        "\n\t) AS cidadeRecebedorPIX," +
                                        "\n\t" +

                                        "\n\tCONTAARRASTE.InfoAdicPIX," +
                                        "\n\tCONTAARRASTE.TxIDEstatico," +
                                        "\n\tCONTAARRASTE.vr_contaarraste AS [valor], " +
                                        "\n\t" +
                                        "\n\t@BancoDeDados as [BancoDeDados], " +
                                        "\n\t@TabelaDeDados as [TabelaDeDados], " +
                                        "\n\tCONTAARRASTE.cod_ligacao, " +
                                        "\n\tCONTAARRASTE.data_proc, " +
                                        "\n\tCONTAARRASTE.tipo, " +
                                        "\n\tCONTAARRASTE.indice " +
                                        "\n\t" +
                                        "\nFROM " +
                                        "\n\t" + "[" + temp[0].Replace("]", "]]") + "]..CONTAARRASTE as CONTAARRASTE WITH(NOLOCK) " +
                                        "\nWHERE" +
                                        "\n     CONTAARRASTE.cod_ligacao\t    = @item0\t" +
                                        "\n     and CONTAARRASTE.data_proc\t= @item1\t" +
                                        "\n     and CONTAARRASTE.tipo         = @item2 " +
                                        "    and CONTAARRASTE.INDICE " +
                                        "      = @item3";


                            // Logs the query text before execution, as in the other branches.
                            logExecucao("Consultando: " + strComando);
                            // A query failure, including a tuple with fewer than four parts,
                            // returns an empty DataSet, so no rows are processed.
                            DataSet oDados = funBDRetornaDataSetParametros(strComando, item, temp[0], temp[1]);
                            if (oDados.Tables.Count > 0)
                            {
                                foreach (DataRow w in oDados.Tables[0].Rows)
                                {

                                    if (w["TxIDEstatico"].ToString().Trim().Length > 0)
                                    {
                                        //Setando os parametros do payload
                                        setPixKey(w["chavePIX"].ToString());
                                        setInformacoesAdicionais(w["InfoAdicPIX"].ToString());
                                        setValor(Convert.ToDouble(w["valor"]));
                                        setTitularNome(w["recebedorPIX"].ToString());
                                        setTitularCidade(w["cidadeRecebedorPIX"].ToString());
                                        setTxid(w["TxIDEstatico"].ToString());

                                        //Gerando o PayLoad
                                        strPayLoad = getPayload();
                                        // The payload logged here is exactly what is rendered and
                                        // stored.
                                        logExecucao("PayLoad gerado: " + strPayLoad);

                                        //Gerando o qrcode
                                        QRCodeGenerator qrGenerator = new QRCodeGenerator();
                                        QRCodeData qrCodeData = qrGenerator.CreateQrCode(strPayLoad, QRCodeGenerator.ECCLevel.M);
                                        QRCode qrCode = new QRCode(qrCodeData);
                                        // No try around rendering in this branch, so a QRCoder
                                        // failure propagates out of subProcessarParametros.
                                        Bitmap qrCodeImage = qrCode.GetGraphic(8);
                                        logExecucao("QRCode gerado");

                                        //Atualizando o registro
                                        strComando = "update CONTAARRASTE SET ";
                                        // Updates CONTAARRASTE in the connected database. The key
                                        // values come from the selected row.
                                        strComando += "     QRCode = @QRCode, ";
                                        strComando += "     imgQRCode = @imgQRCode ";
                                        strComando += " where ";
                                        strComando += "     CONTAARRASTE.cod_ligacao    = @cod_ligacao";
                                        strComando += "     and CONTAARRASTE.data_proc  = @data_proc";
                                        strComando += "     and CONTAARRASTE.tipo       = @tipo ";
                                        strComando += "     and CONTAARRASTE.INDICE     = @INDICE ";
                                        logExecucao("Atualizando QRCode, comando: " + strComando);

                                        SqlCommand oSQLCommand = new SqlCommand(strComando, conexaoBD.conexaoSQL);
                                        oSQLCommand.CommandTimeout = 0;
                                        oSQLCommand.Parameters.AddWithValue("@QRCode", strPayLoad);
                                        // JPEG bytes of the bitmap rendered for this row.
                                        oSQLCommand.Parameters.AddWithValue("@imgQRCode", ImageToByteArray(qrCodeImage));
                                        oSQLCommand.Parameters.AddWithValue("@cod_ligacao", w["cod_ligacao"]);
                                        oSQLCommand.Parameters.AddWithValue("@data_proc", w["data_proc"]);
                                        oSQLCommand.Parameters.AddWithValue("@tipo", w["tipo"]);
                                        oSQLCommand.Parameters.AddWithValue("@INDICE", w["INDICE"]);
                                        oSQLCommand.ExecuteNonQuery();
                                        oSQLCommand.Dispose();
                                        qrCodeImage.Dispose();
                                    }
                                }
                            }
                            // Releases the result set once all its rows are processed.
                            oDados.Dispose();
                        }
                        else if (temp[1].ToUpper() == "DA_ESPELHO_CONTA")
                        {
                            // DA_ESPELHO_CONTA branch: rows filtered by cod_ligacao and data_proc,
                            // updated by a five-column key.
                            logExecucao("Tabela ( " + temp[1] + " ): ");

                            // DA_ESPELHO_CONTA is aliased ESPELHO_CONTA so the column list reads
                            // like the other branches. The amount column is valor, and the key
                            // columns are tipoCTa, indice and Cod_cliente.
                            strComando = "SELECT " +
                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 3" +
                                        "\n\t) AS chavePIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 4" +
                                        "\n\t) AS convenioPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 5" +
                                        "\n\t) AS recebedorPIX," +
                                        "\n\t" +

                                        "\n\t(" +
                                        "\tSELECT " +
                                        "\n\t\t\tdbo.CONTROLETELAS.valor " +
                                        "\n\t\tFROM " +
                                        "\n\t\t\tdbo.CONTROLETELAS with(nolock) " +
                                        "\n\t\tWHERE " +
                                        "\n\t\t\tSistema = @Sistema " +
                                        "\n\t\t\tAND Tela = 'CONTROLE_PIX'" +
                                        "\n\t\t\tAND Indice = 6" +
                                        "\n\t) AS cidadeRecebedorPIX," +
                                        "\n\t" +

                                        "\n\tESPELHO_CONTA.InfoAdicPIX," +
                                        "\n\tESPELHO_CONTA.TxIDEstatico," +
                                        "\n\tESPELHO_CONTA.valor AS [valor], " +
                                        "\n\t" +
                                        "\n\t@BancoDeDados as [BancoDeDados], " +
                                        "\n\t@TabelaDeDados as [TabelaDeDados], " +
                                        "\n\tESPELHO_CONTA.cod_ligacao, " +
                                        "\n\tESPELHO_CONTA.data_proc, " +
                                        "\n\tESPELHO_CONTA.tipoCTa, " +
                                        "\n\tESPELHO_CONTA.indice, " +
                                        "\n\tESPELHO_CONTA.Cod_cliente " +
                                        "\n\t" +
                                        "\nFROM " +
                                        "\n\t" + "[" + temp[0].Replace("]", "]]") + "]..DA_ESPELHO_CONTA as ESPELHO_CONTA WITH(NOLOCK) " +
                                        "\nWHERE" +
                                        "\n     ESPELHO_CONTA.cod_ligacao\t    = @item0\t" +
                                        "\n     and ESPELHO_CONTA.data_proc\t= @item1\t" +
                                        "\n";

                            // Logs the query text, with placeholders only.
                            logExecucao("Consultando: " + strComando);
                            // Binds @item0 and @item1. Any further tuple parts are bound but
                            // unused.
                            DataSet oDados = funBDRetornaDataSetParametros(strComando, item, temp[0], temp[1]);
                            if (oDados.Tables.Count > 0)
                            {
                                foreach (DataRow w in oDados.Tables[0].Rows)
                                {

                                    // Only rows with a static txid are turned into a payload and
                                    // image.
                                    if (w["TxIDEstatico"].ToString().Trim().Length > 0)
                                    {
                                        //Setando os parametros do payload
                                        setPixKey(w["chavePIX"].ToString());
                                        setInformacoesAdicionais(w["InfoAdicPIX"].ToString());
                                        setValor(Convert.ToDouble(w["valor"]));
                                        setTitularNome(w["recebedorPIX"].ToString());
                                        setTitularCidade(w["cidadeRecebedorPIX"].ToString());
                                        setTxid(w["TxIDEstatico"].ToString());

                                        //Gerando o PayLoad
                                        strPayLoad = getPayload();
                                        // Logs the finished payload with its CRC field.
                                        logExecucao("PayLoad gerado: " + strPayLoad);

                                        //Gerando o qrcode
                                        QRCodeGenerator qrGenerator = new QRCodeGenerator();
                                        QRCodeData qrCodeData = qrGenerator.CreateQrCode(strPayLoad, QRCodeGenerator.ECCLevel.M);
                                        QRCode qrCode = new QRCode(qrCodeData);
                                        // Same rendering settings as the other branches: ECC level
                                        // M and 8 pixels per module.
                                        Bitmap qrCodeImage = qrCode.GetGraphic(8);
                                        logExecucao("QRCode gerado");

                                        //Atualizando o registro
                                        strComando = "update DA_ESPELHO_CONTA SET ";
                                        // The UPDATE names DA_ESPELHO_CONTA unqualified, so it
                                        // targets that table in the connected database. The key is
                                        // taken from the row, with tipoCTa as the type column.
                                        strComando += "     QRCode = @QRCode, ";
                                        strComando += "     imgQRCode = @imgQRCode ";
                                        strComando += " where ";
                                        strComando += "     DA_ESPELHO_CONTA.cod_ligacao = @cod_ligacao";
                                        strComando += "     and DA_ESPELHO_CONTA.data_proc = @data_proc";
                                        strComando += "     and DA_ESPELHO_CONTA.tipoCTa = @tipoCTa ";
                                        strComando += "     and DA_ESPELHO_CONTA.indice = @indice ";
                                        strComando += "     and DA_ESPELHO_CONTA.Cod_cliente = @Cod_cliente";
                                        logExecucao("Atualizando QRCode, comando: " + strComando);

                                        SqlCommand oSQLCommand = new SqlCommand(strComando, conexaoBD.conexaoSQL);
                                        oSQLCommand.CommandTimeout = 0;
                                        oSQLCommand.Parameters.AddWithValue("@QRCode", strPayLoad);
                                        // Stores the JPEG encoding of the rendered bitmap.
                                        oSQLCommand.Parameters.AddWithValue("@imgQRCode", ImageToByteArray(qrCodeImage));
                                        oSQLCommand.Parameters.AddWithValue("@cod_ligacao", w["cod_ligacao"]);
                                        oSQLCommand.Parameters.AddWithValue("@data_proc", w["data_proc"]);
                                        oSQLCommand.Parameters.AddWithValue("@tipoCTa", w["tipoCTa"]);
                                        oSQLCommand.Parameters.AddWithValue("@indice", w["indice"]);
                                        oSQLCommand.Parameters.AddWithValue("@Cod_cliente", w["Cod_cliente"]);
                                        oSQLCommand.ExecuteNonQuery();
                                        oSQLCommand.Dispose();
                                        qrCodeImage.Dispose();
                                    }
                                }
                            }
                            // Disposed after every row of the result is updated.
                            oDados.Dispose();
                        }
                    }
                }

                // Runs once after all tuples. In the CONTAS branch it closes the connection opened
                // for the last tuple.
                conexaoBD.desconectar();
                logExecucao("Desconectado do banco");
            
            }
            
        }

        //Consulta com os valores passados como parametros
        private DataSet funBDRetornaDataSetParametros(string strComando, string[] item, string strBancoDeDados, string strTabelaDeDados)
        {
            // Created before the try so that the caller always receives a DataSet, empty when the
            // query fails.
            DataSet oDados = new DataSet();
            try
            {
                SqlCommand oSQLCommand = new SqlCommand(strComando, conexaoBD.conexaoSQL);
                oSQLCommand.CommandTimeout = 0;
                // A null vTabControleSysContas is sent as DBNull. "Sistema = NULL" then matches no
                // row, so all four settings come back NULL and are read as "", giving for example
                // the key field "0100".
                oSQLCommand.Parameters.AddWithValue("@Sistema", (object)this.cOrgao.vTabControleSysContas ?? DBNull.Value);
                oSQLCommand.Parameters.AddWithValue("@BancoDeDados", (object)strBancoDeDados ?? DBNull.Value);
                // @BancoDeDados and @TabelaDeDados only echo the parsed names as result columns.
                // The FROM clause gets the database name by concatenation.
                oSQLCommand.Parameters.AddWithValue("@TabelaDeDados", (object)strTabelaDeDados ?? DBNull.Value);
                for (int i = 0; i < item.Length; i++)
                {
                    // Tuple parts are bound positionally as @item0, @item1 and so on, as strings.
                    // SQL Server converts them to the column types in the comparisons.
                    oSQLCommand.Parameters.AddWithValue("@item" + i.ToString(), item[i]);
                }

                SqlDataAdapter oAdapter = new SqlDataAdapter(oSQLCommand);
                // Fill adds the result as the first table of the DataSet. An exception here is
                // caught below, and the DataSet stays without tables.
                oAdapter.Fill(oDados);
                oAdapter.Dispose();
                oSQLCommand.Dispose();
            }
            catch (Exception ex)
            {
                // Only the message is logged. The command and adapter are not disposed on this
                // path.
                logExecucao("Erro ao consultar: " + ex.Message);
            }
            return oDados;
        }

        /// <summary>
        /// Encodes the bitmap as JPEG into memory and returns the bytes. A null image throws
        /// NullReferenceException.
        /// </summary>
        public static byte[] ImageToByteArray(Bitmap img)
        {
            using (var stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        public void setPixKey(string pixKey)
        {
            this.pixKey = pixKey;
        }

        public void setInformacoesAdicionais(string informacoesAdicionais)
        {
            this.informacoesAdicionais = informacoesAdicionais;
        }

        public void setTitularNome(string titularNome)
        {
            this.titularNome = titularNome;
        }

        public void setTitularCidade(string titularCidade)
        {
            this.titularCidade = titularCidade;
        }

        public void setTxid(string txid)
        {
            this.txid = txid;
        }

        public void setValor(double valor)
        {
            // "0.00" rounds to two decimals with no thousands separator. The Replace turns a comma
            // decimal separator into a dot, for example 1234.5 under a comma culture gives
            // "1234,50" and then "1234.50".
            this.valor = valor.ToString("0.00").Replace(",", ".");
        }

        /// <summary>
        /// Builds one TLV field: two-character ID, two-digit length, then the value. Example:
        /// getValue("58", "BR") gives "5802BR". Length uses "00" formatting, so a value of 100 or
        /// more bytes yields a three-digit length and breaks the field layout. Length counts the
        /// UTF-8 bytes of the value, the same bytes the CRC covers. A null value throws.
        /// </summary>
        private string getValue(string id, string value)
        {
            var size = System.Text.Encoding.UTF8.GetByteCount(value);
            return id + size.ToString("00") + value;
        }

        /// <summary>
        /// Nests the GUI, the key and the optional description inside field 26. With key "abc" and
        /// no description: "0014br.gov.bcb.pix" (18 chars) + "0103abc" (7 chars) gives "2625"
        /// followed by those 25 characters.
        /// </summary>
        public string getMerchantAccountInformation()
        {
            var gui = getValue(ID_MERCHANT_ACCOUNT_INFORMATION_GUI, "br.gov.bcb.pix");
            var key = getValue(ID_MERCHANT_ACCOUNT_INFORMATION_KEY, pixKey);
            // An empty description drops subfield 02 entirely. A null value throws
            // NullReferenceException, but database values never arrive null because ToString turns
            // DBNull into "".
            var description = informacoesAdicionais.Length > 0 ? getValue(ID_MERCHANT_ACCOUNT_INFORMATION_DESCRIPTION, informacoesAdicionais) : "";
            return getValue(ID_MERCHANT_ACCOUNT_INFORMATION, gui + key + description);
        }

        /// <summary>
        /// Wraps the txid as subfield 05 inside field 62. With txid "ABC": "0503ABC" has 7
        /// characters, giving "62070503ABC".
        /// </summary>
        public string getAdditionalDataFieldTemplate()
        {
            var txid = getValue(ID_ADDITIONAL_DATA_FIELD_TEMPLATE_TXID, this.txid);
            return getValue(ID_ADDITIONAL_DATA_FIELD_TEMPLATE, txid);
        }

        /// <summary>
        /// Appends the CRC field's own tag and length "6304" before passing the payload to
        /// Calcular, so the checksum covers that header. The result is "6304" followed by the
        /// upper-cased text of Calcular's return value.
        /// </summary>
        private string getCRC16(string payload)
        {
            payload = payload + ID_CRC16 + "04";

            var calculadora = new Calculadora_CRC16();
            return ID_CRC16 + "04" + calculadora.Calcular(payload).ToString().ToUpper();
        }

        /// <summary>
        /// Fields are concatenated in a fixed order, and the amount field is always present, so a
        /// zero amount yields "54040.00". Example start: "000201", then field 26, "52040000",
        /// "5303986", an amount such as "540512.50", and "5802BR".
        /// </summary>
        public string getPayload()
        {
            var payload = getValue(ID_PAYLOAD_FORMAT_INDICATOR, "01")
                + getMerchantAccountInformation()
                + getValue(ID_MERCHANT_CATEGORY_CODE, "0000")
                + getValue(ID_TRANSACTION_CURRENCY, "986")
                + getValue(ID_TRANSACTION_AMOUNT, valor)
                + getValue(ID_COUNTRY_CODE, "BR")
                + getValue(ID_MERCHANT_NAME, titularNome)
                + getValue(ID_MERCHANT_CITY, titularCidade)
                + getAdditionalDataFieldTemplate();

            // The payload ends with the CRC field computed over everything before it plus "6304".
            return payload + getCRC16(payload);
        }

        //LOGS
        private void logExecucao(string strLOG)
        {
            // The log sits in a Logs folder beside the running assembly. If that folder is
            // missing, AppendAllText throws, the error is swallowed, and nothing is logged.
            string wcaminhoLOG = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + "\\Logs\\pisService_LOG.txt";
            try
            {
                // Each entry is a local timestamp, " - ", the message and "\n", appended to the
                // file.
                File.AppendAllText(wcaminhoLOG, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + strLOG + "\n");
            }
            catch (Exception ex)
            {
            }
        }
    }
}
