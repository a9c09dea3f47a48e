namespace Utils.Classes
{
    /// <summary>Base das páginas de cadastro.</summary>
    public class CadastroBase : PaginaModuloBase
    {
    }
}
