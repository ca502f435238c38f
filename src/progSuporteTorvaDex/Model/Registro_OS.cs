/*
 * Defines the JSON shape of a data package. Registro_OS is the root and carries a file name, a
 * team code and one list per record type; the RegistroAxx_OS classes describe the entries of those
 * lists. Newtonsoft's JsonProperty attributes fix each JSON key separately from the C# member
 * name, so a member can be renamed without changing the wire format. No logic runs here: the
 * classes are plain public fields, set by whoever serializes or deserializes them.
 */
using Newtonsoft.Json;
using progSuporteTorvaDex.Repository;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace progSuporteTorvaDex.Model
{
    public class Registro_OS
    {
        /// <summary>
        /// Written under "nomeArquivo" exactly as the caller sets it.
        /// </summary>
        [JsonProperty("nomeArquivo")]
        public string nomeArquivo;
        /// <summary>
        /// If the key is absent on read, the int stays 0; a JSON null for it makes Newtonsoft
        /// throw, because int cannot hold null.
        /// </summary>
        [JsonProperty("codigoEquipe")]
        public int codigoEquipe;
        /// <summary>
        /// Each list is written under a short key, for example Registro_A05 as "a05". Under
        /// Newtonsoft's default settings a null list is written as null, and an absent key reads
        /// back as null rather than as an empty list.
        /// </summary>
        [JsonProperty("a05")]
        public List<RegistroA05_OS> Registro_A05;
        [JsonProperty("a06")]
        public List<RegistroA06_OS> Registro_A06;
        [JsonProperty("a07")]
        public List<RegistroA07_OS> Registro_A07;
        [JsonProperty("a08")]
        public List<RegistroA08_OS> Registro_A08;
        [JsonProperty("a09")]
        public List<RegistroA09_OS> Registro_A09;
        [JsonProperty("a10")]
        public List<RegistroA10_OS> Registro_A10;
        [JsonProperty("a11")]
        public List<RegistroA11_OS> Registro_A11;
        [JsonProperty("a12")]
        public List<RegistroA12_OS> Registro_A12;
        [JsonProperty("a13")]
        public List<RegistroA13_OS> Registro_A13;
        [JsonProperty("a15")]
        public List<RegistroA15_OS> Registro_A15;
        [JsonProperty("a17")]
        public List<RegistroA17_OS> Registro_A17;
        [JsonProperty("a18")]
        public List<RegistroA18_OS> Registro_A18;
        [JsonProperty("a20")]
        public List<RegistroA20_OS> Registro_A20;
        [JsonProperty("a25")]
        public List<RegistroA25_OS> Registro_A25;
        [JsonProperty("a26")]
        public List<RegistroA26_OS> Registro_A26;
        [JsonProperty("a30")]
        public List<RegistroA30_OS> Registro_A30;
        [JsonProperty("a40")]
        public List<RegistroA40_OS> Registro_A40;
        [JsonProperty("a45")]
        public List<RegistroA45_OS> Registro_A45;
        [JsonProperty("a50")]
        public List<RegistroA50_OS> Registro_A50;
        [JsonProperty("a60")]
        public List<RegistroA60_OS> Registro_A60;
        [JsonProperty("a70")]
        public List<RegistroA70_OS> Registro_A70;
        [JsonProperty("a80")]
        public List<RegistroA80_OS> Registro_A80;
        [JsonProperty("a90")]
        public List<RegistroA90_OS> Registro_A90;

    }

    /// <summary>
    /// Entry of the "a05" list: a code and a description followed by settings that are mostly
    /// strings. Those values pass through as text, so the receiver, not this class, decides what
    /// they may hold.
    /// </summary>
    public class RegistroA05_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("classificacao")]
        public string classificacao;
        [JsonProperty("utilizaControleMateriais")]
        public string utilizaControleMateriais;
        /// <summary>
        /// This is the only numeric setting in the entry; if absent on read, it becomes 0.
        /// </summary>
        [JsonProperty("tipoAfericaoHidrometro")]
        public int tipoAfericaoHidrometro;
        [JsonProperty("coletarDadosTecnicos")]
        public string coletarDadosTecnicos;
        [JsonProperty("realizaExamePredial")]
        public string realizaExamePredial;
        [JsonProperty("utilizaQuestionarioVistoria")]
        public string utilizaQuestionarioVistoria;
        [JsonProperty("consistirHidrometroNovo")]
        public string consistirHidrometroNovo;
        [JsonProperty("consistirLeituraAtualHdNovo")]
        public string consistirLeituraAtualHdNovo;
        [JsonProperty("consistirLeituraAtualHdAntigo")]
        public string consistirLeituraAtualHdAntigo;
        [JsonProperty("consistirDadosVeiculo")]
        public string consistirDadosVeiculo;
        [JsonProperty("consistirLacreAntigo")]
        public string consistirLacreAntigo;
        [JsonProperty("consistirLacreNovo")]
        public string consistirLacreNovo;
        [JsonProperty("servicoSupervisionado")]
        public string servicoSupervisionado;
        [JsonProperty("servicoTriagem")]
        public string servicoTriagem;
    }

    /// <summary>
    /// Has the same three members as RegistroA11_OS but is serialized into the "a06" list instead
    /// of "a11".
    /// </summary>
    public class RegistroA06_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("tipoServico")]
        public int tipoServico;
    }

    /// <summary>
    /// The smallest entry shape: a code and a name under "codigo" and "nome".
    /// </summary>
    public class RegistroA07_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("nome")]
        public string nome;
    }

    /// <summary>
    /// codigoResponsavel is an int code; a missing value reads as 0.
    /// </summary>
    public class RegistroA08_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("nomeEquipe")]
        public string nomeEquipe;
        [JsonProperty("codigoResponsavel")]
        public int codigoResponsavel;
    }

    /// <summary>
    /// Pairs a team code with an agent code and holds only these two ints, no names.
    /// </summary>
    public class RegistroA09_OS
    {
        [JsonProperty("codigoEquipe")]
        public int codigoEquipe;
        [JsonProperty("codigoAgente")]
        public int codigoAgente;
    }

    /// <summary>
    /// Entry of the "a10" list and the widest shape, mixing ints, decimals, dates and free text for
    /// one numeroOrdemServico.
    /// </summary>
    public class RegistroA10_OS
    {
        [JsonProperty("numeroOrdemServico")]
        public string numeroOrdemServico;
        /// <summary>
        /// Newtonsoft writes DateTime as a full ISO 8601 date-time by default, so this opening date
        /// also carries a time part.
        /// </summary>
        [JsonProperty("dataAberturaOrdemServico")]
        public DateTime dataAberturaOrdemServico;
        [JsonProperty("codigoLigacao")]
        public string codigoLigacao;
        [JsonProperty("numeroHidrometro")]
        public string numeroHidrometro;
        [JsonProperty("situacaoLigacao")]
        public string situacaoLigacao;
        [JsonProperty("nomeUsuario")]
        public string nomeUsuario;
        [JsonProperty("logradouroImovel")]
        public string logradouroImovel;
        [JsonProperty("numeroImovel")]
        public string numeroImovel;
        [JsonProperty("complementoImovel")]
        public string complementoImovel;
        [JsonProperty("bairroImovel")]
        public string bairroImovel;
        [JsonProperty("localidadeImovel")]
        public string localidadeImovel;
        [JsonProperty("telefone")]
        public string telefone;
        /// <summary>
        /// An absent reading reads as 0, which cannot be told apart from a real reading of zero.
        /// </summary>
        [JsonProperty("leituraAnterior")]
        public int leituraAnterior;
        [JsonProperty("ocorrenciaAnterior")]
        public string ocorrenciaAnterior;
        [JsonProperty("codigoTipoServicoSolicitado")]
        public int codigoTipoServicoSolicitado;
        /// <summary>
        /// Service notes are split into Parte1 and Parte2 members, each sent under its own key.
        /// </summary>
        [JsonProperty("observacaoServicoAExecutarParte1")]
        public string observacaoServicoAExecutarParte1;
        [JsonProperty("informacoesAdicionaisServico")]
        public string informacoesAdicionaisServico;
        /// <summary>
        /// Five economy counts, one per category; the numeroElevadoEconomias members further down
        /// repeat the same five categories.
        /// </summary>
        [JsonProperty("quantidadeEconomiasResidencial")]
        public int quantidadeEconomiasResidencial;
        [JsonProperty("quantidadeEconomiasComercial")]
        public int quantidadeEconomiasComercial;
        [JsonProperty("quantidadeEconomiasIndustrial")]
        public int quantidadeEconomiasIndustrial;
        [JsonProperty("quantidadeEconomiasPublica")]
        public int quantidadeEconomiasPublica;
        [JsonProperty("quantidadeEconomiasOutras")]
        public int quantidadeEconomiasOutras;
        [JsonProperty("numeroLacre")]
        public string numeroLacre;
        [JsonProperty("referenciaImovelEsquerda01")]
        public string referenciaImovelEsquerda01;
        [JsonProperty("referenciaImovelEsquerda02")]
        public string referenciaImovelEsquerda02;
        [JsonProperty("referenciaImovelEsquerda03")]
        public string referenciaImovelEsquerda03;
        [JsonProperty("referenciaImovelDireita01")]
        public string referenciaImovelDireita01;
        [JsonProperty("referenciaImovelDireita02")]
        public string referenciaImovelDireita02;
        [JsonProperty("referenciaImovelDireita03")]
        public string referenciaImovelDireita03;
        [JsonProperty("pontoReferencia")]
        public string pontoReferencia;
        [JsonProperty("ordemServicoPrioritaria")]
        public string ordemServicoPrioritaria;
        [JsonProperty("consumoMinimo")]
        public int consumoMinimo;
        [JsonProperty("consumoMaximo")]
        public int consumoMaximo;
        /// <summary>
        /// The opening hour is a DateTime like the opening date, so its date part is serialized as
        /// well.
        /// </summary>
        [JsonProperty("horaAberturaOrdemServico")]
        public DateTime horaAberturaOrdemServico;
        [JsonProperty("emitirInformativoCorte")]
        public string emitirInformativoCorte;
        /// <summary>
        /// Unlike the opening date, this field and dataInstalacaoHidrometro are strings and go out
        /// exactly as the caller formatted them.
        /// </summary>
        [JsonProperty("dataLeituraAnterior")]
        public string dataLeituraAnterior;
        [JsonProperty("observacaoServicoAExecutarParte2")]
        public string observacaoServicoAExecutarParte2;
        [JsonProperty("tipoConfiguracaoMapaCadastral")]
        public int tipoConfiguracaoMapaCadastral;
        [JsonProperty("quadrante")]
        public string quadrante;
        [JsonProperty("subQuadrante")]
        public string subQuadrante;
        [JsonProperty("setor")]
        public string setor;
        [JsonProperty("quadra")]
        public string quadra;
        [JsonProperty("subQuadra")]
        public string subQuadra;
        [JsonProperty("lote")]
        public string lote;
        [JsonProperty("subLote")]
        public string subLote;
        [JsonProperty("numeroUnidade")]
        public int numeroUnidade;
        [JsonProperty("obrigaAssinatura")]
        public string obrigaAssinatura;
        [JsonProperty("imprimeComunicadoDebito")]
        public string imprimeComunicadoDebito;
        [JsonProperty("tipoClassificacaoHidrometro")]
        public string tipoClassificacaoHidrometro;
        [JsonProperty("dataInstalacaoHidrometro")]
        public string dataInstalacaoHidrometro;
        /// <summary>
        /// Longitude comes before latitude here; the JSON keys, not the member order, tell them
        /// apart. decimal keeps the coordinate digits without binary rounding.
        /// </summary>
        [JsonProperty("localizacaoOSLongitudeGPS")]
        public decimal localizacaoOSLongitudeGPS;
        [JsonProperty("localizacaoOSLatitudeGPS")]
        public decimal localizacaoOSLatitudeGPS;
        [JsonProperty("localizacaoOSCidade")]
        public string localizacaoOSCidade;
        [JsonProperty("localizacaoOSCEP")]
        public string localizacaoOSCEP;
        [JsonProperty("localizacaoOSUF")]
        public string localizacaoOSUF;
        [JsonProperty("observacaoLaudo")]
        public string observacaoLaudo;
        /// <summary>
        /// String setting sent alongside the five numeroElevadoEconomias counts below.
        /// </summary>
        [JsonProperty("utilizaEnvioNumeroElevadoEconomias")]
        public string utilizaEnvioNumeroElevadoEconomias;
        [JsonProperty("numeroElevadoEconomiasResidencial")]
        public int numeroElevadoEconomiasResidencial;
        [JsonProperty("numeroElevadoEconomiasComercial")]
        public int numeroElevadoEconomiasComercial;
        [JsonProperty("numeroElevadoEconomiasIndustrial")]
        public int numeroElevadoEconomiasIndustrial;
        [JsonProperty("numeroElevadoEconomiasPublica")]
        public int numeroElevadoEconomiasPublica;
        [JsonProperty("numeroElevadoEconomiasOutras")]
        public int numeroElevadoEconomiasOutras;
        [JsonProperty("observacaoTipoServico")]
        public string observacaoTipoServico;
    }

    /// <summary>
    /// Same shape as RegistroA06_OS, listed under "a11".
    /// </summary>
    public class RegistroA11_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("tipoServico")]
        public int tipoServico;
    }

    /// <summary>
    /// A code and a description plus a decimal valor, which is written as a JSON number.
    /// </summary>
    public class RegistroA12_OS
    {
        [JsonProperty("codigo")]
        public int codigo;
        [JsonProperty("descricao")]
        public string descricao;
        [JsonProperty("valor")]
        public decimal valor;
    }

}
