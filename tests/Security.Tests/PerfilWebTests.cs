/*
 * Tests the ControleAcesso profile and parameter screens over HTTP with Navegador, and seeds and
 * checks the database directly through Banco. Each test builds names with Unico so that rows left
 * by other runs are unlikely to match. Pesquisar signs in and opens the profile list. Clicar then
 * moves from page to page by posting buttons. Clicar resolves short control ids against the
 * current page's HTML, so each call must run while the browser is on the page that holds those
 * controls. The assertions check both the rendered HTML and the rows the pages wrote.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using ControleAcesso.Classes.Parametro;
using Xunit;

namespace Security.Tests
{
    /// <summary>Perfis, itens de acesso do perfil e parâmetros do ControleAcesso, pelo programa no ar.</summary>
    public class PerfilWebTests
    {
        private const string ConsPerfil = "/ControleAcesso/WebForms/Perfil/ConsPerfil.aspx";

        private static string Unico(string prefixo)
        {
            // Keeps the first 8 of the Guid's 32 hex digits, upper-cased, so Unico("PERFIL TESTE")
            // gives a value like "PERFIL TESTE 3F2A9C1B".
            return prefixo + " " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        /// <summary>Clica no botão (submit) com os campos dados, como o navegador enviaria.</summary>
        private static string Clicar(Navegador navegador, string botao, Dictionary<string, string> campos = null)
        {
            // Only the given fields and the button are posted, plus the page's hidden fields that
            // Postar adds. Text boxes or lists left out here are not sent at all.
            Dictionary<string, string> todos = new Dictionary<string, string>();
            // Each short id becomes the full field name found by Navegador.Nome. An id that is not
            // on the current page makes Nome throw.
            foreach (var campo in campos ?? new Dictionary<string, string>())
                todos[navegador.Nome(campo.Key)] = campo.Value;
            // The button must be in the posted fields with some value, so the page can tell which
            // button was pressed.
            todos[navegador.Nome(botao)] = "1";
            return navegador.Postar(todos);
        }

        /// <summary>Clica em Histórico e devolve o texto do popup; o navegador volta ao formulário.</summary>
        private static string Historico(Navegador navegador)
        {
            Clicar(navegador, "btnHistorico");
            // Saved before opening the popup so the browser can return to the form afterwards.
            string voltar = navegador.Url.ToString();
            // The iframe src is HTML-decoded because ampersands in the attribute are escaped as
            // &amp;.
            navegador.Abrir(WebUtility.HtmlDecode(Regex.Match(navegador.Html, "<iframe[^>]*src=\"([^\"]*ConsAuditoria.aspx[^\"]*)\"").Groups[1].Value));
            string texto = navegador.Texto;
            // Goes back with a GET, so the form is reloaded as the server renders it rather than
            // as it was before the click.
            navegador.Abrir(voltar);
            return texto;
        }

        private static decimal NovaEmpresa(string apelido)
        {
            // The same unique nickname fills both RSOCIAL and APELIDO, and the next query reads
            // the new id back by that nickname.
            Banco.Escalar("INSERT INTO EMPRESA (IDEMPRESA, RSOCIAL, APELIDO, SITUACAO) VALUES (SEQ_EMPRESA.NEXTVAL, ?, ?, 1)", apelido, apelido);
            return Convert.ToDecimal(Banco.Escalar("SELECT IDEMPRESA FROM EMPRESA WHERE APELIDO = ?", apelido));
        }

        /// <summary>Abre a consulta de perfis pelo menu e pesquisa pela descrição e módulo.</summary>
        private static Navegador Pesquisar(string descricao, string modulo = "")
        {
            // Each call gets a new browser and so a new cookie jar and session.
            Navegador navegador = Navegador.Autenticado();
            // The portal is opened before the list because a list opened with a ticket but no
            // session ends on the session-expired notice, as PortalWebTests shows.
            navegador.Abrir("/ControleAcesso/Default.aspx");
            navegador.Abrir(ConsPerfil);
            // With the default empty module, ddlModulo is posted as an empty string.
            Clicar(navegador, "btnPesquisar", new Dictionary<string, string> { { "txtDesc", descricao }, { "ddlModulo", modulo } });
            return navegador;
        }

        [Fact]
        public void Perfil_IncluiComEmpresas_PesquisaAlteraVisualizaHistoricoEExclui()
        {
            string descricao = Unico("PERFIL TESTE");
            string outra = Unico("EMPRESA PERFIL");
            decimal idOutra = NovaEmpresa(outra);

            Navegador navegador = Pesquisar(descricao);
            Clicar(navegador, "btnIncluir", new Dictionary<string, string> { { "txtDesc", descricao } });
            // Acao=1 in the query is the include mode; later checks use 2 for alter and 3 for
            // view.
            Assert.Contains("/CadPerfil.aspx?Acao=1", navegador.Url.PathAndQuery);
            // Com ADM_MULT_EMP, a empresa logada já vem na lista e outra pode entrar e sair.
            Assert.Contains("EMPRESA PADRAO", navegador.Texto);
            // This dictionary is reused for every later click on the page, so the same values are
            // reposted each time.
            Dictionary<string, string> campos = new Dictionary<string, string>
            {
                { "txtDesc", descricao }, { "ddlModulo", "1" }, { "rbSituacao", "1" }, { "ddlEmpresa", idOutra.ToString() }
            };
            Clicar(navegador, "btnAdd", campos);
            Assert.Contains("<td>" + outra + "</td>", navegador.Texto);
            // Clicar resolves this key through Nome as well, so the page must have a field whose
            // name ends in grdItem$S. It selects the grid row for the btnExcluir that follows.
            campos[navegador.Nome("grdItem") + "$S"] = "-2";
            Clicar(navegador, "btnExcluir", campos);
            Assert.DoesNotContain("<td>" + outra + "</td>", navegador.Texto);
            // The other company is added again so that it is saved along with the logged-in
            // company.
            Clicar(navegador, "btnAdd", campos);
            Clicar(navegador, "btnSalvarFechar", campos);

            // Volta à lista com a pesquisa refeita.
            Assert.EndsWith("/ConsPerfil.aspx", navegador.Url.AbsolutePath);
            Assert.Contains("<td>" + descricao + "</td>", navegador.Texto);
            decimal id = Convert.ToDecimal(Banco.Escalar("SELECT IDPERFIL FROM PERFIL WHERE DESCRICAO = ? AND IDMODULO = 1 AND SITUACAO = 1", descricao));
            // Two rows are expected: company 1 and the new company.
            Assert.Equal(2m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM PERFILEMPRESA WHERE IDPERFIL = ? AND IDEMPRESA IN (1, ?)", id, idOutra)));

            // Pesquisa por outro módulo não o acha.
            Assert.DoesNotContain("<td>" + descricao + "</td>", Pesquisar(descricao, "2").Texto);

            // navegador is replaced by a new browser whose search is filtered to module 1.
            navegador = Pesquisar(descricao, "1");
            Clicar(navegador, "btnAlterar");
            Assert.Contains("Acao=2&Id=" + id, navegador.Url.Query);
            // O histórico do perfil traz as empresas dele.
            Assert.Contains("PERFILEMPRESA: inclusão", Historico(navegador));
            // rbSituacao 0 is checked at 254, where SITUACAO is read back as 0.
            Clicar(navegador, "btnSalvarFechar", new Dictionary<string, string> { { "txtDesc", descricao + " ALT" }, { "ddlModulo", "1" }, { "rbSituacao", "0" } });
            Assert.Contains("<td>" + descricao + " ALT</td>", navegador.Texto);
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT SITUACAO FROM PERFIL WHERE IDPERFIL = ?", id)));

            Clicar(navegador, "btnVisualizar");
            Assert.Contains("Acao=3&Id=" + id, navegador.Url.Query);
            // Runs on Texto, the decoded HTML, so the value attribute matches the description as
            // typed.
            Assert.Matches("<input[^>]*value=\"" + descricao + " ALT\"[^>]*name=\"[^\"]*txtDesc\" disabled", navegador.Texto);
            Assert.Matches("<input[^>]*name=\"[^\"]*btnSalvarFechar\"[^>]*disabled", navegador.Html);
            Assert.Matches("<input[^>]*name=\"[^\"]*btnExcluir\"[^>]*disabled", navegador.Html);

            // Searches with the old description. The row now shown ends in " ALT", so the check at
            // 264 leaves the closing tag off to match either form.
            navegador = Pesquisar(descricao);
            Clicar(navegador, "btnExcluir");
            Assert.DoesNotContain("<td>" + descricao, navegador.Texto);
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM PERFIL WHERE IDPERFIL = ?", id)));
        }

        [Fact]
        public void ItensDeAcesso_EscolhidosNoPerfil_SaoOMenuEAsPermissoesDoUsuario()
        {
            // Um perfil do módulo CA na empresa 1 e um usuário (senha "teste") só com ele.
            string descricao = Unico("PERFIL ITENS");
            // Spaces are removed and the result is lowered, so "perfil 3F2A9C1B" becomes the login
            // "perfil3f2a9c1b".
            string login = Unico("perfil").Replace(" ", "").ToLower();
            Banco.Escalar("INSERT INTO PERFIL (IDPERFIL, DESCRICAO, SITUACAO, IDMODULO) VALUES (SEQ_PERFIL.NEXTVAL, ?, 1, 1)", descricao);
            decimal idPerfil = Convert.ToDecimal(Banco.Escalar("SELECT IDPERFIL FROM PERFIL WHERE DESCRICAO = ?", descricao));
            Banco.Escalar("INSERT INTO PERFILEMPRESA (IDPERFILEMPRESA, IDPERFIL, IDEMPRESA) VALUES (SEQ_PERFILEMPRESA.NEXTVAL, ?, 1)", idPerfil);
            Banco.Escalar("INSERT INTO USUARIO (IDUSUARIO, LOGIN, NOMECOMPLETO, SENHA, SITUACAO, ALTSENHAPRXLOGIN, TIPOACESSO) " +
                          "VALUES (SEQ_USUARIO.NEXTVAL, ?, ?, UPPER(MD5('teste')), 1, 0, 1)", login, login.ToUpper());
            // The id is read back by the unique login. It is used for the department and profile
            // links below and for the user's ticket at 317.
            int idUsuario = Convert.ToInt32(Banco.Escalar("SELECT IDUSUARIO FROM USUARIO WHERE LOGIN = ?", login));
            Banco.Escalar("INSERT INTO USUARIODEPARTAMENTO (IDUSUARIO, IDDEPARTAMENTO, SITUACAO) VALUES (?, 1, 1)", idUsuario);
            Banco.Escalar("INSERT INTO USUARIOPERFIL (IDUSUARIO, IDPERFIL) VALUES (?, ?)", idUsuario, idPerfil);

            Navegador navegador = Pesquisar(descricao);
            // Opens the access-item page for the row found by the search. The URL must carry
            // Acao=2 and the profile id.
            Clicar(navegador, "btnItemAcesso");
            Assert.Contains("/CadPerfilItemAcesso.aspx?Acao=2&Id=" + idPerfil, navegador.Url.PathAndQuery);
            // Na árvore: o menu Cadastros, as páginas Perfil, Cadastro de Perfil e Empresa (uma de cada vez).
            foreach (string item in new[] { "1", "6", "14", "2" })
                Clicar(navegador, "btnAdd", new Dictionary<string, string> { { "tvItensMenu", "1" }, { "tvItensMenu$S", item } });
            Assert.Contains("Todos os Itens de Menu foram inseridos com sucesso.", navegador.Texto);
            // The tabs are postback links, so the tab is switched before its own add button is
            // posted.
            navegador.ClicarLink("Operações Restritas");
            Clicar(navegador, "btnAddOperacao", new Dictionary<string, string> { { "ddlItemAcesso", "24" } });
            navegador.ClicarLink("Botões");
            Clicar(navegador, "btnAddBotoes", new Dictionary<string, string> { { "ddlBotoes", "20" } });

            // Na grade: a página Perfil (2ª linha) perde a exclusão; a página Empresa sai.
            string grade = navegador.Nome("grdItem");
            // This postback and the post after it use full field names built from the grid's own
            // name, so they go through Postar and not Clicar. The $E3..$E5 checkboxes are sent as
            // 1. The fourth flag is left out, which a browser does for an unchecked box, and 307
            // reads it back as 0, giving "1110".
            navegador.PostBack(grade, "E1");
            navegador.Postar(new Dictionary<string, string>
            {
                { "__EVENTTARGET", grade }, { "__EVENTARGUMENT", "U" }, { grade + "$E3", "1" }, { grade + "$E4", "1" }, { grade + "$E5", "1" }
            });
            // The selection value joins the profile id and the item id as strings. A profile 57
            // would give "572" for item 2.
            Clicar(navegador, "btnExcluir", new Dictionary<string, string> { { "grdItem$S", idPerfil + "2" } });
            Assert.DoesNotContain("<td>Empresa</td>", navegador.Texto);
            Clicar(navegador, "btnSalvarFechar");
            Assert.EndsWith("/ConsPerfil.aspx", navegador.Url.AbsolutePath);
            // Items 1, 6, 14 and 2 came from the tree, 24 and 20 from the two tabs. Item 2 was
            // then removed, which leaves the sorted list 1,6,14,20,24.
            Assert.Equal("1,6,14,20,24", Banco.Escalar("SELECT GROUP_CONCAT(IDITEMACESSO ORDER BY IDITEMACESSO) FROM PERFILITEMACESSO WHERE IDPERFIL = ?", idPerfil));
            Assert.Equal("1110", Banco.Escalar("SELECT CONCAT(PERMITEVIS, PERMITEINC, PERMITEALT, PERMITEEXC) FROM PERFILITEMACESSO WHERE IDPERFIL = ? AND IDITEMACESSO = 6", idPerfil));
            // O histórico da tela mostra o que foi salvo.
            navegador = Pesquisar(descricao);
            Clicar(navegador, "btnItemAcesso");
            Assert.Contains("PERFILITEMACESSO: inclusão", Historico(navegador));
            // Salvar sem mudanças volta à lista.
            Clicar(navegador, "btnSalvarFechar");
            Assert.EndsWith("/ConsPerfil.aspx", navegador.Url.AbsolutePath);

            // O usuário vê no menu só a página Perfil, e nela o que o perfil permite.
            Navegador usuario = Navegador.Autenticado("N", idUsuario, login);
            usuario.Abrir("/ControleAcesso/Default.aspx");
            Assert.Contains("href=\"" + ConsPerfil + "\"", usuario.Texto);
            Assert.DoesNotContain("ConsEmpresa.aspx", usuario.Texto);
            Assert.DoesNotContain("ConsUsuario.aspx", usuario.Texto);
            usuario.Abrir(ConsPerfil);
            // Without permission for other companies, the company filter is rendered disabled.
            Assert.Matches("<select disabled=\"disabled\" name=\"[^\"]*ddlEmpresa\"", usuario.Html);
            Clicar(usuario, "btnPesquisar", new Dictionary<string, string> { { "txtDesc", descricao } });
            Assert.Contains("<td>" + descricao + "</td>", usuario.Texto);
            Assert.DoesNotMatch("name=\"[^\"]*btnAlterar\"[^>]*disabled", usuario.Html);
            Assert.DoesNotMatch("name=\"[^\"]*btnItemAcesso\"[^>]*disabled", usuario.Html);
            // Exclusion was not granted for the Perfil page at 297, so only this button is
            // disabled.
            Assert.Matches("name=\"[^\"]*btnExcluir\"[^>]*disabled", usuario.Html);
            // Sem ADM_MULT_EMP o perfil novo fica com a empresa logada, sem escolher outra.
            Clicar(usuario, "btnIncluir");
            Assert.Contains("<td>EMPRESA PADRAO</td>", usuario.Texto);
            Assert.Matches("name=\"[^\"]*ddlEmpresa\"[^>]*aspNetDisabled", usuario.Html);
            Assert.Matches("name=\"[^\"]*btnAdd\"[^>]*disabled", usuario.Html);
        }

        [Fact]
        public void Parametros_MostraOsDaEmpresa_GravaNovosEAlterados()
        {
            // This test runs as admin in company 1 first, then in a new company that has no
            // parameter rows.
            const string CadParametro = "/ControleAcesso/WebForms/Parametro/CadParametro.aspx";
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/ControleAcesso/Default.aspx");
            Assert.Contains("href=\"" + CadParametro + "\"", navegador.Texto);
            navegador.Abrir(CadParametro);
            string sql = "SELECT VALORPARAMETRO FROM PARAMETRO WHERE IDEMPRESA = 1 AND SIGLA = 'CA' AND NOMEPARAMETRO = ?";
            string remetente = (string)Banco.Escalar(sql, "CADUSUARIOEMAILREMETENTE");
            Assert.Contains("value=\"" + remetente + "\"", navegador.Texto);
            // The stored department id must be the option shown as selected in its list.
            Assert.Contains("<option selected=\"selected\" value=\"" + Banco.Escalar(sql, "DEPARTUSUARIOESCOLAR") + "\">", navegador.Texto);

            // Numa empresa nova (sem parâmetros) os valores entram como parâmetros novos; depois mudam.
            string apelido = Unico("EMPRESA PARAMETRO");
            // Kept as a string because it is posted in the ticket and passed to GetValorParametro.
            string empresa = NovaEmpresa(apelido).ToString();
            Banco.Escalar("INSERT INTO DEPARTAMENTO (IDDEPARTAMENTO, IDEMPRESA, DESCRICAO, SITUACAO) VALUES (SEQ_DEPARTAMENTO.NEXTVAL, ?, ?, 1)", empresa, apelido);
            string departamento = Convert.ToString(Banco.Escalar("SELECT IDDEPARTAMENTO FROM DEPARTAMENTO WHERE DESCRICAO = ?", apelido));
            // A new ticket for the new company. The portal is opened again at 355 so that a
            // session exists for that company.
            navegador = Navegador.Autenticado("N", 1, "admin", int.Parse(empresa));
            navegador.Abrir("/ControleAcesso/Default.aspx");
            navegador.Abrir(CadParametro);
            Assert.DoesNotContain("value=\"" + remetente + "\"", navegador.Texto);
            Dictionary<string, string> campos = new Dictionary<string, string>
            {
                { "ddlDepUsuarioEscolar", departamento }, { "txtEmailRemetente", "novo@localhost" }, { "txtEmailNomeRemetente", apelido },
                { "txtEmailSMTP", "127.0.0.1" }, { "txtEmailUsuarioAut", "usuario" }, { "txtEmailSenhaAut", "senha" }
            };
            // Saving parameters returns to the portal, not to a list.
            Clicar(navegador, "btnSalvarFechar", campos);
            Assert.EndsWith("/ControleAcesso/Default.aspx", navegador.Url.AbsolutePath);
            PARAMETRO parametro = new PARAMETRO();
            Assert.Equal(departamento, parametro.GetValorParametro(empresa, "CA", null, null, "DEPARTUSUARIOESCOLAR"));
            // The value is looked up here with the group VTMANAGER and at 378 with a null group,
            // and both reads are expected to give the same password.
            Assert.Equal("senha", parametro.GetValorParametro(empresa, "CA", "VTMANAGER", null, "CADUSUARIOEMAILSENHAAUT"));

            // Um parâmetro sem campo na tela (a cópia) fica como está ao salvar.
            Banco.Escalar("INSERT INTO PARAMETRO (IDPARAMETRO, IDEMPRESA, SIGLA, GRUPOPARAMETRO, NOMEPARAMETRO, VALORPARAMETRO, ANO) " +
                          "VALUES (SEQ_PARAMETRO.NEXTVAL, ?, 'CA', 'VTMANAGER', 'CADUSUARIOEMAILCOPIA', 'copia@localhost', 2026)", empresa);
            navegador.Abrir(CadParametro);
            Assert.Contains("value=\"novo@localhost\"", navegador.Texto);
            campos["txtEmailRemetente"] = "alterado@localhost";
            // A blank password is posted. 378 expects the saved "senha" to remain.
            campos["txtEmailSenhaAut"] = "";
            Clicar(navegador, "btnSalvarFechar", campos);
            Assert.Equal("alterado@localhost", parametro.GetValorParametro(empresa, "CA", null, null, "CADUSUARIOEMAILREMETENTE"));
            Assert.Equal("senha", parametro.GetValorParametro(empresa, "CA", null, null, "CADUSUARIOEMAILSENHAAUT"));
            Assert.Equal("copia@localhost", parametro.GetValorParametro(empresa, "CA", null, null, "CADUSUARIOEMAILCOPIA"));
            // The expected seven rows are the six fields posted plus the copy, so saving a second
            // time must not create duplicate rows.
            Assert.Equal(7m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM PARAMETRO WHERE IDEMPRESA = ?", empresa)));
        }
    }
}
