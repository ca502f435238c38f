/// <summary>
/// Four string settings (chave, nomeEmpresa, cidade, enderecoApi), none of them checked.
/// </summary>
public class RegistroA27ViewModel
{
    public string chave { get; set; }
    public string nomeEmpresa { get; set; }
    public string cidade { get; set; }
    public string enderecoApi { get; set; }
}
