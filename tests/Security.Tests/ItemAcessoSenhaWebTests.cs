/*
 * Exercises the ControleAcesso pages for access items, password maintenance and password recovery
 * through Navegador, checking each outcome in the database with Banco.Escalar. Clicar and Mudar
 * rebuild the enabled form fields the way a browser would post them, so each request carries the
 * page's current state plus the changed values. The password tests create their own users with
 * CriarUsuario, each with a random login and the hash of "antiga", and compare SENHA with the
 * uppercase hex MD5 that Md5 computes. The Correio collection keeps these tests from running in
 * parallel with other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Security.Tests
{
    /// <summary>Itens de acesso, manutenção e recuperação de senha; as senhas trocadas são de usuários criados aqui.</summary>
    [Collection("Correio")]
    public class ItemAcessoSenhaWebTests
    {
        private const string Cons = "/ControleAcesso/WebForms/ItemAcesso/ConsItemAcesso.aspx";
        private const string Recuperacao = "/ControleAcesso/WebForms/Senha/RecuperacaoSenha.aspx";

        #region Itens de acesso
        [Fact]
        public void ItemAcesso_IncluiPesquisaAlteraVisualizaEExclui()
        {
            // The GUID fragment makes the description unique across runs, so the search by
            // description finds only this item.
            string desc = "IA TESTE " + Guid.NewGuid().ToString("N").Substring(0, 12);
            Navegador nav = Navegador.Autenticado();
            nav.Abrir("/ControleAcesso/Default.aspx");
            nav.Abrir(Cons);
            Clicar(nav, "btnIncluir");
            // O tipo que a inclusão traz, "Item de Menu", tem sequência, mas não URL, nome do objeto nem imagens
            Dictionary<string, string> habilitados = nav.CamposVisiveis();
            // CamposVisiveis returns only enabled fields, so a key present here means the field is
            // enabled.
            Assert.Contains(nav.Nome("txtSequencia"), habilitados.Keys);
            foreach (string campo in new[] { "txtUrl", "txtNomeObj", "txtImagemAtiva" })
                Assert.DoesNotContain(nav.Nome(campo), habilitados.Keys);

            // Página: módulo (monta os pais), tipo, e os campos que o tipo pede
            Mudar(nav, "ddlModulo", "1");
            Mudar(nav, "ddlTipoObj", "1");
            // Parent 1, sequence 99, ExibeMenu 0 and situation 1 are posted with the click, on top
            // of the fields already on the form.
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> {
                { nav.Nome("ddlPermissaoPai"), "1" }, { nav.Nome("txtDesc"), desc }, { nav.Nome("txtSequencia"), "99" },
                { nav.Nome("txtUrl"), "WebForms/Teste/Teste.aspx" }, { nav.Nome("rbExibeMenu"), "0" }, { nav.Nome("rbSituacao"), "1" } });
            Assert.EndsWith("ConsItemAcesso.aspx", nav.Url.AbsolutePath);
            // Convert.ToString turns a missing row's null into an empty string, which the next
            // assert rejects.
            string id = Convert.ToString(Banco.Escalar("SELECT IDITEMACESSO FROM ITEMACESSO WHERE DESCRICAO = ? AND IDMODULO = 1 AND TIPOOBJ = 1 AND IDPERMISSAOPAI = 1 AND URL = 'WebForms/Teste/Teste.aspx' AND SITUACAO = 1", desc));
            Assert.NotEqual("", id);
            // a auditoria recebe a estação e a URL cada uma no seu campo
            Assert.EndsWith("/CadItemAcesso.aspx?Acao=1", Convert.ToString(Banco.Escalar(
                "SELECT URL FROM AUDITORIA WHERE IDFUNCIONALIDADE = 4 AND TIPOACAO = 'I' AND PK1 = ? AND DESCRICAO LIKE 'ITEMACESSO:%'", id)));

            // Pesquisa com os filtros, altera a linha focada
            Clicar(nav, "btnPesquisar", new Dictionary<string, string> { { nav.Nome("txtDesc"), desc }, { nav.Nome("ddlTipoObj"), "1" }, { nav.Nome("rbSituacao"), "1" } });
            Assert.Contains(">" + desc + "<", nav.Texto);
            // Exactly one row has the IA TESTE prefix, because the description filter excludes
            // items left by other runs.
            Assert.Single(Regex.Matches(nav.Texto, ">IA TESTE ").Cast<Match>());
            Clicar(nav, "btnAlterar", new Dictionary<string, string> { { nav.Nome("grdConsulta"), "0" } });
            Assert.Contains("Alterar Itens de Acesso", nav.Texto);
            Assert.Contains("value=\"" + desc + "\"", nav.Texto);
            Clicar(nav, "btnHistorico");
            // History opens the audit listing in an iframe, with Acao=5 and the item's id as Id1.
            Assert.Matches("<iframe[^>]*src=\"/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx\\?Acao=5[^\"]*Id1=" + id, nav.Html);
            // Only the description changes; the URL check below shows the other saved fields are
            // kept.
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> { { nav.Nome("txtDesc"), desc + " B" } });
            Assert.EndsWith("ConsItemAcesso.aspx", nav.Url.AbsolutePath);
            Assert.Equal(desc + " B", Banco.Escalar("SELECT DESCRICAO FROM ITEMACESSO WHERE IDITEMACESSO = ?", id));
            Assert.Equal("WebForms/Teste/Teste.aspx", Banco.Escalar("SELECT URL FROM ITEMACESSO WHERE IDITEMACESSO = ?", id));

            // Volta com a pesquisa refeita; visualiza (só leitura) e exclui
            Assert.Contains(">" + desc + " B<", nav.Texto);
            Clicar(nav, "btnVisualizar", new Dictionary<string, string> { { nav.Nome("grdConsulta"), "0" } });
            // In view mode the save button is rendered disabled.
            Assert.Matches("<input[^>]*name=\"[^\"]*btnSalvarFechar\"[^>]*disabled", nav.Html);
            Clicar(nav, "btnFechar");
            Assert.Contains(">" + desc + " B<", nav.Texto);
            // Delete acts on the selected row, and the list comes back without it.
            Clicar(nav, "btnExcluir", new Dictionary<string, string> { { nav.Nome("grdConsulta"), "0" } });
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM ITEMACESSO WHERE IDITEMACESSO = ?", id)));
            Assert.DoesNotContain(">" + desc + " B<", nav.Texto);
        }

        [Fact]
        public void ItemAcesso_BotaoSemNomeDoObjeto_RecusadoENadaGravado()
        {
            // Type 2 is a button item, and the page requires Nome do Objeto for it.
            string desc = "IA BOTAO " + Guid.NewGuid().ToString("N").Substring(0, 12);
            Navegador nav = Navegador.Autenticado();
            nav.Abrir("/ControleAcesso/Default.aspx");
            nav.Abrir(Cons);
            Clicar(nav, "btnIncluir");
            Mudar(nav, "ddlModulo", "1");
            Mudar(nav, "ddlTipoObj", "2");
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> {
                { nav.Nome("txtDesc"), desc }, { nav.Nome("txtUrl"), "WebForms/Teste/Teste.aspx" }, { nav.Nome("rbSituacao"), "1" } });

            Assert.Contains("alert('Preencha o(s) campo(s) obrigatório(s): Nome do Objeto.')", nav.Texto);
            // No row with this description proves the refused save wrote nothing.
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM ITEMACESSO WHERE DESCRICAO = ?", desc)));
        }
        #endregion

        #region Manutenção de senha
        [Fact]
        public void ManutencaoSenha_UsuarioTrocaASenha_GravaMd5LimpaAlteraSenhaEReemiteOTicket()
        {
            string login = NovoLogin();
            decimal id = CriarUsuario(login, 1, null, 1);
            // The "S" flag, together with ALTSENHAPRXLOGIN 1 on the new user, sends the portal to
            // the password maintenance page instead of the home page.
            Navegador nav = Navegador.Autenticado("S", (int)id, login);
            nav.Abrir("/ControleAcesso/Default.aspx");
            Assert.EndsWith("/WebForms/Senha/ManutencaoSenha.aspx", nav.Url.AbsolutePath);
            Assert.Contains("value=\"" + login + "\"", nav.Html);

            // The ticket is kept to show that a successful change issues a new one.
            string ticket = nav.Cookie(".SECURITYAUTH");
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> { { nav.Nome("txtNovaSenha"), "nova123" }, { nav.Nome("txtConfere"), "nova123" } });

            Assert.EndsWith("/ControleAcesso/Default.aspx", nav.Url.AbsolutePath);
            Assert.Contains("alert('Senha Alterada com Sucesso!')", nav.Texto);
            Assert.Equal(Md5("nova123"), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = ?", id));
            // The change clears ALTSENHAPRXLOGIN, so the next login no longer asks for a new
            // password.
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT ALTSENHAPRXLOGIN FROM USUARIO WHERE IDUSUARIO = ?", id)));
            Assert.NotEqual(ticket, nav.Cookie(".SECURITYAUTH"));
            // o novo ticket já não pede a troca: o portal abre
            nav.Abrir("/ControleAcesso/Default.aspx");
            Assert.EndsWith("/ControleAcesso/Default.aspx", nav.Url.AbsolutePath);
        }

        [Fact]
        public void ManutencaoSenha_ConfirmacaoDiferente_Recusada()
        {
            string login = NovoLogin();
            decimal id = CriarUsuario(login, 1, null, 0);
            // This user has no change flag and opens the maintenance page directly.
            Navegador nav = Navegador.Autenticado("N", (int)id, login);
            nav.Abrir("/ControleAcesso/Default.aspx");
            nav.Abrir("/ControleAcesso/WebForms/Senha/ManutencaoSenha.aspx");
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> { { nav.Nome("txtNovaSenha"), "nova123" }, { nav.Nome("txtConfere"), "nova124" } });

            Assert.Contains("alert('Confirmação da Senha não Confere com a Senha Digitada!')", nav.Texto);
            // A mismatched confirmation leaves the stored hash of "antiga" unchanged.
            Assert.Equal(Md5("antiga"), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = ?", id));
        }

        [Fact]
        public void ManutencaoSenha_AdministradorComAdmUsu_TrocaASenhaDeOutroUsuario()
        {
            string login = NovoLogin();
            decimal id = CriarUsuario(login, 1, null, 0);
            // The admin's stored hash is read first, to show that the change touched only the
            // target user.
            string senhaAdmin = Convert.ToString(Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = 1"));
            Navegador nav = Navegador.Autenticado();
            nav.Abrir("/ControleAcesso/Default.aspx");
            // Acao=2 with IdUsuario opens the page for another user, and the login shown must be
            // the target user's.
            nav.Abrir("/ControleAcesso/WebForms/Senha/ManutencaoSenha.aspx?Acao=2&IdUsuario=" + id + "&NomeUsuario=TESTE");
            Assert.Contains("value=\"" + login + "\"", nav.Html);
            Clicar(nav, "btnSalvarFechar", new Dictionary<string, string> { { nav.Nome("txtNovaSenha"), "outra1" }, { nav.Nome("txtConfere"), "outra1" } });

            // Changing another user's password returns to the user listing, not to the portal.
            Assert.EndsWith("/WebForms/Usuario/ConsUsuario.aspx", nav.Url.AbsolutePath);
            Assert.Equal(Md5("outra1"), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = ?", id));
            Assert.Equal(senhaAdmin, Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = 1"));
        }
        #endregion

        #region Recuperação de senha
        [Fact]
        public void RecuperacaoSenha_UsuarioAtivoComEmail_RecebeNovaSenhaGravada()
        {
            string login = NovoLogin();
            decimal id = CriarUsuario(login, 1, login + "@localhost", 0);
            // The e-mail sent is expected in caixa.Mensagens while the CaixaPostal is in scope.
            using (CaixaPostal caixa = new CaixaPostal())
            {
                // A new Navegador carries no ticket, since recovery is used before login.
                Navegador nav = new Navegador();
                nav.Abrir(Recuperacao);
                Clicar(nav, "btnEnviar", new Dictionary<string, string> { { nav.Nome("txtLogin"), login } });

                Assert.Contains("alert('A nova senha foi enviada para o email " + login + "@localhost')", nav.Texto);
                // Success also closes the popup through the parent window's popUp object.
                Assert.Contains("window.parent.popUp.Hide()", nav.Html);
                string mensagem = Assert.Single(caixa.Mensagens);
                Assert.Contains("To: " + login + "@localhost", mensagem);
                // The new password is read from the mail body, up to the first whitespace after
                // "Nova Senha: ", and its hash must be the one stored.
                string senha = Regex.Match(mensagem, "Nova Senha: (\\S+)").Groups[1].Value;
                Assert.Equal(Md5(senha), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = ?", id));
                // Recovery sets ALTSENHAPRXLOGIN to 1, the flag that sends the next login to
                // password maintenance.
                Assert.Equal(1m, Convert.ToDecimal(Banco.Escalar("SELECT ALTSENHAPRXLOGIN FROM USUARIO WHERE IDUSUARIO = ?", id)));
            }
        }

        /// <summary>
        /// The cases are a login never created, an inactive user and an active user without e-mail,
        /// each with its own alert text.
        /// </summary>
        [Theory]
        [InlineData(false, 1, true, "Login Informado não corresponde a um Usuário!")]
        [InlineData(true, 0, true, "Login Informado corresponde a um Usuário Inativo!")]
        [InlineData(true, 1, false, "Funcionalidade indisponível no momento ! Detalhes: Usuário não possui email cadastrado.")]
        public void RecuperacaoSenha_LoginDesconhecidoInativoOuSemEmail_RecusadoComAMensagem(bool existe, int situacao, bool comEmail, string aviso)
        {
            string login = NovoLogin();
            // When existe is false no user is inserted, so the random login matches nobody.
            if (existe)
                CriarUsuario(login, situacao, comEmail ? login + "@localhost" : null, 0);
            using (CaixaPostal caixa = new CaixaPostal())
            {
                Navegador nav = new Navegador();
                nav.Abrir(Recuperacao);
                Clicar(nav, "btnEnviar", new Dictionary<string, string> { { nav.Nome("txtLogin"), login } });

                Assert.Contains("alert('" + aviso + "')", nav.Texto);
                // No case may send any mail.
                Assert.Empty(caixa.Mensagens);
            }
        }

        [Fact]
        public void RecuperacaoSenha_SemParametroDeEmail_RecusadaSemTrocarASenha()
        {
            string login = NovoLogin();
            decimal id = CriarUsuario(login, 1, login + "@localhost", 0);
            // Company 1's sender parameter is saved so the finally block can put it back.
            string remetente = Convert.ToString(Banco.Escalar("SELECT VALORPARAMETRO FROM PARAMETRO WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILREMETENTE'"));
            try
            {
                // Blanking the parameter makes the page refuse before any password is stored, as
                // the unchanged hash below shows.
                Banco.Escalar("UPDATE PARAMETRO SET VALORPARAMETRO = NULL WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILREMETENTE'");
                Navegador nav = new Navegador();
                nav.Abrir(Recuperacao);
                Clicar(nav, "btnEnviar", new Dictionary<string, string> { { nav.Nome("txtLogin"), login } });

                Assert.Contains("alert('Funcionalidade indisponível no momento ! Detalhes: As Configurações de Envio de Email para Usuários não foram definidas.')", nav.Texto);
                Assert.Equal(Md5("antiga"), Banco.Escalar("SELECT SENHA FROM USUARIO WHERE IDUSUARIO = ?", id));
            }
            finally
            {
                // This runs even when an assert fails, so later tests still find the sender
                // configured.
                Banco.Escalar("UPDATE PARAMETRO SET VALORPARAMETRO = ? WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILREMETENTE'", remetente);
            }
        }
        #endregion

        #region Auxiliares
        /// <summary>Clica no botão postando os campos habilitados, como o navegador.</summary>
        private static void Clicar(Navegador nav, string botao, IDictionary<string, string> campos = null)
        {
            // Starting from every enabled field on the page makes the post carry the form's
            // current state, not just the changed values.
            Dictionary<string, string> todos = nav.CamposVisiveis();
            // The button's posted name, with its id as value, is what fires its click handler.
            todos[nav.Nome(botao)] = botao;
            // Given values override those read from the page, and a null campos posts the page as
            // it is.
            foreach (var campo in campos ?? new Dictionary<string, string>())
                todos[campo.Key] = campo.Value;
            nav.Postar(todos);
        }

        /// <summary>Escolhe o valor numa lista com AutoPostBack.</summary>
        private static void Mudar(Navegador nav, string lista, string valor)
        {
            Dictionary<string, string> todos = nav.CamposVisiveis();
            todos[nav.Nome(lista)] = valor;
            // __EVENTTARGET names the list so the server raises its change event, as AutoPostBack
            // would.
            todos["__EVENTTARGET"] = nav.Nome(lista);
            nav.Postar(todos);
        }

        private static string NovoLogin()
        {
            // The result has eighteen characters: "ts" plus the first 16 hex digits of a GUID.
            return "ts" + Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        /// <summary>Usuário próprio do teste, com a senha 'antiga'.</summary>
        private static decimal CriarUsuario(string login, int situacao, string email, int alteraSenha)
        {
            // The id comes from SEQ_USUARIO.NEXTVAL, so each call gets a fresh value from the
            // sequence.
            decimal id = Convert.ToDecimal(Banco.Escalar("SELECT SEQ_USUARIO.NEXTVAL FROM DUAL"));
            // Email is cast to object so ?? can fall back to DBNull.Value and store NULL when
            // there is no address; TIPOACESSO is always 1.
            Banco.Escalar("INSERT INTO USUARIO (IDUSUARIO, LOGIN, NOMECOMPLETO, SENHA, SITUACAO, ALTSENHAPRXLOGIN, TIPOACESSO, EMAIL) VALUES (?, ?, ?, ?, ?, ?, 1, ?)",
                          id, login, "TESTE " + login.ToUpper(), Md5("antiga"), situacao, alteraSenha, (object)email ?? DBNull.Value);
            return id;
        }

        private static string Md5(string texto)
        {
            // Hashes the UTF-8 bytes and writes each of the 16 result bytes as two uppercase hex
            // digits, 32 characters in all, the format compared with SENHA.
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(texto)).Select(b => b.ToString("X2")));
        }
        #endregion
    }
}
