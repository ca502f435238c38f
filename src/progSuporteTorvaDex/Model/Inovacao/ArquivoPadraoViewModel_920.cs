/*
 * Variant of the standard file model that also carries A27 records. It redeclares every base
 * property under the same name and type without override or new, so each one hides the base
 * property instead of replacing it. The constructor first runs the base parameterless constructor
 * implicitly. That fills the base's own A01 and lists with empty objects. The constructor then
 * assigns the arguments only to this class's properties.
 */
using System.Collections.Generic;

namespace progSuporteTorvaDex.Model.Inovacao
{
    public class ArquivoPadraoViewModel_920 : ArquivoPadraoViewModel
    {

        /// <summary>
        /// Assignments here reach only the properties declared in this class; code holding the
        /// object through an ArquivoPadraoViewModel reference reads the base properties, which
        /// still hold the empty collections and null strings left by the base constructor. Example:
        /// passing a list of three A02 items gives obj.A02.Count == 3 when obj is typed as
        /// ArquivoPadraoViewModel_920, but ((ArquivoPadraoViewModel)obj).A02.Count == 0.
        /// </summary>
        public ArquivoPadraoViewModel_920( string NomeArquivo, 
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
            List<RegistroA25ViewModel> A25, 
            List<RegistroA27ViewModel> A27)
        { 
            this.NomeArquivo = NomeArquivo;
            this.LeituristaCodigo =     LeituristaCodigo;
            this.DataExecucaoCarga =    DataExecucaoCarga;
            this.A01 =  A01;
            this.A02 =  A02;
            this.A03 =  A03;
            this.A04 =  A04;
            this.A05 =  A05;
            this.A06 =  A06;
            this.A07 =  A07;
            this.A08 =  A08;
            this.A09 =  A09;
            this.A10 =  A10;
            this.A11 =  A11;
            this.A12 =  A12;
            this.A13 =  A13;
            this.A14 =  A14;
            this.A15 =  A15;
            this.A16 =  A16;
            this.A17 =  A17;
            this.A18 =  A18;
            this.A19 =  A19;
            this.A20 =  A20;
            this.A21 =  A21;
            this.A22 =  A22;
            this.A23 =  A23;
            this.A24 =  A24;
            this.A25 =  A25;
            // A27 exists only in this subclass, so it is reachable only through an
            // ArquivoPadraoViewModel_920 reference.
            this.A27 = A27;
        } 
        /// <summary>
        /// Hides the base NomeArquivo; LeituristaCodigo, DataExecucaoCarga, A01 and every list
        /// property below do the same, each backed by storage separate from the base one.
        /// </summary>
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
        /// Nothing in this class allocates A01 or the lists, so any argument passed as null stays
        /// null in this class's property.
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

        public List<RegistroA25ViewModel> A25
        {
            get;
            set;
        }
        public List<RegistroA27ViewModel> A27
        {
            get;
            set;
        }
    }
}
