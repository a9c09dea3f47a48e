namespace Utils.Classes
{
    /// <summary>Base das páginas de consulta.</summary>
    public class ConsultaBase : PaginaModuloBase
    {
    }
}
