/*
 * Describes a database server and system configuration, but only its constructor has logic: it
 * chooses which pair of system table names to store in vTabControleSysContas and
 * vTabControleSysRequerim. The choice follows the directory the running assembly sits in. For an
 * INTEGRADO directory, it reads a setting line from a text file on the first of drives C, D or E
 * where that file exists. Connection fields such as NomeServidor, Porta and the credentials are
 * not set here and stay at their defaults until assigned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;



namespace progSuporteTorvaDex.Model
{
    public class Orgao
    {

        public string NomeServidor { get; set; }
        public string BDutilizado { get; set; }
        public string UID_Conn { get; set; }
        public string PWD_Conn { get; set; }
        public string Trusted_Conn { get; set; }

        public string BDContas { get; set; }
        public string BDRequerim { get; set; }
        public int Porta { get; set; }
        public string OperadorSys { get; set; }

        public string vTabControleSysContas { get; set; }
        public string vTabControleSysRequerim { get; set; }

        public Orgao()
        {

            // The directory comes from the executing assembly's location, not the current working
            // directory. The ToUpper calls make the folder checks case-insensitive.
            string caminhoSistema = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;

            //Verificando se o programa está rodando na pasta int /contas...
            if (caminhoSistema.ToUpper().Contains("\\INTEGRADO"))
            {


                string caminhoConfigMDI = "";

                // Drives are tried in the order C, D, E, and the first file found wins; if none
                // exists, caminhoConfigMDI stays empty and both table-name properties remain null.
                if (File.Exists("c:\\ConfigMDI_trabalho.txt"))
                    caminhoConfigMDI = "c:\\ConfigMDI_trabalho.txt";
                else if (File.Exists("d:\\ConfigMDI_trabalho.txt"))
                    caminhoConfigMDI = "d:\\ConfigMDI_trabalho.txt";
                else if (File.Exists("e:\\ConfigMDI_trabalho.txt"))
                    caminhoConfigMDI = "e:\\ConfigMDI_trabalho.txt";


                if (caminhoConfigMDI != "")
                {

                    string[] linhas = File.ReadAllLines(caminhoConfigMDI);

                    foreach (string linha in linhas)
                    {

                        // Only lines longer than three characters after trimming are examined.
                        // This also guarantees the untrimmed line is long enough for the Substring
                        // below. A line with leading spaces never matches 001.
                        if (linha.Trim().Length > 3)
                        {
                            if (linha.Substring(0, 3) == "001")
                            {
                                // The flag is the fifth character, after one separator position:
                                // "001 1" gives "1", "001;0" gives "0", and "0011" has no fifth
                                // character, so it gives "".
                                string Retorno = linha.Length > 4 ? linha.Substring(4, 1) : "";

                                // A flag of 1 picks the SysPRO names, and "" or 0 picks the SysMGF
                                // names; either case stops the scan. Any other flag skips the line
                                // and the search moves on to the next 001 line, leaving the
                                // properties null if none qualifies.
                                if (Retorno == "1")
                                {
                                    this.vTabControleSysContas = "SysPROFaturamento";
                                    this.vTabControleSysRequerim = "SysPRORequerimento";

                                    break;
                                }
                                else if (Retorno == "" || Retorno == "0")
                                {
                                    this.vTabControleSysContas = "SysMGFContas";
                                    this.vTabControleSysRequerim = "SysMGFRequerimento";

                                    break;

                                }




                            }



                        }



                    }

                }



            }
            else if (caminhoSistema.ToUpper().Contains("\\PROMFC"))
            {
                // A PROMFC directory uses the SysPRO names without reading any file; this branch
                // is reached only when the path does not contain INTEGRADO.
                this.vTabControleSysContas = "SysPROFaturamento";
                this.vTabControleSysRequerim = "SysPRORequerimento";
            }
            else
            {
                this.vTabControleSysContas = "SysMGFContas";
                this.vTabControleSysRequerim = "SysMGFRequerimento";
            }




        }
    }
}
