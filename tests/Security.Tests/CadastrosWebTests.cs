/*
 * Drives the registration pages as a user would, through an authenticated Navegador: it follows
 * the portal menu link to a page, posts forms built from id/value pairs and reads the results from
 * the returned HTML with regular expressions. Whatever the pages should have written is checked
 * straight in the database through Banco. Each test builds names and keys from a random suffix, so
 * searches only find its own records, and it deletes what it created at the end. The history test
 * inserts audit rows itself and opens the history page with query parameters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Cadastros de empresas, departamentos e módulos e o popup de histórico, usados pelo menu
    /// como o administrador os usaria, pelo programa no ar.
    /// </summary>
    public class CadastrosWebTests
    {
        /// <summary>
        /// This is the exact confirmation text shown after a successful save, and assertions look
        /// for it verbatim.
        /// </summary>
        private const string Salvo = "Registro Salvo com Sucesso !";

        #region Apoio
        /// <summary>
        /// Takes the first six hex digits of a new GUID in upper case, for example 3F9A0C. That
        /// keeps records from different runs apart in both searches and uniqueness checks.
        /// </summary>
        private static string Unico()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
        }

        /// <summary>Entra, abre o portal e segue o link do menu para a página.</summary>
        private static Navegador PeloMenu(string pagina)
        {
            Navegador n = Navegador.Autenticado();
            n.Abrir("/ControleAcesso/Default.aspx");
            // The pattern takes the first href ending in the page path, with the path escaped so
            // its dots and slashes match literally. The link is HTML-decoded before it is opened,
            // because attribute values can carry entities such as &amp;.
            Match link = Regex.Match(n.Html, "href=\"([^\"]*" + Regex.Escape(pagina) + ")\"");
            Assert.True(link.Success, pagina + " fora do menu");
            n.Abrir(WebUtility.HtmlDecode(link.Groups[1].Value));
            return n;
        }

        /// <summary>Clica no botão enviando os campos dados (pares id, valor), como o formulário faria.</summary>
        private static void Clicar(Navegador n, string botao, params string[] campos)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The loop condition i + 1 < Length stops at the last complete pair, so an odd
            // trailing id is ignored. If an id is repeated, its later value overwrites the earlier
            // one.
            for (int i = 0; i + 1 < campos.Length; i += 2)
                form[n.Nome(campos[i])] = campos[i + 1];
            // ASP.NET decides which button was clicked by finding that button's name in the posted
            // form, so only its presence matters and the value is arbitrary.
            form[n.Nome(botao)] = "x";
            n.Postar(form);
        }

        /// <summary>Linha focada da grade da lista (campo oculto com o nome da grade).</summary>
        private static string Foco(Navegador n)
        {
            // Reads the value of the first tag whose name ends in grdConsulta, provided the name
            // comes before the value. When nothing matches, the result is an empty string rather
            // than an error.
            return Regex.Match(n.Html, "name=\"[^\"]*grdConsulta\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
        }

        private static string Valor(Navegador n, string id)
        {
            // The name has to end in "$" followed by the id, the separator ASP.NET puts between a
            // naming container and a control. The id is put into the pattern unescaped. A missing
            // input or a missing value attribute both give an empty string.
            string campo = Regex.Match(n.Html, "<input[^>]*name=\"[^\"]*\\$" + id + "\"[^>]*>").Value;
            return WebUtility.HtmlDecode(Regex.Match(campo, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        private static bool Desabilitado(Navegador n, string id)
        {
            // The match always starts with "<", so the word can never sit at index 0 and a test of
            // > 0 is enough. The word anywhere inside the tag counts, and when no tag matches the
            // method returns false.
            return Regex.Match(n.Html, "<(input|select)[^>]*name=\"[^\"]*\\$" + id + "\"[^>]*>").Value.IndexOf("disabled", StringComparison.OrdinalIgnoreCase) > 0;
        }

        private static string Escalar(string sql, params object[] valores)
        {
            // Convert.ToString turns a missing row (null) into an empty string, and it turns
            // numeric ids into text that can be compared with the URL query.
            return Convert.ToString(Banco.Escalar(sql, valores));
        }

        /// <summary>Abre o histórico do registro do formulário: o popup lista a inclusão e a alteração.</summary>
        private static void ConfereHistorico(Navegador n, string titulo, string registro)
        {
            // After the history button is clicked, the iframe's src is opened in the same
            // Navegador to read the popup. The current URL is saved first and reopened at the end,
            // so the caller carries on from the form page.
            Clicar(n, "btnHistorico");
            Match iframe = Regex.Match(n.Html, "<iframe[^>]*src=\"([^\"]*ConsAuditoria.aspx[^\"]*)\"");
            Assert.True(iframe.Success, "popup do histórico não abriu");
            string voltar = n.Url.ToString();
            n.Abrir(WebUtility.HtmlDecode(iframe.Groups[1].Value));
            Assert.Contains(titulo, n.Texto);
            Assert.Contains("INCLUSÃO", n.Texto);
            Assert.Contains("ALTERAÇÃO", n.Texto);
            Assert.Contains(registro, n.Texto);
            n.Abrir(voltar);
        }
        #endregion

        [Fact]
        public void Empresa_PesquisaIncluiAlteraVisualizaHistoricoEExclui()
        {
            // The CNPJ is later given the suffixes -1A and -1B, so the two companies differ in it
            // and can each be searched for alone.
            string u = Unico(), nome = "EMP TESTE " + u, cnpj = "99." + u + "/0001";
            Navegador n = PeloMenu("WebForms/Empresa/ConsEmpresa.aspx");
            Assert.Contains("Consultar Empresas", n.Texto);

            // Pesquisa vazia, inclusão com salvar e novo e depois salvar e fechar.
            Clicar(n, "btnPesquisar", "txtDesc", nome);
            // An empty first search proves the random name is not already in use, so the later
            // hits can only be this test's rows.
            Assert.Contains("Nenhum registro", n.Texto);
            Clicar(n, "btnIncluir", "txtDesc", nome);
            Assert.Contains("Incluir Empresas", n.Texto);
            Clicar(n, "btnSalvarNovo", "txtDesc", nome + " A", "txtApelido", "A" + u, "txtCNPJ", cnpj + "-1A", "rbSituacao", "1");
            Assert.Contains(Salvo, n.Texto);
            // "Save and new" has to leave the form open and cleared, which the empty description
            // field shows.
            Assert.Equal("", Valor(n, "txtDesc"));
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + " B", "txtApelido", "B" + u, "txtCNPJ", cnpj + "-1B", "rbSituacao", "1");
            // Both ids are read back by the exact company name only after both saves have
            // happened.
            string idA = Escalar("SELECT IDEMPRESA FROM EMPRESA WHERE RSOCIAL = ?", nome + " A");
            string idB = Escalar("SELECT IDEMPRESA FROM EMPRESA WHERE RSOCIAL = ?", nome + " B");
            Assert.Contains("ConsEmpresa.aspx", n.Url.AbsolutePath);
            // "Save and close" returns to the list with the last saved record, B, in the Id query
            // parameter. The focused row index is 1, the second row of a list holding A and B.
            Assert.Contains("Id=" + idB, n.Url.Query);
            Assert.Contains(nome + " A", n.Texto);
            Assert.Equal("1", Foco(n));

            // Pesquisa pelo CNPJ: só a empresa A.
            Clicar(n, "btnPesquisar", "txtDesc", "", "txtCNPJ", cnpj + "-1A");
            Assert.Contains(nome + " A", n.Texto);
            Assert.DoesNotContain(nome + " B", n.Texto);

            // Alteração (um segundo depois, para o histórico ter horas distintas).
            System.Threading.Thread.Sleep(1100);
            // After the CNPJ search only A is listed, so posting row index 0 picks A.
            Clicar(n, "btnAlterar", "grdConsulta", "0", "txtCNPJ", cnpj + "-1A");
            Assert.Contains("Alterar Empresas", n.Texto);
            Assert.Equal("A" + u, Valor(n, "txtApelido"));
            // The name is posted with two spaces before A, and the stored name is expected with
            // one, for example "EMP TESTE 3F9A0C  A" becomes "EMP TESTE 3F9A0C A". The || operator
            // joins the columns so the alias, the status 0 and the name can be checked in one
            // query.
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + "  A", "txtApelido", "AA" + u, "txtCNPJ", cnpj + "-1A", "rbSituacao", "0");
            Assert.Equal("AA" + u + "|0|" + nome + " A", Escalar("SELECT APELIDO || '|' || SITUACAO || '|' || RSOCIAL FROM EMPRESA WHERE IDEMPRESA = ?", idA));
            Assert.Equal("0", Foco(n));

            // Visualização: só leitura; o histórico lista a inclusão e a alteração.
            Clicar(n, "btnVisualizar", "grdConsulta", "0", "txtCNPJ", cnpj + "-1A");
            Assert.Contains("Visualizar Empresas", n.Texto);
            Assert.Equal("AA" + u, Valor(n, "txtApelido"));
            // View mode has to disable the field and both save buttons.
            Assert.True(Desabilitado(n, "txtDesc") && Desabilitado(n, "btnSalvarFechar") && Desabilitado(n, "btnSalvarNovo"));
            ConfereHistorico(n, "Empresa", "EMPRESA: alteração - AA" + u);

            // Fechar volta à lista na empresa; excluir a remove do banco.
            Clicar(n, "btnFechar");
            // Closing the form returns to the list with A's id in the query.
            Assert.Contains("Id=" + idA, n.Url.Query);
            Clicar(n, "btnExcluir", "grdConsulta", "0", "txtCNPJ", cnpj + "-1A");
            Assert.Equal("0", Escalar("SELECT COUNT(*) FROM EMPRESA WHERE IDEMPRESA = ?", idA));
            Assert.DoesNotContain(nome + " A", n.Texto);
            // Only A goes through the Delete button, so B is removed directly to clean up.
            Escalar("DELETE FROM EMPRESA WHERE IDEMPRESA = ?", idB);
        }

        [Fact]
        public void Empresa_CampoObrigatorioVazio_RecusadoENadaGravado()
        {
            string cnpj = "98." + Unico();
            Navegador n = PeloMenu("WebForms/Empresa/ConsEmpresa.aspx");
            Clicar(n, "btnIncluir");
            // A description made only of a space has to count as empty.
            Clicar(n, "btnSalvarFechar", "txtDesc", " ", "txtApelido", "SEM RAZAO", "txtCNPJ", cnpj, "rbSituacao", "1");

            // The save is refused with the required-field message naming Razão Social, the page
            // stays on the form, and no row exists with the unique CNPJ.
            Assert.Contains("Preencha o(s) campo(s) obrigatório(s): Razão Social.", n.Texto);
            Assert.Contains("CadEmpresa.aspx", n.Url.AbsolutePath);
            Assert.Equal("0", Escalar("SELECT COUNT(*) FROM EMPRESA WHERE CNPJ = ?", cnpj));
        }

        [Fact]
        public void Departamento_PesquisaComSituacao_IncluiComEmpresa_AlteraVisualizaHistoricoEExclui()
        {
            string u = Unico(), nome = "DEP TESTE " + u;
            Navegador n = PeloMenu("WebForms/Departamento/ConsDepartamento.aspx");
            Assert.Contains("Consultar Departamentos", n.Texto);

            Clicar(n, "btnPesquisar", "txtDesc", nome, "rbSit", "2");
            Clicar(n, "btnIncluir", "txtDesc", nome, "rbSit", "2");
            Assert.Contains("Incluir Departamentos", n.Texto);
            // The company drop-down has to list EMPRESA PADRAO, and ddlEmpresa "1" is then posted
            // for both departments.
            Assert.Contains(">EMPRESA PADRAO</option>", n.Texto);
            Clicar(n, "btnSalvarNovo", "txtDesc", nome + " A", "ddlEmpresa", "1", "rbSituacao", "1");
            Assert.Contains(Salvo, n.Texto);
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + " B", "ddlEmpresa", "1", "rbSituacao", "0");
            string idA = Escalar("SELECT IDDEPARTAMENTO FROM DEPARTAMENTO WHERE DESCRICAO = ?", nome + " A");
            // B is looked up by its company 1 and status 0 as well, which proves the posted
            // drop-down and status values were stored.
            string idB = Escalar("SELECT IDDEPARTAMENTO FROM DEPARTAMENTO WHERE DESCRICAO = ? AND IDEMPRESA = 1 AND SITUACAO = 0", nome + " B");
            Assert.Contains("Id=" + idB, n.Url.Query);
            Assert.Contains(nome + " A", n.Texto);
            Assert.Equal("1", Foco(n));

            // Filtro de situação: ativos, só o A.
            Clicar(n, "btnPesquisar", "txtDesc", nome, "rbSit", "1");
            Assert.Contains(nome + " A", n.Texto);
            Assert.DoesNotContain(nome + " B", n.Texto);

            System.Threading.Thread.Sleep(1100);
            Clicar(n, "btnAlterar", "grdConsulta", "0", "txtDesc", nome, "rbSit", "1");
            Assert.Contains("Alterar Departamentos", n.Texto);
            // When the edit form opens, option 1 of the company drop-down has to be the selected
            // one.
            Assert.Matches("<option selected=\"selected\" value=\"1\">", n.Html);
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + " A2", "ddlEmpresa", "1", "rbSituacao", "1");
            Assert.Equal(nome + " A2", Escalar("SELECT DESCRICAO FROM DEPARTAMENTO WHERE IDDEPARTAMENTO = ?", idA));

            Clicar(n, "btnVisualizar", "grdConsulta", "0", "txtDesc", nome, "rbSit", "1");
            Assert.Contains("Visualizar Departamentos", n.Texto);
            Assert.True(Desabilitado(n, "txtDesc") && Desabilitado(n, "ddlEmpresa") && Desabilitado(n, "btnSalvarFechar"));
            ConfereHistorico(n, "Departamentos", "DEPARTAMENTO: alteração - " + nome + " A2");

            Clicar(n, "btnFechar");
            Clicar(n, "btnExcluir", "grdConsulta", "0", "txtDesc", nome, "rbSit", "1");
            Assert.Equal("0", Escalar("SELECT COUNT(*) FROM DEPARTAMENTO WHERE IDDEPARTAMENTO = ?", idA));
            Escalar("DELETE FROM DEPARTAMENTO WHERE IDDEPARTAMENTO = ?", idB);
        }

        [Fact]
        public void Modulo_IncluiAlteraVisualizaHistoricoExclui_EVoltarRestauraAPesquisa()
        {
            string u = Unico(), nome = "MOD TESTE " + u;
            Navegador n = PeloMenu("WebForms/Modulo/ConsModulo.aspx");
            Assert.Contains("Consultar Módulos", n.Texto);

            Clicar(n, "btnPesquisar", "txtDesc", nome);
            Clicar(n, "btnIncluir", "txtDesc", nome);
            // txtDesc0 carries the module's SIGLA, which is why both ids are looked up by SIGLA.
            Clicar(n, "btnSalvarNovo", "txtDesc", nome + " A", "txtDesc0", "A" + u, "rbSituacao", "1");
            Assert.Contains(Salvo, n.Texto);
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + " B", "txtDesc0", "B" + u, "rbSituacao", "1");
            string idA = Escalar("SELECT IDMODULO FROM MODULO WHERE SIGLA = ?", "A" + u);
            string idB = Escalar("SELECT IDMODULO FROM MODULO WHERE SIGLA = ?", "B" + u);
            // A lista volta com a última pesquisa, posicionada no novo.
            Assert.Equal(nome, Valor(n, "txtDesc"));
            Assert.Contains(nome + " A", n.Texto);
            Assert.DoesNotContain("CONTROLE DE ACESSO", n.Texto);
            Assert.Equal("1", Foco(n));

            System.Threading.Thread.Sleep(1100);
            Clicar(n, "btnAlterar", "grdConsulta", "0", "txtDesc", nome);
            Assert.Contains("Alterar Módulos", n.Texto);
            Clicar(n, "btnSalvarFechar", "txtDesc", nome + " A", "txtDesc0", "A" + u, "rbSituacao", "0");
            Assert.Equal("0", Escalar("SELECT SITUACAO FROM MODULO WHERE IDMODULO = ?", idA));
            // After saving status 0, the list shows the module as "Inativo".
            Assert.Contains("Inativo", n.Texto);

            Clicar(n, "btnVisualizar", "grdConsulta", "0", "txtDesc", nome);
            Assert.True(Desabilitado(n, "txtDesc0") && Desabilitado(n, "btnSalvarNovo"));
            ConfereHistorico(n, "Módulos", "MODULO: alteração - " + nome + " A");

            // Fechar o formulário também restaura a pesquisa.
            Clicar(n, "btnFechar");
            Assert.Equal(nome, Valor(n, "txtDesc"));
            Assert.DoesNotContain("CONTROLE DE ACESSO", n.Texto);
            Clicar(n, "btnExcluir", "grdConsulta", "0", "txtDesc", nome);
            Assert.Equal("0", Escalar("SELECT COUNT(*) FROM MODULO WHERE IDMODULO = ?", idA));
            Escalar("DELETE FROM MODULO WHERE IDMODULO = ?", idB);
        }

        [Fact]
        public void Historico_ListaAsLinhasDoRegistroEDaFuncionalidade_MaisNovaPrimeiro_EFecha()
        {
            // A 9-digit key starting with 9, so the three audit rows can be told apart by their
            // PK1 value.
            string pk = "9" + new Random().Next(10000000, 99999999);
            // NEXTVAL is the sequence syntax the database accepts. Each row is written through
            // Escalar, whose ExecuteScalar still runs the insert and returns null.
            string sql = "INSERT INTO AUDITORIA (IDAUDITORIA, IDEMPRESA, IDUSUARIO, IDMODULO, IDFUNCIONALIDADE, DATAHORA, TIPOACAO, DESCRICAO, PK1) " +
                         "VALUES (SEQ_AUDITORIA.NEXTVAL, 1, 1, 1, ?, ?, ?, ?, ?)";
            Escalar(sql, 1, new DateTime(2020, 1, 1, 10, 0, 0), "I", "HIST " + pk + " INCLUIDA", pk);
            Escalar(sql, 1, new DateTime(2020, 1, 2, 10, 0, 0), "A", "HIST " + pk + " ALTERADA", pk);
            // This row belongs to functionality 2 while the page is asked for functionality 1, so
            // it must not be listed.
            Escalar(sql, 2, new DateTime(2020, 1, 3, 10, 0, 0), "A", "HIST " + pk + " OUTRA FUNCIONALIDADE", pk);

            Navegador n = Navegador.Autenticado();
            // The page is asked for one record, Id1, of one functionality, Func, with the title to
            // show.
            n.Abrir("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx?Acao=5&Sigla=CA&Func=1&Id1=" + pk + "&Titulo=Empresa&GeraPostBackVolta=n");

            Assert.Contains("Empresa", n.Texto);
            int alterada = n.Texto.IndexOf("HIST " + pk + " ALTERADA"), incluida = n.Texto.IndexOf("HIST " + pk + " INCLUIDA");
            // The row dated 2 January has to come before the one dated 1 January. Requiring an
            // index above 0 also proves that both rows were found.
            Assert.True(alterada > 0 && incluida > alterada, "esperadas as duas linhas, a mais nova primeiro");
            Assert.DoesNotContain("OUTRA FUNCIONALIDADE", n.Texto);
            // Dates are shown day first: 02/01/2020 10:00:00 is the 2 January row.
            Assert.Contains("02/01/2020 10:00:00", n.Texto);

            Clicar(n, "btnFechar");
            // Closing from inside the popup has to emit the script that hides the parent page's
            // popup.
            Assert.Contains("window.parent.popUp.Hide();", n.Html);
        }
    }
}
