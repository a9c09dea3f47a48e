/*
 * Tests the ControleAcesso login page, portal and menu over HTTP with Navegador. Each test starts
 * from a fresh browser, either anonymous or holding a ticket from Navegador.Autenticado, and
 * checks where redirects land and what the HTML shows. The menu test inserts a submenu branch for
 * profile 1, checks the rendered menu and deletes the branch again before it posts Sair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>Login, portal e menu do ControleAcesso, pelo programa no ar.</summary>
    public class PortalWebTests
    {
        [Fact]
        public void Login_UsuarioESenhaCorretos_RecusadoPelaLicencaVencida()
        {
            Navegador navegador = new Navegador();
            navegador.Abrir("/ControleAcesso/Login/Login.aspx");
            Assert.Equal("text/html; charset=utf-8", navegador.TipoConteudo);
            // The image button is posted as btnLogar.x/.y together with the credentials and the
            // page's hidden fields.
            navegador.ClicarImagem("btnLogar", new Dictionary<string, string> { { "txtUsuario", "admin" }, { "txtSenha", "admin" } });

            Assert.Contains("A LICENÇA DE USO DO SISTEMA EXPIROU", navegador.Texto);
            // A refused login must leave no authentication cookie in the jar.
            Assert.Null(navegador.Cookie(".SECURITYAUTH"));
        }

        [Fact]
        public void Login_LimparEsqueceOLoginLembrado_ERecuperarSenhaAbreOPopup()
        {
            Navegador navegador = new Navegador();
            navegador.DefinirCookie("__login", "admin");
            navegador.Abrir("/ControleAcesso/Login/Login.aspx");
            // While the remembered-login cookie is present, the user-name box is not rendered.
            Assert.DoesNotContain("name=\"txtUsuario\"", navegador.Html);

            navegador.ClicarImagem("LimparCookieLogin");
            Assert.Contains("name=\"txtUsuario\"", navegador.Html);
            Assert.Null(navegador.Cookie("__login"));

            navegador.ClicarImagem("RecuperarSenha");
            Assert.Matches("<iframe[^>]*src=\"/ControleAcesso/WebForms/Senha/RecuperacaoSenha.aspx\\?Acao=5\"", navegador.Html);
        }

        [Fact]
        public void Portal_MostraUsuario_HabilitaModulosDoMenu_EBotaoLevaAoModulo()
        {
            Navegador navegador = Navegador.Autenticado();
            // The msg query value is expected to come back in a JavaScript alert.
            navegador.Abrir("/ControleAcesso/?msg=Bem-vindo");

            Assert.Contains("Usuário Logado: ADMINISTRADOR", navegador.Html);
            Assert.Contains("alert('Bem-vindo')", navegador.Html);
            // O administrador tem itens do módulo IT, e nenhum do CF.
            Assert.Matches("<input[^>]*name=\"btnModuloConfig\"[^>]*aspNetDisabled", navegador.Html);
            Assert.DoesNotMatch("<input[^>]*name=\"btnModuloIntegrador\"[^>]*aspNetDisabled", navegador.Html);

            string ticket = navegador.Cookie(".SECURITYAUTH");
            navegador.ClicarImagem("btnModuloIntegrador");
            // Removing Default.aspx lets both /Integrador/ and /Integrador/Default.aspx pass.
            Assert.Equal("/Integrador/", navegador.Url.AbsolutePath.Replace("Default.aspx", ""));
            // Moving to another module must issue a new ticket.
            Assert.NotEqual(ticket, navegador.Cookie(".SECURITYAUTH"));
        }

        [Fact]
        public void Portal_SemTicketVaiAoLogin_ComTrocaDeSenhaPendenteVaiASenha()
        {
            Navegador anonimo = new Navegador();
            // Redirects are followed automatically, so Url is the final login page.
            anonimo.Abrir("/ControleAcesso/Default.aspx");
            Assert.EndsWith("/ControleAcesso/Login/Login.aspx", anonimo.Url.AbsolutePath);

            Navegador trocarSenha = Navegador.Autenticado("S");
            trocarSenha.Abrir("/ControleAcesso/Default.aspx");
            Assert.EndsWith("/ControleAcesso/WebForms/Senha/ManutencaoSenha.aspx", trocarSenha.Url.AbsolutePath);
        }

        [Fact]
        public void Lista_ComTicketESemSessao_VaiAoAvisoDeSessaoExpirada()
        {
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/ControleAcesso/WebForms/Empresa/ConsEmpresa.aspx");
            // The status is 200 because it belongs to the final page after the redirect. A request
            // that was turned away is recognised by its Url.
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Equal("/ControleAcesso/WebForms/PopUp/SessaoExpirada.aspx", navegador.Url.AbsolutePath);
        }

        [Fact]
        public void Menu_MostraItensDoPerfilEItensFixos_ESairVoltaAoLogin()
        {
            // Um ramo de três níveis do perfil do administrador: Cadastros > submenu > página.
            string submenu = "SUBMENU " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The parameters are description, parent id, URL and TIPOOBJ, in that order.
            string item = "INSERT INTO ITEMACESSO (IDITEMACESSO, DESCRICAO, SEQUENCIA, SITUACAO, IDPERMISSAOPAI, URL, EXIBEMENU, IDMODULO, TIPOOBJ) " +
                          "VALUES (SEQ_ITEMACESSO.NEXTVAL, ?, 90, 1, ?, ?, 1, 1, ?)";
            // The submenu hangs under parent 1 with a null URL.
            Banco.Escalar(item, submenu, 1, DBNull.Value, 0);
            object idSubmenu = Banco.Escalar("SELECT IDITEMACESSO FROM ITEMACESSO WHERE DESCRICAO = ?", submenu);
            // Substring(8) skips "SUBMENU " and keeps the hex part, so "SUBMENU 3f2a9c1b" gives
            // "WebForms/Teste/3f2a9c1b.aspx".
            Banco.Escalar(item, submenu + " PAGINA", idSubmenu, "WebForms/Teste/" + submenu.Substring(8) + ".aspx", 1);
            // Grants profile 1 all four permissions on both new items, which the LIKE prefix
            // matches.
            Banco.Escalar("INSERT INTO PERFILITEMACESSO (IDPERFIL, IDITEMACESSO, PERMITEVIS, PERMITEINC, PERMITEALT, PERMITEEXC) " +
                          "SELECT 1, IDITEMACESSO, 1, 1, 1, 1 FROM ITEMACESSO WHERE DESCRICAO LIKE ?", submenu + "%");

            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/ControleAcesso/Default.aspx");
            string html = navegador.Texto;

            Assert.Contains("href=\"/ControleAcesso/WebForms/Empresa/ConsEmpresa.aspx\"", html);
            Assert.DoesNotContain("CadEmpresa.aspx", html);
            int cadastros = html.IndexOf(">Cadastros<");
            int senha = html.IndexOf(">Manutenção de Senha<");
            int sair = html.IndexOf(">Sair<");
            // Cadastros must come after the start of the page, and the fixed entries for the
            // password and Sair must follow in that order.
            Assert.True(cadastros > 0 && cadastros < senha && senha < sair);
            // The closing "<" keeps the PAGINA item from matching the submenu pattern. Single
            // requires that each label is rendered exactly once.
            Assert.Single(Regex.Matches(html, ">" + submenu + "<").Cast<Match>());
            Assert.Single(Regex.Matches(html, ">" + submenu + " PAGINA<").Cast<Match>());
            // The profile links are deleted before the items they refer to.
            Banco.Escalar("DELETE FROM PERFILITEMACESSO WHERE IDITEMACESSO IN (SELECT IDITEMACESSO FROM ITEMACESSO WHERE DESCRICAO LIKE ?)", submenu + "%");
            Banco.Escalar("DELETE FROM ITEMACESSO WHERE DESCRICAO LIKE ?", submenu + "%");

            navegador.ClicarLink("Sair");
            Assert.EndsWith("/ControleAcesso/Login/Login.aspx", navegador.Url.AbsolutePath);
        }
    }
}
