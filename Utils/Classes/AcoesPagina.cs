namespace Utils.Classes
{
    /// <summary>
    /// Ação da página, levada na URL por Utilitarios.Redirecionar e lida por Utilitarios.GetAcao.
    /// Os nomes de outras versões do framework são sinônimos do mesmo valor.
    /// </summary>
    public enum AcoesPagina
    {
        /// <summary>Nenhuma ação: a página abre como pelo menu (nova pesquisa).</summary>
        Nenhum = 0, Consulta = 0, Pesquisa = 0, NovaPesquisa = 0,
        Incluir = 1, Inclusao = 1, Inserir = 1, Novo = 1, Criar = 1,
        Alterar = 2, Alteracao = 2, Editar = 2,
        Visualizar = 3, Visualizacao = 3,
        Excluir = 4, Exclusao = 4,
        /// <summary>Volta à lista: restaura os filtros salvos e pesquisa de novo.</summary>
        Consultar = 5, Pesquisar = 5, Lista = 5, Refresh = 5, Voltar = 5, Buscar = 5, Retornar = 5,
        AbrirPesquisaSalva = 5, Nova = 5, ChamarPagina = 5, ConsultarIntensivo = 5
    }
}
