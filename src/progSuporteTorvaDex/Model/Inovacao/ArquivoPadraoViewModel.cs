/*
 * Holds one complete standard file as objects: the file name, the LeituristaCodigo number, the
 * load date kept as text, a single A01 record and one list for each record kind from A02 through
 * A25. It can be built in two ways. The parameterless constructor gives a ready-to-fill instance
 * with every record container allocated. The full constructor takes everything at once.
 * ArquivoPadraoViewModel_920 derives from this class and relies on the parameterless constructor
 * running first, because C# calls it implicitly from a derived constructor that names no base
 * constructor.
 */
using System.Collections.Generic;

namespace progSuporteTorvaDex.Model.Inovacao
{
    public class ArquivoPadraoViewModel
    {

        /// <summary>
        /// Allocates A01 and all 24 lists so record code can add items directly; NomeArquivo and
        /// DataExecucaoCarga stay null and LeituristaCodigo stays 0 until set.
        /// </summary>
        public ArquivoPadraoViewModel()
        {
            A01 = new RegistroA01ViewModel();
            A02 = new List<RegistroA02ViewModel>();
            A03 = new List<RegistroA03ViewModel>();
            A04 = new List<RegistroA04ViewModel>();
            A05 = new List<RegistroA05ViewModel>();
            A06 = new List<RegistroA06ViewModel>();
            A07 = new List<RegistroA07ViewModel>();
            A08 = new List<RegistroA08ViewModel>();
            A09 = new List<RegistroA09ViewModel>();
            A10 = new List<RegistroA10ViewModel>();
            A11 = new List<RegistroA11ViewModel>();
            A12 = new List<RegistroA12ViewModel>();
            A13 = new List<RegistroA13ViewModel>();
            A14 = new List<RegistroA14ViewModel>();
            A15 = new List<RegistroA15ViewModel>();
            A16 = new List<RegistroA16ViewModel>();
            A17 = new List<RegistroA17ViewModel>();
            A18 = new List<RegistroA18ViewModel>();
            A19 = new List<RegistroA19ViewModel>();
            A20 = new List<RegistroA20ViewModel>();
            A21 = new List<RegistroA21ViewModel>();
            A22 = new List<RegistroA22ViewModel>();
            A23 = new List<RegistroA23ViewModel>();
            A24 = new List<RegistroA24ViewModel>();
            A25 = new List<RegistroA25ViewModel>();
        }


        /// <summary>
        /// Stores every argument as given, with no copying or null checks. The lists are shared
        /// with the caller, so later changes through either reference show in both. A null argument
        /// leaves that property null.
        /// </summary>
        public ArquivoPadraoViewModel(string NomeArquivo,
            int LeituristaCodigo,
            string DataExecucaoCarga,
            RegistroA01ViewModel A01,
            List<RegistroA02ViewModel> A02,
            List<RegistroA03ViewModel> A03,
            List<RegistroA04ViewModel> A04,
            List<RegistroA05ViewModel> A05,
            List<RegistroA06ViewModel> A06,
            List<RegistroA07ViewModel> A07,
            List<RegistroA08ViewModel> A08,
            List<RegistroA09ViewModel> A09,
            List<RegistroA10ViewModel> A10,
            List<RegistroA11ViewModel> A11,
            List<RegistroA12ViewModel> A12,
            List<RegistroA13ViewModel> A13,
            List<RegistroA14ViewModel> A14,
            List<RegistroA15ViewModel> A15,
            List<RegistroA16ViewModel> A16,
            List<RegistroA17ViewModel> A17,
            List<RegistroA18ViewModel> A18,
            List<RegistroA19ViewModel> A19,
            List<RegistroA20ViewModel> A20,
            List<RegistroA21ViewModel> A21,
            List<RegistroA22ViewModel> A22,
            List<RegistroA23ViewModel> A23,
            List<RegistroA24ViewModel> A24,
            List<RegistroA25ViewModel> A25)
        {
            this.NomeArquivo = NomeArquivo;
            this.LeituristaCodigo = LeituristaCodigo;
            // The date arrives and stays as a string; no parsing or format check happens here.
            this.DataExecucaoCarga = DataExecucaoCarga;
            this.A01 = A01;
            this.A02 = A02;
            this.A03 = A03;
            this.A04 = A04;
            this.A05 = A05;
            this.A06 = A06;
            this.A07 = A07;
            this.A08 = A08;
            this.A09 = A09;
            this.A10 = A10;
            this.A11 = A11;
            this.A12 = A12;
            this.A13 = A13;
            this.A14 = A14;
            this.A15 = A15;
            this.A16 = A16;
            this.A17 = A17;
            this.A18 = A18;
            this.A19 = A19;
            this.A20 = A20;
            this.A21 = A21;
            this.A22 = A22;
            this.A23 = A23;
            this.A24 = A24;
            this.A25 = A25;
        }
        public string NomeArquivo
        {
            get;
            set;
        }
        public int LeituristaCodigo
        {
            get;
            set;
        }
        public string DataExecucaoCarga
        {
            get;
            set;
        }

        /// <summary>
        /// A01 is held as one object, unlike every other record kind here, each of which is a list
        /// that may hold any number of entries, including none.
        /// </summary>
        public RegistroA01ViewModel A01
        {
            get;
            set;
        }

        public List<RegistroA02ViewModel> A02
        {
            get;
            set;
        }

        public List<RegistroA03ViewModel> A03
        {
            get;
            set;
        }

        public List<RegistroA04ViewModel> A04
        {
            get;
            set;
        }

        public List<RegistroA05ViewModel> A05
        {
            get;
            set;
        }

        public List<RegistroA06ViewModel> A06
        {
            get;
            set;
        }

        public List<RegistroA07ViewModel> A07
        {
            get;
            set;
        }

        public List<RegistroA08ViewModel> A08
        {
            get;
            set;
        }

        public List<RegistroA09ViewModel> A09
        {
            get;
            set;
        }

        public List<RegistroA10ViewModel> A10
        {
            get;
            set;
        }

        public List<RegistroA11ViewModel> A11
        {
            get;
            set;
        }

        public List<RegistroA12ViewModel> A12
        {
            get;
            set;
        }

        public List<RegistroA13ViewModel> A13
        {
            get;
            set;
        }

        public List<RegistroA14ViewModel> A14
        {
            get;
            set;
        }

        public List<RegistroA15ViewModel> A15
        {
            get;
            set;
        }


        public List<RegistroA16ViewModel> A16
        {
            get;
            set;
        }

        public List<RegistroA17ViewModel> A17
        {
            get;
            set;
        }


        public List<RegistroA18ViewModel> A18
        {
            get;
            set;
        }

        public List<RegistroA19ViewModel> A19
        {
            get;
            set;
        }

        public List<RegistroA20ViewModel> A20
        {
            get;
            set;
        }


        public List<RegistroA21ViewModel> A21
        {
            get;
            set;
        }


        public List<RegistroA22ViewModel> A22
        {
            get;
            set;
        }



        public List<RegistroA23ViewModel> A23
        {
            get;
            set;
        }

        public List<RegistroA24ViewModel> A24
        {
            get;
            set;
        }

        /// <summary>
        /// A25 is the last record kind this class holds; it has no A26 or A27 property, and the
        /// _920 subclass adds A27.
        /// </summary>
        public List<RegistroA25ViewModel> A25
        {
            get;
            set;
        }
    }
}
