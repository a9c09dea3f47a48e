using System;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Usuario;
using Integrador.Library.UserControls;
using Utils.Classes;

namespace Integrador
{
    /// <summary>
    /// Início do Integrador: lê o login compartilhado para a sessão desta aplicação e as linhas de
    /// menu do usuário, que o menu (UCMenuDevExpress) mostra.
    /// </summary>
    public class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Seguranca.ObterCookieAutenticacao(Page))
            {
                Response.Redirect(UCMenuDevExpress.PaginaLogin);
                return;
            }
            // O módulo da sessão: as páginas do IT o usam quando não há linha de menu delas.
            SessionsRep.AddSession(Page, Sessoes.Sigla_Modulo, UCMenuDevExpress.Modulo);

            // As linhas são as do usuário do ticket: lidas a cada entrada, pois outro usuário pode
            // ter entrado antes no mesmo navegador (mesma sessão).
            USUARIO oUsuario = new USUARIO();
            SessionsRep.AddSession(Page, Sessoes.Menu, oUsuario.GetItemAcessoByUsuario(Convert.ToDecimal(SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado)),
                                                                                       SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString(),
                                                                                       null));

            // Como no portal do ControleAcesso: a mensagem de uma página recusada (Seguranca.ControlaAcesso).
            if (Request.QueryString["msg"] != null)
                Utilitarios.Alerta(Page, Request.QueryString["msg"]);
        }
    }
}
