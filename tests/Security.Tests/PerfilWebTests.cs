using System;
using System.Collections.Generic;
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
            return prefixo + " " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        /// <summary>Clica no botão (submit) com os campos dados, como o navegador enviaria.</summary>
        private static string Clicar(Navegador navegador, string botao, Dictionary<string, string> campos = null)
        {
            Dictionary<string, string> todos = new Dictionary<string, string>();
            foreach (var campo in campos ?? new Dictionary<string, string>())
                todos[navegador.Nome(campo.Key)] = campo.Value;
            todos[navegador.Nome(botao)] = "1";
            return navegador.Postar(todos);
        }

        private static decimal NovaEmpresa(string apelido)
        {
            Banco.Escalar("INSERT INTO EMPRESA (IDEMPRESA, RSOCIAL, APELIDO, SITUACAO) VALUES (SEQ_EMPRESA.NEXTVAL, ?, ?, 1)", apelido, apelido);
            return Convert.ToDecimal(Banco.Escalar("SELECT IDEMPRESA FROM EMPRESA WHERE APELIDO = ?", apelido));
        }

        /// <summary>Abre a consulta de perfis pelo menu e pesquisa pela descrição e módulo.</summary>
        private static Navegador Pesquisar(string descricao, string modulo = "")
        {
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/ControleAcesso/Default.aspx");
            navegador.Abrir(ConsPerfil);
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
            Assert.Contains("/CadPerfil.aspx?Acao=1", navegador.Url.PathAndQuery);
            // Com ADM_MULT_EMP, a empresa logada já vem na lista e outra pode entrar e sair.
            Assert.Contains("EMPRESA PADRAO", navegador.Texto);
            Dictionary<string, string> campos = new Dictionary<string, string>
            {
                { "txtDesc", descricao }, { "ddlModulo", "1" }, { "rbSituacao", "1" }, { "ddlEmpresa", idOutra.ToString() }
            };
            Clicar(navegador, "btnAdd", campos);
            Assert.Contains("<td>" + outra + "</td>", navegador.Texto);
            campos[navegador.Nome("grdItem") + "$S"] = "-2";
            Clicar(navegador, "btnExcluir", campos);
            Assert.DoesNotContain("<td>" + outra + "</td>", navegador.Texto);
            Clicar(navegador, "btnAdd", campos);
            Clicar(navegador, "btnSalvarFechar", campos);

            // Volta à lista com a pesquisa refeita.
            Assert.EndsWith("/ConsPerfil.aspx", navegador.Url.AbsolutePath);
            Assert.Contains("<td>" + descricao + "</td>", navegador.Texto);
            decimal id = Convert.ToDecimal(Banco.Escalar("SELECT IDPERFIL FROM PERFIL WHERE DESCRICAO = ? AND IDMODULO = 1 AND SITUACAO = 1", descricao));
            Assert.Equal(2m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM PERFILEMPRESA WHERE IDPERFIL = ? AND IDEMPRESA IN (1, ?)", id, idOutra)));

            // Pesquisa por outro módulo não o acha.
            Assert.DoesNotContain("<td>" + descricao + "</td>", Pesquisar(descricao, "2").Texto);

            navegador = Pesquisar(descricao, "1");
            Clicar(navegador, "btnAlterar");
            Assert.Contains("Acao=2&Id=" + id, navegador.Url.Query);
            Clicar(navegador, "btnHistorico");
            Assert.Matches("<iframe[^>]*src=\"/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx\\?Acao=5&[^\"]*Id1=" + id, navegador.Html);
            Clicar(navegador, "btnSalvarFechar", new Dictionary<string, string> { { "txtDesc", descricao + " ALT" }, { "ddlModulo", "1" }, { "rbSituacao", "0" } });
            Assert.Contains("<td>" + descricao + " ALT</td>", navegador.Texto);
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT SITUACAO FROM PERFIL WHERE IDPERFIL = ?", id)));

            Clicar(navegador, "btnVisualizar");
            Assert.Contains("Acao=3&Id=" + id, navegador.Url.Query);
            Assert.Matches("<input[^>]*value=\"" + descricao + " ALT\"[^>]*name=\"[^\"]*txtDesc\" disabled", navegador.Texto);
            Assert.Matches("<input[^>]*name=\"[^\"]*btnSalvarFechar\"[^>]*disabled", navegador.Html);

            navegador = Pesquisar(descricao);
            Clicar(navegador, "btnExcluir");
            Assert.DoesNotContain("<td>" + descricao, navegador.Texto);
            Assert.Equal(0m, Convert.ToDecimal(Banco.Escalar("SELECT COUNT(*) FROM PERFIL WHERE IDPERFIL = ?", id)));
        }

        [Fact]
        public void Perfil_DescricaoVazia_RecusadaENadaGravado()
        {
            Navegador navegador = Navegador.Autenticado();
            navegador.Abrir("/ControleAcesso/Default.aspx");
            navegador.Abrir(ConsPerfil);
            Clicar(navegador, "btnIncluir");
            string semDescricao = "SELECT COUNT(*) FROM PERFIL WHERE TRIM(DESCRICAO) IS NULL";
            int antes = Convert.ToInt32(Banco.Escalar(semDescricao));
            Clicar(navegador, "btnSalvarFechar", new Dictionary<string, string> { { "txtDesc", " " }, { "ddlModulo", "1" }, { "rbSituacao", "1" } });

            Assert.Contains("Preencha o(s) campo(s) obrigatório(s): Descrição.", navegador.Texto);
            Assert.EndsWith("/CadPerfil.aspx", navegador.Url.AbsolutePath);
            Assert.Equal(antes, Convert.ToInt32(Banco.Escalar(semDescricao)));
        }
    }
}
