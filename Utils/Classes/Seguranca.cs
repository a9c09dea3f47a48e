using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using ControleAcesso.Classes;

namespace Utils.Classes
{
    /// <summary>
    /// Autenticação compartilhada pelas aplicações (ticket de forms authentication com os dados da
    /// sessão) e permissões das páginas a partir das linhas de menu do usuário.
    /// </summary>
    public static class Seguranca
    {
        public const string PaginaInicial = "~/Default.aspx";

        #region Autenticação
        /// <summary>Emite o ticket com os dados do usuário (no formato chave=valor&amp;...).</summary>
        public static void CriarCookieAutenticacao(Page pagina, string login, int minutos, string dadosUsuario)
        {
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, login, DateTime.Now,
                DateTime.Now.AddMinutes(minutos), false, dadosUsuario, FormsAuthentication.FormsCookiePath);
            HttpCookie cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket));
            cookie.Path = FormsAuthentication.FormsCookiePath;
            cookie.HttpOnly = true;
            pagina.Response.Cookies.Add(cookie);
        }

        /// <summary>Lê o ticket para a sessão; falso quando não há ticket válido.</summary>
        public static bool ObterCookieAutenticacao(Page pagina)
        {
            HttpCookie cookie = pagina.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
                return false;
            FormsAuthenticationTicket ticket;
            try
            {
                ticket = FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception)
            {
                return false;
            }
            if (ticket == null || ticket.Expired)
                return false;

            NameValueCollection dados = HttpUtility.ParseQueryString(ticket.UserData ?? string.Empty);
            SessionsRep.AddSession(pagina, Sessoes.LoginUsuario_Logado, ticket.Name);
            SessionsRep.AddSession(pagina, Sessoes.IdUsuario_Logado, Convert.ToInt32(dados["idUsuario"]));
            SessionsRep.AddSession(pagina, Sessoes.NomeUsuario_Logado, dados["NomeCompleto"] ?? string.Empty);
            SessionsRep.AddSession(pagina, Sessoes.AlteraSenha_Login, dados["AlteraSenha"] ?? "N");
            SessionsRep.AddSession(pagina, Sessoes.IdEmpresa_Logado, Convert.ToInt32(dados["idEmpresa"]));
            SessionsRep.AddSession(pagina, Sessoes.NomeEmpresa_Logado, dados["nomeEmpresa"] ?? string.Empty);
            DateTime logon;
            SessionsRep.AddSession(pagina, Sessoes.DataHora_Logon, DateTime.TryParse(dados["dataHoraLogon"], out logon) ? logon : ticket.IssueDate);
            return true;
        }
        #endregion

        #region Permissões
        /// <summary>
        /// Define as permissões, o módulo e os botões da página a partir das linhas do menu que
        /// apontam para ela; sem linha, o acesso é negado e volta à página inicial.
        /// </summary>
        public static void ControlaAcesso(Page pagina, DataTable menu)
        {
            PaginaModuloBase pag = pagina as PaginaModuloBase;
            string caminho = pagina.Request.Path;
            DataRow[] linhas = menu == null ? new DataRow[0] :
                menu.Select("TIPOOBJ = 1").Where(l => MesmaPagina(caminho, l["URL"])).ToArray();
            if (linhas.Length == 0)
            {
                pagina.Response.Redirect(PaginaInicial + "?msg=" + HttpUtility.UrlEncode("Acesso negado à página."));
                return;
            }
            if (pag == null)
                return;
            pag.PermiteVisualizar = linhas.Any(l => Convert.ToDecimal(l["PERMITEVIS"]) == 1);
            pag.PermiteIncluir = linhas.Any(l => Convert.ToDecimal(l["PERMITEINC"]) == 1);
            pag.PermiteAlterar = linhas.Any(l => Convert.ToDecimal(l["PERMITEALT"]) == 1);
            pag.PermiteExcluir = linhas.Any(l => Convert.ToDecimal(l["PERMITEEXC"]) == 1);
            pag.SiglaModulo = Convert.ToString(linhas[0]["SIGLAMODULO"]);

            DataTable botoes = menu.Clone();
            foreach (DataRow botao in menu.Select("TIPOOBJ = 2").Where(l => MesmaPagina(caminho, l["URL"])))
                botoes.ImportRow(botao);
            pag.BotoesAcaoEspecifica = botoes;
        }

        /// <summary>Diz se o usuário tem a operação restrita (na página indicada, quando há url).</summary>
        public static bool ControlaOperacaoRestrita(Page pagina, string nomeOperacao, string url, DataTable menu)
        {
            if (menu == null)
                return false;
            return menu.Select("TIPOOBJ = 3").Any(l => string.Equals(Convert.ToString(l["NOMEOBJ"]), nomeOperacao, StringComparison.OrdinalIgnoreCase) &&
                                                     (url == null || MesmaPagina(url, l["URL"])));
        }

        /// <summary>Diz se o botão está entre os liberados para a página.</summary>
        public static bool HabilitaBotaoAcaoEspecifica(DataTable botoes, string nomeBotao)
        {
            return botoes != null && botoes.Rows.Cast<DataRow>()
                .Any(l => string.Equals(Convert.ToString(l["NOMEOBJ"]), nomeBotao, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A URL do item (relativa à aplicação ou não) termina o caminho pedido.</summary>
        private static bool MesmaPagina(string caminho, object url)
        {
            string relativa = Convert.ToString(url).TrimStart('~', '/');
            return relativa.Length > 0 && caminho.EndsWith("/" + relativa, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
