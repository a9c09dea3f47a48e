/*
 * Exercises the user maintenance screens of the running web application end to end. Each test
 * opens the user search from the menu, then drives buttons, radio postbacks and grid commands by
 * posting forms, and checks the returned page text and the database rows. Formulario starts from
 * the fields the page exposes and overlays or removes the test's values. Clicar adds the button's
 * name to that form, Evento sets the postback target and argument, and both post through
 * Navegador. Unico makes the logins unique, Cpf makes valid CPFs, and CriarUsuario writes users
 * straight to the tables so only the screen under test goes through the UI. Tests that read mail
 * open a CaixaPostal before the save that sends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Usuários, seus departamentos e perfis e o botão de alterar senha, pelo programa no ar, a
    /// partir do menu. Cada teste cria os seus usuários (logins únicos); a inclusão envia a senha
    /// por e-mail à caixa postal.
    /// </summary>
    [Collection("Correio")]
    public class UsuarioWebTests
    {
        #region Inclusão, alteração, visualização, histórico e exclusão

        /// <summary>
        /// Saves the same collaborator twice. The save made before any mailbox is open must leave
        /// the page on CadUsuario.aspx with no USUARIO row. The save made inside the CaixaPostal
        /// must show the user in the list and mail a password whose MD5 is the stored SENHA.
        /// </summary>
        [Fact]
        public void Usuario_IncluiColaborador_EnviaLoginESenhaPorEmail_EVoltaAPesquisa()
        {
            string login = Unico("inc"), cpf = Cpf();
            Navegador n = Consulta();
            // Access type "1" keeps the login box and the Departments tab usable; the external
            // test shows type "2" with both disabled.
            Incluir(n, "1");
            Link(n, "Departamentos");
            // A department is added before saving because the refusal test shows that a save
            // without one is rejected.
            Clicar(n, "btnAdd", Campos("ddlDepartamento", "1"));
            Link(n, "Usuário");
            // Sem servidor de e-mail no ar (parâmetro da carga), nada é gravado e o cadastro pode ser salvo de novo.
            Clicar(n, "btnSalvarFechar", Dados("Colaborador " + login, cpf, login + "@Exemplo.com", login));
            Assert.EndsWith("/CadUsuario.aspx", n.Url.AbsolutePath);
            Assert.Equal(0m, Numero("SELECT COUNT(*) FROM USUARIO WHERE LOGIN = ?", login));
            using (CaixaPostal caixa = new CaixaPostal())
            {
                Clicar(n, "btnSalvarFechar", Dados("Colaborador " + login, cpf, login + "@Exemplo.com", login));

                Assert.Contains("Um email foi enviado para o usuário informando seu Login e Senha!", n.Texto);
                Assert.Contains(">COLABORADOR " + login.ToUpper() + "<", n.Texto);
                // The address was typed as "@Exemplo.com" but is searched in lower case, so the
                // message must carry it lower-cased. Single also fails if no message, or more than
                // one, matches.
                string mensagem = caixa.Mensagens.Single(m => m.Contains(login + "@exemplo.com"));
                // Takes the run of non-blank characters after "Senha: "; if it is absent the value
                // is empty and the MD5 comparison below fails.
                string senha = Regex.Match(mensagem, "Senha: (\\S+)").Groups[1].Value;
                Assert.Contains("Login: " + login, mensagem);
                Assert.Equal(Md5(senha), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE LOGIN = ?", login));
                Assert.Equal(1m, Numero("SELECT UD.SITUACAO FROM USUARIODEPARTAMENTO UD, USUARIO U WHERE UD.IDUSUARIO = U.IDUSUARIO AND U.LOGIN = ? AND UD.IDDEPARTAMENTO = 1", login));
            }
        }

        /// <summary>
        /// No login is sent, because Dados with a null login leaves txtLogin as the page has it.
        /// The login must then be the CPF's digits, with department 1 and profile 3 attached.
        /// </summary>
        [Fact]
        public void Usuario_IncluiAcessoExterno_LoginEhOCpf_ComDepartamentoEPerfilDosParametros()
        {
            using (CaixaPostal caixa = new CaixaPostal())
            {
                string nome = Unico("ext"), cpf = Cpf();
                Navegador n = Consulta();
                Incluir(n, "2");
                Assert.Matches("<input[^>]*txtLogin\"[^>]*disabled", n.Html);   // nem login a digitar
                Assert.Matches("color:gray;\">Departamentos</a>", n.Html);      // nem aba de departamentos
                Clicar(n, "btnSalvarFechar", Dados("Externo " + nome, cpf, nome + "@exemplo.com", null));

                // For example, "123.456.789-09" becomes "12345678909".
                string login = Regex.Replace(cpf, "[^0-9]", "");
                Assert.Contains(">EXTERNO " + nome.ToUpper() + "<", n.Texto);
                Assert.Contains("Login: " + login, caixa.Mensagens.Single(m => m.Contains(nome + "@exemplo.com")));
                // The id stays an object and is passed straight back as a query value.
                object id = Banco.Escalar("SELECT IDUSUARIO FROM USUARIO WHERE LOGIN = ? AND TIPOACESSO = 2", login);
                Assert.Equal(1m, Numero("SELECT IDDEPARTAMENTO FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ?", id));
                Assert.Equal(3m, Numero("SELECT IDPERFIL FROM USUARIOPERFIL WHERE IDUSUARIO = ?", id));
            }
        }

        /// <summary>
        /// Finds the user only with matching filters, then alters, views, opens the history and
        /// deletes it, checking the table after each change.
        /// </summary>
        [Fact]
        public void Usuario_PesquisaPorFiltros_AlteraVisualizaMostraHistoricoEExclui()
        {
            string login = Unico("alt");
            decimal id = CriarUsuario(login);
            Navegador n = Consulta();
            // CriarUsuario saves SITUACAO 1, so filtering by situation "0" must find nothing even
            // with the exact name.
            Clicar(n, "btnPesquisar", Campos("txtDesc", "USUARIO " + login.ToUpper(), "rbSit", "0"));
            Assert.Contains("Nenhum registro", n.Texto);
            // The description is cleared so that only the login, company, access type and
            // situation filters narrow this search.
            Clicar(n, "btnPesquisar", Campos("txtDesc", "", "txtLogin", login, "ddlEmpresa", "1", "rbTipoAcesso", "1", "rbSit", "1"));
            Assert.Contains(">" + login + "<", n.Texto);

            Clicar(n, "btnAlterar");
            Assert.Contains("Alterar Usuários", n.Texto);
            Clicar(n, "btnHistorico");
            // The page HTML-encodes the iframe src, so it is decoded before matching; the id in
            // Id1 must be the new user's.
            Assert.Matches("<iframe[^>]*src=\"/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx\\?Acao=5&GeraPostBackVolta=n&Titulo=Usu%c3%a1rios&Id1=" + id + "&Func=6&Sigla=CA\"", WebUtility.HtmlDecode(n.Html));
            // Situation "0" is then read back as SITUACAO 0 in the table.
            Clicar(n, "btnSalvarFechar", Campos("txtNomeCompleto", "Alterado " + login, "rbSituacao", "0"));
            Assert.Contains(">ALTERADO " + login.ToUpper() + "<", n.Texto);
            Assert.Equal(0m, Numero("SELECT SITUACAO FROM USUARIO WHERE IDUSUARIO = ?", id));

            // Viewing shows the altered record read-only: both the name input and the save button
            // carry disabled.
            Clicar(n, "btnVisualizar");
            Assert.Contains("Visualizar Usuários", n.Texto);
            Assert.Matches("<input[^>]*value=\"ALTERADO " + login.ToUpper() + "\"[^>]*disabled", n.Html);
            Assert.Matches("<input[^>]*btnSalvarFechar\"[^>]*disabled", n.Html);
            Clicar(n, "btnFechar");

            Clicar(n, "btnExcluir");
            Assert.Contains("Nenhum registro", n.Texto);
            Assert.Equal(0m, Numero("SELECT COUNT(*) FROM USUARIO WHERE IDUSUARIO = ?", id));
        }

        /// <summary>
        /// Each Recusa posts a save with exactly one bad field, in order. The department is only
        /// added before the last check, so the duplicate-login message can only appear once every
        /// earlier check passes.
        /// </summary>
        [Fact]
        public void Usuario_RecusaNomeCpfEmailDepartamentoOuLoginRepetido_ENadaGrava()
        {
            string nome = Unico("rec");
            string existente = Unico("exi");
            CriarUsuario(existente);
            Navegador n = Consulta();
            Incluir(n, "1");
            string cpf = Cpf();
            string email = nome + "@exemplo.com";
            Recusa(n, Dados("", cpf, email, nome), "Informe o Nome do Usuário antes de continuar!");
            // The check digits for 123456789 work out to 09 (see Cpf), so "-00" is invalid.
            Recusa(n, Dados(nome, "123.456.789-00", email, nome), "O CPF informado não é Válido!");
            Recusa(n, Dados(nome, cpf, nome + "exemplo.com", nome), "O Email informado não é Válido!");
            Recusa(n, Dados(nome, cpf, email, nome), "Informe pelo menos um departamento para o Usuário.");
            Clicar(n, "btnAdd", Campos("ddlDepartamento", "1"));
            // The message quotes the existing user's NOMECOMPLETO, which CriarUsuario sets to
            // "USUARIO " plus the upper-cased login.
            Recusa(n, Dados(nome, cpf, email, existente), "Já Existe uma Usuário Cadastrado com esse Login [USUARIO " + existente.ToUpper() + "]");

            Assert.EndsWith("/CadUsuario.aspx", n.Url.AbsolutePath);
            // Names are compared upper-cased because the screen shows saved names in capitals.
            Assert.Equal(0m, Numero("SELECT COUNT(*) FROM USUARIO WHERE UPPER(NOMECOMPLETO) = UPPER(?) OR CPF = ?", nome, cpf));
        }

        #endregion

        #region Departamentos, perfis e senha do usuário

        /// <summary>
        /// Adds a fresh department and sets department 1 inactive through the grid, then removes
        /// the new one. It also checks that saving from one tab only touches its own user while
        /// another user's screen is open in a second tab.
        /// </summary>
        [Fact]
        public void UsuarioDepartamento_AdicionaDesativaRemoveESalva_EMostraHistorico()
        {
            string login = Unico("dep");
            decimal id = CriarUsuario(login);
            // The department gets its id from the sequence and is read back by its unique
            // description.
            Banco.Escalar("INSERT INTO DEPARTAMENTO (IDDEPARTAMENTO, IDEMPRESA, DESCRICAO, SITUACAO) VALUES (SEQ_DEPARTAMENTO.NEXTVAL, 1, ?, 1)", "DEP " + login.ToUpper());
            decimal dep = (decimal)Banco.Escalar("SELECT IDDEPARTAMENTO FROM DEPARTAMENTO WHERE DESCRICAO = ?", "DEP " + login.ToUpper());

            Navegador n = Pesquisar(login);
            Clicar(n, "btnDepartamento");
            Assert.Contains("Relacionar Departamentos [USUARIO " + login.ToUpper() + "]", n.Texto);
            // Posts the company dropdown's change event with company 1 before the new department
            // is picked.
            Evento(n, n.Nome("ddlEmpresa"), "", Campos("ddlEmpresa", "1"));
            Clicar(n, "btnAdd", Campos("ddlDepartamento", dep.ToString()));
            // "E" plus the visible row index is the grid command sent for the ADMINISTRACAO row;
            // the later checks show this is department 1.
            Evento(n, n.Nome("grdItem"), "E" + Linha(n, ">ADMINISTRACAO<"));
            // caixa "Ativo" desmarcada: o navegador não a envia
            string ativo = Regex.Match(n.Html, "type=\"checkbox\" name=\"([^\"]*grdItem\\$E\\d+)\"").Groups[1].Value;
            // A null value drops the checkbox from the form, so the "U" command posts it unchecked
            // and department 1 is saved with SITUACAO 0.
            Evento(n, n.Nome("grdItem"), "U", Campos(ativo, null));
            Clicar(n, "btnSalvarFechar");
            Assert.Equal(0m, Numero("SELECT SITUACAO FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ? AND IDDEPARTAMENTO = 1", id));
            Assert.Equal(1m, Numero("SELECT SITUACAO FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ? AND IDDEPARTAMENTO = ?", id, dep));

            Clicar(n, "btnDepartamento");
            // The grid selection key is the user id followed by the department id, e.g. user 57
            // and department 12 give "5712".
            Clicar(n, "btnExcluir", Campos(n.Nome("grdItem") + "$S", id.ToString() + dep));
            Assert.DoesNotContain(">DEP " + login.ToUpper() + "<", n.Texto);
            Clicar(n, "btnHistorico");
            Assert.Contains("ConsAuditoria.aspx?Acao=5&GeraPostBackVolta=n&Titulo=Departamentos+do+Usu%c3%a1rio&Id1=" + id + "&Func=9&Sigla=CA", n.Texto);
            Clicar(n, "btnSalvarFechar");
            // After the removal only department 1 is left.
            Assert.Equal(1m, Numero("SELECT COUNT(*) FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ?", id));

            // Com a tela de outro usuário aberta depois noutra aba, esta remove e salva os seus.
            decimal outro = CriarUsuario(Unico("dep"));
            Clicar(n, "btnDepartamento");
            // The second tab opens the same page with the other user's Id. The first tab then
            // removes department 1 for its own user and saves, and the counts show the other user
            // keeps its one row.
            n.NovaAba().Abrir(n.Url.PathAndQuery.Replace("Id=" + id, "Id=" + outro));
            Clicar(n, "btnExcluir", Campos(n.Nome("grdItem") + "$S", id + "1"));
            Clicar(n, "btnSalvarFechar");
            Assert.Equal(0m, Numero("SELECT COUNT(*) FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ?", id));
            Assert.Equal(1m, Numero("SELECT COUNT(*) FROM USUARIODEPARTAMENTO WHERE IDUSUARIO = ?", outro));
        }

        /// <summary>
        /// Adds profile 3 from the tree, is told profile 1 is already linked, removes profile 1 and
        /// saves, leaving profile 3 as the only row.
        /// </summary>
        [Fact]
        public void UsuarioPerfil_EscolheNaArvoreRemoveESalva_EMostraHistorico()
        {
            string login = Unico("per");
            decimal id = CriarUsuario(login);
            Navegador n = Pesquisar(login);
            Clicar(n, "btnPerfil");
            Assert.Contains("Relacionar Perfis [USUARIO " + login.ToUpper() + "]", n.Texto);
            // Perfis sob os seus módulos na árvore.
            Assert.Matches("value=\"-3\" /> ESCOLAR<ul[^>]*>\\s*<li><input[^>]*value=\"3\" /> USUARIO ESCOLAR", n.Texto);
            // Salvar sem mudanças volta à lista; a tela abre de novo.
            Clicar(n, "btnSalvarFechar");
            Assert.EndsWith("/ConsUsuario.aspx", n.Url.AbsolutePath);
            Clicar(n, "btnPerfil");

            // Field name that carries the tree's selected value.
            string arvore = n.Nome("tvPerfilAcesso") + "$S";
            Clicar(n, "btnAdd", Campos(arvore, "3"));
            Assert.Contains("Todos os Perfis de Acesso foram inseridos com sucesso.", n.Texto);
            // CriarUsuario already links profile 1, so adding it again only shows a warning.
            Clicar(n, "btnAdd", Campos(arvore, "1"));
            Assert.Contains("1-ADMINISTRADOR CA já esta vinculado ao Usuário.", n.Texto);
            // The key is the user id followed by the profile id 1.
            Clicar(n, "btnExcluir", Campos(n.Nome("grdItem") + "$S", id + "1"));
            Assert.DoesNotContain(">ADMINISTRADOR CA<", n.Texto);
            Clicar(n, "btnHistorico");
            Assert.Contains("ConsAuditoria.aspx?Acao=5&GeraPostBackVolta=n&Titulo=Perfil+de+Acesso+do+Usu%c3%a1rio&Id1=" + id + "&Func=8&Sigla=CA", n.Texto);
            Clicar(n, "btnSalvarFechar");

            Assert.Equal(3m, Numero("SELECT IDPERFIL FROM USUARIOPERFIL WHERE IDUSUARIO = ?", id));
            Assert.Equal(1m, Numero("SELECT COUNT(*) FROM USUARIOPERFIL WHERE IDUSUARIO = ?", id));
        }

        /// <summary>
        /// Checks that the button leads to the password page for the chosen user, and that saving a
        /// new password returns to the search with the alert.
        /// </summary>
        [Fact]
        public void Usuario_AlterarSenhaLevaAPaginaDeSenhaDoUsuarioEscolhido()
        {
            string login = Unico("sen");
            decimal id = CriarUsuario(login);
            Navegador n = Pesquisar(login);
            Clicar(n, "btnAltSenha", null, false);   // a página de senha é de outra tela: só o destino
            Assert.Equal("/ControleAcesso/WebForms/Senha/ManutencaoSenha.aspx", n.Url.AbsolutePath);
            // The user's name travels in the query with "+" for the space.
            Assert.Equal("?Acao=2&IdUsuario=" + id + "&NomeUsuario=USUARIO+" + login.ToUpper(), n.Url.Query);

            // Salva a senha nova e volta à lista com a pesquisa refeita e o aviso.
            Clicar(n, "btnSalvarFechar", Campos("txtNovaSenha", "nova123", "txtConfere", "nova123"));
            Assert.Equal("/ControleAcesso/WebForms/Usuario/ConsUsuario.aspx", n.Url.AbsolutePath);
            Assert.Contains(">" + login + "<", n.Texto);
            Assert.Contains("alert('Senha Alterada com Sucesso!')", n.Texto);
        }

        #endregion

        #region Auxiliares

        /// <summary>
        /// Prefix plus the first 10 lower-case hex characters of a new Guid, e.g. "inc" becomes a
        /// 13-character login. Tests upper-case it to match the screens.
        /// </summary>
        private static string Unico(string prefixo)
        {
            return prefixo + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Um CPF válido ao acaso (com máscara).</summary>
        private static string Cpf()
        {
            // Seeding from a new Guid gives calls made close together different sequences.
            Random r = new Random(Guid.NewGuid().GetHashCode());
            List<int> d = Enumerable.Range(0, 9).Select(i => r.Next(10)).ToList();
            // Two check digits over the first 9 and then 10 digits, with weights falling from p+1
            // to 2. For 123456789, the first sum is 210, and 2100 % 11 = 10, so % 10 gives 0. The
            // second sum is 255, and 2550 % 11 = 9, so the result is "123.456.789-09".
            for (int p = 9; p <= 10; p++)
                d.Add(Enumerable.Range(0, p).Sum(i => d[i] * (p + 1 - i)) * 10 % 11 % 10);
            string s = string.Concat(d);
            return s.Substring(0, 3) + "." + s.Substring(3, 3) + "." + s.Substring(6, 3) + "-" + s.Substring(9);
        }

        /// <summary>
        /// Convert.ToDecimal turns a null result into 0, and expected values are written as decimal
        /// literals such as 1m.
        /// </summary>
        private static decimal Numero(string sql, params object[] valores)
        {
            return Convert.ToDecimal(Banco.Escalar(sql, valores));
        }

        /// <summary>
        /// Upper-case hex of the MD5 of the text's UTF-8 bytes, 32 characters, the format compared
        /// with SENHA.
        /// </summary>
        private static string Md5(string texto)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(texto)).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Turns name/value pairs into a dictionary. A trailing name with no value is ignored, and
        /// a repeated name keeps its last value. A null value later tells Formulario to drop that
        /// field.
        /// </summary>
        private static Dictionary<string, string> Campos(params string[] pares)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            for (int i = 0; i + 1 < pares.Length; i += 2)
                d[pares[i]] = pares[i + 1];
            return d;
        }

        /// <summary>
        /// Situation and the change-password radio are always "1". A null login leaves txtLogin
        /// untouched.
        /// </summary>
        private static Dictionary<string, string> Dados(string nome, string cpf, string email, string login)
        {
            Dictionary<string, string> d = Campos("txtNomeCompleto", nome, "txtCPF", cpf, "txtEmail", email, "rbSituacao", "1", "rbAltSenha", "1");
            if (login != null)
                d["txtLogin"] = login;
            return d;
        }

        /// <summary>Colaborador ativo do departamento 1 com o perfil 1, gravado direto no banco.</summary>
        private static decimal CriarUsuario(string login)
        {
            Banco.Escalar("INSERT INTO USUARIO (IDUSUARIO, LOGIN, NOMECOMPLETO, SENHA, SITUACAO, ALTSENHAPRXLOGIN, TIPOACESSO, CPF, EMAIL) " +
                          "VALUES (SEQ_USUARIO.NEXTVAL, ?, ?, 'X', 1, 0, 1, ?, ?)", login, "USUARIO " + login.ToUpper(), Cpf(), login + "@exemplo.com");
            decimal id = (decimal)Banco.Escalar("SELECT IDUSUARIO FROM USUARIO WHERE LOGIN = ?", login);
            Banco.Escalar("INSERT INTO USUARIODEPARTAMENTO (IDUSUARIO, IDDEPARTAMENTO, SITUACAO) VALUES (?, 1, 1)", id);
            Banco.Escalar("INSERT INTO USUARIOPERFIL (IDUSUARIO, IDPERFIL) VALUES (?, 1)", id);
            return id;
        }

        /// <summary>A consulta de usuários, aberta pelo link do menu.</summary>
        private static Navegador Consulta()
        {
            Navegador n = Navegador.Autenticado();
            n.Abrir("/ControleAcesso/Default.aspx");
            // The menu must offer the search link before the page is opened directly.
            Assert.Contains("href=\"/ControleAcesso/WebForms/Usuario/ConsUsuario.aspx\"", n.Html);
            n.Abrir("/ControleAcesso/WebForms/Usuario/ConsUsuario.aspx");
            return n;
        }

        private static Navegador Pesquisar(string login)
        {
            Navegador n = Consulta();
            Clicar(n, "btnPesquisar", Campos("txtLogin", login));
            Assert.Contains(">" + login + "<", n.Texto);
            return n;
        }

        /// <summary>Os campos que o navegador enviaria, mais os dados.</summary>
        private static Dictionary<string, string> Formulario(Navegador n, Dictionary<string, string> campos)
        {
            Dictionary<string, string> f = n.CamposVisiveis();
            foreach (var campo in campos ?? new Dictionary<string, string>())
                if (campo.Value == null)
                    f.Remove(campo.Key);
                else
                    f[campo.Key.Contains("$") ? campo.Key : n.Nome(campo.Key)] = campo.Value;
            return f;
        }

        /// <summary>
        /// The button goes into the form by its name with any value, as a submit button would be
        /// posted. Setting conferir to false skips the status check.
        /// </summary>
        private static void Clicar(Navegador n, string botao, Dictionary<string, string> campos = null, bool conferir = true)
        {
            Dictionary<string, string> f = Formulario(n, campos);
            f[n.Nome(botao)] = "x";
            n.Postar(f);
            if (conferir)
                Assert.Equal(HttpStatusCode.OK, n.Status);
        }

        /// <summary>
        /// A rejected save is recognised by the alert script with the exact message in the returned
        /// page.
        /// </summary>
        private static void Recusa(Navegador n, Dictionary<string, string> dados, string mensagem)
        {
            Clicar(n, "btnSalvarFechar", dados);
            Assert.Contains("alert('" + mensagem + "')", n.Texto);
        }

        /// <summary>Inclusão aberta da consulta, com o tipo de acesso escolhido (postback do rádio).</summary>
        private static void Incluir(Navegador n, string tipoAcesso)
        {
            Clicar(n, "btnIncluir");
            Evento(n, n.Nome("rbTipoAcesso"), "", Campos("rbTipoAcesso", tipoAcesso));
        }

        /// <summary>O __doPostBack(alvo, argumento) com os campos do formulário.</summary>
        private static void Evento(Navegador n, string alvo, string argumento, Dictionary<string, string> campos = null)
        {
            Dictionary<string, string> f = Formulario(n, campos);
            f["__EVENTTARGET"] = alvo;
            f["__EVENTARGUMENT"] = argumento;
            n.Postar(f);
            Assert.Equal(HttpStatusCode.OK, n.Status);
        }

        /// <summary>Clica no link de postback (aba, comando da grade) com o texto dado.</summary>
        private static void Link(Navegador n, string texto)
        {
            // Takes the first anchor whose __doPostBack call is followed by exactly this text, and
            // reuses its target and argument.
            Match m = Regex.Match(n.Texto, "__doPostBack\\('([^']*)','([^']*)'\\)\"[^>]*>" + Regex.Escape(texto) + "<");
            Assert.True(m.Success, "Link " + texto + " não encontrado");
            Evento(n, m.Groups[1].Value, m.Groups[2].Value);
        }

        /// <summary>O índice visível da linha da grade que contém o texto.</summary>
        private static int Linha(Navegador n, string texto)
        {
            // The tempered pattern stops at "</tr>", so the text must lie in the same row as
            // data-vi. int.Parse throws if no row matches.
            return int.Parse(Regex.Match(n.Texto, "<tr data-vi=\"(\\d+)\"(?:(?!</tr>).)*" + Regex.Escape(texto), RegexOptions.Singleline).Groups[1].Value);
        }

        #endregion
    }
}
