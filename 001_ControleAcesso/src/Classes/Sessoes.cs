/*
 * Defines twelve enum keys, numbered 0 to 11, for the project's session values, from the logged-in
 * user and company through search data to the module sigla.
 */
namespace ControleAcesso.Classes
{
    /// <summary>
    /// Enum paraManipulação das variáveis de sessão do projeto.
    /// </summary>
    public enum Sessoes
    {
        /// <summary>
        /// Each value is set explicitly, so reordering the members leaves their numbers unchanged.
        /// </summary>
        IdUsuario_Logado        = 0,
        NomeUsuario_Logado      = 1,
        LoginUsuario_Logado     = 2,
        IdEmpresa_Logado        = 3,
        NomeEmpresa_Logado      = 4,
        DataHora_Logon          = 5,
        Dados_Pesquisa          = 6,
        Filtros_Pesquisa        = 7,
        Menu                    = 8,
        NumDias_Expiracao       = 9,
        AlteraSenha_Login       = 10,
        Sigla_Modulo            = 11
    }
}
