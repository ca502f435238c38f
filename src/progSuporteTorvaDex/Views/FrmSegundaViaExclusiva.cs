/*
 * Builds a PDF of duplicate bills while a small loading form is shown, then closes the form. The
 * form stores an Orgao, a city, a table name and a back-page flag. Its timer fires once after the
 * form appears, and the tick runs the generator for the city. GerarGuias_Cynorel reads every row
 * of the named table on one connection and, for each row, runs a fixed chain of lookups on a
 * second connection. From those it draws names, amounts, messages, a barcode and reading history
 * at fixed coordinates over a background image. The finished file is written under the
 * application's Logs folder and then opened.
 */
using progSuporteTorvaDex.Model;
using progSuporteTorvaDex.Repository;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace progSuporteTorvaDex.Views
{
    public partial class FrmSegundaViaExclusiva : Form
    {
        /// <summary>
        /// Name of the table whose rows are the bills to print; it is spliced directly into the
        /// outer SELECT, so it must be a valid table name.
        /// </summary>
        public string NomeTemp;
        /// <summary>
        /// Selects the generator in the timer tick; the comparison is exact and case-sensitive, so
        /// only the literal "NOVA LIMA" produces output.
        /// </summary>
        public string vCidade;
        /// <summary>
        /// When equal to 1, a back page with reservoir analysis rows and a repeated identification
        /// block follows each front page; any other value prints fronts only.
        /// </summary>
        public int verso;
        /// <summary>
        /// Passed to every ConexaoBD connect call and constructor, so all lookups for one run go to
        /// the same database.
        /// </summary>
        public Orgao cOrgao;
   
        #region construtor
        /// <summary>
        /// Stores the four arguments before InitializeComponent, which creates and enables the
        /// timer whose tick later reads these fields.
        /// </summary>
        public FrmSegundaViaExclusiva(Orgao orgao, string vCidade_, string NomeTemp_,int verso_)
        {
            NomeTemp = NomeTemp_;
            vCidade = vCidade_;
            cOrgao = orgao;
            verso = verso_;
            InitializeComponent();
            
        }

        #endregion


        /// <summary>
        /// Runs once per form. The timer is switched off first so that a second tick cannot start
        /// generation again while the long synchronous work is still running on the UI thread. Any
        /// city other than the single listed case skips generation and the form closes at once
        /// without writing a file.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.timer1.Enabled = false;
            switch (vCidade)
            {
                
                case "NOVA LIMA":
                    GerarGuias_Cynorel(NomeTemp);
                    break; 
               
            }

            this.Close();
        }

        /// <summary>
        /// Produces one front page per row of the table, in numeric guide order, plus an optional
        /// back page. The parameter has the same name as the field and shadows it; the tick passes
        /// the field's value. The outer reader stays open on clsBD for the whole loop, while every
        /// per-bill query runs on conexaoSQLLeitura. If clsBD cannot connect, nothing is written
        /// and nothing is disconnected. If the table is empty, no PDF is created or opened.
        /// </summary>
        private void GerarGuias_Cynorel(string NomeTemp) 
        {
            iTextSharp.text.Document documento;
            iTextSharp.text.pdf.PdfWriter escritor;


            // Second connection used for all per-bill lookups, so they never share a connection
            // with the outer reader that stays open for the whole loop.
            ConexaoBD conexaoSQLLeitura = new ConexaoBD();
            ConexaoBD clsBD = new ConexaoBD();
                    if (clsBD.conectar(cOrgao))
                    {          
                        SqlCommand comando;				
                        SqlDataReader registro, registro2;
                        string sql;
                        int indice;
                        
                        // NumGuia is converted to integer for sorting, so guide "10" comes after
                        // "9" instead of after "1", as a text sort would place it. A non-numeric
                        // NumGuia makes the whole query fail.
                        sql = "select * from " +NomeTemp+" order by convert(integer,NumGuia);";
                        
                            comando = new SqlCommand(sql, clsBD.conexaoSQL);
                            // This reader is read row by row for the entire document and is only
                            // closed after the PDF is finished.
                            registro2 = comando.ExecuteReader();
                       
                        if (registro2.HasRows == true)
                        {
                            
                            // A4 with zero margins, so the background image and the absolute
                            // coordinates below are measured from the physical page edges.
                            documento = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                            documento.SetMargins(0f, 0f, 0f, 0f);
                            documento.AddCreationDate();
                            // The output file always has the same fixed name; the previous run's
                            // file is removed first.
                            string caminho = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Logs\\Contas.pdf";
                            
                            if (File.Exists(caminho)) { File.Delete(caminho); }
                            // The writer must be attached before Open is called, and Open must
                            // come before any content is added.
                            escritor = iTextSharp.text.pdf.PdfWriter.GetInstance(documento, new FileStream(caminho, FileMode.Create));
                            documento.Open();
                            // Tracks whether a page break is needed; every row after the first
                            // starts on a new page. When a back page is also printed, this break
                            // comes after that back page.
                            bool firstpage = true;
                           
                            while (registro2.Read())
                            {
                                
                                if (firstpage == false) { documento.NewPage(); }

                                firstpage = false;
                                // Both numguia and data_ref are read with GetString, so these
                                // columns must hold text; data_ref is treated later as "yyyyMM",
                                // with the year in characters 0 to 3 and the month in characters 4
                                // and 5.
                                string vCodLigacao = registro2.GetString(registro2.GetOrdinal("numguia"));
                                string vDataRef_ = registro2.GetString(registro2.GetOrdinal("data_ref"));
                                indice = registro2.GetInt32(registro2.GetOrdinal("indice"));
                              


                                // Left-pads to five digits by keeping the last five characters:
                                // "123" becomes "00000123" and then "00123", while "1234567" keeps
                                // only "34567".
                                vCodLigacao = "00000" + vCodLigacao;
                                vCodLigacao = vCodLigacao.Substring(vCodLigacao.Length - 5);
                                
                                // Convert.ToString turns a DBNull column into an empty string,
                                // which is what the later non-empty tests on the messages rely on.
                                string vMensagem1 = System.Convert.ToString(registro2.GetValue(registro2.GetOrdinal("mensagem1")));
                                string vMensagem2 = System.Convert.ToString(registro2.GetValue(registro2.GetOrdinal("mensagem2")));
                                string vMensagem3 = System.Convert.ToString(registro2.GetValue(registro2.GetOrdinal("mensagem3")));
                                string vMensagem4 = System.Convert.ToString(registro2.GetValue(registro2.GetOrdinal("mensagem4")));
                                // The cut-off date is looked up on its own ConexaoBD instance.
                                // int.Parse removes the padding, so "00123" is queried as 123.
                                // data_ref is embedded as a quoted literal with its single quotes
                                // doubled.
                                string vDtCorte = new ConexaoBD(cOrgao).funBDRetornaValor("SELECT dt_corte FROM CodigoBarrasBalthy "
                                                                                            + " WHERE cod_ligacao = " + int.Parse(vCodLigacao).ToString()
                                                                                            + "   AND data_ref = '" + vDataRef_.ToString().Replace("'", "''") + "'"
                                                                                            , "");

                                string vMensagemDebito = System.Convert.ToString(registro2.GetValue(registro2.GetOrdinal("mensagem_debito")));
                                
                                // Front background, scaled to fit within 600 by 1200 points with
                                // its aspect ratio kept, and anchored at the bottom-left corner.
                                // Every coordinate below is drawn on top of it.
                                iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\conta_cynorel_frente.jpg");
                                gif.ScaleToFit(600f, 1200f);
                                gif.SetAbsolutePosition(0, 0); //X e Y
                                documento.Add(gif);
                                
                                DateTime dataAtual = DateTime.Now;
                                string dataFormatada = dataAtual.ToString("dd/MM/yyyy");

                                // Three blank lines push the text down from the top of the page,
                                // then today's date, then the reference: padded code, month, year,
                                // a dash and indice. For code 00123 this gives 00123 + MM + yyyy +
                                // "-" + indice.
                                string ESPACE = Environment.NewLine + Environment.NewLine + Environment.NewLine + dataFormatada + Environment.NewLine + vCodLigacao + vDataRef_.Substring(4, 2) + vDataRef_.Substring(0,4) + "-" + indice.ToString();
                                // The same reference without the date, printed later at the
                                // absolute position (310, 250).
                                string vCodBarraRef= vCodLigacao + vDataRef_.Substring(4, 2) + vDataRef_.Substring(0, 4) + "-" + indice.ToString();

                                var par = new iTextSharp.text.Paragraph();
                                par.Font = new iTextSharp.text.Font(iTextSharp.text.Font.COURIER, 10, iTextSharp.text.Font.BOLD);
                                par.Alignment = Element.ALIGN_LEFT;
                                // The flowing paragraph sits 300 points from the left edge, and
                                // its first line is indented a further 170 points.
                                par.IndentationLeft = 300; par.FirstLineIndent = 170;
                                par.Add(new Chunk(ESPACE));
                                documento.Add(par);
                            //Frente da conta
                           
                            if (conexaoSQLLeitura.conectar(cOrgao))
                            {
                                
                                    SqlCommand comandoPrincipal;
                                    
                                    string sql_principal;

                                    // Joins the user to its street and neighbourhood; only the
                                    // first matching row is used. If the code has no such row, the
                                    // page keeps only the background image and the reference
                                    // paragraph.
                                    sql_principal = "select " +
                                    "   u.*," +
                                    "   l.cod_logradouro," +
                                    "   l.nome_logradouro," +
                                    "   l.cod_bairro," +
                                    "   l.tipo," +
                                    "l.cep," +
                                    "   l.setor," +
                                    "   l.situacao," +
                                    "   b.cod_bairro," +
                                    "   b.nome_bairro," +
                                    "   b.cod_localidade," +
                                    "   b.situacao " +
                                    " from " +
                                    "   usuario as u," +
                                    "   logradouro as l," +
                                    "   bairro as b " +
                                    "where u.cod_ligacao = @cod_ligacao" +
                                    "\tAND l.cod_logradouro = u.end_imo " +
                                    "   AND l.cod_bairro = b.cod_bairro";



                                        comandoPrincipal = new SqlCommand(sql_principal, conexaoSQLLeitura.conexaoSQL);
                                        // The padded code is parsed back to an int for the
                                        // parameter, and every later query does the same.
                                        comandoPrincipal.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                        registro = comandoPrincipal.ExecuteReader();
                                
                                    if (registro.Read())
                                    {


                                        // Absolute drawing over the current page. Coordinates are
                                        // PDF points measured up from the bottom-left, so larger Y
                                        // is higher on the A4 page, which is about 842 points
                                        // tall.
                                        iTextSharp.text.pdf.PdfContentByte cb = escritor.DirectContent;

                                      // Every ShowTextAligned call below must come between
                                      // BeginText and EndText. The barcode image and ColumnText.Go
                                      // write outside it, so the text object is closed around them.
                                      cb.BeginText();


                                        // Built-in Courier-Bold with Cp1252 encoding and no
                                        // embedding. A font must be set inside the text object
                                        // before the first ShowTextAligned call.
                                        cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Courier-Bold", "Cp1252", false), 10);

                                      
                                        string nome = registro.GetString(registro.GetOrdinal("nome"));
                                        // Street + number + complement + " - " + neighbourhood.
                                        // Number and complement are trimmed, and each part is read
                                        // with GetString, so a NULL in any of them throws.
                                        string endereco = registro.GetString(registro.GetOrdinal("nome_logradouro")) + " " + registro.GetString(registro.GetOrdinal("num_imo")).Trim() + " " + registro.GetString(registro.GetOrdinal("compl_imo")).Trim() + " - " + registro.GetString(registro.GetOrdinal("nome_bairro"));
                                        string cep = "ID. Eletrônico";

                                        // The same five-digit padding as the guide code, applied
                                        // to the user's own cod_ligacao.
                                        string DebitoAutomatico = "00000" + registro.GetInt32(registro.GetOrdinal("cod_ligacao")).ToString() ;
                                        DebitoAutomatico = DebitoAutomatico.Substring(DebitoAutomatico.Length - 5);
                                        DebitoAutomatico = "Códico Identificador para Débito Automatico: " +DebitoAutomatico;
                                        string cep2 = "Mapa Cad: " ;
                                        // Converts "yyyyMM" into "MM/yyyy" for display.
                                        string referencia = vDataRef_.Substring(4, 2) + "/" + vDataRef_.Substring(0, 4);
                                        // Holds the user's reservatorio column. It is only used on
                                        // the back page, where it is parsed as the reservoir
                                        // number.
                                        string vHidrometroQtde = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("reservatorio")));
                                        string qtde_domestica = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("economia_dom")));
                                        string qtde_comercial = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("economia_com")));
                                        string qtde_industrial = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("economia_ind")));
                                        string qtde_publica = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("economia_pub")));
                                        string tipo_hidrometro = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("hidrometro")));
                                        string dataLeitura = "Data da leitura";
                                        string dataVenci = "Vencimento";
                                        string QUADRANTE_ZONA = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("quadrante_zona")));
                                        // Prefixing "00" and then taking two characters starting
                                        // at the original length always yields the last two
                                        // characters: "7" gives "007" and then "07", while "123"
                                        // gives "00123" and then "23".
                                        string SUB_QUADRANTE_ROTA = ("00" + registro.GetValue(registro.GetOrdinal("sub_quadrante_rota"))?.ToString()).Substring(registro.GetValue(registro.GetOrdinal("sub_quadrante_rota")).ToString().Length, 2);
                                        // The same technique with five digits keeps the last five
                                        // characters: "42" gives "0000042" and then "00042".
                                        string SEQUENCIA = ("00000" + registro.GetValue(registro.GetOrdinal("sequencia"))?.ToString()).Substring(registro.GetValue(registro.GetOrdinal("sequencia")).ToString().Length, 5);
                                        
                                        // Zone, route and sequence joined with dashes, for example
                                        // zone Z, route "07" and sequence "00042" give
                                        // "Z-07-00042".
                                        string cadastro = QUADRANTE_ZONA.Trim() + "-" + SUB_QUADRANTE_ROTA.Trim() + "-" + SEQUENCIA.Trim();

                                        cep2 = "Mapa Cad: " + cadastro;
                                        string vDVLigacao = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("dv_ligacao")));

                                        // All four arguments are strings, so the numeric
                                        // specifiers do not pad them. The text is the check digit,
                                        // the two-character route, the raw cod_ligacao, "@" and
                                        // then the zone.
                                        string vIDEletronico = string.Format("{0:D2}{1:D2}{2:D2}@{3}",
                                                                            vDVLigacao, SUB_QUADRANTE_ROTA, System.Convert.ToString(registro.GetValue(registro.GetOrdinal("cod_ligacao"))), QUADRANTE_ZONA
                                            );
                                        cep = "ID. Eletrônico: " + vIDEletronico;

                                        string valorFinal = "";
                                        string vCodigoBarraBalTHY = "";

                                       

                                        SqlCommand comandoPrincipal2;
                                        // Bill summary for this code and month. Only the first row
                                        // is read, and only its total is used.
                                        sql_principal = "SELECT "
                                                        + "   * "
                                                        + "FROM "
                                                        + "   espelho_conta "
                                                        + "WHERE "
                                                        + "   cod_ligacao = @cod_ligacao"
                                                        + "   and data_ref = @data_ref"
                                                        ;



                                            comandoPrincipal2 = new SqlCommand(sql_principal, conexaoSQLLeitura.conexaoSQL);
                                            comandoPrincipal2.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                            comandoPrincipal2.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));
                                            // The previous reader on conexaoSQLLeitura is closed
                                            // before the next ExecuteReader, since a connection
                                            // generally cannot start a new command while a reader
                                            // on it is still open. The same step comes before
                                            // every query below.
                                            if (registro!=null && !registro.IsClosed) { registro.Close(); }
                                            registro = comandoPrincipal2.ExecuteReader();

                                        // With no summary row, valorFinal stays empty and the two
                                        // total positions print nothing.
                                        if (registro.Read())
                                        {
                                            //get valor da conta
                                            valorFinal = "R$ " + Convert.ToDouble(registro["valor_conta"]).ToString("n2");
                                            valorFinal = string.Format(CultureInfo.GetCultureInfo("pt-BR"), "{0:C}", valorFinal);


                                        }

                                        //Consulta para pegar o codigo de barras

                                        string sql_codigobarras;
                                        SqlCommand comandoPrincipal3;

                                       // Only rows with a non-empty barcode count, so a row with a
                                       // blank code takes the "not registered" branch.
                                       sql_codigobarras = "SELECT "
                                                     + "   * "
                                                     + "FROM "
                                                     + "   CodigoBarrasBalthy "
                                                     + "WHERE "
                                                     + "   cod_ligacao = @cod_ligacao"
                                                     + "   and data_ref = @data_ref"
                                                   + "   and cod_barras_balthy <> ''"
                                                     ;

                                            comandoPrincipal3 = new SqlCommand(sql_codigobarras, conexaoSQLLeitura.conexaoSQL);
                                            comandoPrincipal3.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                            comandoPrincipal3.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));
                                        if (registro != null && !registro.IsClosed) { registro.Close(); }
                                        // Bottom-left position of the barcode, or of its
                                        // placeholder text, at 50 points from the left and bottom
                                        // edges.
                                        float X = 50;
                                        float Y = 50;

                                        registro = comandoPrincipal3.ExecuteReader();

                                        if (registro.Read())
                                        {
                                            BarcodeInter25 code25;
                                            code25 = new BarcodeInter25();

                                            // The barcode is Interleaved 2 of 5, which encodes
                                            // digits only, so this column must contain digits.
                                            vCodigoBarraBalTHY = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("cod_barras_balthy")));

                                            code25.Code = vCodigoBarraBalTHY;
                                            code25.ChecksumText = false;
                                            // The digitable line replaces the encoded digits as
                                            // the human-readable text under the bars.
                                            code25.AltText = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("cod_barras_balthy_digitavel")));

                                            iTextSharp.text.Image imgCode25 = code25.CreateImageWithBarcode(cb, iTextSharp.text.BaseColor.Black, iTextSharp.text.BaseColor.Black);
                                            imgCode25.ScaleAbsolute(300, 50);                                          

                                            // This image is the one placed on the page; the matrix
                                            // draws it at its natural width and height with its
                                            // corner at (X, Y).
                                            iTextSharp.text.Image imgCode25Writing = code25.CreateImageWithBarcode(cb, null, null);

                                            cb.EndText();
                                            cb.AddImage(imgCode25Writing, imgCode25Writing.Width, 0, 0, imgCode25Writing.Height, X, Y);
                                            cb.BeginText();
                                                                                    
                                        }
                                        else
                                        {
                                            // Drawn at the same spot the barcode would have
                                            // occupied.
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, "Não Possui Codigo Cadastrado", X, Y, 0);
                                        }

                                        //Consumo e leituras historico se existir

                                        string vLeituraAnte = "Leit Anterior";

                                        string sql_consumo_leitura;
                                        SqlCommand comandoPrincipal4;

                                        // Earlier months only, newest first, so the first row read
                                        // is the reading just before the billed month.
                                        sql_consumo_leitura = "SELECT "
                                                        + "   * "
                                                        + "FROM "
                                                        + "   leituras "
                                                        + "WHERE "
                                                        + "   cod_ligacao = @cod_ligacao"
                                                        + "   and data_ref < @data_ref" + " ORDER BY Data_Ref DESC"
                                                        ;



                                            comandoPrincipal4 = new SqlCommand(sql_consumo_leitura, conexaoSQLLeitura.conexaoSQL);
                                            comandoPrincipal4.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                            comandoPrincipal4.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));

                                     
                                        if (registro != null && !registro.IsClosed) { registro.Close(); }

                                        registro = comandoPrincipal4.ExecuteReader();

                                        if (registro.Read())
                                        {
                                            vLeituraAnte = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("Leitura")));


                                        }

                                        // These three labels are printed as they stand unless the
                                        // queries below replace them. Reading and billed volume
                                        // come only from service 1 in the billing rows.
                                        string vLeituraAtual = "Leitura atual";
                                        string vConsumoFat = "consumo F";
                                        string vConsMedio = "Consumo Medio";

                                        string sql_consumo_leitura2;
                                        SqlCommand comandoPrincipal5;

                                        sql_consumo_leitura2 = "SELECT "
                                                        + "   * "
                                                        + "FROM "
                                                        + "   leituras "
                                                        + "WHERE "
                                                        + "   cod_ligacao = @cod_ligacao"
                                                        + "   and data_ref = @data_ref"
                                                        ;



                                            comandoPrincipal5 = new SqlCommand(sql_consumo_leitura2, conexaoSQLLeitura.conexaoSQL);
                                            comandoPrincipal5.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                            comandoPrincipal5.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));

                                       
                                        if (registro != null && !registro.IsClosed) { registro.Close(); }

                                        registro = comandoPrincipal5.ExecuteReader();

                                        // If several rows exist for the month, the last one read
                                        // wins.
                                        while (registro.Read())
                                        {
                                            vConsMedio = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("cons_medio")));
                                        }

                                        // Placeholder texts. vVol_FatRef13_txt keeps "Vol_Fatura1"
                                        // only until the first history row is processed. The
                                        // history loop compares against this exact text to
                                        // recognise that first row, so both must change together.
                                        string vData_13ult = "ref1";
                                        string vVol_FatRef13 = "Vol_Fatura1";
                                        string vVol_FatRef13_txt = "Vol_Fatura1";


                                        //COLUNA 1

                                        float X1_nome = 50; float Y1_nome = 732;
                                        // First bill stub. The lines run 13 points apart, downward
                                        // from Y 732.
                                        float X1_endereco = 50; float Y1_endereco = 719;
                                        float X1_cep = 50; float Y1_cep = 706;
                                        float X1_debito = 50; float Y1_debito = 693;
                                        float X1_cadastro = 50; float Y1_cadastro = 680;
                                        // The reference month sits at the top right of the stub.
                                        float X1_referencia = 480; float Y1_referencia = 728;
                                        //atendimento
                                        float X1_qtde_residencial = 415; float Y1_qtde_residencial = 677;
                                        // The four economy counts share one row, each in its own
                                        // column.
                                        float X1_qtde_comercial = 450;
                                        float X1_qtde_industrial = 490;
                                        float X1_qtde_publica = 535;
                                        //Demonstrativo
                                        float X1_descriminacao = 50; float Y1_descriminacao = 632;
                                        // Right-hand column for service amounts, on the same lines
                                        // as their descriptions.
                                        float X1_descriminacao2 = 500;
                                        // One row at Y 532 holds the reading date, due date and
                                        // total. It is moved 29 points lower later for the
                                        // technical row.
                                        float X1_dataLeitura = 50; float X1_dataVenci = 280; float X1_valorFinal = 450; float Y1_vl = 532;
                                        //Informações Técnicas
                                        float X1_leituraAnterior = 50; float X1_leituraAtual = 150; float X1_consumoFat = 245; float X1_consMedio = 359; float X1_hidrometro = 480;
                                        // The history table has three columns starting at Y 445,
                                        // one line per printed month.
                                        float X1_historicoRef = 60; float Y1_historicoRef = 445;
                                        float X1_historicoVol = 135; float Y1_historicoVol = 445;
                                        float X1_historicoDias = 230; float Y1_historicoDias = 445;

                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, nome, X1_nome, Y1_nome, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, endereco, X1_endereco, Y1_endereco, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cep, X1_cep, Y1_cep, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, DebitoAutomatico, X1_debito, Y1_debito, 0);

                                        // ADICIONANDO SEGUNDO LOCAL

                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cep2, X1_cadastro, Y1_cadastro, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, referencia, X1_referencia, Y1_referencia, 0);
                                        // The reference without the date, at a fixed spot on the
                                        // page.
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vCodBarraRef, 310, (250), 0);

                                        // conta 2  + 1
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, nome, X1_nome, Y1_nome = Y1_nome - 520, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, endereco, X1_endereco, Y1_endereco = Y1_endereco - 520, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cep, X1_cep, Y1_cep = Y1_cep - 520, 0);

                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, DebitoAutomatico, X1_debito, Y1_debito = Y1_debito - 520, 0);

                                        // ADICIONANDO SEGUNDO LOCAL
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cep2, X1_cadastro, Y1_cadastro = Y1_cadastro - 520, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, referencia, X1_referencia, Y1_referencia = Y1_referencia - 520, 0);

                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_domestica), X1_qtde_residencial, Y1_qtde_residencial, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_comercial), X1_qtde_comercial, Y1_qtde_residencial, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_industrial), X1_qtde_industrial, Y1_qtde_residencial, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_publica), X1_qtde_publica, Y1_qtde_residencial, 0);

                                        // The same counts repeated 520 points lower: the first row
                                        // uses Y 677 and this one Y 157.
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_domestica), X1_qtde_residencial, Y1_qtde_residencial = Y1_qtde_residencial - 520, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_comercial), X1_qtde_comercial, Y1_qtde_residencial, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_industrial), X1_qtde_industrial, Y1_qtde_residencial, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, System.Convert.ToString(qtde_publica), X1_qtde_publica, Y1_qtde_residencial, 0);

                                        //mostrar os impostos do faturamento
                                        string sql_dados_fatura;
                                        SqlCommand comandoPrincipal_faturamento;

                                        // One row per billed service with its catalogue name. Rows
                                        // come back in no specified order, so the line order
                                        // follows whatever the database returns.
                                        sql_dados_fatura = "SELECT "
                                                        + "   * "
                                                        + "FROM "
                                                        + "   faturamento AS f, "
                                                        + "   SERVICO AS s "
                                                        + "WHERE "
                                                        + "   f.cod_ligacao = @cod_ligacao"
                                                        + "   AND f.data_ref = @data_ref"
                                                        + "   AND f.cod_servico = s.cod_servico"
                                                        ;

                                        comandoPrincipal_faturamento = new SqlCommand(sql_dados_fatura, conexaoSQLLeitura.conexaoSQL);
                                        comandoPrincipal_faturamento.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                        // Unlike the other queries, data_ref is passed here as
                                        // text, not as int.
                                        comandoPrincipal_faturamento.Parameters.AddWithValue("@data_ref", vDataRef_.ToString());

                                     
                                        if (registro != null && !registro.IsClosed) { registro.Close(); }

                                        registro = comandoPrincipal_faturamento.ExecuteReader();
                                        string vDescricaoServico = "Descrição do Serviço";
                                        string vVolRepasse = "Valor";


                                        // Each service row prints one line and moves the cursor
                                        // down 13 points. Service 1 also supplies the dates,
                                        // reading and billed volume, and may add a sewer line. For
                                        // example, service 1 with a sewer charge plus one other
                                        // service prints at Y 632, 619 and 606.
                                        while (registro.Read())
                                        {
                                            string vServico = Convert.ToString(registro.GetValue(registro.GetOrdinal("cod_servico")));
                                            vDescricaoServico = Convert.ToString(registro.GetValue(registro.GetOrdinal("nome_servico")));
                                            vVolRepasse = Convert.ToDouble(registro["vr_servico"]).ToString("n2");
                                            if (vServico == "1")
                                            {
                                                

                                                // The date columns are converted to text in the
                                                // current culture, and only the first 10 characters
                                                // are kept. Both values must be at least 10
                                                // characters long, otherwise Substring throws.
                                                dataLeitura = Convert.ToString(registro.GetValue(registro.GetOrdinal("dt_leitura")));
                                                dataVenci = Convert.ToString(registro.GetValue(registro.GetOrdinal("dt_venc")));
                                                dataLeitura = dataLeitura.Substring(0, 10);
                                                dataVenci = dataVenci.Substring(0, 10);

                                                vConsumoFat = Convert.ToString(registro.GetValue(registro.GetOrdinal("vol_faturado")));
                                                vLeituraAtual = Convert.ToString(registro.GetValue(registro.GetOrdinal("leitura")));

                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vDescricaoServico, X1_descriminacao, Y1_descriminacao, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vVolRepasse, X1_descriminacao2, Y1_descriminacao, 0);
                                                Y1_descriminacao -= 13;

                                                // vr_auxiliar is read as SQL money, so the column
                                                // must be of that type. A positive amount is printed
                                                // as an extra sewer tariff line under the service
                                                // line.
                                                SqlMoney SqlVr_Auxiliar = registro.GetSqlMoney(registro.GetOrdinal("vr_auxiliar"));
                                                decimal DecVr_Auxiliar = SqlVr_Auxiliar.ToDecimal();
                                                vVolRepasse = DecVr_Auxiliar.ToString("n2");

                                                if (DecVr_Auxiliar > 0)
                                                {
                                                    vDescricaoServico = "TARIFA DE ESGOTO";

                                                    cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vDescricaoServico, X1_descriminacao, Y1_descriminacao, 0);
                                                    cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vVolRepasse, X1_descriminacao2, Y1_descriminacao, 0);
                                                    Y1_descriminacao -= 13;
                                                }

                                            }
                                            else
                                            {
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vDescricaoServico, X1_descriminacao, Y1_descriminacao, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vVolRepasse, X1_descriminacao2, Y1_descriminacao, 0);
                                                Y1_descriminacao -= 13;

                                            }
                                        }

                                        if (registro != null && !registro.IsClosed) { registro.Close(); }

                                        string vrefMensagem = "";

                                        // Optional free-text memo for this code and month. The
                                        // literal is built the same way as the cut-off date
                                        // lookup, and an empty result skips the block.
                                        vrefMensagem = conexaoSQLLeitura.funBDRetornaValor("SELECT Memo01 FROM DadosAdicionaisUsuario10"
                                                                                 +" WHERE Cod_ligacao = " + int.Parse(vCodLigacao).ToString()
                                                                                 +"   AND data_ref = '" + vDataRef_.ToString().Replace("'", "''") + "'"
                                            , "");

                                        // The memo is laid out in a wrapped column 290 points
                                        // wide, from x 310 to 600, starting at Y 482 and allowed
                                        // to run down to Y -18, in 6-point Courier bold.
                                        if (vrefMensagem != "")
                                        {
                                            var X11_vl = 310;
                                            var Y11_vl = 482;
                                            var XLarguraF = 290;
                                            var ct = new ColumnText(cb);

                                            var cabecalho = new iTextSharp.text.Font(iTextSharp.text.Font.COURIER, 6, iTextSharp.text.Font.BOLD);
                                            var ph1 = new iTextSharp.text.Paragraph(vrefMensagem, cabecalho);
                                            ct.SetSimpleColumn(X11_vl, Y11_vl, X11_vl + XLarguraF, Y11_vl - 500);
                                            ct.AddElement(ph1);
                                            cb.EndText();
                                            ct.Go();
                                            cb.BeginText();
                                        }


                                        // Courier-Bold 10 is set again so the lines below use it
                                        // whichever branches ran above.
                                        cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Courier-Bold", "Cp1252", false), 10);


                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, dataLeitura, X1_dataLeitura, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, dataVenci, X1_dataVenci, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, valorFinal, X1_valorFinal, Y1_vl, 0);

                                        // Top line of the four message lines; each later line is
                                        // 13 points lower.
                                        float nLinhaMensagem1 = 408;


                                        // All four lines print in 9 points only when the first
                                        // message is non-empty, leaving nLinhaMensagem1 at 369.
                                        // Otherwise it stays 408, and the size goes back to 10
                                        // points after the block.
                                        if (vMensagem1 != "")
                                        {
                                            cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Courier-Bold", "Cp1252", false), 9);
                                                               
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vMensagem1, 310, (nLinhaMensagem1), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vMensagem2, 310, (nLinhaMensagem1 = (nLinhaMensagem1 - 13)), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vMensagem3, 310, (nLinhaMensagem1 = (nLinhaMensagem1 - 13)), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vMensagem4, 310, (nLinhaMensagem1 = (nLinhaMensagem1 - 13)), 0);

                                            cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Courier-Bold", "Cp1252", false), 10);
                                        }

                                        // The debit message wraps in a column 250 points wide
                                        // starting at Y 361. The cut-off date is placed 89 points
                                        // below the last message line: at 280 after the four
                                        // messages, or at 319 when they were skipped.
                                        if (vMensagemDebito != "")
                                        {
                                            var X13_vl = 310;
                                            var Y13_vl = 361;
                                            var XLarguraF_1 = 250;
                                            var ct_2 = new ColumnText(cb);

                                            var cabecalho_1 = new iTextSharp.text.Font(iTextSharp.text.Font.COURIER, 10, iTextSharp.text.Font.BOLD);
                                            var ph1_2 = new iTextSharp.text.Paragraph(vMensagemDebito, cabecalho_1);
                                            ct_2.SetSimpleColumn(X13_vl, Y13_vl, X13_vl + XLarguraF_1, Y13_vl - 500);
                                            ct_2.AddElement(ph1_2);

                                            cb.EndText();
                                            ct_2.Go();
                                            cb.BeginText();

                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vDtCorte, 310, nLinhaMensagem1 - 89, 0);
                                        }

                                        // Total and due date repeated on the lower stub at Y 115;
                                        // the due date uses the reading-date column.
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, valorFinal, X1_valorFinal, 115, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, dataVenci, X1_dataLeitura, 115, 0);

                                        // 532 - 29 = 503, the row for the technical readings.
                                        Y1_vl = Y1_vl - 29;

                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vLeituraAnte, X1_leituraAnterior, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vLeituraAtual, X1_leituraAtual, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vConsumoFat, X1_consumoFat, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vConsMedio, X1_consMedio, Y1_vl, 0);
                                        cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, tipo_hidrometro, X1_hidrometro, Y1_vl, 0);

                                        //Hitoricos de consumos e leituras
                                        
                                        
                                        string sql_dados_leitura_historico;
                                        SqlCommand comandoConsumoHistorico;

                                        // Up to the ten months before the billed one, newest
                                        // first. They are printed top to bottom in that order.
                                        sql_dados_leitura_historico = "SELECT "
                                                        + "   top 10 * "
                                                        + "FROM "
                                                        + "   leituras "
                                                        + "WHERE "
                                                        + "   cod_ligacao = @cod_ligacao"
                                                        + "   and data_ref < @data_ref" + " order by data_ref desc"
                                                        ;

                                        comandoConsumoHistorico = new SqlCommand(sql_dados_leitura_historico, conexaoSQLLeitura.conexaoSQL);
                                        comandoConsumoHistorico.Parameters.AddWithValue("@cod_ligacao", int.Parse(vCodLigacao));
                                        comandoConsumoHistorico.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));



                                        if (registro != null && !registro.IsClosed) { registro.Close(); }

                                        registro = comandoConsumoHistorico.ExecuteReader();

                                        // dataBase holds the reading date of the row before, which
                                        // is the next newer month; its starting value is only used
                                        // if the first row has an empty Data_Ref.
                                        DateTime dataBase = DateTime.Now;
                                        DateTime dataAuxiliar = DateTime.Now;
                                        

                                        while (registro.Read())
                                        {
                                            vData_13ult = Convert.ToString(registro.GetValue(registro.GetOrdinal("Data_Ref")));
                                            if (vData_13ult != "")
                                            {
                                                int dias = 0;
                                                // Same "yyyyMM" to "MM/yyyy" conversion as the bill
                                                // reference.
                                                string vRef = vData_13ult.Substring(4, 2) + "/" + vData_13ult.Substring(0, 4);
                                                vVol_FatRef13 = Convert.ToString(registro.GetValue(registro.GetOrdinal("Consumo_faturado")));
                                                dataAuxiliar = Convert.ToDateTime(registro.GetValue(registro.GetOrdinal("data_leitura")));

                                                // The "Vol_Fatura1" value marks the first history
                                                // row, which is measured against the current bill's
                                                // reading date. Later rows are measured against the
                                                // previous history row. While dataLeitura still
                                                // holds its placeholder label, no days are counted.
                                                if(vVol_FatRef13_txt == "Vol_Fatura1")
                                                { 
                                                    // TryParse uses the current culture to read back the
                                                    // text cut from the bill's reading date.
                                                    dias = DateTime.TryParse(dataLeitura, out DateTime dataLeituraConta) ? (dataAuxiliar - dataLeituraConta).Days : 0;
                                                }
                                                else
                                                {
                                                    // dataAuxiliar is older than dataBase, so the
                                                    // difference is negative, for example -30 for
                                                    // readings 30 days apart. Math.Abs below turns it
                                                    // into "30".
                                                    dias = (dataAuxiliar-dataBase).Days;
                                                }



                                                // The billed volume must parse as an integer,
                                                // otherwise int.Parse throws.
                                                int vConsumo13Fat = int.Parse(vVol_FatRef13);


                                                // This assignment also replaces the first-row
                                                // marker, so every later row uses the previous-row
                                                // branch, even when this row is not printed.
                                                vVol_FatRef13_txt = Convert.ToString(Math.Abs(dias));

                                                // Months with zero consumption are skipped, but
                                                // their reading date still becomes the base for the
                                                // next row.
                                                if (vConsumo13Fat != 0)
                                                {

                                                    cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vRef, X1_historicoRef, Y1_historicoRef, 0);
                                                    Y1_historicoRef -= 13;
                                                    cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vVol_FatRef13, X1_historicoVol, Y1_historicoVol, 0);
                                                    Y1_historicoVol -= 13;
                                                    cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, vVol_FatRef13_txt, X1_historicoDias, Y1_historicoDias, 0);
                                                    Y1_historicoDias -= 13;
                                                }



                                            }

                                            // Moves the base to this row's reading date, even when
                                            // Data_Ref was empty and dataAuxiliar still holds the
                                            // previous value.
                                            dataBase = dataAuxiliar;

                                        }

                                        //-------------------------
                                        //Final da Gravação

                                        cb.EndText();
                                        
                                       
               

                                        // The back page shows the reservoir analysis rows for the
                                        // billed month and the identification block again.
                                        if (verso == 1)
                                        {
                                            // Begins the back page; the next bill row then starts
                                            // another new page.
                                            documento.NewPage();
                                            gif = iTextSharp.text.Image.GetInstance(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\conta_cynorel_verso.jpg");
                                            gif.ScaleToFit(600f, 1200f);
                                            gif.SetAbsolutePosition(0, 0); //X e Y
                                            documento.Add(gif);

                                            cb.BeginText();


                                            cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Courier-Bold", "Cp1252", false), 10);

                                            //Verso da conta dos parametros
                                            string sql_resultados;
                                            SqlCommand comando_2;

                                            sql_resultados = "SELECT "
                                                             + "   * "
                                                             + "FROM "
                                                             + "   RESERVATORIOLCMENSAL AS l, "
                                                             + "RESERVATORIOPARAMETRO AS p "
                                                             + "WHERE "
                                                             + "   l.data_ref = @data_ref"
                                                             + "   AND l.Reservatorio = @reservatorio"
                                                             + "   AND l.Cod_parametro = p.Cod_parametro"
                                                             ;

                                            comando_2 = new SqlCommand(sql_resultados, conexaoSQLLeitura.conexaoSQL);
                                            comando_2.Parameters.AddWithValue("@data_ref", int.Parse(vDataRef_));
                                            // The reservatorio value read from the user row must
                                            // be an integer, otherwise int.Parse throws.
                                            comando_2.Parameters.AddWithValue("@reservatorio", int.Parse(vHidrometroQtde));


                                            if (registro != null && !registro.IsClosed) { registro.Close(); }

                                            registro = comando_2.ExecuteReader();
                                            // Analysis rows start at Y 320 and step down 13 points
                                            // each.
                                            float LinhaVer = 320;

                                            while (registro.Read())
                                            {
                                                float col1 = 60;
                                                float col2 = 200;
                                                float col3 = 280;
                                                float col4 = 400;
                                                float col5 = 480;
                                                var parametro = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("Parametro")));

                                                
                                                // Long parameter names are cut to 17 characters plus
                                                // "...", so a 20-character name prints as 17
                                                // characters followed by the ellipsis.
                                                if(parametro.Length > 17)
                                                { 
                                                    parametro = parametro.Substring(0, 17) + "...";
                                                }

                                                string unidade = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("Unidade")));
                                                string referencias = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("Referencia")));
                                                string qtd = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("QtdeAnalise")));
                                                string valorFinalAnalise = System.Convert.ToString(registro.GetValue(registro.GetOrdinal("Valor")));

                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, parametro, col1, LinhaVer, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, unidade, col2, LinhaVer, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, referencias, col3, LinhaVer, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, qtd, col4, LinhaVer, 0);
                                                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, valorFinalAnalise, col5, LinhaVer, 0);
                                                LinhaVer = LinhaVer - 13;


                                            }

                                            // Adds 250 to the Y values left by the second stub
                                            // copy: 212 becomes 462, 199 becomes 449, and so on
                                            // down to 160 becoming 410. Cadastro is printed here
                                            // without the "Mapa Cad: " prefix used on the front.
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, nome, X1_nome, (Y1_nome = Y1_nome + 250), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, endereco, X1_endereco, (Y1_endereco = Y1_endereco + 250), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cep, X1_cep, (Y1_cep = Y1_cep + 250), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, DebitoAutomatico, X1_debito, (Y1_debito = Y1_debito + 250), 0);
                                            cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, cadastro, X1_cadastro, (Y1_cadastro = Y1_cadastro + 250), 0);

                                            cb.EndText();

                                        
                                        }                     

                                        



                                    }

                             }

                        
                        }

                        // Closing the document finishes the PDF and writes it to disk; it must
                        // happen before the file is opened.
                        documento.Close();

                        // Opens the finished PDF by handing its path to Process.Start.
                        System.Diagnostics.Process.Start(caminho);
                    }
                    // Runs whenever the first connection succeeded, even when the table was empty;
                    // the last reader opened on conexaoSQLLeitura is not closed here.
                    registro2.Close(); comando.Dispose();
                    clsBD.desconectar(); conexaoSQLLeitura.desconectar();
                }
            
        }
    }
}
